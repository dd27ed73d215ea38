/*
 * Streams tube segments ahead of the player and recycles those left behind, using per-setup pools
 * of tubes that are instantiated in advance. CreateAndLoadPool builds a pool for a setup and
 * SwitchPool selects it. StartPooling resets all pools, places an initial buffer and starts a
 * coroutine that watches the total distance. Each placed tube queues a trigger at a running
 * distance. When the player passes that distance, the ahead buffer shrinks by the tube's size, new
 * tubes refill it, and the oldest tubes are released once enough lies behind.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using telvivik.fluffyfall.data;

[System.Serializable]
public class ColorElements
{
    public Color Color1;
    public Color Color2;
}

namespace telvivik.fluffyfall.game
{
    public class TubesPool : MonoBehaviour
    {
        [Header("Setup")] [SerializeField] Transform poolPos;
        [SerializeField] Transform firstTubePos;
        [SerializeField] List<int> possibleRotations;
        /// <summary>
        /// Besides the length targets, at least this many tubes are kept ahead, and tubes are
        /// released only while at least this many are counted behind.
        /// </summary>
        [Header("Pooling")] [SerializeField] int minTubesAhead = 2;
        [SerializeField] int minTubesBack = 2;

        int tubesAheadCount = 0;
        int tubesBackCount = 0;

        /// <summary>
        /// The tutorial lengths apply from StartPooling. IncreaseBufferToIngame switches to the
        /// in-game lengths and tops up the buffer.
        /// </summary>
        [SerializeField]
        float tutoBufferLength = 100;

        [SerializeField]
        float tutoBufferBackDistance = 20;


        [SerializeField]
        float ingameBufferLength = 200;

        [SerializeField]
        float ingameBufferBackDistance = 20;


        /// <summary>
        /// Live values shown in the inspector: the target lengths in use and the total size
        /// currently behind and ahead.
        /// </summary>
        [Header("Debug")] [SerializeField] float tubeBufferLength;
        [SerializeField] float tubeBufferBackDistance;
        [SerializeField] float behindTubeBufferFillRate;
        [SerializeField] float aheadTubeBufferFillRate;

        /// <summary>
        /// Tubes in placement order, oldest first, so DepopTubes releases the one furthest behind.
        /// </summary>
        private Queue<TubeInstance> usedTubes = new Queue<TubeInstance>();

        Dictionary<GameplaySetup, Pool> pools = new Dictionary<GameplaySetup, Pool>();
        Pool currentPool;
        TubeInstance lastTube = null;

        Transform nextTubePos;


        /// <summary>
        /// Holds one instance for each tube template of a setup, parked at ununsedPos, and tracks
        /// which instances are free to place.
        /// </summary>
        class Pool
        {
            public GameplaySetup setup;
            public Transform ununsedPos;

            List<TubeInstance> loadedTubes;
            List<TubeInstance> availableTubes;

            public bool IsLoaded { get; private set; }

            public void Load()
            {
                IsLoaded = true;
                if (loadedTubes != null)
                {
                    foreach (var item in loadedTubes)
                    {
                        Destroy(item.instance.gameObject);
                    }
                    loadedTubes.Clear();
                }

                loadedTubes = new List<TubeInstance>();
                foreach (var item in setup.tubes)
                {
                    loadedTubes.Add(LoadTube(item));
                }

                availableTubes = new List<TubeInstance>(loadedTubes);
            }

            public void Unload()
            {
                IsLoaded = false;
                foreach (var item in loadedTubes)
                {
                    Destroy(item.instance.gameObject);
                }
                loadedTubes.Clear();
                availableTubes.Clear();
            }

            private SpecialTubeInstance LoadSpecial(GameplaySetup.SpecialSection special)
            {
                return new SpecialTubeInstance
                {
                    template = special,
                    instance = Instantiate(special.tube, ununsedPos, false)
                };
            }

            private TubeInstance LoadTube(TubeSetup tubeTemplate)
            {
                return new TubeInstance
                {
                    template = tubeTemplate,
                    instance = Instantiate(tubeTemplate.tubeTemplate, ununsedPos, false)
                };
            }

            /// <summary>
            /// OnReleased is cleared before Release, so tubes are not added twice through
            /// OnTubeReleased while the free list is rebuilt.
            /// </summary>
            public void Reset()
            {
                availableTubes.Clear();
                foreach (var item in loadedTubes)
                {
                    item.instance.OnReleased = null;
                    item.instance.Release();
                    item.instance.transform.position = ununsedPos.position;
                    availableTubes.Add(item);
                }
            }

            /// <summary>
            /// Weighted pick among free tubes whose category the last tube allows and whose
            /// probability at the current score is non-zero. A random value up to the total selects
            /// the first candidate whose running sum exceeds it. Weights 1, 3 and 1 give a total of
            /// 5, and a draw of 2.5 passes 1 and then reaches 4, which selects the second tube. If
            /// no sum exceeds the value, the first candidate is used.
            /// </summary>
            public TubeInstance SelectTube(TubeInstance lastTube)
            {
                float currentProbabilty = 0f;

                var candidates = new List<TubeInstance>();
                foreach (var item in availableTubes)
                {
                    if (lastTube != null && lastTube.template != null)
                    {
                        if (lastTube.template.categoryIncompatibility.Contains(item.template.category))
                        {
                            continue;
                        }
                    }

                    var probability = item.template.GetProbability(GameManager.Instance.currentScore);
                    if (probability == 0)
                    {
                        continue;
                    }

                    currentProbabilty += probability;
                    candidates.Add(item);
                }

                var randomValue = UnityEngine.Random.Range(0f, currentProbabilty);
                currentProbabilty = 0;
                int selectedTubeIndex = 0;

                for (int i = 0; i < candidates.Count; i++)
                {
                    currentProbabilty += candidates[i].template.GetProbability(GameManager.Instance.currentScore);
                    if (currentProbabilty > randomValue)
                    {
                        selectedTubeIndex = i;
                        break;
                    }
                }

                // With no candidate, indexing the empty list throws.
                var selectedTube = candidates[selectedTubeIndex];
                // The tube stays off the free list until Tube.Release fires this callback, which
                // parks it and returns it.
                selectedTube.instance.OnReleased = () =>
                {
                    OnTubeReleased(selectedTube);
                };
                availableTubes.Remove(selectedTube);

                return selectedTube;
            }

            private void OnTubeReleased(TubeInstance tube)
            {
                tube.instance.OnReleased = null;
                availableTubes.Add(tube);
                tube.instance.transform.position = ununsedPos.position;
            }
        }

        private class TubeInstance
        {
            public TubeSetup template;
            public Tube instance;
        }

        private class SpecialTubeInstance : TubeInstance
        {
            public new GameplaySetup.SpecialSection template;
            public int apparitionIndex;
        }

        /// <summary>
        /// Reuses the pool already registered for the setup and loads it only when it isn't loaded.
        /// </summary>
        public void CreateAndLoadPool(GameplaySetup setup)
        {
            Pool pool = null;
            if (pools.ContainsKey(setup))
            {
                pool = pools[setup];
            }
            else
            {
                pool = new Pool
                {
                    setup = setup,
                    ununsedPos = poolPos
                };
                pools[setup] = pool;
            }

            if (!pool.IsLoaded)
            {
                pool.Load();
            }
        }

        public void Unload(GameplaySetup setup)
        {
            if (pools.ContainsKey(setup))
            {
                pools[setup].Unload();
            }
        }

        /// <summary>
        /// With reset, every placed tube is released and placement restarts at the first tube
        /// position. Without reset, the new pool continues where the placed tubes end. The
        /// dictionary lookup throws if the setup has no pool yet.
        /// </summary>
        public void SwitchPool(GameplaySetup setup, bool reset)
        {
            Kilogger.Debug("TUBE POOLING :: SWITCHING TO POOL " + setup.name);
            if (reset)
            {
                foreach (var item in usedTubes)
                {
                    item.instance.Release();
                }
                nextTubePos = firstTubePos;
                usedTubes.Clear();
            }
            currentPool = pools[setup];
        }


        /// <summary>
        /// nextTubePos must already be set by Clear or by a resetting SwitchPool. Pools are reset
        /// before PopTubes draws the first buffer from currentPool.
        /// </summary>
        public void StartPooling()
        {
            tubeBufferLength = tutoBufferLength;
            tubeBufferBackDistance = tutoBufferBackDistance;
            behindTubeBufferFillRate = 0;
            aheadTubeBufferFillRate = 0;

            nextPoolingTriggers.Clear();
            // The first trigger sits at this total distance, and each placed tube moves the next
            // trigger further by its size.
            nextPoolingTriggerDistance = 15;
            
            foreach (var item in pools.Values)
            {
                item.Reset();
            }

            StopAllCoroutines();
            StartCoroutine(PoolingCoroutine());
            PopTubes();
        }

        public void StopPooling()
        {
            StopAllCoroutines();
            Clear();
        }

        System.Collections.IEnumerator PoolingCoroutine()
        {
            while (true)
            {
                var distance = GameManager.Instance.TotalDistance;
                // At most one trigger is handled per frame, so several passed at once are used up
                // over later frames.
                if (nextPoolingTriggers.Count > 0 && distance > nextPoolingTriggers.Peek().distance)
                {
                    OnPopNextTubeTrigger(nextPoolingTriggers.Dequeue());
                }
                yield return null;
            }
        }

        void PopTubes()
        {
            // Pops until the ahead length meets the target and at least minTubesAhead tubes are
            // ahead. With a target of 100 and 40-unit tubes, it pops three, reaching 40, 80 and
            // then 120.
            while (aheadTubeBufferFillRate < tubeBufferLength || tubesAheadCount < minTubesAhead)
            {
                tubesAheadCount++;

                var element = currentPool.SelectTube(lastTube);
                element.instance.Use();

                // Queued with the running total from before this tube's size is added.
                nextPoolingTriggers.Enqueue(new TubeTrigger
                {
                    distance = nextPoolingTriggerDistance,
                    tube = element.instance
                });

                PrepareTube(element);
                nextPoolingTriggerDistance += element.instance.Size;

                PlaceTube(element, false);

                usedTubes.Enqueue(element);
                aheadTubeBufferFillRate += element.instance.Size;
                lastTube = element;
            }
        }

        void DepopTubes()
        {
            // Releases the oldest tubes while the length behind exceeds the back distance and the
            // back count is at least minTubesBack. With back distance 20, 40-unit tubes and
            // minimum 2: behind 80 with count 2 releases one tube, then stops at 40 with count 1.
            while (behindTubeBufferFillRate > tubeBufferBackDistance && tubesBackCount >= minTubesBack)
            {
                tubesBackCount--;

                var element = usedTubes.Dequeue();

                element.instance.Release();
                behindTubeBufferFillRate -= element.instance.Size;
            }
        }

        private float nextPoolingTriggerDistance;
        private Queue<TubeTrigger> nextPoolingTriggers = new Queue<TubeTrigger>();

        private class TubeTrigger
        {
            public float distance;
            public Tube tube;
        }

        public void IncreaseBufferToIngame()
        {
            tubeBufferLength = ingameBufferLength;
            tubeBufferBackDistance = ingameBufferBackDistance;
            PopTubes();
        }

        /// <summary>
        /// Ahead tallies drop before refilling. Behind tallies rise only after DepopTubes, so the
        /// tube just passed counts behind from the next trigger on.
        /// </summary>
        void OnPopNextTubeTrigger(TubeTrigger trigger)
        {
            aheadTubeBufferFillRate -= trigger.tube.Size;
            tubesAheadCount--;
            PopTubes();
            DepopTubes();
            tubesBackCount++;
            behindTubeBufferFillRate += trigger.tube.Size;
        }

        void PrepareTube(TubeInstance tube)
        {

        }

        void PlaceTube(TubeInstance tube, bool forceGold)
        {
            tube.instance.transform.position = nextTubePos.position;

            //Turning them around the carot
            var r = UnityEngine.Random.Range(0, (possibleRotations.Count));
            // Each tube gets a random yaw from the listed angles about the downward axis, and its
            // exit transform anchors the next tube.
            tube.instance.transform.rotation = Quaternion.AngleAxis(possibleRotations[r], Vector3.down);
            nextTubePos = tube.instance.nextTubePosition;

            tube.instance.PopGold(forceGold);
        }

        /// <summary>
        /// Resets the counters, the triggers and the placement anchor, and parks the current pool's
        /// tubes.
        /// </summary>
        public void Clear()
        {
            tubesAheadCount = 0;
            tubesBackCount = 0;

            nextPoolingTriggers.Clear();
            nextPoolingTriggerDistance = 15;
            nextTubePos = firstTubePos;
            
            if (currentPool != null)
            {
                currentPool.Reset();
            }

            usedTubes = new Queue<TubeInstance>();
        }
    }
}
