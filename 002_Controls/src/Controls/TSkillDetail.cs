/*
 * Detail panel for one level of one skill type. It shows a 1-based "Level N" label, the level's
 * name, a square picture on the left and the description and doc text on the right. The picture is
 * built from image viewers stacked on the same rect: the campaign background for this level if
 * there is one, the level icon, and the target-type icon when the level is a skill. The
 * constructor only stores its arguments; controls exist only after the owner calls Init. OnGUI
 * just draws them.
 */
using Common.Avatar;
using Common.Unit;
using Common.Geom;

using UnityEngine;

using Loader;
using Message.Ressource;
using Message.Unit;
using Player;

namespace Controls
{
	public class TSkillDetail : TControlWithControlList
    {
		TBonusAndSkillType m_BonusAndSkillType;
		int m_SkillLevel;
		

		public TSkillDetail (Rect rect, TBonusAndSkillType bonusAndSkillType, int skillLevel) : base (rect)
		{
			m_BonusAndSkillType=bonusAndSkillType;
			m_SkillLevel=skillLevel;
		}

		public void Init() {
			// m_SkillLevel indexes LevelList directly, so it must be a valid index into that list.
			TBonusOrSkill bonusOrSkill = m_BonusAndSkillType.LevelList[m_SkillLevel];

			// Shown as index plus one: index 0 reads "Level 1".
			AddControl (new TLabel (InGameGUI.THelperRect.SubRect (MyRect, 0, 0, 0.3f, 0.15f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue (true, "Level {0}", m_SkillLevel+1)));
			AddControl (new TLabel (InGameGUI.THelperRect.SubRect (MyRect, 0.4f, 0, 0.6f, 0.15f), bonusOrSkill.GetName (Loader.TLoaderSingleton.GetSingleton().RessourceLoader, true),"CursedText"));

			Rect rectImage = InGameGUI.THelperRect.SubRect (MyRect, 0, 0.15f, 1, 0.85f);
			Rect rectDescll;
			Rect rect = InGameGUI.THelperRect.SubRectSquaredLeft (rectImage, out rectDescll);

			// The background is added only when the campaign list has an entry at this index; the
			// icons below are added to the same rect either way.
			if (Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels != null
				&& Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels.Count > m_SkillLevel) {
				int image = Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels [m_SkillLevel].Image;
				AddControl (new TImageViewer (rect, image));
			}
			AddControl (new TImageViewer (rect, bonusOrSkill.Icon));

			if (bonusOrSkill.GetSkill () != null) {
				AddControl (new TImageViewer (rect, bonusOrSkill.GetSkill ().TargetType.Icon()));
			}

			Common.Interface.TInterfaceBuilder ib_Doc = bonusOrSkill.GetDoc (Loader.TLoaderSingleton.GetSingleton().RessourceLoader, true);
			Common.Interface.TInterfaceBuilder ib_Desc = bonusOrSkill.GetDescription (Loader.TLoaderSingleton.GetSingleton().RessourceLoader);
			// With both texts, the description takes the band from 0.1 to 0.3 and the doc takes
			// 0.3 to 1.0. With only one of them, it takes the 0.3 to 1.0 band. With neither, no
			// text is added.
			if (ib_Desc != null) {
				if (ib_Doc != null) {
					ConcreteInterfaceBuilder.TConcreteInterfaceBuilder builder_Desc = ib_Desc.CreateConcreteInterfaceBuilder<ConcreteInterfaceBuilder.TConcreteInterfaceBuilder> ();
					AddControl (new TConcreteInterfaceBuilderViewer (InGameGUI.THelperRect.SubRect (rectDescll, 0, 0.1f, 1, 0.2f), builder_Desc, ib_Desc, 3));
					ConcreteInterfaceBuilder.TConcreteInterfaceBuilder builder_Doc = ib_Doc.CreateConcreteInterfaceBuilder<ConcreteInterfaceBuilder.TConcreteInterfaceBuilder> ();
					AddControl (new TConcreteInterfaceBuilderViewer (InGameGUI.THelperRect.SubRect (rectDescll, 0, 0.3f, 1, 0.7f), builder_Doc, ib_Doc, 3,false));
				} else {
					ConcreteInterfaceBuilder.TConcreteInterfaceBuilder builder_Desc = ib_Desc.CreateConcreteInterfaceBuilder<ConcreteInterfaceBuilder.TConcreteInterfaceBuilder> ();
					AddControl (new TConcreteInterfaceBuilderViewer (InGameGUI.THelperRect.SubRect (rectDescll, 0, 0.3f, 1, 0.7f), builder_Desc, ib_Desc, 3));
				}
			} else if (ib_Doc != null) {
				ConcreteInterfaceBuilder.TConcreteInterfaceBuilder builder_Doc = ib_Doc.CreateConcreteInterfaceBuilder<ConcreteInterfaceBuilder.TConcreteInterfaceBuilder> ();
				AddControl (new TConcreteInterfaceBuilderViewer (InGameGUI.THelperRect.SubRect (rectDescll, 0, 0.3f, 1, 0.7f), builder_Doc, ib_Doc, 3,false));
			}
		}

		protected override void OnGUI ()
		{
			DrawControls ();
		}
    }
}
