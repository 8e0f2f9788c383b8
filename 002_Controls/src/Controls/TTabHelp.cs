/*
 * Abstract help tab; each subclass supplies its content through Fill.
 */
using Common.Interface;
using Message.Ressource;
using UnityEngine;

namespace Controls
{
	public abstract class TTabHelp : TTab
    {
		public TTabHelp (Rect rect) : base (rect)
		{
		}

		public abstract void Fill();
	}
}
