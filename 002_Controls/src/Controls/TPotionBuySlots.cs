/*
 * Shows four potion slots in a two-by-two grid: life and mana on top, damage and armor below. Each
 * slot has the potion's image, a plus button that opens a purchase dialog, and a label with how
 * many of that potion the avatar carries. The constructor builds every child control once and
 * keeps the four labels. Each OnGUI pass counts the current bag again, writes the totals into the
 * labels and then draws the children. The avatar container is shared by the counting and by every
 * purchase dialog.
 */
using Common.Avatar;
using Common.Geom;
using Common.Protocol;
using Common.Unit;
using Controls.Avatar;
using Loader;
using Message.Unit;
using UnityEngine;

namespace Controls
{
	public class TPotionBuySlots : TControlWithControlList
    {
        Player.Avatar.TAvatarContainer m_AvatarContainer;

        public TPotionBuySlots(Rect rect, Player.Avatar.TAvatarContainer avatarContainer)
            : base(rect)
        {
			m_AvatarContainer = avatarContainer;

			// The four artifacts are fetched here only for their images; OnBuyPotion looks its
			// artifact up again by id when a button is pressed.
			TArtifact artifactLifePotion = Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact(TArtifactConst.LIFE_FLASK);
			TArtifact artifactManaPotion = Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact(TArtifactConst.MANA_FLASK);
			TArtifact artifactDamagePotion = Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact(TArtifactConst.DAMAGE_FLASK);
			TArtifact artifactArmorPotion = Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact(TArtifactConst.ARMOR_FLASK);

			// A box spanning the whole control, added before any slot control.
			AddControl (new TBox(MyRect));
			
			{
				// Quadrant layout as fractions of MyRect: x is 0 or 0.5, y is 0 or 0.52 (0.48 +
				// 0.04), and each cell is 0.5 wide and 0.48 high, leaving a 0.04 gap between the
				// two rows.
				Rect line1 = InGameGUI.THelperRect.SubRect (MyRect, 0, 0, 0.5f, 0.48f);

				Rect rect2;
				// The cell is split three ways: a square on the left for the image, a square on
				// the right of the remainder for the plus button, and the middle part (rect3)
				// where the centered count label goes.
				Rect rectImage = InGameGUI.THelperRect.SubRectSquaredLeft (line1, out rect2);
				AddControl (new TImageViewer (rectImage, artifactLifePotion.IdImageVer));

				Rect rect3;
				Rect rectButton = InGameGUI.THelperRect.SubRectSquaredRight (rect2, out rect3);
				// Each lambda captures a constant artifact id, so every button buys only its own
				// potion type.
				AddControl (new TButton (rectButton, Message.Ressource.TConst.GetSingleton().Image.Unit.LifeFlaskPlusIcon, ()=>OnBuyPotion(TArtifactConst.LIFE_FLASK)));

				// Starts empty; OnGUI fills it before the first draw.
				m_LabelLife = new TLabel (InGameGUI.THelperRect.SquareCenter(rect3), string.Empty);
				AddControl (m_LabelLife);
			}

			{
				Rect line1 = InGameGUI.THelperRect.SubRect (MyRect, 0.5f, 0, 0.5f, 0.48f);

				Rect rect2;
				Rect rectImage = InGameGUI.THelperRect.SubRectSquaredLeft (line1, out rect2);
				AddControl (new TImageViewer (rectImage, artifactManaPotion.IdImageVer));

				Rect rect3;
				Rect rectButton = InGameGUI.THelperRect.SubRectSquaredRight (rect2, out rect3);
				AddControl (new TButton (rectButton, Message.Ressource.TConst.GetSingleton().Image.Unit.ManaFlaskPlusIcon, ()=>OnBuyPotion(TArtifactConst.MANA_FLASK)));

				m_LabelMana = new TLabel (InGameGUI.THelperRect.SquareCenter(rect3), string.Empty);
				AddControl (m_LabelMana);
			}

			{
				Rect line1 = InGameGUI.THelperRect.SubRect (MyRect, 0, 0.48f + 0.04f, 0.5f, 0.48f);

				Rect rect2;
				Rect rectImage = InGameGUI.THelperRect.SubRectSquaredLeft (line1, out rect2);
				AddControl (new TImageViewer (rectImage, artifactDamagePotion.IdImageVer));

				Rect rect3;
				Rect rectButton = InGameGUI.THelperRect.SubRectSquaredRight (rect2, out rect3);
				AddControl (new TButton (rectButton, Message.Ressource.TConst.GetSingleton().Image.Unit.DamageFlaskPlusIcon, ()=>OnBuyPotion(TArtifactConst.DAMAGE_FLASK)));

				m_LabelDamage = new TLabel (InGameGUI.THelperRect.SquareCenter(rect3), string.Empty);
				AddControl (m_LabelDamage);
			}

			{
				Rect line1 = InGameGUI.THelperRect.SubRect (MyRect, 0.5f, 0.48f + 0.04f, 0.5f, 0.48f);

				Rect rect2;
				Rect rectImage = InGameGUI.THelperRect.SubRectSquaredLeft (line1, out rect2);
				AddControl (new TImageViewer (rectImage, artifactArmorPotion.IdImageVer));

				Rect rect3;
				Rect rectButton = InGameGUI.THelperRect.SubRectSquaredRight (rect2, out rect3);
				AddControl (new TButton (rectButton, Message.Ressource.TConst.GetSingleton().Image.Unit.ArmorFlaskPlusIcon, ()=>OnBuyPotion(TArtifactConst.ARMOR_FLASK)));

				m_LabelArmor = new TLabel (InGameGUI.THelperRect.SquareCenter(rect3), string.Empty);
				AddControl (m_LabelArmor);
			}
        }

		/// <summary>
		/// Opens the purchase dialog for one potion and does not keep a reference to it. The count
		/// labels change only when a later OnGUI pass reads the updated bag.
		/// </summary>
		void OnBuyPotion(int idArtifactPotion)
		{
			TArtifact artifactPotion = Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact (idArtifactPotion);

			new TBuyPotionDialog(Player.TScene.CurrentScene, m_AvatarContainer, artifactPotion);
		}

		TLabel m_LabelLife;
		TLabel m_LabelMana;
		TLabel m_LabelDamage;
		TLabel m_LabelArmor;



        /// <summary>
        /// Sums Quantity over every bag item whose artifact id matches, so separate stacks add up:
        /// life stacks of 3 and 2 show "5". Other artifacts are ignored, and an empty bag shows "0"
        /// in all four labels.
        /// </summary>
        protected override void OnGUI()
        {
            TEquipment equipment = m_AvatarContainer.Equipment;

			int nbLife=0;
			int nbMana=0;
			int nbDamage=0;
			int nbArmor=0;
            foreach (TEquipmentItem equipmentItem in equipment.CurrentBag())
            {
				if (equipmentItem.ArtifactInstance.IdArtifact==TArtifactConst.LIFE_FLASK) {
					nbLife+=equipmentItem.Quantity;
				}
				else if (equipmentItem.ArtifactInstance.IdArtifact==TArtifactConst.MANA_FLASK) {
					nbMana+=equipmentItem.Quantity;
				}
				else if (equipmentItem.ArtifactInstance.IdArtifact==TArtifactConst.DAMAGE_FLASK) {
					nbDamage+=equipmentItem.Quantity;
				}
				else if (equipmentItem.ArtifactInstance.IdArtifact==TArtifactConst.ARMOR_FLASK) {
					nbArmor+=equipmentItem.Quantity;
				}
            }

			m_LabelLife.Text = nbLife.ToString ();
			m_LabelMana.Text = nbMana.ToString ();
			m_LabelDamage.Text = nbDamage.ToString ();
			m_LabelArmor.Text = nbArmor.ToString ();

            DrawControls();
        }
    }
}
