/*
 * Sound cache entry that adds to the base entry, built from an optional Uri, a Unity AudioClip
 * that stays null until Init supplies it.
 */
using Message.Sound;

using Common;
using Common.CommandBase;
using Common.Generic;

using Player;

using Client.Loader;


using UnityEngine;

namespace Loader
{
	public class TSoundCacheElementUnity : TSoundCacheElement
	{
		private AudioClip m_AudioClip;
		
		public TSoundCacheElementUnity() : base(null)
		{
		}
		
		public TSoundCacheElementUnity( System.Uri uri) : base(uri)
		{
		}
		
		public AudioClip AudioClip
		{
			get { return m_AudioClip;}
		}
		
		public void Init(AudioClip audioClip)
		{
			m_AudioClip = audioClip;
		}
	}
}
