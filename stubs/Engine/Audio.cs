// Stand-in for the game engine's API (UnityEngine): audio clips and sources. Kept, not played; plain behaviour only.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? lengthSamples / (float)frequency : 0f };
        }
    }

    // Playing lasts the clip's length in engine time (Time.time), for ever when it loops; a pause freezes the elapsed time.
    public class AudioSource : Behaviour
    {
        [NonSerialized] private bool _Playing;
        [NonSerialized] private bool _Paused;
        [NonSerialized] private float _Start;
        [NonSerialized] private float _Elapsed;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        public bool isPlaying
        {
            get { return _Playing && !_Paused && clip != null && (loop || Time.time - _Start < clip.length); }
        }

        public void Play()
        {
            _Playing = clip != null;
            _Paused = false;
            _Start = Time.time;
        }

        public void Stop()
        {
            _Playing = false;
            _Paused = false;
        }

        public void Pause()
        {
            if (_Playing && !_Paused)
            {
                _Elapsed = Time.time - _Start;
                _Paused = true;
            }
        }

        public void UnPause()
        {
            if (_Paused)
            {
                _Start = Time.time - _Elapsed;
                _Paused = false;
            }
        }
    }
}
