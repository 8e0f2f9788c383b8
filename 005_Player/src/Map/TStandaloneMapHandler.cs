/*
 * Runs a single-player game session in-process around one master world, a list of local channels,
 * a list of world clients and a scheduler thread. Start launches the thread, which calls
 * ThreadProc repeatedly to tick the channels and the world scheduler. LoadMap records the session
 * settings and asks the resource loader for the map. OnMapLoaded queues the map's unit types,
 * sounds and image, resets the world and raises a ready flag; ThreadProc then waits for the loader
 * and runs FinishMapLoading, which hands the world setup to the UI thread. Closed action-log items
 * are broadcast to every channel, and world changes always happen under the world's reader/writer
 * lock.
 */
using System;
using System.Collections.Generic;
using Client.Loader;
using Client.Protocol;
using Common;
using Common.Avatar;
using Common.Base;
using Common.CommandBase;
using Common.CommandScript;
using Common.Generic;
using Common.Interface;
using Common.Protocol;
using Common.World;
using Common.Unit;
using Common.ODX;
using Common.Server;
using Player.Helper;
using Common.Lib;
using Message.Ressource;
using Message.Unit;
using Message;
using Message.Common;
using Message.Directory;
using Message.Sound;
using Message.Image;
using Common.Geom;
using Common.Helper;

namespace Player.Map
{
	/// <summary>
	/// Invoked on the UI thread just before the loading-ended callback, once a saved world has been
	/// loaded.
	/// </summary>
	public delegate void OnMapLoadingStarted();

	/// <summary>
	/// Receives the background image item, the map's pixel-definition limit and its compressed
	/// minimap bytes after the world is set up.
	/// </summary>
	public delegate void OnMapLoadingEnded(TMsgStructDirectoryItem content, int limitPixelDefinition, byte[] compressedMinimap);

	/// <summary>
	/// Listens to its own master world through several interfaces: map loading, closed action-log
	/// items, and the death of the avatar unit.
	/// </summary>
	public abstract class TStandaloneMapHandler : TSuper, IOnMapLoaded, IOnActionLogItemClosed, ISendAIRequest, IChannelClient, IOnKillableElementKilled
	{
		private IUIThreadDispatcher m_UIThreadDispatcher;
		public readonly ILog Logger;
		/// <summary>
		/// When false, FinishMapLoading launches neither the map's world command nor the scenario
		/// command.
		/// </summary>
		private readonly bool LaunchScenarioCommand;
		private TWorld m_WorldMaster;
		private TList<TWorldClientCommon> m_WorldClientList;
		private TList<TChannelLocal> m_ChannelList;
		/// <summary>
		/// Non-null only between Start and Stop, which is what IsStarted reports.
		/// </summary>
		private TThreadHandle m_ThreadHandle;
		private int m_IdMapVer;
		private TAvatar m_AvatarOrNull;
		/// <summary>
		/// Tracks the spawned avatar unit and reports its death to this handler; it stays null
		/// until an avatar is spawned.
		/// </summary>
		private TKillableRefWithEvent<TUnit> m_AvatarUnitRef;
		/// <summary>
		/// Applied to the master world after every successful load and stored in its server data.
		/// </summary>
		private TWorldPersistentData m_WorldPersistentData;
		private EMapDifficulty m_MapDifficulty;
		private ILog m_LogScriptOrNull;
		private bool m_IsTest;
		private TScenarioType m_ScenarioType;
		/// <summary>
		/// Set at the end of OnMapLoaded and cleared at the start of FinishMapLoading, so each map
		/// load completes at most once.
		/// </summary>
		private bool m_IsMapReadytoBeLoaded;
		/// <summary>
		/// Replaced by OnMapLoaded with the map's image id and passed to the loading-ended
		/// callback.
		/// </summary>
		private TMsgStructDirectoryItem m_MsgStructImageBackground;
		private OnMapLoadingStarted m_OnMapLoadingStarted;
		private OnMapLoadingEnded m_OnMapLoadingEnded;
		private IRessourceLoaderClient m_RessourceLoaderClient;

		protected IUIThreadDispatcher UIThreadDispatcher
		{
			get { return m_UIThreadDispatcher; }
		}

		public TWorld WorldMaster
		{
			get { return m_WorldMaster; }
		}

		public TList<TWorldClientCommon> WorldClientList
		{
			get { return m_WorldClientList; }
		}

		protected TList<TChannelLocal> ChannelList
		{
			get { return m_ChannelList; }
		}

		public int IdMapVer
		{
			get { return m_IdMapVer; }
		}

		public TAvatar AvatarOrNull
		{
			get { return m_AvatarOrNull; }
		}

		public TScenarioType ScenarioType
		{
			get { return m_ScenarioType; }
		}

		public bool IsStarted
		{
			get { return m_ThreadHandle != null; }
		}

		public void SetIdMapVer(int idMapVer)
		{
			m_IdMapVer = idMapVer;
		}

		public TMsgStructDirectoryItem MsgStructImageBackground
		{
			get { return m_MsgStructImageBackground; }
			set { m_MsgStructImageBackground = value; }
		}

		/// <summary>
		/// Builds the master world with the current campaign's id, achievement engine and tuning,
		/// then creates one empty people on it. A null name leaves the world unnamed; otherwise the
		/// name is prefixed with "WorldMaster".
		/// </summary>
		public TStandaloneMapHandler(string name, ILog logger, bool launchScenarioCommand, OnMapLoadingStarted onMapLoadingStarted, OnMapLoadingEnded onMapLoadingEnded, IRessourceLoaderClient ressourceLoaderClient, IUIThreadDispatcher uiThreadDispatcher)
		{
			m_RessourceLoaderClient = ressourceLoaderClient;
			Logger = logger;
			LaunchScenarioCommand = launchScenarioCommand;

			m_ChannelList = new TList<TChannelLocal>();
			m_WorldClientList = new TList<TWorldClientCommon>();

			m_OnMapLoadingStarted = onMapLoadingStarted;
			m_OnMapLoadingEnded = onMapLoadingEnded;
			m_IdMapVer = 0;
			m_UIThreadDispatcher = uiThreadDispatcher;

			m_MsgStructImageBackground = null;

			if (name == null)
			{
				m_WorldMaster = new TWorld(null, true, true, 0, TStorageSingleton.GetSingleton().IdCampaign,TStorageSingleton.GetSingleton().AchievementEngine, TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Tuning);
			}
			else
			{
				m_WorldMaster = new TWorld("WorldMaster" + name, true, true, 0, TStorageSingleton.GetSingleton().IdCampaign, TStorageSingleton.GetSingleton().AchievementEngine, TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Tuning);
			}
			m_WorldMaster.CreateNewPeople(0, 0, 0, 0, false);
			// Placeholder size; OnMapLoaded replaces it with the real map size.
			m_WorldMaster.Size = new TVector2D(50.0, 40.0);
			m_WorldMaster.Logger = logger;
			// Routes every closed action-log item of the world to OnActionLogItemClosed for
			// broadcasting.
			m_WorldMaster.ActionLog.OnActionLogItemClosed = this;
		}

		/// <summary>
		/// Binds a newly connected channel to the master world's id.
		/// </summary>
		public void OnConnected(TChannel channel)
		{
			channel.SetCurrentWorldId(m_WorldMaster.Id, true);
		}

		public void OnDisconnected(TChannel channel, bool isVolontary)
		{
		}

		/// <summary>
		/// Names the thread after the world, so a world built with a null name yields just "
		/// StandaloneMapHandler".
		/// </summary>
		public void Start()
		{
			m_ThreadHandle = TThreadScheduler.GetSingleton().CreateThread(m_WorldMaster.Name + " StandaloneMapHandler", ThreadProc);
			m_ThreadHandle.Start();
		}

		/// <summary>
		/// Expects Start to have run. The thread is shut down and joined first, so ThreadProc can
		/// no longer touch the world while clients are stopped and the world is killed. Channels
		/// are disconnected last.
		/// </summary>
		public virtual void Stop()
		{
			m_ThreadHandle.AskShutdown();
			m_ThreadHandle.Join();
			m_ThreadHandle = null;

			for (int i = 0; i < m_WorldClientList.Count; i++)
			{
				TWorldClient worldClient = m_WorldClientList[i];
				worldClient.Stop();
			}
			m_WorldClientList.Clear();

			// Killing the world takes the writer lock so no other holder sees it half-destroyed;
			// an exception is logged and the lock is still released.
			try
			{
				m_WorldMaster.WorldReaderWriterLock.AcquireWriterLock();
				m_WorldMaster.Kill();
			}
			catch (Exception exception)
			{
				m_WorldMaster.LogException(exception, delegate() { return "TStandaloneMapHandler.Stop"; });
			}
			finally
			{
				m_WorldMaster.WorldReaderWriterLock.ReleaseWriterLock();
			}
			m_WorldMaster = null;

			for (int i = 0; i < m_ChannelList.Count; i++)
			{
				TChannelLocal channelLocal = m_ChannelList[i];
				channelLocal.Disconnect(true);
			}
			m_ChannelList.Clear();
		}

		/// <summary>
		/// Drains each channel's received commands before ticking the world clients, so clients act
		/// on commands that arrived in the same tick.
		/// </summary>
		public void Tick()
		{
			for (int i = 0; i < m_ChannelList.Count; i++)
			{
				TChannelLocal channelLocal = m_ChannelList[i];
				channelLocal.RunReceivedCommands();
			}
			for (int i = 0; i < m_WorldClientList.Count; i++)
			{
				TWorldClient worldClient = m_WorldClientList[i];
				worldClient.Tick();
			}
		}

		/// <summary>
		/// Only the first channel carries AI requests; with no channel the request is dropped.
		/// </summary>
		public void SendAIRequest(TCommandAtomic command)
		{
			if (m_ChannelList.Count > 0)
			{
				m_ChannelList[0].SendAIRequest(command);
			}
		}

		/// <summary>
		/// Like SendAIRequest, it uses only the first channel and drops the command when there is
		/// none.
		/// </summary>
		public void SendCommandServer(TCommandServer commandServer)
		{
			if (m_ChannelList.Count > 0)
			{
				m_ChannelList[0].SendCommandServer(commandServer);
			}
		}

		/// <summary>
		/// One pass of the handler thread: it ticks the channels, advances the world scheduler,
		/// then checks whether a pending map load can finish. It returns 10 to the thread scheduler
		/// on every pass.
		/// </summary>
		private int ThreadProc()
		{
			for (int i = 0; i < m_ChannelList.Count; i++)
			{
				TChannelLocal channelLocal = m_ChannelList[i];
				channelLocal.Tick();
			}
			m_WorldMaster.Scheduler.Tick();

			// The ready flag is tested first, so the loader is queried only while a load is
			// pending. Finishing also waits until the loader is idle and every unit type of the
			// map is loaded.
			if (m_IsMapReadytoBeLoaded && !m_RessourceLoaderClient.IsDuringLoading(true, true) && m_RessourceLoaderClient.EnsureAllUnitTypeOfMapAreLoaded(m_IdMapVer, new TList<int>()))
			{
				FinishMapLoading();
			}

			return 10;
		}

		/// <summary>
		/// Runs on the handler thread. It clears the flag before anything else so the next pass
		/// does not start a second finish. It makes sure the map's unit types, plus the avatar's
		/// own type, are created, and builds the scenario command before handing the world setup to
		/// the UI thread.
		/// </summary>
		private void FinishMapLoading()
		{
			m_IsMapReadytoBeLoaded = false;
			TList<int> usedIdUnitTypeVerList = new TList<int>();
			if (m_AvatarOrNull != null)
			{
				usedIdUnitTypeVerList.Add(m_AvatarOrNull.AvatarStaticInfo.IdUnitTypeVer);
			}
			m_RessourceLoaderClient.EnsureAllUnitTypeOfMapAreCreated(m_IdMapVer, usedIdUnitTypeVerList);
			TMapCacheElement mapCacheElement = (TMapCacheElement)m_RessourceLoaderClient.GetMap_IFP(m_IdMapVer, null);
			TCommand scenarioCommand = null;
			TWorldCommand worldCommand = null;
			if (LaunchScenarioCommand)
			{
				scenarioCommand = mapCacheElement.ScenarioType.CreateCommandOnServer(m_WorldMaster, m_RessourceLoaderClient);
				worldCommand = mapCacheElement.WorldCommand;
			}

			// The rest runs on the UI thread under the world's writer lock. If the map has no
			// saved world, nothing is set up and no loading callback fires.
			m_UIThreadDispatcher.Dispatch(false, delegate()
				{
					bool hasToRegister = false;
					try
					{
						m_WorldMaster.WorldReaderWriterLock.AcquireWriterLock();
						for (int i = 0; i < m_WorldClientList.Count; i++)
						{
							TWorldClient worldClient = m_WorldClientList[i];
							worldClient.Size = mapCacheElement.Size;
						}
						TSaveWorld saveWorldOrNull = mapCacheElement.DecompressSaveWorld();
						if (saveWorldOrNull != null)
						{
							// Forcing a full load makes the next closed action-log item broadcast
							// a complete world state rather than an incremental update.
							m_WorldMaster.ActionLog.ForceFullLoad();
							m_WorldMaster.LoadSavedWorld(saveWorldOrNull);
							m_WorldMaster.MapDifficulty = m_MapDifficulty;
							if (m_AvatarOrNull != null)
							{
								// The avatar spawns only for the first player people. Achievement
								// data is attached to that people only outside test mode and when
								// the avatar id is non-zero.
								foreach (TPeople people in m_WorldMaster.PeopleList)
								{
									if (people.IsPlayer)
									{
										SpawnAvatar(people);
										if (m_IsTest || m_AvatarOrNull.Id == 0)
										{
											break;
										}
										people.InitAchievementUserData(TStorageSingleton.GetSingleton().AchievementUserData);

										break;
									}
								}
							}

							hasToRegister = true;

							if (hasToRegister)
							{
								m_OnMapLoadingStarted.Invoke();
								m_OnMapLoadingEnded.Invoke(m_MsgStructImageBackground, mapCacheElement.LimitPixelDefinition, mapCacheElement.CompressedMinimap);
								// Adjusts the computer-controlled units. Units that allow the
								// guard order are told to guard their current spot unless the
								// random draw returns zero. On Hard, a level-0 unit gets one
								// level-raise attempt and level-1 or level-2 units get two, so a
								// level-1 unit can reach at most level 3; units at other levels
								// are left alone.
								foreach (TUnit unit in m_WorldMaster.UnitList)
								{
									if (unit.UnitType.AllowedOrderTypeList().Contains(TAIConst.OrderGuardPosition) && !unit.People.IsPlayer && RandomIntBetweenZeroAnd(4) != 0)
									{
										unit.AddOrder(TAIConst.OrderGuardPosition.CreateOrderWithDestination(unit.Position2D), 0, null, -1.0);
									}
									if (m_MapDifficulty == EMapDifficulty.Hard)
									{
										if (!unit.People.IsPlayer)
										{
											int level = THelperLevel.GetLevel(unit);
											if (level == 0)
											{
												THelperLevel.TryToRaiseLevel(unit);
											}
											else if (level == 1)
											{
												THelperLevel.TryToRaiseLevel(unit);
												THelperLevel.TryToRaiseLevel(unit);
											}
											else if (level == 2)
											{
												THelperLevel.TryToRaiseLevel(unit);
												THelperLevel.TryToRaiseLevel(unit);
											}
											// Keeps mana spent consistent with the kill count
											// after raising the level.
											if (THelperLevel.HasNbKill(unit))
											{
												THelperMana.TryToSetManaTotalSpentMatchingNbKill(unit, THelperLevel.GetNbKill(unit));
											}
										}
									}
									else if (m_MapDifficulty == EMapDifficulty.Boss)
									{
										// On Boss, every non-player unit that tracks kills gets a
										// kill count of 6, with mana spent set to match.
										if (!unit.People.IsPlayer && THelperLevel.HasNbKill(unit))
										{
											THelperLevel.SetNbKill(unit, 6);
											THelperMana.TryToSetManaTotalSpentMatchingNbKill(unit, THelperLevel.GetNbKill(unit));
										}
									}
								}
								// The static script is launched before the free one. Only a free
								// runtime that exists and is still alive is kept on the world.
								if (worldCommand != null)
								{
									m_WorldMaster.CommandManager.LaunchCommand(worldCommand.CreateScriptCommand_Static(m_WorldMaster, m_LogScriptOrNull), m_WorldMaster);
									TRuntimeCmd worldCommandRuntime = m_WorldMaster.CommandManager.LaunchCommand(worldCommand.CreateScriptCommand_Free(m_WorldMaster, m_LogScriptOrNull), m_WorldMaster);
									if (worldCommandRuntime != null && !worldCommandRuntime.Killed)
									{
										m_WorldMaster.WorldCommandRuntime_Free = worldCommandRuntime;
									}
								}
								if (scenarioCommand != null)
								{
									m_WorldMaster.CommandManager.LaunchCommand(scenarioCommand, m_WorldMaster);
								}

								// Runs last, so the persistent data can adjust the world after the
								// avatar, units and commands are in place.
								m_WorldPersistentData.ModifyWorldMasterAfterLoad(m_WorldMaster);
								m_WorldMaster.WorldServerData.WorldPersistentData = m_WorldPersistentData;
							}
						}
					}
					catch (Exception exception)
					{
						m_WorldMaster.LogException(exception, delegate() { return "TStandaloneMapHandler.FinishMapLoading"; });
					}
					finally
					{
						m_WorldMaster.WorldReaderWriterLock.ReleaseWriterLock();
					}
				});
		}

		/// <summary>
		/// Places the avatar at the scenario's starting point for that people. The killable
		/// reference registers this handler as its listener, so the avatar's death reaches
		/// OnKillableElementKilled.
		/// </summary>
		private TUnit SpawnAvatar(TPeople people)
		{
			TVector2D position = m_ScenarioType.RetrieveStartingPoint(m_WorldMaster, people);
            
			TUnitType unitType = m_RessourceLoaderClient.GetUnitType(m_AvatarOrNull.AvatarStaticInfo.IdUnitTypeVer);
			TUnit result = THelperAvatar.SpawnAvatar(m_WorldMaster, position, people, m_AvatarOrNull, unitType, m_IsTest);
            
			m_AvatarUnitRef = new TKillableRefWithEvent<TUnit>(this);
			m_AvatarUnitRef.Set(result);

			return result;
		}

		/// <summary>
		/// Stores every session setting before requesting the map, because OnMapLoaded and
		/// FinishMapLoading read them. The handler itself is passed as the IOnMapLoaded argument. A
		/// non-null result means the map is already available, and OnMapLoaded runs at once.
		/// </summary>
		public void LoadMap(int idMapVer, TAvatar avatarOrNull, bool isTest, ILog logScriptOrNull, TWorldPersistentData worldPersistentData, EMapDifficulty mapDifficulty)
		{
			m_LogScriptOrNull = logScriptOrNull;
			m_WorldPersistentData = worldPersistentData;
			m_IdMapVer = idMapVer;
			m_AvatarOrNull = avatarOrNull;
			m_IsTest = isTest;
			m_MapDifficulty = mapDifficulty;

			TMapCacheElement mapCacheElement = (TMapCacheElement)m_RessourceLoaderClient.GetMap_IFP(m_IdMapVer, this);
			if (mapCacheElement != null)
			{
				OnMapLoaded(m_IdMapVer);
			}
		}

		/// <summary>
		/// Collects distinct unit-type version ids in first-seen order from the world command's
		/// dependencies and from the units on the map. For example, if the static command yields 3
		/// and 5 and the free command yields 5 and 8, the result is 3, 5, 8.
		/// </summary>
		public TList<TMsgStructInt> GenerateUsedUnitTypeIdList(TWorldCommand worldCommand)
		{
			TList<TMsgStructInt> result = new TList<TMsgStructInt>();
			TSet<int> alreadyHere = new TSet<int>();

			if (worldCommand.StaticCommandOrNull != null)
			{
				TODXTypeData typeData = TODX.GetSingleton().GetTypeData(worldCommand.StaticCommandOrNull.GetType());
				TList<int> firstList;
				TList<int> idUnitTypeVerList;
				TList<int> thirdList;
				TList<int> fourthList;
				TList<int> fifthList;
				TList<int> sixthList;
				TList<int> seventhList;
				// Only the second dependency list, the unit-type version ids, is used here.
				typeData.GetDependencies(worldCommand.StaticCommandOrNull, out firstList, out idUnitTypeVerList, out thirdList, out fourthList, out fifthList, out sixthList, out seventhList);
				foreach (int item in idUnitTypeVerList)
				{
					TMsgStructInt msgStructInt = new TMsgStructInt();
					msgStructInt.Integer = item;
					if (!alreadyHere.Contains(item))
					{
						result.Add(msgStructInt);
						alreadyHere.Add(item);
					}
				}
			}

			if (worldCommand.FreeCommandOrNull != null)
			{
				TODXTypeData typeData = TODX.GetSingleton().GetTypeData(worldCommand.FreeCommandOrNull.GetType());
				TList<int> firstList;
				TList<int> idUnitTypeVerList;
				TList<int> thirdList;
				TList<int> fourthList;
				TList<int> fifthList;
				TList<int> sixthList;
				TList<int> seventhList;
				typeData.GetDependencies(worldCommand.FreeCommandOrNull, out firstList, out idUnitTypeVerList, out thirdList, out fourthList, out fifthList, out sixthList, out seventhList);
				foreach (int item in idUnitTypeVerList)
				{
					TMsgStructInt msgStructInt = new TMsgStructInt();
					msgStructInt.Integer = item;
					if (!alreadyHere.Contains(item))
					{
						result.Add(msgStructInt);
						alreadyHere.Add(item);
					}
				}
			}

			// The unit scan holds the reader lock. A unit contributes its own type id only when
			// that id is positive, plus the unit-type dependencies of any non-null object
			// property.
			try
			{
				m_WorldMaster.WorldReaderWriterLock.AcquireReaderLock();
				foreach (TUnit unit in m_WorldMaster.UnitList)
				{
					TMsgStructInt msgStructInt = new TMsgStructInt();
					int value = THelperUnitType.GetIdUnitTypeVerOrZero(unit.UnitType);
					if (value > 0)
					{
						msgStructInt.Integer = value;
						if (!alreadyHere.Contains(value))
						{
							result.Add(msgStructInt);
							alreadyHere.Add(value);
						}
					}

					if (unit.UnitType.PropertyList != null)
					{
						foreach (TPropertyType propertyType in unit.UnitType.PropertyList)
						{
							if (propertyType is TPropertyTypeObject)
							{
								TPropertyObject propertyObject = unit.FindProperty(propertyType) as TPropertyObject;

								if (propertyObject.ObjectValue != null)
								{
									TODXTypeData typeData = TODX.GetSingleton().GetTypeData(propertyObject.ObjectValue.GetType());
									TList<int> firstList;
									TList<int> idUnitTypeVerList;
									TList<int> thirdList;
									TList<int> fourthList;
									TList<int> fifthList;
									TList<int> sixthList;
									TList<int> seventhList;
									typeData.GetDependencies(propertyObject.ObjectValue, out firstList, out idUnitTypeVerList, out thirdList, out fourthList, out fifthList, out sixthList, out seventhList);
									foreach (int item in idUnitTypeVerList)
									{
										TMsgStructInt msgStructInt2 = new TMsgStructInt();
										msgStructInt2.Integer = item;
										if (!alreadyHere.Contains(item))
										{
											result.Add(msgStructInt2);
											alreadyHere.Add(item);
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				m_WorldMaster.LogException(ex, () => "TStandaloneMapHandler.GenerateUsedUnitTypeList");
			}
			finally
			{
				m_WorldMaster.WorldReaderWriterLock.ReleaseReaderLock();
			}

			return result;
		}

		/// <summary>
		/// Returns one directory item per distinct unit-type version found on the map; units whose
		/// type has no cache element are skipped. The world lock is not taken here.
		/// </summary>
		public TList<TMsgStructDirectoryItem> GenerateUsedUnitTypeList()
		{
			TList<TMsgStructDirectoryItem> result = new TList<TMsgStructDirectoryItem>();
			TSet<int> alreadyHere = new TSet<int>();

			foreach (TUnit unit in m_WorldMaster.UnitList)
			{
				TUnitTypeCacheElement unitTypeCacheElement = THelperUnitType.GetUnitTypeCacheElementOrNull(unit.UnitType, m_RessourceLoaderClient);
				if (unitTypeCacheElement != null)
				{
					TMsgStructDirectoryItem directoryItem = new TMsgStructDirectoryItem(unitTypeCacheElement.IdVer);
					if (!alreadyHere.Contains(unitTypeCacheElement.IdVer))
					{
						result.Add(directoryItem);
					    alreadyHere.Add(unitTypeCacheElement.IdVer);
					}
					directoryItem.Id = unitTypeCacheElement.Id;
					directoryItem.Version = unitTypeCacheElement.Version;
					directoryItem.Name = unitTypeCacheElement.Name;
					directoryItem.KeyWords = unitTypeCacheElement.KeyWords;
					directoryItem.IdTemplate = unitTypeCacheElement.UnitTemplate.Id;
				}
			}
			return result;
		}

		/// <summary>
		/// Rewrites the world so that every unit type, and every unit-type reference inside object
		/// properties, uses the replacement version from the map. Passes repeat under the writer
		/// lock until one finds nothing to replace. That ends only when no replacement id is itself
		/// a key of the map.
		/// </summary>
		public void UpdateUnitTypeListWithLastVersions(Dictionary<int, int> dicoUnitTypeVerToLast, TODXUpdateLog odxUpdateLog)
		{
			try
			{
				m_WorldMaster.WorldReaderWriterLock.AcquireWriterLock();
				bool hasModificationHappen = true;
				while (hasModificationHappen)
				{
					hasModificationHappen = false;
					foreach (TUnit unit in m_WorldMaster.UnitList)
					{
						int idUnitTypeVerOrZero = THelperUnitType.GetIdUnitTypeVerOrZero(unit.UnitType);
						if (dicoUnitTypeVerToLast.ContainsKey(idUnitTypeVerOrZero))
						{
							hasModificationHappen = true;
							// A unit whose own type is replaced is saved, killed and rebuilt from
							// its save with the new type. The scan then breaks because the unit
							// list has just changed, and the outer loop starts a fresh pass.
							TSaveUnit saveUnit = unit.Save();
							saveUnit.UnitType = m_RessourceLoaderClient.GetUnitType(dicoUnitTypeVerToLast[idUnitTypeVerOrZero]);
							unit.Kill();
							m_WorldMaster.CreateOneUnitFromSave(saveUnit);
							odxUpdateLog.AddUpdateUnitType(idUnitTypeVerOrZero, dicoUnitTypeVerToLast[idUnitTypeVerOrZero]);
							break;
						}
						else
						{
							if (unit.UnitType.PropertyList != null)
							{
								foreach (TPropertyType propertyType in unit.UnitType.PropertyList)
								{
									if (propertyType is TPropertyTypeObject)
									{
										TPropertyObject propertyObject = unit.FindProperty(propertyType) as TPropertyObject;

										if (propertyObject.ObjectValue != null)
										{
											bool hasModification = false;
											// Works on a deep clone and fields marked as unit
											// types. The clone replaces the property value only
											// when at least one id was changed, so unchanged
											// objects stay untouched.
											TSuper clone = TODX.GetSingleton().Clone<TSuper>(propertyObject.ObjectValue);
											TODXExplorer explorer = new TODXExplorer();
											foreach (TPair<TSuper, System.Reflection.FieldInfo> pair in explorer.DeepExploreConstraint<ODXConstraintIsUnitTypeAttribute>(clone))
											{
												int idUnitTypeVer = (int)pair.Second.GetValue(pair.First);
												if (dicoUnitTypeVerToLast.ContainsKey(idUnitTypeVer))
												{
													hasModificationHappen = true;
													hasModification = true;
													pair.Second.SetValue(pair.First, dicoUnitTypeVerToLast[idUnitTypeVer]);
													odxUpdateLog.AddUpdateUnitType(idUnitTypeVer, dicoUnitTypeVerToLast[idUnitTypeVer]);
												}
											}

											if (hasModification)
											{
												propertyObject.ObjectValue = clone;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				m_WorldMaster.LogException(exception, delegate() { return "TStandaloneMapHandler.UpdateUnitTypeWithLastVersions"; });
			}
			finally
			{
				m_WorldMaster.WorldReaderWriterLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Reads the map through the stored m_IdMapVer. It requests every positive unit-type id
		/// listed by the map or by its world command, every positive sound id from the command's
		/// sixth dependency list, and the map image at its pixel-definition limit.
		/// </summary>
		public void OnMapLoaded(int idMapVer)
		{
			TMapCacheElement mapCacheElement = (TMapCacheElement)m_RessourceLoaderClient.GetMap_IFP(m_IdMapVer, null);
			if (mapCacheElement.UnitTypeVerIdList != null)
			{
				foreach (int idUnitTypeVer in mapCacheElement.UnitTypeVerIdList)
				{
					if (idUnitTypeVer > 0)
					{
						m_RessourceLoaderClient.GetUnitType_IFP(idUnitTypeVer, null);
					}
				}
			}

			if (mapCacheElement.WorldCommand != null)
			{
				TODXTypeData typeData = TODX.GetSingleton().GetTypeData(mapCacheElement.WorldCommand.GetType());
				TList<int> firstList;
				TList<int> idUnitTypeVerList;
				TList<int> thirdList;
				TList<int> fourthList;
				TList<int> fifthList;
				TList<int> idSoundList;
				TList<int> seventhList;
				typeData.GetDependencies(mapCacheElement.WorldCommand, out firstList, out idUnitTypeVerList, out thirdList, out fourthList, out fifthList, out idSoundList, out seventhList);
				foreach (int item in idSoundList)
				{
					if (item > 0)
					{
						m_RessourceLoaderClient.GetOrCreateSound(item);
					}
				}

				foreach (int idUnitTypeVer in idUnitTypeVerList)
				{
					if (idUnitTypeVer > 0)
					{
						m_RessourceLoaderClient.GetUnitType_IFP(idUnitTypeVer, null);
					}
				}
			}

			TList<int> idImageVerList = new TList<int>();
			idImageVerList.Add(mapCacheElement.IdImageVer);
			m_RessourceLoaderClient.LoadImageList(idImageVerList, mapCacheElement.LimitPixelDefinition);

			// The scenario type is copied to every world client; SpawnAvatar later uses it to find
			// starting points.
			m_ScenarioType = mapCacheElement.ScenarioType;
			for (int i = 0; i < m_WorldClientList.Count; i++)
			{
				TWorldClient worldClient = m_WorldClientList[i];
				worldClient.ScenarioType = m_ScenarioType;
			}

			// Clears the previous game under the writer lock: persistent data, units and commands
			// are removed, the map size is applied, and game speed is reset to 1.0.
			try
			{
				m_WorldMaster.WorldReaderWriterLock.AcquireWriterLock();
				m_WorldMaster.WorldServerData.WorldPersistentData = null;
				m_WorldMaster.UnitList.KillAllElements();
				m_WorldMaster.CommandManager.KillCommands();
				m_WorldMaster.Size = mapCacheElement.Size;
				m_WorldMaster.Scheduler.SetGameSpeed(1.0);
				m_MsgStructImageBackground = new TMsgStructDirectoryItem(mapCacheElement.IdImageVer);
				for (int i = 0; i < m_WorldClientList.Count; i++)
				{
					TWorldClient worldClient = m_WorldClientList[i];
					worldClient.InterfaceType = mapCacheElement.InterfaceType;
					worldClient.MapConfiguration = mapCacheElement.MapConfiguration;
				}
			}
			catch (Exception exception)
			{
				m_WorldMaster.LogException(exception, delegate() { return "TStandaloneMapHandler.OnMapLoaded"; });
			}
			finally
			{
				m_WorldMaster.WorldReaderWriterLock.ReleaseWriterLock();
			}
			// Raised only after the reset, so ThreadProc cannot finish the load against a world
			// that is still being cleared.
			m_IsMapReadytoBeLoaded = true;
		}

		/// <summary>
		/// Turns each closed action-log item into one command and sends the same instance to every
		/// channel. A forced full load sends the whole world serialized to binary; otherwise only
		/// the item itself is sent. Speed is sent minus one, so normal speed 1.0 is sent as 0.0.
		/// </summary>
		public void OnActionLogItemClosed(TActionLogItem actionLogItem, TWorld world)
		{
			TCommand broadCast;
			if (actionLogItem.ForceFullLoad)
			{
				TCommandAnswerWorldState answerWorldState = new TCommandAnswerWorldState();
				answerWorldState.IsStartMap = true;
				answerWorldState.GameSpeedMinusOne = world.Scheduler.GameSpeed - 1.0;
				answerWorldState.GameIsPaused = world.Scheduler.IsPaused;
				answerWorldState.WorldId = world.Id;
				TSaveWorld saveWorld = world.Save();
				byte[] backupData = TODX.GetSingleton().SerializeFastBinary(saveWorld);
				answerWorldState.SaveWorldAsBinary = backupData;
				broadCast = answerWorldState;
			}
			else
			{
				TCommandAnswerWorldUpdate answerWorldUpdate = new TCommandAnswerWorldUpdate();
				answerWorldUpdate.WorldId = world.Id;
				answerWorldUpdate.ActionLogItem = actionLogItem;
				answerWorldUpdate.GameIsPaused = world.Scheduler.IsPaused;
				answerWorldUpdate.GameSpeedMinusOne = world.Scheduler.GameSpeed - 1.0;
				broadCast = answerWorldUpdate;
			}

			for (int i = 0; i < m_ChannelList.Count; i++)
			{
				TChannelLocal channelLocal = m_ChannelList[i];
				channelLocal.OnServerMessage(broadCast);
			}
		}

		/// <summary>
		/// Only the first death recorded while no end-of-game info exists counts. People are split
		/// into player and non-player teams, and the killed unit's equipment and characteristics
		/// are copied back onto the avatar. The end-of-game info stores the game time in seconds.
		/// </summary>
		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
			if (m_WorldMaster.EndOfGameInfo == null)
			{
				TList<TPeople> distantTeamList = new TList<TPeople>();
				TList<TPeople> localTeamList = new TList<TPeople>();
				TList<TPeople> localPatriarchList = new TList<TPeople>();
				TList<TPeople> distantPatriarchList = new TList<TPeople>();
				foreach (TPeople people in m_WorldMaster.PeopleList)
				{
					if (people.IsPlayer)
					{
						localTeamList.Add(people);
					}
					else
					{
						distantTeamList.Add(people);
					}
				}

				TUnit unit = killable as TUnit;

				TEquipment equipment = THelperAvatar.GetEquipment(unit);
				m_AvatarOrNull.Equipment = equipment;

				TCaracteristics caracteristics = THelperAvatar.GetCaracteristics(unit);
				m_AvatarOrNull.Caracteristics = caracteristics;

				m_WorldMaster.EndOfGameInfo = new TEndOfGameInfo(
					localPatriarchList,
					distantTeamList,
					localTeamList,
					distantPatriarchList,
					m_WorldMaster.Scheduler.GameTimeInSeconds);
				if (unit.People.AchievementUserData != null)
				{
					unit.People.World.AchievementEngine.OnAvatarKilled(unit.People.AchievementUserData);
				}
			}
		}

		/// <summary>
		/// Writes the game id into the avatar unit's "/Avatar/IdGame" integer property under the
		/// writer lock. It does nothing if no avatar was spawned or the referenced unit is gone.
		/// </summary>
		public void OnGameIdReceived(int idGame)
		{
			if (m_AvatarUnitRef != null)
			{
				try
				{
					m_WorldMaster.WorldReaderWriterLock.AcquireWriterLock();
					if (m_AvatarUnitRef.Get() != null)
					{
						TPropertyType propertyType = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/Avatar/IdGame");
						(m_AvatarUnitRef.Get().FindProperty(propertyType) as TPropertyInt).IntValue = idGame;
					}
				}
				catch (Exception exception)
				{
					m_WorldMaster.LogException(exception, delegate() { return "TStandaloneMapHandler.OnGameIdReceived"; });
				}
				finally
				{
					m_WorldMaster.WorldReaderWriterLock.ReleaseWriterLock();
				}
			}
		}
	}
}
