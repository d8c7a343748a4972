/*
 * Serializable settings read by SoundManager: a clip with its minimum replay interval, and the
 * music, volume and pitch for a level name.
 */
using System;
using UnityEngine;

using NorneFen;
using NorneFen.Util;

using fastJSON;

namespace NorneFen.FX
{
    [Serializable]
    public class SoundConfig
    {
        public AudioClip audioClip;
        public float interval;
    }

    [Serializable]
    public class LevelBGM
    {
        public string levelName;
        public AudioClip audioClip;
        [Range(0.0f, 1.0f)]
        public float volume = 1.0f;
        [Range(0.0f, 2.0f)]
        public float pitch = 1.0f;
    }
}
