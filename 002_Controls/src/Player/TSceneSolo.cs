/*
 * Runs a single-player map locally. The scene loads the map, builds a standalone map handler with
 * one world client, and ticks it each frame once the map is loaded and the fog-of-war data is
 * ready. Loading goes from OnShow to OnMapLoaded, which is queued for the next frame when the map
 * is already available. From there it goes to the handler's OnMapLoadingEnded callback, which sets
 * up the background, view scale and player id and asks the server to create a game record. Server
 * replies arrive in OnMessageReceived and supply the explored map and the game id. Explored-zone
 * and persistent-data changes on campaign maps are sent to the server, and end-of-game info is
 * reported as finished-map and stats messages.
 */
using System;
using Client.Loader;
using Client.Service;
using Client.View;
using Common;
using Common.Geom;
using Common.RealTime;
using Common.Server;
using Common.Unit;
using Common.World;
using Player.Map;
using Common.Avatar;
using Common.Protocol;
using Message.Map;
using Message.Avatar;
using Player.Avatar;
using Controls;
using Message.Game;
using Client.Protocol;
using Message.Ressource;
using UnitTemplate;
using Canvas;

namespace Player
{
    public class TSceneSolo : TSceneWorld, IOnMessageReceived, IOnMapLoaded
    {
        EMapDifficulty m_MapDifficulty;

        public override EMapDifficulty MapDifficulty { get { return m_MapDifficulty; } }
        public int I18NKeyMapName { get { return m_I18NKeyMapName; } }

        TWorldPersistentData m_WorldPersistentData;
        TChannelLocal m_Channel;
        TStandaloneMapHandlerUnity m_StandaloneMapHandler;

        TAvatar m_Avatar;
        protected override TAvatar AvatarOrNull { get { return m_Avatar; } }

        TMapConfigurationCampaign m_MapConfigurationCampaign;

        /// <summary>
        /// Zero marks a non-campaign map. It turns off explored-map loading, persistent-data
        /// saving, finished-map reports and the intro text.
        /// </summary>
        int m_IdCampaignMapOrZero;
        /// <summary>
        /// Stays 0 until the server answers TMessageCreateSoloGame; end-of-game stats are sent only
        /// once it is positive.
        /// </summary>
        int m_IdGame;
        int m_I18NKeyMapName;

        /// <summary>
        /// Counts DisplayIntro_IFN calls on campaign maps and stops rising at 3.
        /// </summary>
        int m_IntroHasBeenDisplayed;

        public override bool IsSurvival() { return m_I18NKeyMapName == 392; }

        public TSceneSolo(
            int idMapVer,
            EMapDifficulty mapDifficulty,
            TAvatar avatar,
            int idCampaignMapOrZero,
            int i18nKeyMapName,
            bool hasLoots,
            TMapConfigurationCampaign mapConfigurationCampaign,
            TWorldPersistentData worldPersistentDataOrNull)
            : base(idMapVer, avatar.AvatarStaticInfo)
        {
            // Sets a static loot switch read through TLootQuantity; OnHide sets it back to false
            // whenever this scene is hidden.
            UnitTemplate.Common.TLootQuantity.NO_LOOT = !hasLoots;

            m_MapDifficulty = mapDifficulty;
            m_Avatar = avatar;
            m_IdCampaignMapOrZero = idCampaignMapOrZero;
            m_I18NKeyMapName = i18nKeyMapName;
            m_MapConfigurationCampaign = mapConfigurationCampaign;
            m_WorldPersistentData = worldPersistentDataOrNull;
            // A missing persistent data object is replaced by an empty one, so the change callback
            // can always be attached.
            if (m_WorldPersistentData == null)
            {
                m_WorldPersistentData = new TWorldPersistentData();
            }
            m_WorldPersistentData.OnChanged = OnWorldPersistentDataChanged;
        }

        internal override void StartGame(TMapConfiguration mapConfiguration, TScenarioType scenarioType)
        {
            // Ignores the configuration passed in and starts the base game with the campaign
            // configuration given to the constructor.
            base.StartGame(m_MapConfigurationCampaign, scenarioType);
        }

        public override void OnHide()
        {
            base.OnHide();
            UnitTemplate.Common.TLootQuantity.NO_LOOT = false;
        }

        public override void OnShow()
        {
            base.OnShow();

            TAvatarContainer avatarContainer = new TAvatarContainer(m_Avatar);
            // Resets the special offer of dealers 3, 4 and 5 for this avatar, each only if that
            // key is present in the dictionary.
            if (TStorageSingleton.GetSingleton().DealerDataDico.ContainsKey(3))
            {
                TStorageSingleton.GetSingleton().DealerDataDico[3].ResetSpecialOffer(0, avatarContainer);
            }
            if (TStorageSingleton.GetSingleton().DealerDataDico.ContainsKey(4))
            {
                TStorageSingleton.GetSingleton().DealerDataDico[4].ResetSpecialOffer(0, avatarContainer);
            }
            if (TStorageSingleton.GetSingleton().DealerDataDico.ContainsKey(5))
            {
                TStorageSingleton.GetSingleton().DealerDataDico[5].ResetSpecialOffer(0, avatarContainer);
            }

            global::Loader.TLoaderSingleton.GetSingleton().Logger.Log(Common.Helper.eLogLevel.eDebug, delegate()
            {
                return "Load map " + IdMapVer;
            });
            // The scene itself is handed to GetMap_IFP. A non-null result means the map is already
            // available, and OnMapLoaded is then queued with forceAsync so it runs at the start of
            // the next OnUpdate instead of inside OnShow. The id is copied to a local before the
            // delegate captures it.
            TMapCacheElement mapCacheElement = global::Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetMap_IFP(IdMapVer, this);
            if (mapCacheElement != null)
            {
                int idMapVer = this.IdMapVer;
                TScene.Dispatch_IFN(true, delegate()
                {
                    this.OnMapLoaded(idMapVer);
                });
            }
        }

        public void OnMapLoaded(int idMapVer)
        {
            global::Loader.TLoaderSingleton.GetSingleton().Logger.Log(Common.Helper.eLogLevel.eDebug, delegate()
            {
                return "OnMapLoaded";
            });

            // Avatar id 0 gets grey fog and no explored-map request; any other avatar gets black
            // fog. m_FOWReceived is set at once, except for a campaign map with a real avatar,
            // where it waits for the TMessageAskExploredMap reply; until then DoOnUpdate does not
            // tick the handler.
            EFogOfWarType fogOfWarType = EFogOfWarType.Grey;
            if (m_Avatar.Id != 0)
            {

                fogOfWarType = EFogOfWarType.Black;

                if (m_IdCampaignMapOrZero != 0)
                {
                    TMessageAskExploredMap messageAskExploredMap = new TMessageAskExploredMap();
                    messageAskExploredMap.IdAvatar = m_Avatar.Id;
                    messageAskExploredMap.IdCampaignMap = m_IdCampaignMapOrZero;
                    TStorageSingleton.GetSingleton().SendDataAsync(this, messageAskExploredMap);
                }
                else
                {
                    m_FOWReceived = true;
                }
            }
            else
            {
                m_FOWReceived = true;
            }

            // The handler is created, given its single world client and started before LoadMap;
            // OnMapLoadingEnded later reads that client as WorldClientList[0].
            m_StandaloneMapHandler = new TStandaloneMapHandlerUnity("Player", global::Loader.TLoaderSingleton.GetSingleton().Logger, true, OnMapLoadingStarted, OnMapLoadingEnded, this);
            m_StandaloneMapHandler.AddWorldClient("WorldClient", global::Loader.TLoaderSingleton.GetSingleton().Logger, false, 0, fogOfWarType);
            m_StandaloneMapHandler.Start();

            m_StandaloneMapHandler.LoadMap(idMapVer, m_Avatar, false, global::Loader.TLoaderSingleton.GetSingleton().Logger, m_WorldPersistentData, this.MapDifficulty);
        }

        internal void SetChannel(TChannelLocal channel)
        {
            m_Channel = channel;
        }

        public void OnMapLoadingStarted()
        {
            global::Loader.TLoaderSingleton.GetSingleton().Logger.Log(Common.Helper.eLogLevel.eDebug, delegate()
            {
                return "OnMapLoadingStarted";
            });
        }
        public void OnMapLoadingEnded(Message.Directory.TMsgStructDirectoryItem backgroundImage, int limitPixelDefinition, byte[] compressedMinimapOrNull)
        {
            global::Loader.TLoaderSingleton.GetSingleton().Logger.Log(Common.Helper.eLogLevel.eDebug, delegate()
            {
                return "OnMapLoadingEnded";
            });

            // A temporary mobile covering the whole world, from the origin to the world size,
            // supplies the matrix for the static background sprite and is killed once the sprite
            // is added.
            TBoundingBox2D boundingBox2D = new TBoundingBox2D(new TVector2D(0d, 0d), ((TWorldClient)m_StandaloneMapHandler.WorldClientList[0]).WorldSlave.Size);
            TMobile mobile = new TMobileWorld(boundingBox2D, this.WorldSlave);

            // The background definition is capped at 512, so 1024 becomes 512 while 300 stays 300.
            if (limitPixelDefinition > 512) limitPixelDefinition = 512;

            TLeefFixedWithSpriteList.AddStaticLeef(this.WorldSlave, backgroundImage.IdVer, limitPixelDefinition, this.View, TLeefZIndex.INFINITE, mobile.MatrixLocalToWorld, false, false);

            mobile.Kill();

            this.AddLeefFOW_IFN();

            // The view scale grows with screen height from 42 at 600 pixels; for example, 1200
            // pixels gives 84.
            this.View.Scale = 42d * (UnityEngine.Screen.height / 600d);

            ((TWorldClient)this.m_StandaloneMapHandler.WorldClientList[0]).WorldSlave.WorldClientData.InitWithMapConfig(0, m_StandaloneMapHandler.ScenarioType);

            // If several peoples are flagged as player, the last one in the list is kept.
            foreach (TPeople people in m_StandaloneMapHandler.WorldMaster.PeopleList)
            {
                if (people.IsPlayer) // A little to long to get just the player...
                {
                    this.m_PlayerPeopleId = people.Id;
                }
            }

            // Ends IsLoading; ticking still also needs m_FOWReceived.
            m_IsMapAllLoaded = true;

            TMessageCreateSoloGame messageCreateSoloGame = new TMessageCreateSoloGame();
            // Difficulty is sent as 0 for Easy or any other value, 1 for Normal and 2 for Hard.
            // The reply carrying the game id is handled in OnMessageReceived.
            messageCreateSoloGame.Difficulty = 0;
            if (this.MapDifficulty == EMapDifficulty.Normal) messageCreateSoloGame.Difficulty = 1;
            if (this.MapDifficulty == EMapDifficulty.Hard) messageCreateSoloGame.Difficulty = 2;
            messageCreateSoloGame.IdAvatar = m_Avatar.Id;
            messageCreateSoloGame.IdMapVer = m_StandaloneMapHandler.IdMapVer;
            TStorageSingleton.GetSingleton().SendDataAsync(this, messageCreateSoloGame);
        }

        public override void DoOnUpdate(UnityEngine.Camera camera, double scale)
        {
            // Both flags must be set before the handler is ticked, while the base IOnUpdate pass
            // runs every frame regardless.
            if (m_IsMapAllLoaded && m_FOWReceived)
            {
                TPerf.Start("MainScript: Update(): StandaloneMapHandler.Tick()");
                m_StandaloneMapHandler.Tick();
                TPerf.Stop("MainScript: Update(): StandaloneMapHandler.Tick()");
            }
            base.DoOnUpdate(camera, scale);
        }

        public override void SendAIRequest(Common.CommandBase.TCommandAtomic commandAtomic)
        {
            m_Channel.SendAIRequest(commandAtomic);
        }

        public override void SendCommandServer(TCommandServer command)
        {
            // Commands are dropped until SetChannel has supplied a channel.
            if (m_Channel != null) m_Channel.SendCommandServer(command);
        }

        public override void Stop()
        {
            base.Stop();

            // The handler is stopped only if it was started.
            if (m_StandaloneMapHandler.IsStarted)
            {
                m_StandaloneMapHandler.Stop();
            }
        }

        public void OnMessageReceived(TMessage message)
        {
            // The explored-map reply carries compressed map data. The fog manager is seeded with
            // it and given OnExploredZoneChanged to report later changes.
            if (message is TMessageAskExploredMap)
            {
                m_FOWReceived = true;

                FogOfWarManager.InitExplorerZone(OnExploredZoneChanged, (message as TMessageAskExploredMap).CompressedExploredMap);
            }
            else if (message is TMessageCreateSoloGame)
            {
                TMessageCreateSoloGame messageCreateSoloGame = message as TMessageCreateSoloGame;
                m_IdGame = messageCreateSoloGame.IdGame;
                m_StandaloneMapHandler.OnGameIdReceived(m_IdGame);
            }
            else if (message is TMessageSaveSinglePlayerGameStats)
            {
                // Once the stats save is answered, the user auth is set again from the stored user
                // detail.
                TStorageSingleton.GetSingleton().SetUserAuth(TStorageSingleton.GetSingleton().MsgStructUserDetail);
            }
        }

        public void OnExploredZoneChanged(byte[] exploredZoneCompressedData)
        {
            // Sends the new compressed explored zone for this avatar and campaign map without
            // waiting for a reply.
            TMessageSetExploredMap messageSetExploredMap = new TMessageSetExploredMap();
            messageSetExploredMap.IdAvatar = m_Avatar.Id;
            messageSetExploredMap.IdCampaignMap = m_IdCampaignMapOrZero;
            messageSetExploredMap.CompressedExploredMap = exploredZoneCompressedData;

            TStorageSingleton.GetSingleton().FireMessageAsync(messageSetExploredMap);
        }

        public void OnExploredZoneChangedNoAction(byte[] exploredZoneCompressedData)
        {
        }

        public void OnWorldPersistentDataChanged(TWorldPersistentData worldPersistentData)
        {
            // Saved even if we loose (for tutorial for example)...
            if (m_IdCampaignMapOrZero > 0)
            {
                // Hooked as OnChanged in the constructor; the whole data object is sent together
                // with the avatar and campaign map ids.
                TMessageSetWorldPersistentData messageSetWorldPersistentData = new TMessageSetWorldPersistentData();
                messageSetWorldPersistentData.IdAvatar = m_Avatar.Id;
                messageSetWorldPersistentData.IdCampaignMap = m_IdCampaignMapOrZero;
                messageSetWorldPersistentData.WorldPersistentData = worldPersistentData;
                TStorageSingleton.GetSingleton().FireMessageAsync(messageSetWorldPersistentData);
            }
        }

        protected override void SendEndOfGameInfoToServer(TXPResult xpResultOrNull)
        {
            // Nothing is reported without end-of-game info. playerPeople is looked up by the id
            // found in OnMapLoadingEnded.
            if (WorldSlave.EndOfGameInfo != null)
            {
                TPeople playerPeople = WorldSlave.GetPeopleFromId(m_PlayerPeopleId);

                // A finished-map message is sent only for a campaign map the player won, with the
                // flag for the current difficulty set.
                if (m_IdCampaignMapOrZero != 0 && WorldSlave.EndOfGameInfo.WinnerPeopleList.Contains(playerPeople))
                {
                    // We completed it!
                    TMessageSetFinishedMap messageSetFinishedMap = new TMessageSetFinishedMap();
                    messageSetFinishedMap.IdAvatar = m_Avatar.Id;
                    messageSetFinishedMap.IdCampaignMap = m_IdCampaignMapOrZero;
                    switch (this.MapDifficulty)
                    {
                        case EMapDifficulty.Easy:
                            messageSetFinishedMap.CompletedEasy = true;
                            break;
                        case EMapDifficulty.Normal:
                            messageSetFinishedMap.CompletedNormal = true;
                            break;
                        case EMapDifficulty.Hard:
                            messageSetFinishedMap.CompletedHard = true;
                            break;
                    }
                    TStorageSingleton.GetSingleton().SendDataAsync(this, messageSetFinishedMap);
                }

                // Stats need a game id from the server. The player's state is decided in this
                // order: winner, loser, draw, and otherwise abandon.
                if (m_IdGame > 0)
                {
                    TMessageSaveSinglePlayerGameStats messageSaveSinglePlayerGameStats = new TMessageSaveSinglePlayerGameStats();
                    messageSaveSinglePlayerGameStats.IdGame = m_IdGame;
                    if (WorldSlave.EndOfGameInfo.WinnerPeopleList.Contains(playerPeople))
                    {
                        messageSaveSinglePlayerGameStats.IdGameUserState = TGameUserStateConst.WINNER;

						// Achievements are updated on the master world's people with the same id,
						// not on the slave-world copy.
						TPeople reelPlayerPeople = m_StandaloneMapHandler.WorldMaster.GetPeopleFromId(playerPeople.Id);

                        if (reelPlayerPeople.AchievementUserData != null)
                        {
							reelPlayerPeople.World.AchievementEngine.OnMapWon(reelPlayerPeople.AchievementUserData);

                            int idFirstWonMap;
                            // Map-completed and diamond achievements are raised only when a map
                            // configuration exists and reports the map as not yet completed at
                            // this difficulty; the id it returns goes to OnDiamondWon.
                            if (MapConfiguration != null && !MapConfiguration.AlreadyCompletedAtThisDifficulty(out idFirstWonMap))
                            {
                                reelPlayerPeople.World.AchievementEngine.OnMapCompleted(reelPlayerPeople.AchievementUserData, this.MapDifficulty == EMapDifficulty.Easy, this.MapDifficulty == EMapDifficulty.Normal, this.MapDifficulty == EMapDifficulty.Hard);
                                reelPlayerPeople.World.AchievementEngine.OnDiamondWon(reelPlayerPeople.AchievementUserData, idFirstWonMap);
                            }
                        }
                    }
                    else if (WorldSlave.EndOfGameInfo.LooserPeopleList.Contains(playerPeople))
                    {
                        messageSaveSinglePlayerGameStats.IdGameUserState = TGameUserStateConst.LOOSER;
                    }
                    else if (WorldSlave.EndOfGameInfo.DrawPeopleList.Contains(playerPeople))
                    {
                        messageSaveSinglePlayerGameStats.IdGameUserState = TGameUserStateConst.DRAW;
                    }
                    else
                    {
                        messageSaveSinglePlayerGameStats.IdGameUserState = TGameUserStateConst.ABANDON;
                    }
                    messageSaveSinglePlayerGameStats.LengthInSeconds = WorldSlave.EndOfGameInfo.TotalGameTimeInSeconds;
                    // XP is sent only for a win that has an XP result.
                    if (WorldSlave.EndOfGameInfo.WinnerPeopleList.Contains(playerPeople) && xpResultOrNull != null)
                    {
                        messageSaveSinglePlayerGameStats.XP = xpResultOrNull.XP;
                    }
                    TStorageSingleton.GetSingleton().SendDataAsync(this, messageSaveSinglePlayerGameStats);
                }
            }
        }

        protected override void DisplayIntro_IFN()
        {
            // On a campaign map, the first two calls only count up. The third call shows the intro
            // dialog from the i18n key "UnityIntroCampaignMap_" plus the campaign map id, if that
            // text is non-empty. Later calls find the counter at 3 and do nothing.
            if (m_IntroHasBeenDisplayed <= 2 && m_IdCampaignMapOrZero > 0) // Last stage of tutorial is made TWICE, no need to display the text twice
            {
                m_IntroHasBeenDisplayed++;
                if (m_IntroHasBeenDisplayed == 3)
                {
                    string text = global::Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "UnityIntroCampaignMap_" + m_IdCampaignMapOrZero);
                    if (text != null && text != String.Empty)
                    {
                        TMapIntroDialog introDialog = new TMapIntroDialog(this, text);
                    }
                }
            }
        }

        #region TScene
        /// <summary>
        /// True until OnMapLoadingEnded has run.
        /// </summary>
        public override bool IsLoading { get { return !m_IsMapAllLoaded; } }
        #endregion
    }
}
