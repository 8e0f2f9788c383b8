/*
 * Two tabs of an avatar screen. TAvatarTab puts the avatar's characteristics on the left half and
 * a skill list on the right. The skills are redrawn each GUI pass from the avatar's SkillList.
 * Clicking a skill icon opens its details, and the Details button opens either a new-skill dialog
 * or the skill array, depending on unspent skill points. TBestiaryTab lists the unit types the
 * avatar has killed as radio buttons, each labelled through a static cache of I18N keys. Keys come
 * from the resource loader's cache or, when missing, from one batched server request, and Draw
 * builds the buttons once the keys are known. Selecting a button shows that unit type in the
 * TUnitTypeChoice panel.
 */
using System;
using System.Linq;
using UnityEngine;
using Player.Avatar;
using InGameGUI;
using ConcreteInterfaceBuilder;
using Common.Protocol;
using Common.Generic;
using Common.Avatar;
using Common.Interface;
using Common.Unit;
using Common.World;
using Client.Loader;
using Loader;
using Player;
using Common.ODX;
using Message.Common;
using Message.Ressource;
using Client.Particle;
using Message.Unit;

namespace Controls
{
	//===========================================================================ç

	public class TAvatarTab : TTab
	{
		
		TAvatarContainer m_AvatarContainer;
		/// <summary>
		/// Greys out skills the avatar has not learned yet (level 0).
		/// </summary>
		TColorTransformGray m_ColorTransformGray;

		public TAvatarTab(Rect rect, TAvatarContainer avatarContainer)
			:
			base(rect)
		{
			m_AvatarContainer = avatarContainer;
			m_ColorTransformGray = new TColorTransformGray();
			this.AddControl(new TAvatarCaracteristics(THelperRect.SubRect(this.MyRect, 0, 0, 0.5f, 1), m_AvatarContainer));

			this.AddControl(new TBox(THelperRect.SubRect(this.MyRect, 0.5f, 0, 0.5f, 1)));
			this.AddControl(new TLabel(THelperRect.SubRect(this.MyRect, 0.5f, 0, 0.5f, 0.15f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "SKILLS")));
			this.AddControl(new TButton(THelperRect.SubRect(this.MyRect, 0.8f, 0.15f, 0.2f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Details"), OpenSkillDetails));
		}

		/// <summary>
		/// Skills are drawn in immediate mode on every pass rather than added as controls, so level
		/// changes appear without rebuilding the tab.
		/// </summary>
		protected override void OnGUI()
		{
			base.OnGUI();
			this.DrawSkills(THelperRect.SubRect(MyRect, 0.52f, 0.25f, 0.48f, 0.75f));
		}

		/// <summary>
		/// The rect is split into a square icon on the right and a background area on the left. The
		/// background area holds the name (left 70%) and a level bar (right 30%) filled to
		/// currentLevel / LevelList.Count, so level 2 of 5 fills 0.4 across 5 images.
		/// </summary>
		void DrawSkill(Rect rect, TBonusAndSkillType bonusAndSkillType, int currentLevel)
		{
			Rect backgroudRect;
			Rect imageRect = THelperRect.SubRectSquaredRight(rect, out backgroudRect);

			//icon
			if (currentLevel > 0)
			{
				// Level n uses LevelList[n - 1], so level 2 shows index 1. The campaign background
				// list is indexed by the same position. If that list is null or too short, no
				// button is drawn and the icon cannot be clicked.
				TBonusOrSkill bonusOrSkill = bonusAndSkillType.LevelList[currentLevel - 1];
			//background
				bool isPresed = false;
				if (Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels != null && Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels.Count > bonusAndSkillType.LevelList.IndexOf(bonusOrSkill))
				{
					isPresed = THelperGUI.Button(imageRect, Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels[bonusAndSkillType.LevelList.IndexOf(bonusOrSkill)].Image);
				}
				// The icon is drawn after the button so it appears on top of the background.
				THelperGUI.Image(imageRect, bonusOrSkill.Icon);
				if (isPresed)
				{
					new TSkillDetailDialog(TScene.CurrentScene, bonusAndSkillType, currentLevel - 1);
				}
			}
			else
			{
				// For an unlearned skill, the first background and the first level's icon are
				// drawn grey and no button is created.
				if (Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels != null && Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels.Count > 0)
				{
					THelperGUI.Image(imageRect, Message.Ressource.TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).BackGroundImageListForSkillLevels[0].Image, m_ColorTransformGray);
				}
				
				THelperGUI.Image(imageRect, bonusAndSkillType.LevelList[0].Icon, m_ColorTransformGray);
			}

			//bar
			THelperGUI.ProportionBarWithImages(THelperRect.SubRect(backgroudRect, 0.7f, 0.2f, 0.3f, 0.6f), (float)currentLevel / bonusAndSkillType.LevelList.Count, 5, Message.Ressource.TConst.GetSingleton().Image.Unit.SkillLevelOn, Message.Ressource.TConst.GetSingleton().Image.Unit.SkillLevelOff);

			//Label
			THelperGUI.Label(THelperRect.SubRect(backgroudRect, 0, 0f , 0.7f, 1), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, bonusAndSkillType.TypeNameToTranslate));
		}

		/// <summary>
		/// The skill structure comes from the unit type's IsAvatar out parameter, and nothing is
		/// drawn when it is null. The first pass counts the types across all categories so the area
		/// can be split into equal rows: with 4 types, row k starts at k/4 and is 1/4 high. A
		/// type's level is found by matching both category and type names in SkillList. The last
		/// match wins, and a type with no match gets level 0.
		/// </summary>
		void DrawSkills(Rect rect)
		{
			TBonusAndSkillArray skillContainer = null;

			TUnitTypeCacheElement unitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_AvatarContainer.GetAvatarStaticInfo().IdUnitTypeVer);
			unitTypeCacheElement.GetOrCreateUnitType().IsAvatar(out skillContainer);
			if (skillContainer != null)
			{
				int total = 0;
				for(int i=0;i<skillContainer.CategoryList.Count;i++)
				{
					TBonusAndSkillCategory bonusAndSkillCategory = skillContainer.CategoryList[i];
					total += bonusAndSkillCategory.TypeList.Count;
				}
				int cpt = 0;
				for (int i = 0; i < skillContainer.CategoryList.Count; i++)
				{
                    TBonusAndSkillCategory bonusAndSkillCategory = skillContainer.CategoryList[i];
					for(int j=0;j<bonusAndSkillCategory.TypeList.Count;j++)
					{
						TBonusAndSkillType bonusAndSkillType = bonusAndSkillCategory.TypeList[j];
						int currentLevel = 0;
						TBonusAndSkillLevel currentBonusAndSkillLevel = null;
						if (m_AvatarContainer.Caracteristics.SkillList != null)
						{
							for (int h = 0; h < m_AvatarContainer.Caracteristics.SkillList.Count; h++)
							{
								TBonusAndSkillLevel skill = m_AvatarContainer.Caracteristics.SkillList[h];
								if (skill.CategoryNameToTranslate == bonusAndSkillCategory.CategoryNameToTranslate && skill.TypeNameToTranslate == bonusAndSkillType.TypeNameToTranslate)
								{
									currentBonusAndSkillLevel = skill;
									currentLevel = currentBonusAndSkillLevel.Level;
								}
							}
						}
						// cpt keeps counting across categories, so rows continue from one category
						// to the next.
						this.DrawSkill(THelperRect.SubRect(rect, 0, (float)cpt/total, 1, 1f/total), bonusAndSkillType, currentLevel);
						cpt++;
					}
				}
			}
		}

		void OpenSkillDetails()
		{
			// The new-skill dialog opens only when both the avatar level and the total possible
			// skill levels exceed the points already spent. For example, level 5 with 3 spent and
			// 10 possible opens TNewSkillDialog, while 5 spent opens TSkillArrayDialog.
			if (m_AvatarContainer.Level > m_AvatarContainer.Caracteristics.SkillValuesAlreadyIncreased(true) && m_AvatarContainer.TotalSkillLevelPossible(TLoaderSingleton.GetSingleton().RessourceLoader) > m_AvatarContainer.Caracteristics.SkillValuesAlreadyIncreased(true))
			{
				new TNewSkillDialog(TScene.CurrentScene, m_AvatarContainer);
			}
			else
			{
				new TSkillArrayDialog(TScene.CurrentScene, m_AvatarContainer);
			}
		}
	}

	//============================================================================

	public class TBestiaryTab : TTab, IOnMessageReceived
	{
        TAvatarContainer m_AvatarContainer;
		TUnitTypeChoice m_UnitTypeChoice;
		TRadioButtonGroup<TUnitKilledStatistics> m_RadioButtonGroup;

        public TBestiaryTab(Rect rect, TAvatarContainer avatarContainer)
            :
            base(rect)
        {
			m_AvatarContainer = avatarContainer;
			m_UnitTypeChoice = new TUnitTypeChoice(THelperRect.SubRect(rect, 0.5f, 0.02f, 0.4f, 0.91f));
			this.AddControl(m_UnitTypeChoice);

			// With no kill list, the radio group is never created and nothing is requested.
			if (m_AvatarContainer.Caracteristics.UnitKilledList != null)
			{
				TMessageGetUnitTypeHeaderList msgGetUnitTypeHeaderListtF = new TMessageGetUnitTypeHeaderList();
				msgGetUnitTypeHeaderListtF.ListId = new TList<TMsgStructInt>();
				Rect rectRadioButtonGroup = THelperRect.SubRect(rect, 0f, 0.02f,0.49f,0.96f);
				m_RadioButtonGroup = new TRadioButtonGroup<TUnitKilledStatistics>(rectRadioButtonGroup, OnSelected);
				this.AddControl(m_RadioButtonGroup);
				foreach (TUnitKilledStatistics unitKilledStatistics in m_AvatarContainer.Caracteristics.UnitKilledList)
				{
					// Ids of zero or less, and ids already in the static cache, are skipped. Ids
					// found in the loader cache are stored directly, and the rest are gathered
					// into one request.
					if (unitKilledStatistics.MaxIdUnitTypeVer > 0 && !m_DicoIdVerToI18NKey.ContainsKey(unitKilledStatistics.MaxIdUnitTypeVer))
					{
						if(TLoaderSingleton.GetSingleton().RessourceLoader.UnitTypeLoader.CacheContains(unitKilledStatistics.MaxIdUnitTypeVer))
						{
							m_DicoIdVerToI18NKey[unitKilledStatistics.MaxIdUnitTypeVer] = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(unitKilledStatistics.MaxIdUnitTypeVer).I18NKey;
						}
						else
						{
							msgGetUnitTypeHeaderListtF.ListId.Add(new TMsgStructInt(unitKilledStatistics.MaxIdUnitTypeVer));
						}
					}
				}
				// When anything is requested, Draw waits for the reply in OnMessageReceived.
				// Otherwise it runs at once.
				if(msgGetUnitTypeHeaderListtF.ListId.Count>0)
				{
					TStorageSingleton.GetSingleton().SendDataAsync(this, msgGetUnitTypeHeaderListtF);
				}
				else
				{
					Draw();
				}
			}
		}

		/// <summary>
		/// Static, so every bestiary tab shares it. It maps a unit type version id to its I18N key,
		/// and keys learned by one tab spare later tabs a request.
		/// </summary>
		static TDictionary<int,int> m_DicoIdVerToI18NKey = new TDictionary<int,int>();

		/// <summary>
		/// Entries with no valid unit type id leave the unit type panel unchanged.
		/// </summary>
		void OnSelected(TUnitKilledStatistics unitKilledStatistics)
		{
			if (unitKilledStatistics != null && unitKilledStatistics.MaxIdUnitTypeVer > 0)
			{
				m_UnitTypeChoice.SetUnitType(unitKilledStatistics.MaxIdUnitTypeVer);
			}
		}

		/// <summary>
		/// The button group is rebuilt from scratch each time. The list height is the group height
		/// times the entry count divided by 7, so 14 entries make it twice the group height. cpt
		/// only advances for entries whose key is known, so unresolved entries leave no gap between
		/// buttons. The first button is selected when any exist.
		/// </summary>
		void Draw()
		{
			m_RadioButtonGroup.Clear();
			if (m_AvatarContainer.Caracteristics.UnitKilledList != null)
			{
				Rect rectList = THelperRect.SubRect(MyRect, 0.1f, 0.02f, 0.35f, 0.96f);
				rectList.height = m_RadioButtonGroup.MyRect.height * m_AvatarContainer.Caracteristics.UnitKilledList.Count / 7;
				int cpt = 0;
				foreach (TUnitKilledStatistics unitKilledStatistics in m_AvatarContainer.Caracteristics.UnitKilledList)
				{
					if (unitKilledStatistics.MaxIdUnitTypeVer > 0)
					{
						int i18NKey = 0;
						if (m_DicoIdVerToI18NKey.TryGetValue(unitKilledStatistics.MaxIdUnitTypeVer, out i18NKey))
						{
							Rect rect = THelperRect.GridRect(rectList, 1, m_AvatarContainer.Caracteristics.UnitKilledList.Count, 0, 0, cpt);
							m_RadioButtonGroup.AddButton(unitKilledStatistics, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(i18NKey), rect);
							cpt++;
						}
					}
				}
				if (m_AvatarContainer.Caracteristics.UnitKilledList.Count > 0 && m_RadioButtonGroup.Count > 0)
				{
					m_RadioButtonGroup.SelectByIndice(0);
				}
			}
		}

		#region IOnMessageReceived Members

		public void OnMessageReceived(TMessage message)
		{
			if (message is TMessageGetUnitTypeHeaderList)
			{
				TMessageGetUnitTypeHeaderList msgGetUnitTypeHeaderList = message as TMessageGetUnitTypeHeaderList;
				if (msgGetUnitTypeHeaderList.ListId != null)
				{
					for (int i = 0; i < msgGetUnitTypeHeaderList.ListId.Count; i++)
					{
						// Entry i of ListId is paired with entry i of ListI18NKey. Draw runs
						// afterwards even when ListId is null.
						m_DicoIdVerToI18NKey[msgGetUnitTypeHeaderList.ListId[i].Integer] = msgGetUnitTypeHeaderList.ListI18NKey[i].Integer;
					}
				}
				Draw();
			}
		}

		#endregion
	}
}
