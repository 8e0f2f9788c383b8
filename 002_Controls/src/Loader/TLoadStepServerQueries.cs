/*
 * A loading step that sends the startup server requests and queues resource downloads on its first
 * call, then finishes once the constants and a login reply have both arrived. Load starts the work
 * through LaunchGetConfig and returns false. On its next call it preloads a fixed list of asset
 * bundles once. Every request passes this object as the receiver, so replies reach
 * OnMessageReceived. That handler stores results in the player storage singleton and sends each
 * received object through LoadDependencies, which requests the unit types, FX, animations, images,
 * sounds and artifacts it refers to. m_LoginDone is set by either login reply or by the guest
 * path, and Load checks it before it can report success.
 */
using System;
using Client.Loader;
using Common.Interface;
using Common.Avatar;
using Common.World;
using Common.Protocol;
using Common.Generic;
using Message.Config;
using Message.Ressource;
using Message.User;
using Message.Action;
using Message.Image;

namespace Loader
{
	public class TLoadStepServerQueries : TLoadStep, IOnUnitTypeLoaded, IOnMessageReceived
    {
        /// <summary>
        /// Set only by the check-reply branches of OnMessageReceived or by OnKongregateGuest; Load
        /// returns false while this is still false.
        /// </summary>
        private bool m_LoginDone;
		private ILog m_Logger;
        /// <summary>
        /// Makes the asset bundle preload run once, on the first non-first call of Load.
        /// </summary>
        private bool m_PreloadAssetBundleLaunched;

		public TLoadStepServerQueries (ILog logger)
		{
            m_LoginDone = false;
			m_Logger = logger;
		}

		/// <summary>
		/// The first call only sends requests and always returns false, so completion is checked
		/// from the second call on.
		/// </summary>
		protected override bool Load (bool isFirstCall, ILog logger, out string error)
		{
			error = null;
			if (isFirstCall) {
				TLoaderSingleton.GetSingleton ().RessourceLoader.SendInitQueries ();
				LaunchGetConfig(logger);
				return false;
            }

            // Runs a single time, after the requests from the first call are in flight; the flag
            // is set before the loop, so the preload is not repeated on later calls.
            if (!m_PreloadAssetBundleLaunched)
            {
                TUnitTypeLoaderUnity unitTypeLoader = TLoaderSingleton.GetSingleton().RessourceLoader.UnitTypeLoader as TUnitTypeLoaderUnity;

		        m_PreloadAssetBundleLaunched = true;
                int[] preloadAssetBundleIdUnitTypeVer = new int[]{2796,4174,4178,4179,4326,4425,4431,4434,4436,4437,4440,4441,4443,4484,4485,4487,4493,4550,4552,4556,4558,4559,4560,4561,4566,4567,4573,4575,4576,4577,4578,4592,4594,4605,4606,4607,4608,4609,4610,4618,4619};
		        foreach (int idUnitTypeVer in preloadAssetBundleIdUnitTypeVer)
		        {
		            unitTypeLoader.PreloadAssetBundle_IFN(idUnitTypeVer);
		        }
            }

			// Both conditions are needed: for example, with the config received but no check reply
			// yet, this stays false.
			bool ret = TLoaderSingleton.GetSingleton ().RessourceLoader.AllConstantReceived && m_LoginDone;
			return ret;
		}

        /// <summary>
        /// Sends the tracking, achievement, config and device-check requests with this object as
        /// the receiver. Between them it queues FX, maps and images, which have no callback.
        /// </summary>
        private void LaunchGetConfig(ILog logger)
        {
            TMessageGetTrackingId msg = new TMessageGetTrackingId();
            TLoaderSingleton.GetSingleton().SendDataAsync(this, msg);

            TMessageGetCampaignAchievement msgAchievement = new TMessageGetCampaignAchievement();
            msgAchievement.IdCampaign = Player.TStorageSingleton.GetSingleton().IdCampaign;
            // The year and the day of the year come from local time, not UTC.
            msgAchievement.Year = DateTime.Now.Year;
            msgAchievement.Day = DateTime.Now.DayOfYear;
            TLoaderSingleton.GetSingleton().SendDataAsync(this, msgAchievement);

            // Every FX and map id in TRessourceConst is requested with a null callback, and the
            // results are discarded.
            foreach (int idFXVer in TRessourceConst.FXList)
            {
                TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(idFXVer, null);
            }

            foreach (int idMapVer in TRessourceConst.MapList)
            {
                TLoaderSingleton.GetSingleton().RessourceLoader.GetMap_IFP(idMapVer, null);
            }

            TLoaderSingleton.GetSingleton().RessourceLoader.LoadImageList(TRessourceConst.ImageList, TMsgStructImage.LIMIT_PIXEL);

            TMessageGetConfig msgConfig = new TMessageGetConfig();
            msgConfig.IdCampaign = Player.TStorageSingleton.GetSingleton().IdCampaign;
            msgConfig.Name = "Unity";
            msgConfig.BrowserVersion = "1.0";
            msgConfig.ProductName = "Unity";
            msgConfig.ProductVersion = "1.0";
            msgConfig.Platform = "Unity";
            msgConfig.UserAgent = "Unity";
            msgConfig.CookiesEnabled = false;
            TLoaderSingleton.GetSingleton().SendDataAsync(this, msgConfig);

            TMessageCheckUnity msgCheckUser = new TMessageCheckUnity();
            msgCheckUser.UnityId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            msgCheckUser.IdCampaign = Player.TStorageSingleton.GetSingleton().IdCampaign;
            // Local offset from UTC in whole minutes: UTC+5:30 gives 330 and UTC-8 gives -480.
            // Rounding absorbs the ticks between the two clock reads.
            msgCheckUser.UtcOffset = (int)Math.Round((DateTime.Now - DateTime.UtcNow).TotalMinutes);
            TLoaderSingleton.GetSingleton().SendDataAsync(this, msgCheckUser);

            logger.Log(-1, () => "Other Unity Loading... "+msgCheckUser.UnityId);
        }

        /// <summary>
        /// Marks the login as done without any check reply and flags the loader to ask for a login,
        /// so Load can still finish.
        /// </summary>
        private void OnKongregateGuest()
        {
            TLoaderSingleton.GetSingleton().AskForKongregateLogin = true;
            m_LoginDone = true;
        }

		#region IOnMessageReceived implementation

		/// <summary>
		/// Dispatches on the runtime message type; any type not matched here is ignored.
		/// </summary>
		public void OnMessageReceived (TMessage message)
		{
			if (message is TMessageGetTrackingId)
			{
				Player.TStorageSingleton.GetSingleton().TrackingId = (message as TMessageGetTrackingId).Id;
			}
			else if (message is TMessageGetCampaignAchievement)
			{
			    // The dependencies of both lists are requested before the achievement engine is
			    // initialised with them.
			    TList<TMsgStructAchievement> achievementList = (message as TMessageGetCampaignAchievement).AchievementList;
                foreach (var achievement in achievementList)
                {
                    LoadDependencies(achievement);
                }

                TList<TMsgStructAchievementSimple> achievementDailyList = (message as TMessageGetCampaignAchievement).AchievementDailyList;
                foreach (var achievement in achievementDailyList)
                {
                    LoadDependencies(achievement);
                }

                Player.TStorageSingleton.GetSingleton().AchievementEngine.Init(achievementList, achievementDailyList);
			}
			else if(message is TMessageGetConfig)
			{
			    TMessageGetConfig actualMsg = message as TMessageGetConfig;
				Player.TStorageSingleton.GetSingleton().MessageGetConfigReceived = actualMsg;

			    m_Logger.Log(-1, () => "INIT TConst");

                TConst.Init(actualMsg.Const);

                if (Player.TStorageSingleton.GetSingleton().IdCampaign == 2)
                {
                    TConstCampaign campaignConst = actualMsg.Const.Campaign1;
                    actualMsg.Const.Campaign1 = null;
                    TConstUnit unitConst = actualMsg.Const.Campaign2.Unit;
                    actualMsg.Const.Campaign2.Unit = null;

                    LoadDependencies(actualMsg.Const);

                    actualMsg.Const.Campaign1 = campaignConst;
                    actualMsg.Const.Campaign2.Unit = unitConst;
                }
                else
                {
                    TConstCampaign campaignConst = actualMsg.Const.Campaign2;
                    actualMsg.Const.Campaign2 = null;
                    TConstUnit unitConst = actualMsg.Const.Campaign1.Unit;
                    actualMsg.Const.Campaign1.Unit = null;

                    LoadDependencies(actualMsg.Const);

                    actualMsg.Const.Campaign2 = campaignConst;
                    actualMsg.Const.Campaign1.Unit = unitConst;
                }

                foreach (TServerAction serverAction in actualMsg.ServerActionList)
			    {
			        LoadDependencies(serverAction);
			    }

			    // Gold is requested unconditionally, and then each id is decoded from the binary
			    // artifact list.
			    TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact_IFP(TArtifactConst.GOLD, null);
				TList<int> artifacts = Common.Helper.THelperIntList.GetIntListFromBinary( actualMsg.ArtifactIdList );
				foreach( int artifactIdVer in artifacts )
				{
					TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact_IFP(artifactIdVer, null);
				}

				// Requests the "EN" dictionary with the server-provided hash; the result goes to
				// the loader singleton's callback.
				TLoaderSingleton.GetSingleton().RessourceLoader.LoadI18NLangageDico("EN", actualMsg.I18NHash, TLoaderSingleton.GetSingleton().OnI18NDicoReceived);
			}
            else if (message is TMessageCheckUnity)
            {
                TMessageCheckUnity actualMsg = message as TMessageCheckUnity;
                m_Logger.Log(-1, () => "TMessageCheckUnity received, user is " + actualMsg.MsgStructUserDetail.Login + " with id=" + actualMsg.MsgStructUserDetail.UserId+" and UnityId="+actualMsg.UnityId);

                // Both check replies set the user auth and the Tapjoy id. Only this branch also
                // sends the LOGIN tracking action.
                Player.TStorageSingleton.GetSingleton().SetUserAuth(actualMsg.MsgStructUserDetail);
                TapjoyPlugin.SetUserID(actualMsg.MsgStructUserDetail.UserId.ToString(System.Globalization.CultureInfo.InvariantCulture));

                OutGameGUI.TSceneMain.ConsecutiveDaysCount = actualMsg.ConsecutiveDaysCount;
                OutGameGUI.TSceneMain.GiftIndiceOrMinusOne = actualMsg.GiftIndiceOrMinusOne;

                TMessageBigBrother bigBrotherMessage = new TMessageBigBrother();
                bigBrotherMessage.IdBigBrotherAction = TBigBrotherActionConst.LOGIN;
                Player.TStorageSingleton.GetSingleton().SendDataAsync(this, bigBrotherMessage);

                // The in-game debug panel is enabled only for dev users.
                InGameDebug.TInGameDebugPanel.GetSingleton().IsEnabled = Player.TStorageSingleton.GetSingleton().MsgStructUserDetail.IsDev;

                // Setting this flag lets Load return true once the constants are also received.
                m_LoginDone = true;

            }
            else if (message is TMessageCheckKongregate)
            {
                TMessageCheckKongregate actualMsg = message as TMessageCheckKongregate;
                m_Logger.Log(-1, () => "TMessageCheckKongregate received, user is " + actualMsg.MsgStructUserDetail.Login + " with id=" + actualMsg.MsgStructUserDetail.UserId + " and KongregateId=" + actualMsg.KongregateUserId);

                Player.TStorageSingleton.GetSingleton().SetUserAuth(actualMsg.MsgStructUserDetail);
                TapjoyPlugin.SetUserID(actualMsg.MsgStructUserDetail.UserId.ToString(System.Globalization.CultureInfo.InvariantCulture));

                OutGameGUI.TSceneMain.ConsecutiveDaysCount = actualMsg.ConsecutiveDaysCount;
                OutGameGUI.TSceneMain.GiftIndiceOrMinusOne = actualMsg.GiftIndiceOrMinusOne;

                InGameDebug.TInGameDebugPanel.GetSingleton().IsEnabled = Player.TStorageSingleton.GetSingleton().MsgStructUserDetail.IsDev;

                m_LoginDone = true;
            }

		}

		#endregion

        /// <summary>
        /// Make All Asynchronous Query requested by constants
        /// </summary>
        /// <param name="super">instance whose dependencies are loaded</param>
        private void LoadDependencies(TSuper super)
        {
            // A null object has no dependencies. Otherwise the ODX type data fills seven id lists
            // from the object's runtime type.
            if (super == null) return;
            Common.ODX.TODXTypeData odxType = Common.ODX.TODX.GetSingleton().GetTypeData(super.GetType());
            TList<int> idAnimationKeyListHolder;
            TList<int> idUnitTypeVerHolder;
            TList<int> idFXVerHolder;
            TList<int> idAnimationVerHolder;
            TList<int> idImageVerHolder;
            TList<int> idSoundVerHolder;
            TList<int> idArtefactVerHolder;
            odxType.GetDependencies(super, out idAnimationKeyListHolder, out idUnitTypeVerHolder, out idFXVerHolder, out idAnimationVerHolder, out idImageVerHolder, out idSoundVerHolder, out idArtefactVerHolder);

            // Ids that are zero or negative are skipped. A non-null element is built right away
            // through OnUnitTypeLoaded.
            foreach (int idUnitTypeVer in idUnitTypeVerHolder)
            {
                if (idUnitTypeVer > 0)
                {
                    TUnitTypeCacheElement unitType = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(idUnitTypeVer, null);
                    if (unitType != null)
                    {
                        OnUnitTypeLoaded(idUnitTypeVer);
                    }
                }
            }

            foreach (int idFXVer in idFXVerHolder)
            {
                if (idFXVer > 0)
                {
                    TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(idFXVer, null);
                }
            }

            foreach (int idAnimationVer in idAnimationVerHolder)
            {
                if (idAnimationVer > 0)
                {
                    TLoaderSingleton.GetSingleton().RessourceLoader.GetAnimationKeyList_IFP(idAnimationVer, null);
                }
            }

            // Images are sent as one batch with the same pixel limit as in LaunchGetConfig,
            // without the >0 filter the other lists use.
            if (idImageVerHolder.Count > 0)
            {
                TLoaderSingleton.GetSingleton().RessourceLoader.LoadImageList(idImageVerHolder, TMsgStructImage.LIMIT_PIXEL);
            }

            foreach (int idSoundVer in idSoundVerHolder)
            {
                if (idSoundVer > 0)
                {
                    TLoaderSingleton.GetSingleton().RessourceLoader.GetOrCreateSound(idSoundVer);
                }
            }

            foreach (int idArtefactVer in idArtefactVerHolder)
            {
                if (idArtefactVer > 0)
                {
                    TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact_IFP(idArtefactVer, null);
                }
            }
        }

        /// <summary>
        /// Fetches the element again and builds its unit type. It expects the id to resolve to a
        /// non-null element.
        /// </summary>
        public void OnUnitTypeLoaded(int idUnitTypeVer)
        {
            TUnitTypeCacheElement unitType = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(idUnitTypeVer, null);
            unitType.GetOrCreateUnitType();
        }
    }
}
