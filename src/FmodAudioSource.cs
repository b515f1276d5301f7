/*
 * Wraps one FMOD Studio event. Init looks up the event description, maps game-controlled parameter
 * names to indices, and records whether the event is 3D and one-shot. A non-oneshot source keeps
 * one instance that Play starts and Stop stops, while a one-shot source makes a fresh instance for
 * each play, starts it and releases it at once. Pausable instances are kept in static lists that
 * SetPause walks and UpdateOneshotList prunes. PreparePlay with a using block lets parameters be
 * set on the new instance before it starts.
 */
using System;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using CydaLin;

namespace Z
{
    public class FmodAudioSource : ScriptableComponentWithEditor
    {
        /// <summary>
        /// One PrepareSound serves every source, and Dispose acts on whichever source last called
        /// PreparePlay, so only one preparation can be pending at a time.
        /// </summary>
        private static PrepareSound _prepareSound = new PrepareSound();  // PrepareSound 类创建的实例 _prepareSound
        private static FmodAudioSource _prepareSource;
        /// <summary>
        /// Hold instances from pausable sources only, one list for one-shots and one for long-lived
        /// instances.
        /// </summary>
        private static List<EventInstance> _oneshotList = new List<EventInstance>(64);
        private static List<EventInstance> _normalList = new List<EventInstance>(64);

        [SerializeField]
        private bool _canPause = true;
        [SerializeField]
        [EventRef]
        private string _eventPath;
        /// <summary>
        /// Keeps a playing 3D instance following this transform each physics step; Init clears it
        /// for 2D events.
        /// </summary>
        [SerializeField]
        private bool _isDynamic;

        private EventDescription _eventDescription;
        private bool _is3D;
        private bool _isOneshot;
        private Dictionary<string, int> _paramsNameToIndex;
        private EventInstance _eventInstance;
        /// <summary>
        /// Only tracked for non-oneshot sources.
        /// </summary>
        private bool _isPlaying;

        private void Awake()
        {
            // Skipped when no path is set yet, leaving setup to Init(eventPath, isDynamic).
            if (!string.IsNullOrEmpty(_eventPath) && _eventDescription == null)
            {
                Init();
            }
        }

        public void Init(string eventPath, bool isDynamic)
        {
            _eventPath = eventPath;
            _isDynamic = isDynamic;
            Init();
        }

        private void Init()
        {
            _eventDescription = RuntimeManager.GetEventDescription(_eventPath);

            int length = 0;
            // Only game-controlled parameters are mapped; a failed count leaves the map unset.
            if (SoundUtils.CheckError(_eventDescription.getParameterCount(out length)) == FMOD.RESULT.OK) // 初始判断，获取到的参数个数
            {
                _paramsNameToIndex = new Dictionary<string, int>(length);  // 参数名字对应参数索引
                for (int i = 0; i < length; i++)
                {
                    PARAMETER_DESCRIPTION description;
                    if (SoundUtils.CheckError(_eventDescription.getParameterByIndex(i, out description)) == FMOD.RESULT.OK &&
                        description.type == PARAMETER_TYPE.GAME_CONTROLLED)
                    {
                        _paramsNameToIndex.Add(description.name, description.index);
                    }
                }
            }
            _eventDescription.is3D(out _is3D); // 判断是否能被 3D 化处理
            _eventDescription.isOneshot(out _isOneshot); // 判断是否为一次性的
            // A 2D event never follows the transform, so FixedUpdate turns itself off.
            if (!_is3D) _isDynamic = false;
            // Non-oneshot events get their single instance now; one-shots create one per play.
            if (!_isOneshot) CreateEventInstance();
        }

        

        private void OnDestroy()
        {
            if (!_isOneshot)
            {
                // Removed from the pause list before release, so SetPause never reaches a released
                // instance.
                _normalList.Remove(_eventInstance);
                _eventInstance.stop(STOP_MODE.IMMEDIATE);
                _eventInstance.release();
                _eventInstance = null;
            }
        }

        // before play一定要先切参数
        public void SetParameter(string name, float value)
        {
            // The name must be a game-controlled parameter mapped in Init; on a one-shot source
            // the instance exists only between PreparePlay and the end of its using block.
            _eventInstance.setParameterValueByIndex(_paramsNameToIndex[name], value);
        }

        /// <summary>
        /// 设置参数并且播放
        /// </summary>
        public void SetParameterAndPlay(string name, float value)
        {
            // A one-shot gets a new instance positioned at this transform, takes the parameter,
            // starts and is released, so FMOD frees it when it finishes.
            if (_isOneshot)
            {
                CreateEventInstance();
                if (_is3D)
                {
                    _eventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
                }
                SetParameter(name, value);
                _eventInstance.start();
                _eventInstance.release();
                _eventInstance = null;
            }
            else
            {
                // On a long-lived instance the parameter applies to the running sound, and
                // playback starts only if it is stopped.
                SetParameter(name, value);
                if (!_isPlaying)
                {
                    Play();
                }
            }
        }

        /// <summary>
        /// Creates and positions a one-shot instance without starting it; the returned object
        /// starts it on Dispose, or calls Play for a non-oneshot source. Typical use: using
        /// (source.PreparePlay()) { source.SetParameter("name", 1); }.
        /// </summary>
        public PrepareSound PreparePlay()
        {
            if (_isOneshot)
            {
                CreateEventInstance();        // 创建事件
                if (_is3D)
                {
                    _eventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(transform)); // 设置事件的3D属性
                }
            }
            _prepareSource = this;
            return _prepareSound;  // using PrepareSound  自动调用 Dispose() 执行，return 一个 _prepareSound
        }

        public void Play()
        {
            if (_isOneshot)
            {
                CreateEventInstance();
                if (_is3D)
                {
                    _eventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
                }
                _eventInstance.start();
                _eventInstance.release();
                _eventInstance = null;
            }
            else if (!_isPlaying)
            {
                if (_is3D)
                {
                    _eventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
                    // For 3D sources the component is enabled only when dynamic, so FixedUpdate
                    // keeps positioning only those; a 2D source disables itself on its next step.
                    enabled = _isDynamic;
                }
                _eventInstance.start();// 开启这个事件
                _isPlaying = true;  // 更改 播放属性 为 true！
            }
        }

        public void Stop()
        {
            // Only long-lived instances are stopped, and at once; the instance is kept for the
            // next Play.
            if (_isPlaying && !_isOneshot)
            {
                _eventInstance.stop(STOP_MODE.IMMEDIATE);
                enabled = false;
                _isPlaying = false; // 更改 播放属性 为 false！
            }
        }

        private void CreateEventInstance()
        {
            // Overwrites the current instance handle; a pausable instance is also added to the
            // matching static list.
            _eventDescription.createInstance(out _eventInstance);
            if (_canPause)  // 如果可以被暂停现
            {
                if (_isOneshot)
                {
                    _oneshotList.Add(_eventInstance); // _oneshotList 加载一个事件到自己list中
                }
                else
                {
                    _normalList.Add(_eventInstance); // _normalList 加载一个事件到自己list中
                }
            }
        }

        /// <summary>
        /// 移除已停止的一次性事件
        /// </summary>
        internal static void UpdateOneshotList()
        {
            // i holds the remaining count and j the index; after a removal both drop by one, so
            // the element that slid into slot j is checked next. For [stopped A, playing B], A is
            // removed, then B is checked at index 0 and kept.
            for (int i = _oneshotList.Count, j = 0; j < i; j++)
            {
                EventInstance eventInstance = _oneshotList[j];
                if (eventInstance != null)
                {
                    PLAYBACK_STATE playbackState;
                    eventInstance.getPlaybackState(out playbackState);
                    if (playbackState != PLAYBACK_STATE.STOPPED) continue;
                }
                _oneshotList.RemoveAt(j--);
                i--;
            }
        }

        /// <summary> 暂停 </summary>
        public static void SetPause(bool pause)
        {
            // Pauses or resumes every listed instance, one-shot and long-lived alike; sources with
            // _canPause false are never listed and play on.
            foreach (EventInstance eventInstance in _oneshotList)
            {
                if (eventInstance != null)
                {
                    eventInstance.setPaused(pause);  // 设置暂停 或者 不暂停  设置为 pause 那么所有内容都是暂停的
                }
            }
            foreach (EventInstance eventInstance in _normalList)
            {
                if (eventInstance != null)
                {
                    eventInstance.setPaused(pause);
                }
            }
        }

        public void TriggerCue()
        {
            // Uses the current instance, which only a non-oneshot source keeps after playing.
            _eventInstance.triggerCue();
        }

        private void FixedUpdate()
        {
            // Follows the transform each physics step while a dynamic 3D source plays; otherwise
            // the component disables itself so this stops running.
            if (_is3D && _isDynamic)
            {
                _eventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
            }
            else
            {
                enabled = false;
            }
        }

        public class PrepareSound : IDisposable
        {
            void IDisposable.Dispose()
            {
                // Starts and releases the instance prepared by PreparePlay, or plays a long-lived
                // source the normal way.
                if (_prepareSource._isOneshot) // IDisposable 播放完毕声音后自动释放
                {
                    _prepareSource._eventInstance.start();
                    _prepareSource._eventInstance.release();
                    _prepareSource._eventInstance = null;
                }
                else
                {
                    _prepareSource.Play();
                }
            }
        }
    }
}
