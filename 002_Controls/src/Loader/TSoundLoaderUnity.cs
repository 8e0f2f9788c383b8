using System;

using Common;
using Common.Generic;

using Message.Sound;

using Client.Loader;
using UnityEngine;

using Player.Loader;

namespace Loader
{
	public class TSoundLoaderUnity : TSoundLoader<Uri,TSoundCacheElementUnity>
	{
		
		/// <summary>
		/// A null value means the URI is queued but its download has not started yet.
		/// </summary>
		private TDictionary<Uri,WWW>	m_DicoUriToWWW;
		
		public TSoundLoaderUnity() : base()
		{
			m_DicoUriToWWW 		= new TDictionary<Uri, WWW>();
		}
		
		override public bool DoNotUse
		{
			get
			{
				return true;
			}
		}
		
		override protected TSoundCacheElementUnity SendQueryAndCreateSound(int idSoundVer)
		{
			return null;
		}
		
		private Uri SendQuery(int idSoundVer )
		{
			
			string url = TLoaderSingleton.BASE_URL + "/sound" + idSoundVer + ".ogg";
			Logger.Log(-1,()=>{return "download " + url;});
			
			Uri uri = new Uri(url, UriKind.Absolute);
			// Queues the URI without starting the download. OnUpdate starts downloads one at a
			// time.
			m_DicoUriToWWW[uri] = null;
			return uri;
		}
		
		/// <summary>
		/// Finishes, or drops if it failed, at most one completed download per call. It starts a
		/// new download only when nothing completed and fewer than 2 downloads are running, so no
		/// more than 2 run at once.
		/// </summary>
		internal void OnUpdate()
		{
				Uri toRemove = null;
				int countWWWInProgress = 0;
				int countWWWNull = 0;
					if ( m_DicoUriToWWW.Count > 0)
				{
					foreach(Uri uri in m_DicoUriToWWW.Keys )
					{
						WWW www = m_DicoUriToWWW[uri];
						if ( www != null)
						{
							countWWWInProgress++;
							if ( www.error == null)
							{
								if ( www.isDone)
								{
									// Removed after the loop, because the dictionary cannot change
									// during the enumeration.
									toRemove = uri;
									lock (m_CriticalSection)
									{
										int foundId = FindId(uri);
										// A negative id means no pending sound maps to this URI.
										// The download is then dropped without registering
										// anything.
										if ( foundId >= 0)
										{
											Logger.Log(-1, ()=>{return "LOADED sound " + foundId;});
											
											TMsgSound msgSound = new TMsgSound();
											msgSound.IsMP3 = false;
											msgSound.BinaryData = null;
											TSoundCacheElementUnity soundNotFinished = RegisterSound(foundId,msgSound);
											
											
											
											soundNotFinished.Init(www.GetAudioClip(false,true,AudioType.MPEG));
										}
									}

									break;
								}
							}
							else
							{
								// A failed download is removed without being retried, so it no
								// longer counts as running.
								toRemove = uri;
								break;
							}
						}
						else
						{
							countWWWNull++;
						}
					}

				}
				
				if ( toRemove != null)
				{
					m_DicoUriToWWW.Remove(toRemove);
				}
				else
				if ( countWWWNull > 0 && countWWWInProgress < 2)
				{
					foreach(Uri uri in m_DicoUriToWWW.Keys )
					{
						WWW www = m_DicoUriToWWW[uri];
						if ( www == null)
						{
							www = new WWW(uri.AbsoluteUri);
							m_DicoUriToWWW[uri] = www;
							break;
						
						}
					}
				}
		}
	}
}
