/*
 * Draws the avatar's skill tree as a grid with one column for each skill type across all
 * categories and one row for each level. The grid has as many rows as the longest level list. The
 * categories come from the avatar's unit type. The player's level in each type comes from the
 * SkillList of the given characteristics. Levels not yet owned are grayed. When enabled, the next
 * level that can be bought gets a purple background. Clicking a level's background button passes
 * the type and the level index to the caller's callback. Nothing is cached, so the layout and the
 * state are worked out again on every OnGUI pass.
 */
using Common.Avatar;
using Common.Geom;
using Common.Unit;
using Loader;
using Message.Unit;
using Player;
using Player.Avatar;
using System;
using UnityEngine;

namespace Controls
{
    public class TSkillArray : TControl
    {
        TAvatarContainer m_AvatarContainer;

        /// <summary>
        /// Read on every pass to decide owned levels and points spent; this constructor keeps the
        /// reference it is given.
        /// </summary>
        public readonly TCaracteristics CopyOfCaracteristics;

		/// <summary>
		/// Called with the skill type and the clicked level's index in its LevelList; it may be
		/// null and is checked before each call.
		/// </summary>
		Action<TBonusAndSkillType,int> m_ActionOnSkillSelected;

		bool m_HighlightNext;

        public TSkillArray(Rect rect, TAvatarContainer avatarContainer, TCaracteristics caracteristics, Action<TBonusAndSkillType,int> actionOnSkillSelected, bool highlightNext)
            : base(rect)
        {
			m_ActionOnSkillSelected = actionOnSkillSelected;
            m_AvatarContainer = avatarContainer;
            CopyOfCaracteristics = caracteristics;
			m_HighlightNext = highlightNext;
        }

		/// <summary>
		/// One gray transform instance shared by every grayed cell.
		/// </summary>
		Client.Particle.TColorTransform m_ColorTransformGray = new Client.Particle.TColorTransformGray();

		protected override void OnGUI()
        {
			Rect rectAll = InGameGUI.THelperRect.SubRect(MyRect, 0, 0, 1, 1);

			TBonusAndSkillArray bonusAndSkillCategoryListForAvatar = null;
			Client.Loader.TUnitTypeCacheElement infoFromUnitTypeId = Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_AvatarContainer.GetAvatarStaticInfo().IdUnitTypeVer, null);
			bool bIsAvatar = infoFromUnitTypeId.GetOrCreateUnitType().IsAvatar(out bonusAndSkillCategoryListForAvatar);
			if (bonusAndSkillCategoryListForAvatar != null) {
				// The first pass only measures the grid. For example, categories holding 2 and 1
				// types whose level lists have 3, 5 and 2 entries give NbType 3 and NbMaxLevel 5.
				int NbType = 0;
				int NbMaxLevel = 0;
				for (int i = 0; i < bonusAndSkillCategoryListForAvatar.CategoryList.Count; ++i) {
					TBonusAndSkillCategory type = bonusAndSkillCategoryListForAvatar.CategoryList [i];
					for (int x = 0; x < type.TypeList.Count; ++x) {
						TBonusAndSkillType instance = type.TypeList [x];
						NbType++;
						if (NbMaxLevel < instance.LevelList.Count) {
							NbMaxLevel = instance.LevelList.Count;
						}
					}
				}

				// This check keeps the column math below from dividing by zero.
				if (NbType > 0) {
					int typeIndex = 0;
					for (int i = 0; i < bonusAndSkillCategoryListForAvatar.CategoryList.Count; ++i) {
						TBonusAndSkillCategory bonusAndSkillCategory = bonusAndSkillCategoryListForAvatar.CategoryList [i];
						for (int x = 0; x < bonusAndSkillCategory.TypeList.Count; ++x) {
							TBonusAndSkillType bonusAndSkillType = bonusAndSkillCategory.TypeList [x];

							int playerSkillLevel = 0;
							TBonusAndSkillLevel playerBonusLevel = null;
							// Matches on both the category name and the type name. If several
							// entries match, the last one wins. With no match the level stays 0
							// and playerBonusLevel stays null.
							if (CopyOfCaracteristics.SkillList != null) {
								for (int k = 0; k < CopyOfCaracteristics.SkillList.Count; ++k) {
									TBonusAndSkillLevel bonusAndSkillLevel = CopyOfCaracteristics.SkillList [k];
									if (bonusAndSkillLevel.CategoryNameToTranslate == bonusAndSkillCategory.CategoryNameToTranslate
										&& bonusAndSkillLevel.TypeNameToTranslate == bonusAndSkillType.TypeNameToTranslate) {
										playerBonusLevel = bonusAndSkillLevel;
										playerSkillLevel = playerBonusLevel.Level;
									}
								}
							}

							int levelIndex = 0;
							// A zero-width strip centered in the column: with NbType 4, typeIndex
							// 1 gives x 0.375. Growing it by 2 and filling it black draws the
							// vertical line behind the level cells.
							Rect rectType =  InGameGUI.THelperRect.SubRect(rectAll,((float)typeIndex + 0.5f)/(float)NbType,0.25f/NbMaxLevel,0,0.9f);

							InGameGUI.THelperGUI.ColoredArea(InGameGUI.THelperRect.Grow(rectType,2), TColor.Black);
							for (int j = 0; j < bonusAndSkillType.LevelList.Count; ++j) {
								TBonusOrSkill bonusOrSkill = bonusAndSkillType.LevelList [j];

								// Equals j unless the same object appears earlier in the list, in
								// which case the first index is returned.
								int levelIndexInList = bonusAndSkillType.LevelList.IndexOf (bonusOrSkill);

								// Marks the level matching the player's current level in this
								// type, meaning the next one to buy, but only while points remain.
								// For example, avatar level 5, total possible 10 and 3 already
								// spent gives min 5 > 3, which is true.
								bool bSkillNextUse = playerSkillLevel == levelIndexInList 
									&& Math.Min (m_AvatarContainer.Level, m_AvatarContainer.TotalSkillLevelPossible(Loader.TLoaderSingleton.GetSingleton().RessourceLoader)) > CopyOfCaracteristics.SkillValuesAlreadyIncreased(true);

								Client.Particle.TColorTransform colorTransform = null;
								// Every level at or above the player's level in this type is
								// grayed. With player level 2, indices 0 and 1 draw in color and
								// index 2 and above draw gray.
								if ((m_AvatarContainer.Level > CopyOfCaracteristics.SkillValuesAlreadyIncreased(true) && playerSkillLevel == levelIndexInList) || playerSkillLevel<=levelIndexInList) {
									colorTransform = m_ColorTransformGray;
								}

								// Rows count up from the bottom. With NbMaxLevel 4, levelIndex 0
								// gets y 0.75 and levelIndex 3 gets y 0. Top-row cells are
								// enlarged by 4 and shifted up by 6, other cells shrink by 2, and
								// both are made square.
								Rect rect = InGameGUI.THelperRect.SubRect (rectAll, ((float)typeIndex) / (float)NbType, (float)(NbMaxLevel-(levelIndex+1)) / (float)NbMaxLevel, 1f / (float)NbType , 1f / (float)NbMaxLevel );
								if (levelIndex+1 == NbMaxLevel) {
									rect = InGameGUI.THelperRect.SquareCenter (InGameGUI.THelperRect.Translate(InGameGUI.THelperRect.Grow (rect,4),new Vector2 (0,-6)));
								} else {
									rect = InGameGUI.THelperRect.SquareCenter (InGameGUI.THelperRect.Grow (rect,-2));
								}

								if (bSkillNextUse && m_HighlightNext)
									InGameGUI.THelperGUI.ColoredArea (rect, TColor.Purple);
								
								// If the campaign has no background image for this level index, no
								// button is created and clicking the cell never reaches the
								// callback.
								if (Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels != null
									&& Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels.Count > bonusAndSkillType.LevelList.IndexOf (bonusOrSkill)) {
									int image = Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels [bonusAndSkillType.LevelList.IndexOf (bonusOrSkill)].Image;
									if (colorTransform != null) {
										// Both branches invoke the callback the same way; only the
										// tint of the button image differs.
										if (InGameGUI.THelperGUI.Button (rect, image, colorTransform)) {
											if (m_ActionOnSkillSelected != null)
												m_ActionOnSkillSelected (bonusAndSkillType, levelIndexInList);
										}
									} else {
										if (InGameGUI.THelperGUI.Button (rect, image)) {
											if (m_ActionOnSkillSelected != null)
												m_ActionOnSkillSelected (bonusAndSkillType, levelIndexInList);
										}
									}
								}


								// The level icon is drawn after the button over the same rect,
								// with the same gray tint when the level is not owned.
								InGameGUI.THelperGUI.Image(rect, bonusOrSkill.Icon, colorTransform);

								levelIndex++;
							}
							typeIndex++;
						}
					}
				}
			}
        }
    }
}
