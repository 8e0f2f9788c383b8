/*
 * Shows a text label for a mobile through the in-game GUI rather than through a sprite. Setting
 * IsVisible to true adds the leaf to TInGameGUI.ListToDisplay, and OnUpdateGUI then creates a
 * TGUIText once a text is set and moves it on later calls. Setting IsVisible to false, or Remove,
 * kills the GUI text and removes the leaf from the list. SetText stores text and color and pushes
 * them to the GUI text if it exists; otherwise they apply when it is created.
 */
using System;
using System.Collections.Generic;
using Client.View;
using Common.Geom;
using UnityEngine;
using Common;
using Common.Base;
using InGameGUI;

namespace Canvas
{
	public class TLeefTextUnity : TLeefCommonWithElementStd<TSuper>, IUnitySprite, IOnUpdateGUI
	{
		#region Members
		private string m_Text;
		private TColor m_Color;

		private TGUIText m_GUIText;

		private bool m_IsVisible;
		#endregion

		#region Constructor
		public TLeefTextUnity(TMobile mobile, int zIndex)
			: base(mobile, new TSuper(), zIndex)
		{
			
		}
		#endregion

		#region Method
		public override void Remove()
		{
			base.Remove();

			if (m_GUIText != null)
			{
				m_GUIText.Kill();
				m_GUIText = null;
			}

			TInGameGUI.ListToDisplay.Remove(this);
		}

		public override void Render()
		{
		}

		public override void SetElementCenter(object frameworkElement, TVector2D_F positionProjected, TVector2D_F sizeProjected)
		{
		}

		public override void SetElementRotate(object frameworkElement, float angle, bool horizontalSymetry, bool verticalSymetry, TVector2D_F sizeProjected)
		{
		}

		public override void SetElementSize(object frameworkElement, TVector2D_F sizeProjected)
		{
		}

		public override void SetElementZIndex(object frameworkElement, int zIndex)
		{
		}

		public override Boolean IsVisibleForPlayer()
		{
			return CommonIsVisibleForPlayer();
		}

		public override bool IsVolatile
		{
			get
			{
				return false;
			}
		}

		public override void SetText(string text, TColor color)
		{
			m_Text = text;
			m_Color = color;

			if (m_GUIText != null)
			{
				m_GUIText.SetText(m_Text);
				m_GUIText.SetColor(m_Color);
			}
		}
		#endregion

		#region IUnitySprite Members
		public bool IsVisible
		{
			get
			{
				return m_IsVisible;
			}
			set
			{
				// Adds to the display list only on a false-to-true change, so repeated true
				// assignments add no duplicates.
				if (!m_IsVisible && value)
				{   // Activate
					TInGameGUI.ListToDisplay.Add(this);
				}
				m_IsVisible = value;

				if (!m_IsVisible)
				{   // Destroy
					if (m_GUIText != null)
					{
						m_GUIText.Kill();
						m_GUIText = null;
					}

					TInGameGUI.ListToDisplay.Remove(this);
				}
			}
		}
		#endregion

		#region IOnUpdateGUI Members
		public void OnUpdateGUI(TGUIManager guiManager)
		{
			if (m_Text != null)
			{
				// A 200x200 rectangle centred on the projected position and shifted down by the
				// top bar; with screen height 1000, ProportionTopBar 0.1 and position (400,300) it
				// starts at (300,300).
				Rect rect = new Rect(PositionProjected.X - 100, Screen.height * TCanvasUnity.ProportionTopBar + PositionProjected.Y - 100, 200, 200);
				if (m_GUIText == null)
				{
					m_GUIText = new TGUIText(guiManager, rect, 1, m_Text, false);

					m_GUIText.SetCanClickUnder();

					m_GUIText.SetColor(m_Color);
				}
				else
				{
					m_GUIText.SetRect(rect);
				}
			}
		}
		#endregion
	}
}
