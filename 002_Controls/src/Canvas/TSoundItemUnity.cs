/*
 * Represents one sound started by TSoundEngineUnity. A looping sound gets its own hidden
 * GameObject with a looping AudioSource, and Stop destroys that object. A one-shot sound is fired
 * through PlayClipAtPoint at the engine's global volume. It is tracked only by a fixed 15-second
 * deadline that IsFinished checks.
 */
using System;
using Common;
using Common.Geom;
using UnityEngine;
using Common.Unit;
using Client.View;
using Loader;

namespace Canvas
{
    public class TSoundItemUnity : TSoundItem
    {
        public readonly AudioClip AudioClip;
		DateTime m_EndDateTime;
        public DateTime StartDateTime;
        GameObject m_GameObject;
		float m_Volume;

        public TSoundItemUnity(TSoundEngineUnity soundEngine, AudioClip audioClip, double volume, bool isLooping, TUnit unitSourceOrNull)
            : base(soundEngine, volume, isLooping, unitSourceOrNull)
        {
            AudioClip = audioClip;
            StartDateTime=DateTime.UtcNow;
			// Fixed lifetime regardless of clip length; the engine drops a non-looping item from
			// its list once this time has passed.
			m_EndDateTime = StartDateTime.AddSeconds(15);
			m_Volume=(float)volume;;
        }

        protected TSoundEngineUnity SoundEngineUnity { get { return SoundEngine as TSoundEngineUnity; } }

        public void Play()
        {
            // While AudioListener.pause is set, only looping sounds are started.
            if (IsLooping || !AudioListener.pause)
            {
                if (IsLooping)
                {
                    m_GameObject = new GameObject("LoopingSound");
                    TSuper.IncHeapCounter(m_GameObject);
                    m_GameObject.transform.position = new Vector3(200, 200, 0);
                    m_GameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.DontSave | HideFlags.NotEditable;

                    AudioSource audioSource = m_GameObject.AddComponent<AudioSource>();
                    audioSource.volume = m_Volume;
                    // A minimum distance of 100000 keeps the listener inside the full-volume
                    // range, so the source's position has no audible effect.
                    audioSource.minDistance = 100000;
                    audioSource.maxDistance = 1000000;
                    audioSource.clip = AudioClip;
                    audioSource.loop = true;
                    audioSource.Play();
                }
                else
                {
                    AudioSource.PlayClipAtPoint(AudioClip, new Vector3(Screen.width / 2, Screen.height / 2, 12), (float)SoundEngine.GlobalVolume);
                }
            }
        }

        public override void OnVolumeUpdated()
        {
        }
        public override void Stop()
        {
            // Only looping items own a GameObject, so Stop does nothing for one-shot clips, which
            // play to their end.
            if(m_GameObject!=null)
            {
                GameObject.Destroy(m_GameObject);
                TSuper.DecHeapCounter(typeof(GameObject));
                m_GameObject=null;
            }
        }

		public bool IsFinished()
		{
			return !IsLooping && DateTime.UtcNow > m_EndDateTime;
		}
    }
}
