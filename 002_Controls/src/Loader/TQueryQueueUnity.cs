/*
 * Posts protocol packets over HTTP with Unity's WWW and tracks each request by its packet cookie.
 * OnUpdate is polled repeatedly and handles at most one request per call. A finished request is
 * removed and its UTF-8 body passed to ReceiveResponse. A failed one is resent with its attempt
 * count raised, and once that count reaches 5 every request is dropped, the queue shut down and a
 * no-connection scene pushed.
 */
using System;

using Common.Generic;

using Client.Protocol;

using UnityEngine;

namespace Loader
{
	public class TQueryQueueUnity : TQueryQueue
	{
			private TDictionary<int,TQuerySent> m_DicoQuerySent;
		
		public TQueryQueueUnity() : base()
		{
			m_DicoQuerySent = new TDictionary<int, TQuerySent>();
		}
			
		override protected TQuerySent CreateWebQuery( int paquetCookie, int nbAttempt, Uri uri)
		{
				int subLen = -1;
				// subLen tells how much of the returned buffer is the packet, so only that part is
				// copied and posted.
				byte[] paquet = GetPaquetToSend( paquetCookie, out subLen);
				byte[] bytes = new byte[subLen];
				Array.Copy(paquet,bytes,subLen);
				
			WWW www = new WWW(uri.AbsoluteUri, bytes);
				TQuerySent retSent = new TQuerySent(
				www,
				paquetCookie);
				retSent.NbAttempt = nbAttempt;
				// Keyed by cookie, so a retry overwrites the failed entry instead of adding a
				// second one.
				m_DicoQuerySent[paquetCookie] = retSent;
			return retSent;
			 
		}
			
		public void OnUpdate()
		{
				if ( m_DicoQuerySent.Count > 0)
				{
					foreach(int cookie in m_DicoQuerySent.Keys )
					{
						TQuerySent querySent = m_DicoQuerySent[cookie];
						WWW www = querySent.HttpWebRequest as WWW;
						if ( www.error != null)
						{
							   if (querySent.NbAttempt >= 5)
							     {
								   Logger.Log(-1,()=>{return "NO CONNECTION";});
								   m_DicoQuerySent.Clear();
								   Shutdown();
									
								   Player.TScene.PushScene(new OutGameGUI.TSceneNoConnection(www.error,TLoaderSingleton.GetSingleton().IsReady));
							
								   break;
								}
								else
								{
									Logger.Log(-1,()=>{return "error: " + www.error + " retry attempt "+querySent.NbAttempt + " cookie="+ cookie;});
								 	CreateWebQuery( querySent.Cookie, querySent.NbAttempt+1, new Uri(www.url) );
									break;
								}
						}
						
						// Reached only when error is null, since the error branch always breaks
						// out of the loop.
						if ( www.isDone )
						{
						 	m_DicoQuerySent.Remove(cookie);
							
							string reponse = System.Text.Encoding.UTF8.GetString(www.bytes, 0, www.bytes.Length);
							ReceiveResponse( reponse, querySent);
							break;
						}
						
						
						
					}

				}
		}
	}
}
