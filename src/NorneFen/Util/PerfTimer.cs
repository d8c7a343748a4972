/*
 * Static profiler of named stopwatches guarded by one shared lock. Start creates or restarts the
 * stopwatch for a tag. Each AddItem adds the milliseconds since that stopwatch last started to a
 * total for the name and tag, then restarts it, so successive AddItem calls time consecutive laps.
 * Reset clears everything or a single tag, and GetTimers and GetItems return the shared lists
 * themselves.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace NorneFen.Util
{
    public class PerfTimer
    {
        public class Timer
        {
            public string tag;
            public Stopwatch watch;
        }

        /// <summary>
        /// One running total per name and tag pair; count is the number of laps added to it.
        /// </summary>
        public class Item
        {
            public Item(string name, string tag, float time)
            {
                this.name = name;
                this.tag = tag;
                elapsedTime = time;
                // Starts at 1 because an item is only created on its first lap.
                count = 1;
            }
            public string name;
            public string tag;
            public int count;
            public float elapsedTime;
        }

        protected static List<Timer> mTimers = new List<Timer>();

        protected static List<Item> mItems = new List<Item>();

        private static object mLocker = new object();

        public static void Reset()
        {
            lock (mLocker)
            {
                mTimers.Clear();
                mItems.Clear();
            }
        }

        /// <summary>
        /// Removes the first timer with the tag and every item with it.
        /// </summary>
        public static void Reset(string tag)
        {
            lock (mLocker)
            {
                for (int i = 0; i < mTimers.Count; i++)
                {
                    if (mTimers[i].tag == tag)
                    {
                        mTimers.RemoveAt(i--);
                        break;
                    }
                }

                for (int i = 0; i < mItems.Count; i++)
                {
                    if (mItems[i].tag == tag)
                    {
                        mItems.RemoveAt(i--);
                    }
                }
            }
        }

        /// <summary>
        /// Pauses without clearing, so GetElapsed keeps reporting the time up to this point;
        /// unknown tags are ignored.
        /// </summary>
        public static void Stop(string tag)
        {
            lock (mLocker)
            {
                for (int i = 0; i < mTimers.Count; i++)
                {
                    if (mTimers[i].tag == tag)
                    {
                        mTimers[i].watch.Stop();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// An existing timer for the tag is zeroed and restarted rather than duplicated.
        /// </summary>
        public static void Start(string tag)
        {
            lock (mLocker)
            {
                for (int i = 0; i < mTimers.Count; i++)
                {
                    if (mTimers[i].tag == tag)
                    {
                        mTimers[i].watch.Reset();
                        mTimers[i].watch.Start();
                        return;
                    }
                }

                Timer timer = new Timer();
                timer.tag = tag;
                timer.watch = new Stopwatch();
                timer.watch.Reset();
                timer.watch.Start();
                mTimers.Add(timer);
            }
        }

        /// <summary>
        /// Milliseconds as a float; 0 for an unknown tag.
        /// </summary>
        public static float GetElapsed(string tag)
        {
            lock (mLocker)
            {
                Stopwatch watch = null;
                for (int i = 0; i < mTimers.Count; i++)
                {
                    if (mTimers[i].tag == tag)
                    {
                        watch = mTimers[i].watch;
                        break;
                    }
                }

                if (watch == null)
                {
                    return 0;
                }

                return watch.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// Example: after Start("load"), AddItem("parse","load") 30 ms later gives count 1 and 30;
        /// another call 20 ms after that gives count 2 and 50. Nothing is recorded when the tag has
        /// no timer.
        /// </summary>
        public static void AddItem(string name, string tag)
        {
            lock (mLocker)
            {
                Stopwatch watch = null;
                for (int i = 0; i < mTimers.Count; i++)
                {
                    if (mTimers[i].tag == tag)
                    {
                        watch = mTimers[i].watch;
                        break;
                    }
                }

                if (watch == null)
                {
                    return;
                }

                for (int i = 0; i < mItems.Count; i++)
                {
                    if (mItems[i].tag == tag && mItems[i].name == name)
                    {
                        mItems[i].count++;
                        mItems[i].elapsedTime += watch.ElapsedMilliseconds;
                        watch.Reset();
                        watch.Start();
                        return;
                    }
                }

                mItems.Add(new Item(name, tag, watch.ElapsedMilliseconds));
                watch.Reset();
                watch.Start();
            }
        }

        /// <summary>
        /// The lock covers only fetching the reference; the returned list keeps changing with later
        /// calls.
        /// </summary>
        public static List<Timer> GetTimers()
        {
            lock (mLocker)
            {
                return mTimers;
            }
        }

        public static List<Item> GetItems()
        {
            lock (mLocker)
            {
                return mItems;
            }
        }
    }
}
