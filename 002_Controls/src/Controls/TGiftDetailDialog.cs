/*
 * Shows a modal dialog describing one gift, with an optional extra line of text and a Close
 * button. Artifact gifts get an image and a localized name, filled in by OnArtifactLoaded as soon
 * as the artifact is available. Diamond gifts show their icon and amount; any other gift is read
 * as gold and shown the same way. All controls are centered at the end.
 */
using UnityEngine;
using Player;
using Loader;
using Common.World;
using Client.Loader;
using Common.Protocol;
using Message.User;
using InGameGUI;
using Message.Ressource;
using Common.Generic;
using Common.Avatar;
using Common.Geom;
using Canvas;

namespace Controls
{
	public class TGiftDetailDialog : TDialogModal, Client.Loader.IOnArtifactLoaded
	{
		private TMsgStructUserGift m_MsgStructUserGift;
		private TImageViewer m_ImageViewer;
		private TLabel m_Label;

		public TGiftDetailDialog (TScene scene, TMsgStructUserGift msgStructUserGift, string additionalTextOrNull) : base(scene)
		{
			if (additionalTextOrNull != null)
			{
				AddControl (new TLabel (THelperRect.CreateRect (0.40f, 0.10f, 0.30f, 0.20f), additionalTextOrNull));
			}

			m_MsgStructUserGift = msgStructUserGift;

			if (m_MsgStructUserGift is TMsgStructUserGiftArtifact)
			{
				Rect rectText;
				// The square on the right holds the image; the remaining part, returned in
				// rectText, holds the artifact name.
				m_ImageViewer = new TImageViewer (THelperRect.SubRectSquaredRight (THelperRect.CreateRect (0.40f, 0.35f, 0.30f, 0.10f), out rectText), TImageConst.Transparent);
				AddControl (m_ImageViewer);
				m_Label = new TLabel (rectText, string.Empty);
				AddControl (m_Label);

				// Compute Artifact Image:
				TArtifact artifact = TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact_IFP ((m_MsgStructUserGift as TMsgStructUserGiftArtifact).Artifact, this);
				if (artifact != null)
				{
					OnArtifactLoaded (artifact.Id); // To launch the event manually! => to compute text and IdImageVer
				}
			}
			else if (m_MsgStructUserGift is TMsgStructUserGiftDiamond)
			{
				Rect rectText;
				// Here rectText is not used: the price widget below gets the whole row.
				AddControl (new TImageViewer (THelperRect.SubRectSquaredLeft (THelperRect.CreateRect (0.40f, 0.35f, 0.30f, 0.10f), out rectText), m_MsgStructUserGift.Icon));
				AddControl (new TTextAndPrice (THelperRect.CreateRect (0.40f, 0.35f, 0.30f, 0.10f), null, (m_MsgStructUserGift as TMsgStructUserGiftDiamond).Amount, true, false));
			}
			else
			{
				Rect rectText;
				AddControl (new TImageViewer (THelperRect.SubRectSquaredLeft (THelperRect.CreateRect (0.40f, 0.35f, 0.30f, 0.10f), out rectText), m_MsgStructUserGift.Icon));
				AddControl (new TTextAndPrice (THelperRect.CreateRect (0.40f, 0.35f, 0.30f, 0.10f), null, (m_MsgStructUserGift as TMsgStructUserGiftGold).Amount, false, false));
			}

			AddControl (new TLabel (THelperRect.CreateRect (0.30f, 0.55f, 0.50f, 0.10f), string.Empty));

			AddControl (new TButton (THelperRect.CreateButtonRect (THelperRect.CreateRect (0.40f, 0.55f, 0.30f, 0.10f)), TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Close"), Close));

			// Centers every control added above inside the modal.
			Modal.CenterAllControl (true);
		}

		/// <summary>
		/// Fetches the artifact again by id to set the image and localized name; it relies on
		/// m_ImageViewer and m_Label, which only the artifact branch creates.
		/// </summary>
		public void OnArtifactLoaded (int idArtifact)
		{
			TArtifact artifact = TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact_IFP (idArtifact, this);

			m_ImageViewer.IdImageVer = artifact.IdImageVer;
			m_Label.Text = TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (artifact.IdI18NKey);
		}
	}
}
