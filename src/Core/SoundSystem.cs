/*
 * Plays one looping BGM with fades and short SE clips. Callers pass indexes into the _Bgm and _Se
 * lists. Awake adds one BGM AudioSource and SeSourceNum SE sources to this object. PlayBgm and
 * StopBgm only set a target and a fade speed, and Update moves the BGM volume each frame until it
 * reaches 1 or 0. _BgmId, _BgmVolume, _FadeSpeed and _IsBgmPause are shared by these methods and
 * must stay consistent with the source's state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Core
{
    /// <summary>
    /// One looping BGM source with fades and a few SE sources, all on this object. Clip ids are
    /// indexes into _Bgm and _Se.
    /// </summary>
    public abstract class SoundSystem : Singleton<SoundSystem>
    {
        //==================================================
        //
        //  Set
        //
        //==================================================

        private const int SeSourceNum = 4;

        [SerializeField]
        private List<AudioClip> _Bgm = new List<AudioClip>();
        [SerializeField]
        private List<AudioClip> _Se = new List<AudioClip>();

        //==================================================
        //
        //  Property
        //
        //==================================================

        private AudioSource _BgmSource;
        private List<AudioSource> _SeSources = new List<AudioSource>();

        /// <summary>
        /// -1 means no BGM is current. StopBgm only acts on the id stored here.
        /// </summary>
        private int _BgmId = -1;
        private float _BgmVolume = 0f;
        /// <summary>
        /// Volume change per second: positive fades in, negative fades out, zero holds.
        /// </summary>
        private float _FadeSpeed = 0f;
        /// <summary>
        /// Set only by PauseBgm and cleared by ResumeBgm, PlayBgm and StopBgm. While true, fades
        /// are frozen.
        /// </summary>
        private bool _IsBgmPause = false;

        //==================================================
        //
        //  Function
        //
        //==================================================

        protected virtual void Awake()
        {
            _BgmSource = gameObject.AddComponent<AudioSource>();
            _BgmSource.loop = true;

            // A fixed number of SE sources bounds how many SEs can sound at once; a fifth SE cuts
            // one off in PlaySe.
            for (int i = 0; i < SeSourceNum; i++)
            {
                _SeSources.Add(gameObject.AddComponent<AudioSource>());
            }
        }

        private void Update()
        {
            UpdateBgm();
            UpdateSe();
        }

        protected virtual void UpdateBgm()
        {
            // While paused the fade is held, so a fade set during the pause continues after
            // ResumeBgm.
            if (_BgmSource == null || _IsBgmPause || _FadeSpeed == 0f)
            {
                return;
            }

            // With fadeSec 2, _FadeSpeed is 0.5. At 60 fps this adds about 0.0083 per frame and
            // reaches 1 after 2 seconds.
            _BgmVolume += _FadeSpeed * Time.deltaTime;
            if (_BgmVolume >= 1f)
            {
                _BgmVolume = 1f;
                _FadeSpeed = 0f;
            }
            else if (_BgmVolume <= 0f)
            {
                // フェードアウト完了
                _BgmVolume = 0f;
                _FadeSpeed = 0f;
                // Clearing the id after a finished fade-out makes a later PlayBgm of the same id
                // start over from silence.
                _BgmSource.Stop();
                _BgmId = -1;
            }
            _BgmSource.volume = _BgmVolume;
        }

        protected virtual void UpdateSe()
        {
            // SE sources play out by themselves; nothing to drive per frame.
        }

        #region Bgm

        protected void PlayBgm(int id, float fadeSec)
        {
            if (_BgmSource == null || id < 0 || id >= _Bgm.Count)
            {
                return;
            }

            // The same BGM keeps playing (e.g. scenes that share it) and a running fade-out turns
            // back; another one starts from silence.
            if (_BgmId != id || !(_BgmSource.isPlaying || _IsBgmPause))
            {
                _BgmId = id;
                _IsBgmPause = false;
                _BgmVolume = 0f;
                _BgmSource.clip = _Bgm[id];
                _BgmSource.loop = true;
                _BgmSource.Play();
            }

            // fadeSec 0 or less jumps straight to full volume with no fade. This also applies to a
            // BGM that keeps playing.
            _FadeSpeed = fadeSec > 0f ? 1f / fadeSec : 0f;
            if (fadeSec <= 0f)
            {
                _BgmVolume = 1f;
            }
            _BgmSource.volume = _BgmVolume;
        }

        protected void StopBgm(int id, float fadeSec)
        {
            // A stop for an id other than the current one is ignored, so an old stop cannot cut a
            // newer BGM.
            if (_BgmSource == null || _BgmId != id)
            {
                return;
            }

            // A paused BGM could not advance a fade-out (UpdateBgm returns early), so it stops at
            // once instead.
            if (fadeSec > 0f && !_IsBgmPause)
            {
                // Only starts the fade. UpdateBgm stops the source and clears the id when the
                // volume reaches 0.
                _FadeSpeed = -1f / fadeSec;
                return;
            }

            _BgmSource.Stop();
            _BgmId = -1;
            _BgmVolume = 0f;
            _FadeSpeed = 0f;
            _IsBgmPause = false;
        }

        public void PauseBgm()
        {
            // isPlaying is false while paused, so a second PauseBgm does nothing.
            if (_BgmSource == null || !_BgmSource.isPlaying)
            {
                return;
            }

            _BgmSource.Pause();
            _IsBgmPause = true;
        }

        public void ResumeBgm()
        {
            if (_BgmSource == null || !_IsBgmPause)
            {
                return;
            }

            _BgmSource.UnPause();
            _IsBgmPause = false;
        }

        #endregion

        #region Se

        /// <summary>
        /// Plays on the first idle source, else on source 0. Returns that source's index, or -1 for
        /// an unknown id.
        /// </summary>
        protected int PlaySe(int id)
        {
            if (id < 0 || id >= _Se.Count || _SeSources.Count == 0)
            {
                return -1;
            }

            // If all sources are busy, source 0 is cut off and reused.
            int index = _SeSources.FindIndex(x => !x.isPlaying);
            if (index < 0)
            {
                index = 0;
            }

            var source = _SeSources[index];
            source.Stop();
            source.clip = _Se[id];
            source.loop = false;
            source.Play();
            // The index serves as a handle for StopSe and IsPlayingSe, together with the same id.
            return index;
        }

        protected void StopSe(int id, int index)
        {
            if (IsSeSource(id, index))
            {
                _SeSources[index].Stop();
            }
        }

        protected bool IsPlayingSe(int id, int index)
        {
            return IsSeSource(id, index) && _SeSources[index].isPlaying;
        }

        private bool IsSeSource(int id, int index)
        {
            // Checking the clip makes a handle stale once its source has been reused for another
            // SE. A reuse with the same clip still matches.
            return id >= 0 && id < _Se.Count
                && index >= 0 && index < _SeSources.Count
                && _SeSources[index].clip == _Se[id];
        }

        #endregion

        /// <summary>
        /// Mutes what is off; sounds keep running underneath.
        /// </summary>
        public void SetSoundSetting(bool se, bool bgm)
        {
            if (_BgmSource != null)
            {
                _BgmSource.mute = !bgm;
            }
            // Muting leaves playback and the fade running, so turning sound back on resumes at the
            // current point.
            _SeSources.ForEach(x => x.mute = !se);
        }
    }
}
