/*
 * Unity client world. It creates Unity unit data for each unit and installs Unity world client
 * data during Init. At the end of each frame it creates graphics for the units created since the
 * last frame, then rebuilds the static background when the sprite-list leaves are flagged dirty.
 * Init blocks the calling thread for 200 ms after starting the world client data.
 */
using System;
using System.Threading;

using UnityEngine;


using Client;
using Client.CommandRendering;
using Client.Rendering;
using Client.Loader;
using Client.Protocol;
using Client.Service;
using Client.View;

using Canvas;

using InGameGUI;
using InGameDebug;


using Common.Helper;
using Common.World;
using Common.Geom;
using Common.Interface;
using Common.RealTime;
using Common.ODX;
using Common.Unit;
using Common.CommandBase;
using Common.Base;
using Common.Avatar;

using Player;
using Player.Map;
using Player.UnitType;

using Loader;

namespace Player
{
    public class TWorldClientUnity : TWorldClientCommon
    {
        public readonly TSceneWorld Scene = null;

        /// <summary>
        /// Mobiles of the background tiles; all are killed and rebuilt together each time the
        /// background is rebuilt.
        /// </summary>
        private TKillableList<TMobile> m_StaticBackgroundMobileList = null;

        public TWorldClientUnity(TChannel channel, TSceneWorld scene)
            : base(channel, false)
        {
            this.Scene = scene;

            m_StaticBackgroundMobileList = new TKillableList<TMobile>();
        }

        protected override TUnitClientData CreateUnitClientData(Common.Unit.TUnit unit, ISendAIRequest sendAIRequest, bool isMovingUnit, bool isScanningUnit, bool isScannableUnit)
        {
            return new TUnitClientDataUnity(unit, sendAIRequest, isMovingUnit, isScanningUnit, isScannableUnit, TLoaderSingleton.GetSingleton().RessourceLoader);
        }

        /// <summary>
        /// Runs only while the shared static dirty flag is set. It rebuilds the meshes of every
        /// fixed sprite-list leaf in DicoFree, kills the old tiles, then covers the world with
        /// square tiles of 256 screen pixels. The flag is cleared at the end, so later frames skip
        /// all of this until it is set again.
        /// </summary>
        private void ManageStaticBackground_IFN()
        {
            if (TLeefFixedWithSpriteList.IsDirty)
            {
                foreach (TSuper super in WorldSlave.WorldClientData.DicoFree.Values)
                {
                    if (super is TLeefFixedWithSpriteList)
                    {
                        (super as TLeefFixedWithSpriteList).BuildMesh_IFN();
                    }
                }

                m_StaticBackgroundMobileList.KillAllElements();

                // Tile count is the world size in screen pixels divided by 256, rounded up; a
                // world 1000 wide at scale 0.5 is 500 pixels, giving ceil(1.95) = 2 columns.
                int countX = (int)Math.Ceiling(WorldSlave.Size.X * Scene.View.Scale / 256);
                int countY = (int)Math.Ceiling(WorldSlave.Size.Y * Scene.View.Scale / 256);

                // Each tile spans 256/Scale world units, so it is 256 pixels on screen; at scale
                // 0.5 a tile is 512 units. Rows also step by offsetX, so tiles are square.
                double offsetX = 256 / Scene.View.Scale;
                double sizeX = 256 / Scene.View.Scale;
                for (int i = 0; i < countY; i++)
                {
                    for (int j = 0; j < countX; j++)
                    {
                        TBoundingBox2D boundingBox2D = new TBoundingBox2D(new TVector2D(j * offsetX, i * offsetX), new TVector2D(j * offsetX + sizeX, i * offsetX + sizeX));
                        TMobile mobile = new TMobileWorld(boundingBox2D, WorldSlave);
                        m_StaticBackgroundMobileList.Add(mobile);
                        // Each row's z index is 100 above the previous row's, starting from
                        // BACKGROUND_0.
                        TLeefBackgroundCalculated leefBackground = new TLeefBackgroundCalculated(mobile, THelperLeef.ZIndex(TLeefZIndex.BACKGROUND_0) + i * 100);
                        leefBackground.Link(Scene.View);
                    }
                }
                TLeefFixedWithSpriteList.IsDirty = false;
            }
        }

        #region Overriden
        public override void OnEndOfFrame()
        {
            // Units new on the client this frame get their graphics (the avatar also becomes the selection).
            foreach (Common.Unit.TUnit unit in m_UnitCreatedList)
            {
                Scene.CreateLeeves(unit);
            }
            // Clearing the list after creating the leeves means each unit gets its graphics only
            // once.
            m_UnitCreatedList.Clear();
            ManageStaticBackground_IFN();
        }

        public override void OnMapStarted()
        {
            // The scene starts the game only when a scenario type is known.
            if (ScenarioType != null)
            {
                Scene.StartGame(MapConfiguration, ScenarioType);
            }
        }
        
        public override void Init(string name, ILog log, int playerPeopleIndice, int idCampaign, TAchievementEngine achievementEngine)
        {
            base.Init(name, log, playerPeopleIndice, idCampaign, achievementEngine);

            // base.Init runs first; the Unity world client data is then set on the slave world and
            // started.
            WorldSlave.WorldClientData = new TWorldClientDataUnity(Scene, WorldSlave, playerPeopleIndice, log);
            WorldSlave.WorldClientData.Start();

            System.Threading.Thread.Sleep(200);
        }
        #endregion Overriden
    }
}
