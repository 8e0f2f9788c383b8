/*
 * Shows a selection marker sprite whose image follows the selection state. The three image ids
 * given to the constructor are picked in SetSelectionState for Selected, Highlighted and
 * HighlightedInSelection; any other state sets image 0.
 */
using System;
using Client.View;
using Common.Geom;

namespace Canvas
{
	public class TLeefSelectionWithSprite : TLeefCommonWithSprite, ISetSelectionState
	{
		#region Constructor
		public TLeefSelectionWithSprite(TMobile mobile, int zIndex, int selectedImage, int highlightedImage, int highlightedInSelectionImage)
			: base(mobile, zIndex, false)
		{
			m_SelectedImage = selectedImage;
			m_HighlightedImage = highlightedImage;
			m_HighlightedInSelectionImage = highlightedInSelectionImage;
		}
		#endregion

		#region Members
		private int m_SelectedImage;
		private int m_HighlightedImage;
		private int m_HighlightedInSelectionImage;
		#endregion

		#region Method

		override public Boolean IsVisibleForPlayer()
		{
			return true;
		}

		override public bool IsVolatile
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region ISetSelectionState Members

		public void SetSelectionState(ESelectionState selectionState, bool isHackAndSlashMode)
		{
			switch (selectionState)
			{
				case ESelectionState.Selected:
					SetImage(m_SelectedImage);
					break;
				case ESelectionState.Highlighted:
					SetImage(m_HighlightedImage);
					break;
				case ESelectionState.HighlightedInSelection:
					SetImage(m_HighlightedInSelectionImage);
					break;
				default:
					SetImage(0);
					break;
			}
		}

		#endregion
	}
}
