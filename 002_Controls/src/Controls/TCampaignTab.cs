/*
 * Shows one avatar's campaign as a map image with a button for each enabled mission, lines between
 * linked missions, and lock or tutorial overlays. Work starts once the avatar's unit type is in
 * the loader cache: either at once in the constructor or later through OnUnitTypeLoaded. Load then
 * clears the tab and sends asynchronous requests for equipment, campaign data and, optionally, the
 * user's gift list. OnMessageReceived handles each reply by its type: the campaign reply builds
 * every control, the gift reply opens a dialog, and the equipment reply updates the avatar in
 * place.
 */
using System;
using Client.Loader;
using Common.Avatar;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Protocol;
using Common.World;
using Controls.Help;
using InGameGUI;
using Loader;
using Message.Action;
using Message.Avatar;
using Message.User;
using Player;
using Player.Avatar;
using UnityEngine;

namespace Controls
{
	public class TCampaignTab : TTab, IOnUnitTypeLoaded, IOnMessageReceived
	{
		/// <summary>
		/// The avatar whose campaign is shown; the equipment reply also writes level, XP, equipment
		/// and characteristics into it.
		/// </summary>
		private TAvatar m_Avatar;
		/// <summary>
		/// Scales world coordinates to pixel offsets inside the tab; it is rebuilt for each
		/// campaign reply.
		/// </summary>
		private TMatrix2D m_MatrixProjection;
		/// <summary>
		/// Null from the start of Load until the campaign reply arrives, which is what IsLoading
		/// reports.
		/// </summary>
		private TMessageGetAvatarCampaign m_MessageGetAvatarCampaignReceived;
		/// <summary>
		/// When true, Load also asks for the user's gift list.
		/// </summary>
		private bool m_SearchforGift;
		public TCampaignTab(Rect rect, TAvatar avatar, bool searchforGift)
			: base(rect)
		{
			m_Avatar = avatar;
			m_SearchforGift = searchforGift;
			// Passing this as the listener means OnUnitTypeLoaded calls Load later when the unit
			// type is not cached yet.
			TUnitTypeCacheElement l_UnitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_Avatar.AvatarStaticInfo.IdUnitTypeVer, this);
			if (l_UnitTypeCacheElement != null)
			{
				Load();
			}
		}

		/// <summary>
		/// Campaign map ids with special handling: START_MAP gets a tutorial tip, FINAL_MAP is left
		/// out of the completion check and gets the final-level button, and THIRD_MAP sets a flag
		/// on its button.
		/// </summary>
		private static int START_MAP = 22;

		private static int FINAL_MAP = 39;
		
		private static int THIRD_MAP = 42;

		public TAvatar Avatar
		{
			get
			{
				return m_Avatar;
			}
		}
		//----------------------------------------------
		// IOnUnitTypeLoaded
		//----------------------------------------------
		public void OnUnitTypeLoaded(int idUnitTypeVer)
		{
			// Starts the same request sequence as the constructor's cached path.
			TUnitTypeCacheElement l_UnitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_Avatar.AvatarStaticInfo.IdUnitTypeVer, null);
			Load();
		}
		/// <summary>
		/// True while the campaign reply is still pending, including after every new call to Load.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				return m_MessageGetAvatarCampaignReceived == null;
			}
		}
		public void Load()
		{
			// Clearing first matters because the campaign reply only adds controls, so a repeated
			// Load, such as after an unlock, would otherwise stack a second map.
			ClearControls();
			m_MessageGetAvatarCampaignReceived = null;
			TMessageGetAvatarEquipment l_MessageGetAvatarEquipment = new TMessageGetAvatarEquipment();
			l_MessageGetAvatarEquipment.IdAvatar = m_Avatar.Id;
			// Replies arrive through OnMessageReceived and may come in any order; each one is
			// handled on its own.
			TStorageSingleton.GetSingleton().SendDataAsync(this, l_MessageGetAvatarEquipment);

			TMessageGetAvatarCampaign l_MessageGetAvatarCampaign = new TMessageGetAvatarCampaign();
			l_MessageGetAvatarCampaign.IdAvatar = m_Avatar.Id;
			TStorageSingleton.GetSingleton().SendDataAsync(this, l_MessageGetAvatarCampaign);

			if (m_SearchforGift == true)
			{
				TMessageGetUserGiftList l_MessageGetUserGiftList = new TMessageGetUserGiftList();
				l_MessageGetUserGiftList.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
				TStorageSingleton.GetSingleton().SendDataAsync(this, l_MessageGetUserGiftList);
			}
		}
		//----------------------------------------------
		// IOnMessageReceived
		//----------------------------------------------
		public void OnMessageReceived(TMessage message)
		{
			// The campaign reply replaces any earlier one and also sets the survival map id used
			// by TButtonSurvival.
			if (message is TMessageGetAvatarCampaign)
			{
				TMessageGetAvatarCampaign l_MessageGetAvatarCampaign = (TMessageGetAvatarCampaign) message;
				m_MessageGetAvatarCampaignReceived = l_MessageGetAvatarCampaign;
				TButtonSurvival.IdMapVer = m_MessageGetAvatarCampaignReceived.SurvivalMap;
				
				//verify if complete
				bool l_EasyCompleted = true;
				// A difficulty counts as completed only if every enabled map other than the final
				// one has it completed, so one unfinished map clears the flag.
				bool l_NormalCompleted = true;
				bool l_HardCompleted = true;
				
				foreach (TMsgStructCampaignMap l_MsgStructCampaignMap in l_MessageGetAvatarCampaign.CampaignMapList)
				{
					if (l_MsgStructCampaignMap.IsEnabled == true && l_MsgStructCampaignMap.IdCampaignMap != FINAL_MAP)
					{
						if (l_MsgStructCampaignMap.CompletedEasy == false)
						{
							l_EasyCompleted = false;
						}
						if (l_MsgStructCampaignMap.CompletedNormal == false)
						{
							l_NormalCompleted = false;
						}
						if (l_MsgStructCampaignMap.CompletedHard == false)
						{
							l_HardCompleted = false;
						}
					}
				}

				Rect l_RectAvatarCampaign = MyRect;
				AddControl(new TBox(l_RectAvatarCampaign));
				AddControl(new TImageViewer(l_RectAvatarCampaign, l_MessageGetAvatarCampaign.IdImageVer, 512));

				// For example, a 800-pixel-wide tab over a world 4000 units wide scales by 0.2, so
				// a map at X 1000 sits 200 pixels in, which is 0.25 of the width.
				m_MatrixProjection = TMatrix2D.CreateScale(new TVector2D(l_RectAvatarCampaign.width / l_MessageGetAvatarCampaign.WorldSize.X, l_RectAvatarCampaign.height / l_MessageGetAvatarCampaign.WorldSize.Y));

				// Buttons and tips are collected here and added only after the lines, so they
				// follow the lines in the control list.
				TList<TControl> l_LockedLevel = new TList<TControl>();
				TDictionary<int, Vector2> l_LinePointList = new TDictionary<int, Vector2>();
				
				foreach (TMsgStructCampaignMap l_MsgStructCampaignMap in l_MessageGetAvatarCampaign.CampaignMapList)
				{
					if (l_MsgStructCampaignMap.IsEnabled)
					{
						TVector2D_F l_Project = (TVector2D_F) m_MatrixProjection.Multiply(new TVector2D(l_MsgStructCampaignMap.X, l_MsgStructCampaignMap.Y));
						// The zero-size sub-rect marks the map's position; its center later serves
						// as the end point of the lines.
						Rect l_RectLevel = THelperRect.SubRect(l_RectAvatarCampaign, l_Project.X / l_RectAvatarCampaign.width, l_Project.Y / l_RectAvatarCampaign.height, 0, 0);
						Rect l_RectBtnMap;
						if(l_MsgStructCampaignMap.IsInProd == true)
						{
							// The button is centered on the map point: maps in production use a
							// 0.1 square, offset by half its size, and the others use a 0.04
							// square.
							l_RectBtnMap = THelperRect.CreateRect(THelperRect.ToWidthProportion(l_RectLevel.x) - 0.05f, THelperRect.ToHeightProportion(l_RectLevel.y) - 0.05f, 0.1f, 0.1f);
						}else{
							l_RectBtnMap = THelperRect.CreateRect(THelperRect.ToWidthProportion(l_RectLevel.x) - 0.02f, THelperRect.ToHeightProportion(l_RectLevel.y) - 0.02f, 0.04f, 0.04f);
						}

						// A map is shown locked when it is in the user's locked list, the avatar
						// has a price above zero, and the user config is missing or does not mark
						// the avatar type as unlocked.
						if (TStorageSingleton.GetSingleton().MsgStructUserDetail.LockedCampaignMapList != null && TStorageSingleton.GetSingleton().MsgStructUserDetail.LockedCampaignMapList.Contains(l_MsgStructCampaignMap.IdCampaignMap) &&
						    m_Avatar.AvatarStaticInfo.Price > 0 
						    && (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull == null || !TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.IsAvatarUnlocked(m_Avatar.AvatarStaticInfo.IdAvatarUnitType))
						    )
						{
							// Load is the callback here, so the tab rebuilds itself after the
							// unlock flow.
							TButtonOpenUnlockAvatar l_OpenLockedLevel = new TButtonOpenUnlockAvatar(l_RectBtnMap, TScene.CurrentScene, m_Avatar, Load);
							l_LockedLevel.Add(l_OpenLockedLevel);
							// The point is still recorded, so lines still reach locked maps.
							l_LinePointList[l_MsgStructCampaignMap.IdCampaignMap] = l_RectLevel.center;
							continue;
						}
						
						if (l_MsgStructCampaignMap.IdCampaignMap == FINAL_MAP)//Final Level
						{
							// The final map's button gets the three completion flags and whether
							// neither this avatar nor one of its type has completed the campaign.
							TButtonOpenModalStartMap l_ButtonOpen = new TButtonOpenModalStartMap(l_RectBtnMap, m_Avatar, TScene.CurrentScene, l_MsgStructCampaignMap, true, l_MessageGetAvatarCampaign.AlreadyCompletedByAvatarOrAvatarOfSameType == false, l_EasyCompleted, l_NormalCompleted, l_HardCompleted);
							l_ButtonOpen.IsEnabled = l_MsgStructCampaignMap.IsEnabled;
							l_LockedLevel.Add(l_ButtonOpen);
						}else{
							TButtonOpenModalStartMap l_ButtonOpen = new TButtonOpenModalStartMap(l_RectBtnMap, m_Avatar, TScene.CurrentScene, l_MsgStructCampaignMap, l_MsgStructCampaignMap.IdCampaignMap == THIRD_MAP);
							l_ButtonOpen.IsEnabled = l_MsgStructCampaignMap.IsEnabled;
							l_LockedLevel.Add(l_ButtonOpen);
						}
						// Every enabled map records its point, so the current map's key always
						// exists when lines are drawn below.
						l_LinePointList[l_MsgStructCampaignMap.IdCampaignMap] = l_RectLevel.center;
						
						if (l_MsgStructCampaignMap.IdCampaignMap == START_MAP)
						{
							TTutorialTip l_TutorialTip = new TTutorialTip(l_RectBtnMap, THelperRect.Grow(THelperRect.Translate(l_RectBtnMap, new Vector2(0, -20)), 10), "Click here to choose the mission", "PageCampaign", 0, true);
							l_LockedLevel.Add(l_TutorialTip);
						}
					}
				}
				
				
				//lines
				foreach (TMsgStructCampaignMap l_MsgStructCampaignMap in l_MessageGetAvatarCampaign.CampaignMapList)
				{
					// Each operand of the parsed condition is read as a previous map id, and a
					// line is drawn from that map to this one.
					if (l_MsgStructCampaignMap.ConditionOnPreviousMap != string.Empty && l_MsgStructCampaignMap.IsEnabled)
					{
						TOperationBooleanParser l_Parser = new TOperationBooleanParser();
						TOperationBoolean l_RootOperand;
						string l_CorruptData;
						bool l_EvaluateResult = l_Parser.Parse(l_MsgStructCampaignMap.ConditionOnPreviousMap, TOperationBooleanParser.IsInt, out l_RootOperand, out l_CorruptData);
						if (l_RootOperand != null)
						{
							TList<string> l_RootOperandString = new TList<string>();
							l_RootOperand.FillDataList(l_RootOperandString);
							foreach (string l_RootOperandStr in l_RootOperandString)
							{
								int l_PreviousIdMapVer = Convert.ToInt32(l_RootOperandStr);
								// Previous maps that are disabled have no point and get no line.
								if (l_LinePointList.ContainsKey(l_PreviousIdMapVer) == true)
								{
									AddControl(new TLine(l_LinePointList[l_PreviousIdMapVer], l_LinePointList[l_MsgStructCampaignMap.IdCampaignMap]));
								}
							}
						}
					}
				}
				
				foreach (TControl l_Control in l_LockedLevel)
				{
					AddControl(l_Control);
				}
			
			}else if(message is TMessageGetUserGiftList){
				TMessageGetUserGiftList l_MessageGetUserGiftList = message as TMessageGetUserGiftList;
				// The gift dialog opens only when at least one gift is waiting.
				if (l_MessageGetUserGiftList.GiftList.Count > 0)
				{
					new TAddGiftDialog(TScene.CurrentScene, new TAvatarContainer(m_Avatar), l_MessageGetUserGiftList.GiftList);
				}
			}else if(message is TMessageGetAvatarEquipment){
				TMessageGetAvatarEquipment l_MessageGetAvatarEquipment = message as TMessageGetAvatarEquipment;
				m_Avatar.Level = l_MessageGetAvatarEquipment.Avatar.Level;
				m_Avatar.XP = l_MessageGetAvatarEquipment.Avatar.XP;
				TStorageSingleton.GetSingleton().CurrentAvatarStaticInfoOrNull = l_MessageGetAvatarEquipment.Avatar.AvatarStaticInfo;
				m_Avatar.Equipment = l_MessageGetAvatarEquipment.Equipment;
				m_Avatar.Caracteristics = l_MessageGetAvatarEquipment.Caracteristics;

				
				// When no skill value has been raised yet and the game is in arcade mode, the
				// avatar gets the first skill of the first category at level 1.
				if (l_MessageGetAvatarEquipment.Caracteristics.SkillValuesAlreadyIncreased(true) == 0)
				{
					//arcade mode set avatar's skills
					Common.Unit.TBonusAndSkillArray l_BonusAndSkillArray = null; 
					// Load only runs once the unit type is cached, so the null listener here reads
					// an entry already loaded.
					TUnitTypeCacheElement l_UnitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_Avatar.AvatarStaticInfo.IdUnitTypeVer, null);
					bool l_IsOk = l_UnitTypeCacheElement.GetOrCreateUnitType().IsAvatar(out l_BonusAndSkillArray);

					if (l_BonusAndSkillArray != null)
					{
						if (m_Avatar.Caracteristics.SkillList == null)
						{
							m_Avatar.Caracteristics.SkillList = new TList<TBonusAndSkillLevel>();
						}

						if (TStorageSingleton.GetSingleton().IsArcadeMode && l_BonusAndSkillArray.CategoryList.Count > 0 && l_BonusAndSkillArray.CategoryList[0].TypeList.Count > 0)
						{
							TBonusAndSkillLevel l_BonusAndSkillLevel = new TBonusAndSkillLevel();
							l_BonusAndSkillLevel.CategoryNameToTranslate = l_BonusAndSkillArray.CategoryList[0].CategoryNameToTranslate;
							l_BonusAndSkillLevel.TypeNameToTranslate = l_BonusAndSkillArray.CategoryList[0].TypeList[0].TypeNameToTranslate;
							l_BonusAndSkillLevel.Level = 1;
							m_Avatar.Caracteristics.SkillList.Add(l_BonusAndSkillLevel);
						}
					}

				}
				//preload artifact
				foreach (int l_IdArtifact in m_Avatar.Equipment.GetArtifactDependencies())
				{
					TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact_IFP(l_IdArtifact, null);
				}
			}
		}
	}
}
