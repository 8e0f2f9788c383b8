/*
 * Plays sounds by id from the static DicoIdToAudioClip table and tracks the items it starts in
 * m_PlayingSoundList, guarded by a lock on that list. LaunchSound refuses a clip if a non-looping
 * copy of it started less than half a second ago. Otherwise it creates a TSoundItemUnity,
 * registers it and plays it. OnUpdate runs only while a view bounding box is set; it lets each
 * item adjust to the camera and removes finished items through a second list used as scratch.
 * Static flags decide whether menu and in-game button clicks make a sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Geom;
using UnityEngine;
using Common.Unit;
using Client.View;
using Common;
using Common.Helper;
using Message.Ressource;
using Common.Protocol;
using Common.Generic;
using Player;
using Loader;

namespace Canvas
{
    public class TSoundEngineUnity : TSuper, ISoundEngine
    {
        /// <summary>
        /// Full volume, used whenever the engine is unmuted and for button click sounds.
        /// </summary>
        const double AUDIO_VOLUME = 1;
        /// <summary>
        /// Shared by all engines. LaunchButtonSound_IFN uses the music flag for menu clicks and the
        /// sound flag for in-game clicks, and each setter logs the new value.
        /// </summary>
        static bool m_IsSoundOff;
        static bool m_IsMusicOff;

        bool m_IsMuted;
        /// <summary>
        /// Stored and exposed here; TSoundItemUnity reads it as the volume of its one-shot clips.
        /// </summary>
        double m_GlobalVolume;

        TList<TSoundItem> m_PlayingSoundList;

		/// <summary>
		/// Scratch list that OnUpdate fills with finished items and empties at the end of each
		/// pass, so no new list is allocated per frame.
		/// </summary>
		TList<TSoundItem> m_PlayingSoundList2;//to avoid a loop gc

        TBoundingBox2D m_BoundingBoxView;

        public TSoundEngineUnity()
        {
            m_UIThreadDispatcher = new TUIThreadDispatcherUnity();
            m_PlayingSoundList = new TList<TSoundItem>();
            m_PlayingSoundList2 = new TList<TSoundItem>();
            // Must come after the list is created, because the setter calls SetGlobalVolume, which
            // locks and iterates m_PlayingSoundList.
            IsMuted = false;
            m_GlobalVolume = AUDIO_VOLUME;
            m_BoundingBoxView = TBoundingBox2D.CreateNull();
        }

        public static bool USE_OUTGAME_BUTTON_SOUND = true;
        /// <summary>
        /// Looked up by sound id. A missing id makes LaunchSound log and return null, and makes the
        /// button click sound skip silently.
        /// </summary>
        public static TDictionary<int, AudioClip> DicoIdToAudioClip = new TDictionary<int, AudioClip>();

        public static bool IsSoundOff { get { return m_IsSoundOff; } set { m_IsSoundOff = value; TLoaderSingleton.GetSingleton().Logger.Log(-1, () => "TSoundEngineUnity.IsSoundOff=" + m_IsSoundOff); } }
        public static bool IsMusicOff { get { return m_IsMusicOff; } set { m_IsMusicOff = value; TLoaderSingleton.GetSingleton().Logger.Log(-1, () => "TSoundEngineUnity.IsMusicOff=" + m_IsMusicOff); } }
        public double GlobalVolume
        {
            get { return m_GlobalVolume; }
        }
        public TBoundingBox2D BoundingBoxView
        {
            get { return m_BoundingBoxView; }
        }
        IUIThreadDispatcher m_UIThreadDispatcher;
        public IUIThreadDispatcher UIThreadDispatcher
        {
            get
            {
                return m_UIThreadDispatcher;
            }
        }

        public bool IsMuted
        {
            get { return m_IsMuted; }
            set
            {
                m_IsMuted = value;

                if (m_IsMuted)
                {
                    SetGlobalVolume(0);
                }
                else
                {
                    SetGlobalVolume(AUDIO_VOLUME);
                }
            }
        }
        public void SetGlobalVolume(double volume)
        {
            m_GlobalVolume = volume;

            // Every tracked item is notified. TSoundItemUnity's handler is empty, so sounds that
            // have already started keep their volume.
            lock (m_PlayingSoundList)
            {
                foreach (TSoundItem soundItem in m_PlayingSoundList)
                {
                    soundItem.OnVolumeUpdated();
                }
            }
        }

        public TSoundItem LaunchSound(int idSoundVer, double volume, TUnit unitSourceOrNull, bool isLooping)
        {
            if (DicoIdToAudioClip.ContainsKey(idSoundVer))
            {
                AudioClip clip = DicoIdToAudioClip[idSoundVer];

                //avoid sons too simultaneous
                bool sameSoundPlaying = false;
                // Half-second window. A non-looping copy of the same clip started 0.3 s ago blocks
                // this launch, while one started 0.6 s ago does not.
                DateTime limitTime = DateTime.UtcNow.AddSeconds(-0.5f);
                lock (m_PlayingSoundList)
                {
                    foreach (TSoundItem soundItem in m_PlayingSoundList)
                    {
                        // The cast relies on every listed item being a TSoundItemUnity, which
                        // holds because only LaunchSound adds to the list.
                        TSoundItemUnity soundItemUnity = soundItem as TSoundItemUnity;
                        if (!soundItemUnity.IsLooping && soundItemUnity.AudioClip == clip && soundItemUnity.StartDateTime > limitTime)
                        {
                            sameSoundPlaying = true;
                        }
                    }
                }

                if (!sameSoundPlaying)
                {
                    TSoundItemUnity soundItem = new TSoundItemUnity(this, clip, volume, isLooping, unitSourceOrNull);
                    lock (m_PlayingSoundList)
                    {
                        // Registered before Play so that OnUpdate, StopAll and RemoveLoopingSound
                        // can reach the item.
                        m_PlayingSoundList.Add(soundItem);
                    }
                    soundItem.Play();
                    return soundItem;
                }
                // Null means the launch was suppressed as a near-duplicate; callers must handle a
                // null item.
                return null;
            }
            else
            {
                TLoaderSingleton.GetSingleton().Logger.Log(-1, () => "Sound " + idSoundVer + " not launched because not loaded");
                return null;
            }
        }

        public static double WaitingTimeBeforeLaunchSameSound;

        public void RemoveLoopingSound(TSoundItem soundItem)
        {
            lock (m_PlayingSoundList)
            {
                // Stops the item only while it is still tracked, and does not remove it from the
                // list.
                if (m_PlayingSoundList.Contains(soundItem))
                {
                    soundItem.Stop();
                }
            }
        }

        public void StopAll()
        {
            TList<TSoundItem> list = new TList<TSoundItem>();
            lock (m_PlayingSoundList)
            {
                //we do it in 2 lines to avoid a lock deadlock
                list.AddRange(m_PlayingSoundList);
            }
            // Stop runs outside the lock on a snapshot, and the items stay listed afterwards;
            // non-looping ones leave the list once OnUpdate finds them finished.
            foreach (TSoundItem soundItem in list)
            {
                soundItem.Stop();
            }
        }

        public void SetBoundingBoxView(TBoundingBox2D boundingBoxView)
        {
            m_BoundingBoxView = boundingBoxView;
        }

        public void OnUpdate()
        {
            // While no view box is set, nothing is adjusted and finished items stay in the list.
            if (!m_BoundingBoxView.IsNull())
            {
                lock (m_PlayingSoundList)
                {
                    // Finished items are gathered first and removed after the scan, so removing
                    // them cannot shift indices during the loop.
                    for (int i = 0; i < m_PlayingSoundList.Count; i++)
                    {
                        var soundItem = m_PlayingSoundList[i];
                        soundItem.AdjustVolumeWithCameraPosition_IFN();
						if((soundItem as TSoundItemUnity).IsFinished())
						{
							m_PlayingSoundList2.Add(soundItem);
						}
                    }
					for (int i = 0; i < m_PlayingSoundList2.Count; i++)
                    {
						var soundItem = m_PlayingSoundList2[i];
						m_PlayingSoundList.Remove(soundItem);
                    }
					m_PlayingSoundList2.Clear();
                }
            }
        }

        public static void LaunchButtonSound_IFN()
        {
            // Having no current world scene counts as being in a menu.
            bool isMenu = TSceneWorld.CurrentSceneWorld == null;
            bool doPlaySound;
            if (isMenu)
            {
                doPlaySound = !IsMusicOff;
            }
            else
            {
                doPlaySound = !IsSoundOff;
            }

            if (doPlaySound && USE_OUTGAME_BUTTON_SOUND && DicoIdToAudioClip.ContainsKey(TConst.GetSingleton().Sound.OutGameButtonClick))
            {
                AudioClip clip = DicoIdToAudioClip[TConst.GetSingleton().Sound.OutGameButtonClick];
                // Plays at a screen-center point at depth 12 and full volume, without regard to
                // GlobalVolume or IsMuted.
                AudioSource.PlayClipAtPoint(clip, new Vector3(Screen.width / 2, Screen.height / 2, 12), (float)AUDIO_VOLUME);
            }
        }
    }
}
