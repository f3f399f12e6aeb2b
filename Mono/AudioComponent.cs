/*
 * Plays background music on one reused audio source and sound effects on a fixed pool of ten
 * sources, looking clips up by name through AudioConfig entries. A play call resolves the clip
 * name to a config ID, takes or creates an AudioData slot, loads the clip into it and starts it.
 * Each slot records an end time of now plus the configured duration. Update polls those end times
 * each frame, completes the slot's task or callback once the time has passed and cleans the slot,
 * which frees an effect slot for reuse, and every play call does nothing when the player's audio
 * setting is off.
 */
using Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Model;

namespace Mono
{
    public class AudioComponent : Entity
    {
        public static AudioComponent Instance { get; set; }

        private AudioData _musicAudioData;
        /// <summary>
        /// Fixed pool of ten effect slots: a null entry has never been used, and an entry with a
        /// null audioConfig is idle.
        /// </summary>
        private AudioData[] _effectAudioDataArray;
        /// <summary>
        /// Maps a clip name to its AudioConfig ID so callers can name clips instead of IDs.
        /// </summary>
        private Dictionary<string, int> _nameToID;
        [CustomMethod(CustomMethodType.Awake)]
        public void Awake()
        {
            Instance = this;
            _effectAudioDataArray = new AudioData[10];
            _nameToID = new Dictionary<string, int>();
            AudioConfig[] configs = ConfigComponent.Instance.GetAll<AudioConfig>();
            for (int i = 0; i < configs.Length; i++)
            {
                // When two configs share a clip name, the first one in GetAll order keeps the
                // name.
                if (!_nameToID.ContainsKey(configs[i].clipName))
                    _nameToID[configs[i].clipName] = configs[i].ID;
            }
        }
        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            // A slot counts as finished when ClientFrame passes untilTime, whatever the source is
            // doing; for a looping clip this completes the wait while the clip keeps looping.
            if (_musicAudioData != null)
            {
                // Slots with neither a task nor a callback are skipped, so nothing is fired and
                // the slot is not cleaned here.
                if (_musicAudioData.cTask != null || _musicAudioData.callback != null)
                {
                    if (TimeHelper.ClientFrame() > _musicAudioData.untilTime)
                    {
                        _musicAudioData.callback?.Invoke();
                        _musicAudioData.cTask?.SetResult();
                        // Clean sets audioConfig to null, which is what lets PlayEffectBase hand
                        // this slot out again.
                        _musicAudioData.Clean();
                    }
                }
            }
            foreach(var data in _effectAudioDataArray)
            {
                if (data != null)
                {
                    if (data.cTask != null || data.callback != null)
                    {
                        if (TimeHelper.ClientFrame() > data.untilTime)
                        {
                            data.callback?.Invoke();
                            data.cTask?.SetResult();
                            data.Clean();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Awaitable form: completes when the track's configured duration has passed, or earlier
        /// when another track replaces it, since InitClip completes the pending task.
        /// </summary>
        public async CTask PlayMusic(string clipName)
        {
            if (!await PlayMusicBase(clipName))
                return;
            // Set only after PlayMusicBase returns, because InitClip inside it clears cTask and
            // callback; set earlier, the task would be wiped.
            _musicAudioData.cTask = CTask.Create(true);
            _musicAudioData.Play();
            await _musicAudioData.cTask;

        }
        /// <summary>
        /// Callback form: the callback runs from Update once the duration has passed, and is
        /// dropped uncalled if another track replaces this one first.
        /// </summary>
        public async void PlayMusic(string clipName, Action callback)
        {
            if (!await PlayMusicBase(clipName))
                return;
            _musicAudioData.callback = callback;
            _musicAudioData.Play();
        }

        private async CTask<bool> PlayMusicBase(string clipName)
        {
            // Returns false with no side effects when audio is disabled or the name is unknown;
            // the callers then return without playing.
            if (!PlayerPrefsServices.sharedInstance.playerBaseData.audio)
            {
                return false;
            }
            if (!_nameToID.ContainsKey(clipName))
            {
                LogHelper.Error("音乐" + clipName + "在AudioConfig中不存在!，请检查AudioConfig配置表");
                return false;
            }
            // The music source is fetched once and reused; a new track replaces the clip on it,
            // and InitClip completes a task still pending from the previous track and drops its
            // callback.
            if (_musicAudioData == null)
            {
                AudioData musicAudioData = new AudioData();
                await musicAudioData.InitAudioSource("Music");
                // During the await another call may already have set _musicAudioData; ??= keeps
                // whichever was set first.
                _musicAudioData ??= musicAudioData;
            }
            await _musicAudioData.InitClip(ConfigComponent.Instance.Get<AudioConfig>(_nameToID[clipName]));
            return true;
        }

        /// <summary>
        /// Moves the slot's source to the given world position before playing, then waits until
        /// Update finishes the slot.
        /// </summary>
        public async CTask PlayEffect(string clipName, Vector3 position)
        {
            AudioData audioData = await PlayEffectBase(clipName);
            if (audioData == null)
            {
                return;
            }
            audioData.audioSource.transform.position = position;
            // As with music, the task is set after InitClip so that Clean inside it does not clear
            // it.
            audioData.cTask = CTask.Create(true);
            audioData.Play();
            await audioData.cTask;
        }
        public async void PlayEffect(string clipName,Action callback)
        {
            AudioData audioData = await PlayEffectBase(clipName);
            if (audioData == null)
            {
                return;
            }
            audioData.callback = callback;
            audioData.Play();
        }

        private async CTask<AudioData> PlayEffectBase(string clipName)
        {
            if (!PlayerPrefsServices.sharedInstance.playerBaseData.audio)
            {
                return null;
            }
            if (!_nameToID.ContainsKey(clipName))
            {
                LogHelper.Error("音效" + clipName + "在AudioConfig中不存在!，请检查AudioConfig配置表");
                return null;
            }
            AudioData audioData =null;
            // noFreeSlot stays true only if every slot already holds a clip.
            bool noFreeSlot = true;
            // A slot is free when its audioConfig is null and its audio source is in place. An
            // empty slot gets an audio source here and, being unconfigured, is taken at once by
            // the check below.
            for (int i = 0; i < _effectAudioDataArray.Length; i++)
            {
                // While InitAudioSource is awaited, the new slot has a null audioSource, so a
                // concurrent call passes over it in the check below.
                if (_effectAudioDataArray[i] == null)
                {
                    audioData = _effectAudioDataArray[i] = new AudioData();
                   await audioData.InitAudioSource("AudioSource");
                    noFreeSlot = false;
                }
                if (_effectAudioDataArray[i].audioConfig == null && _effectAudioDataArray[i].audioSource != null)
                {
                    audioData = _effectAudioDataArray[i];
                    await audioData.InitClip(ConfigComponent.Instance.Get<AudioConfig>(_nameToID[clipName]));
                    noFreeSlot = false;
                    break;
                }
            }
            // Example: with all ten slots holding configs, the loop ends without a break,
            // noFreeSlot stays true, and null is returned after logging.
            if (noFreeSlot)
            {
                LogHelper.Log("音效已经到达最大播放数量！,本次播放失败");
                return null;
            }
            return audioData;
        }
        

        /// <summary>
        /// Effects are always paused but music only when isPauseMusic is true, while UnPause
        /// resumes both.
        /// </summary>
        public void Pause(bool isPauseMusic = false)
        {
            if (isPauseMusic)
                _musicAudioData?.Pause();
            foreach (var data in _effectAudioDataArray)
            {
                if (data != null)
                {
                    data.Pause();
                }
            }
        }
        public void UnPause()
        {
            _musicAudioData?.UnPause();
            foreach (var data in _effectAudioDataArray)
            {
                if (data != null)
                {
                    data.UnPause();
                }
            }
        }
    }

    /// <summary>
    /// One playback slot: a pooled AudioSource plus the current clip's config, its end time, and
    /// the task or callback waiting for that end time.
    /// </summary>
    class AudioData
    {
        public AudioConfig audioConfig;
        public AudioSource audioSource;
        public long untilTime;
        public CTask cTask;
        public Action callback;
        public async CTask InitAudioSource(string name)
        {
            // Every slot fetches the same pooled AudioSource prefab; the name passed in only
            // renames the instance, which is then parented under Define.effect.
            GameObject go = await GObjectPool.Instance.FetchGObjectAsync("AudioSource", "AudioSource");
            go.name = name;
            AudioSource audioSource = go.GetComponent<AudioSource>();
            audioSource.transform.parent = Define.effect;
            this.audioSource = audioSource;
        }
        public async CTask InitClip(AudioConfig config)
        {
            // A task left from an earlier clip is completed, then cleared with its callback so
            // neither is fired for the new one.
            cTask?.SetResult();
            Clean();
            this.audioConfig = config;
            var obj = await ObjectPool.Instance.FetchObjectAsync(config.clipName, config.clipName);
            this.audioSource.clip = obj as AudioClip;
            this.audioSource.loop = config.loop;
            // Example: ClientFrame 5000 and duration 1200 give an untilTime of 6200, and Update
            // completes the slot on the first frame after that.
            this.untilTime= TimeHelper.ClientFrame() + config.duration;
        }
        public void Play()
        {
            this.audioSource?.Play();
        }
        public void Pause()
        {
            this.audioSource?.Pause();
        }
        public void UnPause()
        {
            this.audioSource?.UnPause();
        }
        /// <summary>
        /// Resets everything except audioSource and its clip, so the slot keeps its source for
        /// reuse and counts as idle.
        /// </summary>
        public void Clean()
        {
            this.untilTime = 0;
            this.cTask = null;
            this.callback = null;
            this.audioConfig = null;
        }
    }
}
