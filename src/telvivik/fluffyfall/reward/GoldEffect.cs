/*
 * Plays a gold reward burst. Launch shows the amount, spawns up to 60 coin prefabs fanned around
 * this object, then runs an endless coroutine that eases each coin's inner child out along its
 * local x axis to a random distance. Calling Launch again replaces the previous coins. GoldPieces
 * and GoldDistance are parallel lists that share an index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.reward
{
    public class GoldEffect : MonoBehaviour
    {

        int goldNumber;

        [SerializeField]
        private GameObject GoldPrefab;

        [HideInInspector]
        private List<GameObject> GoldPieces = new List<GameObject>();
        [HideInInspector]
        private List<float> GoldDistance = new List<float>();

        [SerializeField]
        private Text goldText;

        public void Launch(int goldNumber)
        {
            this.goldNumber = goldNumber;
            goldText.text = goldNumber.ToString() + " g";
            // Stops the previous easing loop so only one coroutine moves the coins.
            StopAllCoroutines();
            StartCoroutine(GoldEffectCoroutine());
        }

        IEnumerator GoldEffectCoroutine()
        {

            LaunchCoin();


            while (true)
            {
                for (int i = 0; i < GoldPieces.Count; i++)
                {
                    // Each frame the child's x moves 10·deltaTime of the remaining way to its
                    // target, so it slows as it gets close; y and z are forced to 0.
                    GoldPieces[i].transform.localPosition = new Vector3(Mathf.Lerp(GoldPieces[i].transform.localPosition.x, GoldDistance[i], Time.deltaTime * 10), 0, 0);
                }
                yield return new WaitForEndOfFrame();
            }

        }


        void LaunchCoin()
        {
            if (GoldPieces.Count > 0)
            {

                for (int i = 0; i < GoldPieces.Count; i++)
                {
                    // GoldPieces holds the prefab's first child, so its parent is the spawned
                    // root, and destroying that removes the whole coin.
                    Destroy(GoldPieces[i].transform.parent.gameObject);
                }

            }


            GoldDistance.Clear();
            GoldPieces.Clear();



            for (int i = 0; i < Mathf.Clamp(goldNumber, 0, 60); i++)
            {
                GameObject go = Instantiate(GoldPrefab, transform.position, Quaternion.identity);

                if (i != 0)
                {
                    // Coin i sits in slot i of an even fan, jittered inside the slot. For example,
                    // 8 coins give 360/8 = 45°, so coin 3 lands between 144° and 171°. The
                    // division is integer, so 7 coins give 51°. Coin 0 keeps rotation 0.
                    go.transform.localEulerAngles = new Vector3(0, 0, (i + Random.Range(0.2f, 0.8f)) * (360 / Mathf.Clamp(goldNumber, 0, 60)));
                }

                go.transform.GetChild(0).transform.localEulerAngles = new Vector3(0, 0, Random.Range(0, 360));

                go.transform.SetParent(transform);
                GoldPieces.Add(go.transform.GetChild(0).gameObject);


                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = new Vector3(1, 1, 1);


                // A 1080×1920 screen gives a ratio of 1.125, so the largest distance is 900/1.125
                // = 800.
                float ratio = ((float)Screen.width / (float)Screen.height) * 2;

                GoldDistance.Add(Random.Range(250f, 900f / ratio));
            }


        }

        public void SetAmount(int reward)
        {
            goldText.text = reward.ToString() + " g";
        }

    }

}
