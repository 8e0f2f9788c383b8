/*
 * Draws one dealer offer of a random artifact as a boxed row. The offer icon sits on the left,
 * followed by a title and the epic, rare and uncommon chances with their rarity icons. The row
 * also shows the remaining common chance and a gold price scaled to the avatar's level.
 */
using Common.ODX;
using Common;
using Common.World;
using Controls;
using Message.Avatar;
using Message.Ressource;
using Message.User;
using Player.Helper;
using Player;
using UnityEngine;
using Loader;
using Common.Protocol;
using InGameGUI;
using Player.Avatar;

namespace Controls
{
    public class TDealerRandomLine : TControl
	{
		private TAvatarContainer m_AvatarContainer;

		/// <summary>
		/// Offer data this row draws; readable from outside the control.
		/// </summary>
		public readonly TMsgStructDealerRandom MsgStructDealerRandom;

		public TDealerRandomLine (UnityEngine.Rect rect, TAvatarContainer avatarContainer, TMsgStructDealerRandom msgStructDealerRandom)
			:base(rect)
		{
			m_AvatarContainer = avatarContainer;
			MsgStructDealerRandom = msgStructDealerRandom;
		}

		protected override void OnGUI ()
		{
			THelperGUI.Box (MyRect);

			// Content sits 7 units inside the box border; the square returned by
			// SubRectSquaredLeft holds the offer icon, and insideLeftRect receives the area used
			// by the texts.
			Rect insideRect = THelperRect.Grow (MyRect, -7);

			Rect insideLeftRect;

			THelperGUI.Image (THelperRect.SubRectSquaredLeft (insideRect, out insideLeftRect), MsgStructDealerRandom.Icon);
			THelperGUI.Label (THelperRect.SubRect (insideLeftRect, 0, 0, 0.6f, 0.4f), TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Random Artifact"));
			THelperGUI.Label (THelperRect.SubRect (insideLeftRect, 0.1f, 0.4f, 0.5f, 0.15f), TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "{0}% Epic", MsgStructDealerRandom.PercentEpic), "LeftAlignedText");
			THelperGUI.Label (THelperRect.SubRect (insideLeftRect, 0.1f, 0.55f, 0.5f, 0.15f), TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "{0}% Rare", MsgStructDealerRandom.PercentRare), "LeftAlignedText");
			THelperGUI.Label (THelperRect.SubRect (insideLeftRect, 0.1f, 0.7f, 0.5f, 0.15f), TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "{0}% Uncommon", MsgStructDealerRandom.PercentUncommon), "LeftAlignedText");
			// Common is whatever the other three leave out of 100, e.g. 5 epic, 15 rare and 30
			// uncommon give 50 common.
			THelperGUI.Label (THelperRect.SubRect (insideLeftRect, 0.1f, 0.85f, 0.5f, 0.15f), TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "{0}% Common", 100 - (MsgStructDealerRandom.PercentEpic + MsgStructDealerRandom.PercentRare + MsgStructDealerRandom.PercentUncommon)), "LeftAlignedText");

			Rect insideRightRect;
			// Each rarity icon fills a narrow strip left of its percentage label at heights 0.4,
			// 0.55 and 0.7; the common line has no icon.
			THelperGUI.Image (THelperRect.SubRectSquaredRight (THelperRect.SubRect (insideLeftRect, 0, 0.4f, 0.1f, 0.15f), out insideRightRect), TConst.GetSingleton ().Image.OutGameGUI.ArtifactEpic);
			THelperGUI.Image (THelperRect.SubRectSquaredRight (THelperRect.SubRect (insideLeftRect, 0, 0.55f, 0.1f, 0.15f), out insideRightRect), TConst.GetSingleton ().Image.OutGameGUI.ArtifactRare);
			THelperGUI.Image (THelperRect.SubRectSquaredRight (THelperRect.SubRect (insideLeftRect, 0, 0.7f, 0.1f, 0.15f), out insideRightRect), TConst.GetSingleton ().Image.OutGameGUI.ArtifactUnCommon);

			// Price is scaled by the echelon derived from the avatar's level and drawn as gold,
			// since the diamond flag is false.
			int echelon = THelperArtifact.LevelToEchelon (m_AvatarContainer.Level);

			TTextAndPrice.Draw (THelperRect.SubRect (insideLeftRect, 0.6f, 0, .4f, .5f), null, THelperArtifact.MultiplyPriceWithEchelon (MsgStructDealerRandom.Price, echelon), false);
		}
	}
}
