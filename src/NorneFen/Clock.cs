/*
 * Keeps a clock that can be synced to a UTC time given by the caller and then advances with
 * Unity's realtimeSinceStartup, so it ignores later changes to the device clock. Before Init runs,
 * Now and UtcNow return the system clock.
 */
using UnityEngine;
using System;

namespace NorneFen {
public class Clock
{
    static bool mInit;
    static DateTime mSyncUtcTime;
    static TimeSpan mUtcToLocal;
    static float mSyncUnityTime;

    public static bool isSystemTime { get { return !mInit; } }

    public static DateTime Now
    {
        get
        {
            if(mInit)
            {
                float delta = Time.realtimeSinceStartup - mSyncUnityTime;
                int deltaSec = (int)delta;
                // Elapsed time is split into whole seconds and milliseconds. For example, a delta
                // of 12.345 gives 12 s and 345 ms. The local offset captured at Init is then
                // added.
                return mSyncUtcTime + new TimeSpan(0,0,0,deltaSec, (int)((delta - deltaSec) * 1000)) + mUtcToLocal;
            }
            return DateTime.Now;
        }
    }
    public static DateTime UtcNow
    {
        get
        {
            if(mInit)
            {
                float delta = Time.realtimeSinceStartup - mSyncUnityTime;
                int deltaSec = (int)delta;
                return mSyncUtcTime + new TimeSpan(0,0,0,deltaSec, (int)((delta - deltaSec) * 1000));
            }
            return DateTime.UtcNow;
        }
    }

    public static void Init(DateTime utcNow)
    {
        mInit = true;
        mSyncUtcTime = utcNow;
        mSyncUnityTime = Time.realtimeSinceStartup;
        // The local-time offset is taken once here and kept until the next Init.
        mUtcToLocal = DateTime.Now - DateTime.UtcNow;
    }
}
}
