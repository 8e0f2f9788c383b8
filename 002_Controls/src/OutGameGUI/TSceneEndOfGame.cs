/*
 * Shows the end-of-match results screen. The constructor does the bookkeeping once. It decides
 * whether the player won and captures the total time. It reports Giftiz, Kongregate and campaign
 * completion, and runs survival achievements. It also moves newly completed achievements from the
 * user data into m_ListAchievementWon, clearing the stored lists so each is reported once. OnShow
 * adds fixed buttons and asks for the avatar's equipment, whose reply updates the avatar and adds
 * its panel. DoOnGUIWhenLoaded builds the result rows once through DrawLine. BackToMenu leaves the
 * scene and pushes a loading scene.
 */
using Client.Loader;
using Common;
using Common.Avatar;
using Common.Generic;
using Common.Helper;
using Common.Interface;
using Common.Protocol;
using Common.Unit;
using Common.World;
using Controls;
using InGameGUI;
using Loader;
using Message.Avatar;
using Message.Ressource;
using Message.Unit;
using Message.User;
using Misc;
using Platform;
using Player;
using Player.Avatar;
using System;
using UnityEngine;

namespace OutGameGUI
{
	public class TSceneEndOfGame : TSceneOutGame, IOnMessageReceived
	{
        /// <summary>
        /// Read and reset only here, on a win with an XP result, so the Giftiz mission is reported
        /// once per time this flag is set.
        /// </summary>
        public static bool IsAttemptToCompleteGiftiz = false;
        private TWorld m_WorldSlave;
        private TPeople m_PlayerPeople;

        private double m_TotalTime;

        private bool m_IsWinner;
        private string m_VictoryAsText;

        private int m_DiamondWon;

        private TList<TPair<TMsgStructAchievementSimple, TUserAchievement>> m_ListAchievementWon;

        TAvatar m_AvatarOrNull = null;

        public TSceneEndOfGame(
            TWorld worldSlave,
            TPeople playerPeople,
            TXPResult xpResult, TAvatar avatarOrNull, 
            EMapDifficulty mapDifficulty, 
            bool isAttemptToCompleteCampaign,
            bool isSurvival)
            : base()
        {
			TPerfFrame.Save();

            m_IsAttemptToCompleteCampaign = isAttemptToCompleteCampaign;
            m_MapDifficulty = mapDifficulty;
            m_AvatarOrNull = avatarOrNull;
            m_ListAchievementWon = new TList<TPair<TMsgStructAchievementSimple, TUserAchievement>>();

            m_WorldSlave = worldSlave;
            m_PlayerPeople = playerPeople;

            // A win means the player's people is in the world's winner list; the victory text is
            // resolved for the same people.
            m_IsWinner = m_WorldSlave.EndOfGameInfo.WinnerPeopleList.Contains(m_PlayerPeople);
			m_VictoryAsText = m_WorldSlave.EndOfGameInfo.GetVictoryAsText(m_PlayerPeople);

            m_TotalTime = m_WorldSlave.EndOfGameInfo.TotalGameTimeInSeconds;

            // Diamonds are counted only on a win with an XP result; otherwise m_DiamondWon stays
            // 0, which hides the first-completion row and the end-of-campaign dialog.
            if (xpResult != null && m_IsWinner == true) {
                m_DiamondWon = xpResult.DiamondWon;

                if (IsAttemptToCompleteGiftiz == true) {
                    GiftizBinding.missionComplete();
                    IsAttemptToCompleteGiftiz = false;
                }
            }

            // The avatar is required because the finished-campaign message carries its id.
            if (m_IsWinner == true && isAttemptToCompleteCampaign == true && m_AvatarOrNull != null)
            {
                m_PlayerPeople.World.AchievementEngine.OnCampaignCompleted(TStorageSingleton.GetSingleton().AchievementUserData);
                
                TMessageSetFinishedCampaign messageSetFinishedCampaign = new TMessageSetFinishedCampaign();
                messageSetFinishedCampaign.IdAvatar = m_AvatarOrNull.Id;
                TStorageSingleton.GetSingleton().SendDataAsync(this, messageSetFinishedCampaign);
            }

            if (m_IsWinner == true) {
                Platform.Kongregate.TKongregateStatistics.FireValue("CampaignComplete", 0);
            }
            
            if (isSurvival == true) {
                m_PlayerPeople.World.AchievementEngine.OnSurvival(TStorageSingleton.GetSingleton().AchievementUserData, m_TotalTime);
            }

            // Copies the definitions into a base-type list because SetAchievementsWon takes
            // TMsgStructAchievementSimple. Clearing the completed list afterwards keeps them off
            // the next end screen.
            if (TStorageSingleton.GetSingleton().AchievementUserData != null && TStorageSingleton.GetSingleton().AchievementUserData.CompletedList.Count > 0)
            {
                TList<TMsgStructAchievementSimple> list = new TList<TMsgStructAchievementSimple>();

                foreach (TMsgStructAchievement msgStructAchievement in TStorageSingleton.GetSingleton().AchievementEngine.MsgStructAchievementList)
                {
                    list.Add(msgStructAchievement);
                }

                SetAchievementsWon(list, TStorageSingleton.GetSingleton().AchievementUserData.CompletedList);

                TStorageSingleton.GetSingleton().AchievementUserData.CompletedList.Clear();
                Platform.Kongregate.TKongregateStatistics.FireNbAchievements();
            }

            // Daily achievements take the same path, using the daily definitions and the completed
            // daily list.
            if (TStorageSingleton.GetSingleton().AchievementUserData != null && TStorageSingleton.GetSingleton().AchievementUserData.CompletedDailyList.Count > 0)
            {
                SetAchievementsWon(TStorageSingleton.GetSingleton().AchievementEngine.MsgStructAchievementDailyList, 
                    TStorageSingleton.GetSingleton().AchievementUserData.CompletedDailyList);
                
                TStorageSingleton.GetSingleton().AchievementUserData.CompletedDailyList.Clear();
            }

            if (isSurvival == true) {
                // Seconds are truncated for the score, so 125.8 s posts 125.
                Platform.Kongregate.TKongregateStatistics.FireValue("Arena Hall Of Fame", (int)m_TotalTime);
            }
        }

        /// <summary>
        /// Pairs each completed user achievement with the first definition that has the same id.
        /// Entries with no matching definition are dropped, and the result follows
        /// listUserAchievement's order.
        /// </summary>
        private void SetAchievementsWon(TList<TMsgStructAchievementSimple> listAchievement, TList<TUserAchievement> listUserAchievement)
        {
            foreach (TUserAchievement userAchievement in listUserAchievement)
            {
                foreach (TMsgStructAchievementSimple mssAchievement in listAchievement)
                {
                    if (mssAchievement.Achievement.Id == userAchievement.IdAchievement)
                    {
                        m_ListAchievementWon.Add(new TPair<TMsgStructAchievementSimple, TUserAchievement>(mssAchievement, userAchievement));
                        break;
                    }
                }
            }
        }

		public override void OnShow ()
		{
			base.OnShow ();

			AddControl(new TFreeDiamonds(THelperRect.FullWindow));
			AddControl(new TUserDiamond(THelperRect.FullWindow, true));

			AddControl(new TButtonPopOutGameScene(THelperRect.FullWindow, false));

			AddControl(new TButtonAchievements(THelperRect.FullWindow));
			AddControl(new TButtonAchievementsDaily(THelperRect.FullWindow));
            AddControl(new TButtonRankings(THelperRect.FullWindow));

			// The equipment request is sent only when there is an avatar; OnMessageReceived uses
			// the reply to build the avatar panel.
			if (m_AvatarOrNull != null)
			{
				TMessageGetAvatarEquipment message = new TMessageGetAvatarEquipment();
				message.IdAvatar = m_AvatarOrNull.Id;
				TStorageSingleton.GetSingleton().SendDataAsync(this, message);
			}
		}

		public override bool IsLoading
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Guard so the result rows are added once, as DoOnGUIWhenLoaded is called repeatedly.
		/// </summary>
		bool m_Initialized = false;

        bool m_IsAttemptToCompleteCampaign = false;

        EMapDifficulty m_MapDifficulty = EMapDifficulty.Easy;        

		/// <summary>
		/// Lays out one result row: a square icon on the left, skipped when icon is 0 or less. The
		/// rest is split 70/30 between text and a diamond amount. With an interface builder, the
		/// text takes the top half and the builder viewer the bottom half.
		/// </summary>
		void DrawLine(Rect rect, int icon, string text, TInterfaceBuilder interfaceBuilder, int diamondsWon)
		{
			Rect rect2;
			Rect rectIcon = THelperRect.SubRectSquaredLeft(rect, out rect2);

			if (icon > 0) {
				AddControl(new TImageViewer(rectIcon, icon));
			}

			AddControl(new TTextAndPrice(THelperRect.SubRect(rect2, 7/10f, 0f, 3/10f, 1f), null,
				diamondsWon, true, false));

			if (interfaceBuilder != null)
			{
				AddControl(new TLabel(THelperRect.SubRect(rect2, 0/10f, 0f, 7/10f, 1/2f), 
					text, "LeftAlignedText"));

				ConcreteInterfaceBuilder.TConcreteInterfaceBuilder concreteInterfaceBuilder = interfaceBuilder.CreateConcreteInterfaceBuilder<ConcreteInterfaceBuilder.TConcreteInterfaceBuilder>();

				AddControl(new TConcreteInterfaceBuilderViewer(
					THelperRect.SubRect(rect2, 0/10f, 1/2f, 7/10f, 1/2f),
					concreteInterfaceBuilder , interfaceBuilder, 1, true));
			}
			else
			{
				AddControl(new TLabel(THelperRect.SubRect(rect2, 0/10f, 0f, 7/10f, 1f), 
				                      text, "LeftAlignedText")
					);
			}
		}

		public override void DoOnGUIWhenLoaded()
		{
			if (m_Initialized == false)
			{
				m_Initialized = true;

				AddControl(new TLabel(THelperRect.CreateRect(1f/10f, 2f/10f, 8f/10f, 1f/10f), 
					TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, m_VictoryAsText)));

				AddControl(new TLabel(THelperRect.CreateRect(1f/10f, 3f/10f, 4/10f, 1f/20f), 
					TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Total Time")));

				AddControl(new TLabel(THelperRect.CreateRect(5/10f, 3f/10f, 4/10f, 1f/20f), 
					THelperGameTime.ConvertGameTimeToString(m_TotalTime, true, true)));

				// Rows start at 45% of the height and advance by 12% (10% row plus 2% gap), so the
				// third row's top is at 69%.
				float nextLinePosition = 45/100f;

				if (m_DiamondWon > 0 && m_AvatarOrNull != null)
				{
					// Easy is the default, so any difficulty other than Normal or Hard is shown as
					// Easy.
					string difficulty = "Easy";
					int imageToShow = TConst.GetSingleton().Image.OutGameGUI.CompletedEasy;

					if (m_MapDifficulty == EMapDifficulty.Normal)
					{
						difficulty = "Normal";
						imageToShow = TConst.GetSingleton().Image.OutGameGUI.CompletedNormal;
					}

					if (m_MapDifficulty == EMapDifficulty.Hard)
					{
						difficulty = "Hard";
						imageToShow = TConst.GetSingleton().Image.OutGameGUI.CompletedHard;
					}

					Rect rectLine = THelperRect.CreateRect(1f/10f, nextLinePosition, 8/10f, 1f/10f);

					DrawLine(rectLine, imageToShow,
					         TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "First time map is finished in {0} mode with {1}",
						TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, difficulty),
						TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, m_AvatarOrNull.AvatarStaticInfo.NameToTranslate)),
				         null, m_DiamondWon
					         );
					nextLinePosition += 12/100f;
				}

				bool hasDailyBonus = false;

				foreach (TPair<TMsgStructAchievementSimple, TUserAchievement> pair in m_ListAchievementWon)
				{
					TInterfaceBuilder interfaceBuilder = pair.First.Achievement
						.GetDoc(TLoaderSingleton.GetSingleton().RessourceLoader, 
						TLoaderSingleton.GetSingleton().RessourceLoader,
						TLoaderSingleton.GetSingleton().RessourceLoader);

					Rect rectLine = THelperRect.CreateRect(1f/10f, nextLinePosition, 8/10f, 1f/10f);

					// A TMsgStructAchievement is a regular achievement with its own icon and name;
					// anything else comes from the daily list and marks hasDailyBonus.
					if (pair.First is TMsgStructAchievement) {
						TMsgStructAchievement mssAchievement = pair.First as TMsgStructAchievement;

						DrawLine(rectLine, mssAchievement.Icon,
						         TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Achievement_" + mssAchievement.Name),
						         interfaceBuilder, pair.First.Diamond);
					} else {
						hasDailyBonus = true;

						DrawLine(rectLine, TConst.GetSingleton().Image.OutGameGUI.AchievementsDaily,
						         TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Challenge of the Day"),
						         interfaceBuilder, pair.First.Diamond);
					}

					nextLinePosition += 12/100f;
				}

				if (hasDailyBonus == true) {
					// Counts daily achievements whose stored progress is complete; GetOrCreate
					// adds an entry for any daily that has none yet.
					int nbBonusFinished = 0;

					for (int iter = 0; iter < TStorageSingleton.GetSingleton().AchievementEngine.AchievementDailyList.Count; iter++)
					{
						var msbAchievement = TStorageSingleton.GetSingleton().AchievementEngine.AchievementDailyList[iter];
						TUserAchievement userAchievement = TStorageSingleton.GetSingleton().AchievementUserData.GetOrCreateUserAchievementDailyById(msbAchievement.Id);

						double stepInDouble; int stepAsStepSize;

						bool isCompleted = msbAchievement.IsCompleted(userAchievement.Done, out stepInDouble, out stepAsStepSize);

						if (isCompleted == true)
						{
							nbBonusFinished++;
						}

					}

					// When every daily is complete, an extra row shows a bonus of 5 diamonds.
					if (nbBonusFinished >= TStorageSingleton.GetSingleton().AchievementEngine.AchievementDailyList.Count)
					{
						Rect rectLine = THelperRect.CreateRect(1f/10f, nextLinePosition, 8/10f, 1f/10f);

						DrawLine(rectLine, TConst.GetSingleton().Image.OutGameGUI.AchievementsDaily,
						         TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Complete All Bonus"),
						         null, 5);

						nextLinePosition += 12/100f;
					}
				}

				AddControl(new TButton(THelperRect.CreateRect(3/10f, 85/100f, 4/10f, 8/100f),
					TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Back to Menu"),
				           BackToMenu));
			}
		}

		void BackToMenu()
		{
			// The scene is popped first so the end-of-campaign dialog attaches to the scene
			// underneath.
			TScene.PopScene();

            // The dialog needs a campaign attempt and at least 3 diamonds won.
            if (m_IsAttemptToCompleteCampaign == true && m_DiamondWon >= 3)
            {
				new TEndOfCampaignDialog(TScene.CurrentScene, m_AvatarOrNull);
            }

			// Both branches push a TSceneLoadingNoAd with no argument.
			if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull == null ||
				TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.HasBoughtSomething == false)
				{
					TScene.PushScene(new TSceneLoadingNoAd(null));
				}
			else
			{
				TScene.PushScene(new TSceneLoadingNoAd(null));
			}
		}


		#region IOnMessageReceived implementation

		/// <summary>
		/// Copies level, XP, equipment and characteristics from the reply into m_AvatarOrNull, and
		/// stores the avatar's static info as the current one.
		/// </summary>
		public void OnMessageReceived(TMessage message)
		{
			if (message is TMessageGetAvatarEquipment)
			{
				TMessageGetAvatarEquipment messageGetAvatarEquipment = message as TMessageGetAvatarEquipment;

				m_AvatarOrNull.Level = messageGetAvatarEquipment.Avatar.Level;
				m_AvatarOrNull.XP = messageGetAvatarEquipment.Avatar.XP;
				TStorageSingleton.GetSingleton().CurrentAvatarStaticInfoOrNull = messageGetAvatarEquipment.Avatar.AvatarStaticInfo;

				m_AvatarOrNull.Equipment = messageGetAvatarEquipment.Equipment;
				m_AvatarOrNull.Caracteristics = messageGetAvatarEquipment.Caracteristics;

				if (messageGetAvatarEquipment.Caracteristics.SkillValuesAlreadyIncreased(true) == 0)
				{
					TBonusAndSkillArray skillArray = null;

					TUnitTypeCacheElement unitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(
						m_AvatarOrNull.AvatarStaticInfo.IdUnitTypeVer, null);

					bool isAvatar = unitTypeCacheElement.GetOrCreateUnitType().IsAvatar(out skillArray);
				}
					
				// The avatar panel and the bestiary button share one container around the updated
				// avatar.
				TAvatarContainer avatarContainer = new TAvatarContainer(m_AvatarOrNull);

				TAvatarGold avatarChoice = new TAvatarGold(
					THelperRect.FullWindow,
					true,
					avatarContainer);

				AddControl(avatarChoice);
				AddControl(new TButtonBestiary(THelperRect.FullWindow, avatarContainer));
			}
        }

        #endregion
    }
}
