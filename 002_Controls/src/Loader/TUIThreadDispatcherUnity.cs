/*
 * Implements IUIThreadDispatcher by handing each action and its force-async flag straight to
 * TScene.Dispatch_IFN.
 */
using System;

using Common;
using Common.Protocol;

using Player;

namespace Loader
{
	public class TUIThreadDispatcherUnity : TSuper, IUIThreadDispatcher
	{
		public TUIThreadDispatcherUnity()
		{
		}
		
		public void Dispatch( bool forceAsyncIfMainThread, System.Action action)
		{
			TScene.Dispatch_IFN(forceAsyncIfMainThread,action);
		}
	}
}
