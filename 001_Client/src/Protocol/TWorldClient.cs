/*
 * Client-side owner of a slave TWorld whose events come back to the subclass. Init builds the
 * world for a campaign and registers this object as its unit, game, user, message and map-start
 * listener, so the abstract handlers receive those events. Tick drives the world's scheduler, and
 * Reset reinitialises client data for a new player index. Stop kills every unit and then the world
 * under the writer lock before dropping it. Init must come first; after Stop, WorldSlave is null
 * and only CurrentLatencyInSeconds checks for that.
 */
using System;
using Common.Avatar;
using Common.Game;
using Common.ODX;
using Common.RealTime;
using Common.Protocol;
using Common.Unit;
using Common.World;
using Common.Base;
using Common.Server;
using Common.Generic;
using Common.Interface;
using Common.Geom;
using Message.Ressource;


namespace Client.Protocol
{
    /// <summary>
    /// Empty abstract base; in this code its only use is as the type of the InterfaceType field.
    /// </summary>
    public abstract class TInterfaceType : TSuper
    {
    }

    public abstract class TWorldClient : TKillable, IOnUnitUpdated, IOnGameUpdated, IOnUserUpdated, IWorldReceiver
        , IOnMessageReceived, IOnMapStarted
    {
        public ILog Logger;
        private TWorld m_WorldSlave;
        public TScenarioType ScenarioType;
        public TInterfaceType InterfaceType;
        public TMapConfiguration MapConfiguration;
        /// <summary>
        /// Set to -1 until Init or Reset supplies a player index.
        /// </summary>
        private int m_PlayerPeopleIndice;

        public TWorld WorldSlave
        {
            get { return m_WorldSlave; }
        }
        public int PlayerPeopleIndice
        {
            get { return m_PlayerPeopleIndice; }
        }

        public TReaderWriterLock WorldReaderWriterLock
        {
            get { return m_WorldSlave.WorldReaderWriterLock; }
        }

        public TVector2D Size
        {
            set { m_WorldSlave.Size = value; }
        }


        public TWorldClient()
        {
            m_PlayerPeopleIndice = -1;
        }


        public abstract void OnUnitUpdated(TUnit unit);
        public abstract void OnGameUpdated(TGame game);
        public abstract void OnUserUpdated(TUser user);
        public abstract void OnMessageReceived(TMessage message);


        public abstract void OnReceive(TCommandAnswer commandAnswer);
        public abstract void OnEndOfFrame();
        public abstract void OnMapStarted();

        public virtual void Init(string name, ILog log, int playerPeopleIndice, int idCampaign, TAchievementEngine achievementEngine)
        {
            m_PlayerPeopleIndice = playerPeopleIndice;
            Logger = log;
            Logger.Log(1, () => "Player indice is " + m_PlayerPeopleIndice);

            // The campaign's tuning is read from the constants singleton for idCampaign.
            m_WorldSlave = new TWorld(name, false, false, 0, idCampaign, achievementEngine, TConst.GetSingleton().GetConstCampaign(idCampaign).Tuning);
            m_WorldSlave.m_OnUnitUpdated = this;
            m_WorldSlave.m_OnGameUpdated = this;
            m_WorldSlave.m_OnUserUpdated = this;
            m_WorldSlave.m_OnMessageReceived = this;
            m_WorldSlave.m_OnMapStarted = this;
            m_WorldSlave.Logger = log;
        }

        public virtual void Reset(int playerIndice, TScenarioType scenarioType)
        {
            m_PlayerPeopleIndice = playerIndice;
            Logger.Log(1, () => "Player indice is " + m_PlayerPeopleIndice);
            WorldSlave.WorldClientData.InitWithMapConfig(playerIndice, scenarioType);
        }

        /// <summary>
        /// Client data is stopped before the writer lock is taken. Every unit is flagged
        /// RegularKill before KillAllElements runs, and the lock is released in finally even when
        /// killing throws, which is only logged.
        /// </summary>
        public virtual void Stop()
        {
            m_WorldSlave.WorldClientData.Stop();
            try
            {
                m_WorldSlave.WorldReaderWriterLock.AcquireWriterLock();
                foreach (TUnit unit in m_WorldSlave.UnitList)
                {
                    unit.UnitClientData.RegularKill = true;
                }
                m_WorldSlave.UnitList.KillAllElements();
                m_WorldSlave.Kill();
            }
            catch (Exception e)
            {
                m_WorldSlave.LogException(e, () => "TWorldClient.Stop");
            }
            finally
            {
                m_WorldSlave.WorldReaderWriterLock.ReleaseWriterLock();
            }
            m_WorldSlave = null;
        }


        public void Tick()
        {
            TPerf.Start("TWorldClient.Tick");
            m_WorldSlave.Scheduler.Tick();
            TPerf.Stop("TWorldClient.Tick");
        }

        /// <summary>
        /// Treats the mean half-ping as milliseconds, so a mean of 80 yields 0.08 seconds. Returns
        /// 0 when there is no world or no calculator yet.
        /// </summary>
        public double CurrentLatencyInSeconds()
        {
            if (m_WorldSlave != null)
            {
                if (m_WorldSlave.WorldClientData.MeanTimeCalculatorHalfPingOrNull != null)
                {
                    return 0.001 * m_WorldSlave.WorldClientData.MeanTimeCalculatorHalfPingOrNull.Mean();
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }

        }
    }
}
