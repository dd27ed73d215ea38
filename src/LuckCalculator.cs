/*
 * Simulates, one random draw per frame, how many draws it takes to pick every slot of Fluffy at
 * least once. It then records that count as one round and keeps the average of all rounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class luckcalculator : MonoBehaviour
{
    public int RightFluffy;

    public int TotalCounter;

    public int Counter;
    public bool[] Fluffy;

    public List<int> Value;
    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
        // A round runs while fewer slots are marked than exist. Each frame costs one draw, whether
        // it hits a new slot or a repeat.
        if (RightFluffy < Fluffy.Length)
        {

            int RandomFluffy = Random.Range(0, Fluffy.Length);

            if (Fluffy[RandomFluffy] == false)
            {

                Fluffy[RandomFluffy] = true;
                Counter++;
                RightFluffy++;
            }
            else
            {
                Counter++;

            }
        }
        else
        {
            for (int i = 0; i < Fluffy.Length; i++)
            {
                Fluffy[i] = false;


            }
            if (TotalCounter == 0)
            {
                TotalCounter = Counter;
            }
            Value.Add(Counter);
            TotalCounter = 0;
            // Re-sums every recorded round from zero, so the value set just above is always
            // replaced. For example, with Value {5, 6} the result is 11 / 2 = 5.
            for(int i = 0; i < Value.Count; i++)
            {

                TotalCounter = TotalCounter + Value[i];
            }
            // The average of all rounds, truncated once, not term by term.
            TotalCounter = TotalCounter / Value.Count;
            RightFluffy = 0;

            Counter = 0;
        }


    }
}
