/*
 * Runs the game in one process: the world master and each client world talk over a local channel,
 * and each client is wired to the solo scene. The constructor passes the loader's resource loader
 * and a Unity UI-thread dispatcher to the base handler. AddWorldClient builds the channel against
 * WorldMaster and initialises the client before the channel. It then gives both to the scene,
 * optionally adds a fog of war manager that draws into a texture, registers the pair, and connects
 * last. Stop shuts down the base handler first, then destroys the fog textures this handler
 * created.
 */
using System;

using UnityEngine;

using Common;
using Common.Interface;
using Common.ODX;
using Common.RealTime;
using Common.Unit;
using Common.World;
using Common.Base;
using Common.Geom;
using Common.Generic;
using Common.CommandIAClient;

using Client;
using Client.Protocol;
using Client.CommandRendering;
using Client.Rendering;
using Client.Service;
using Client.View;

using Canvas;

using InGameDebug;

using Player;
using Player.UnitType;
using Player.Map;

using Loader;

namespace Player
{
    public class TStandaloneMapHandlerUnity : TStandaloneMapHandler
    {
        public readonly TSceneSolo SceneSolo = null;

        /// <summary>
        /// Fog of war textures created by AddWorldClient, kept here so Stop can release them with
        /// Object.Destroy, since Unity textures are not freed by garbage collection.
        /// </summary>
        private TList<Texture2D> m_Texture2DList = null;

        public TStandaloneMapHandlerUnity(string name, ILog logger, bool launchScenarioCommand, OnMapLoadingStarted onMapLoadingStarted, OnMapLoadingEnded onMapLoadingEnded, TSceneSolo sceneSolo)
            :
            base(name, logger, launchScenarioCommand, onMapLoadingStarted, onMapLoadingEnded, TLoaderSingleton.GetSingleton().RessourceLoader, new TUIThreadDispatcherUnity())
        {
            SceneSolo = sceneSolo;

            m_Texture2DList = new TList<Texture2D>();
        }
        
        public TWorldClient AddWorldClient(string name, ILog logger, bool simulateNetworkLatency, int playerPeopleIndice, EFogOfWarType fogOfWarType)
        {
            TChannelLocal channel = new TChannelLocal(logger, name, WorldMaster, UIThreadDispatcher, simulateNetworkLatency);
            TWorldClientCommon worldClient = new TWorldClientUnity(channel, SceneSolo);
            worldClient.Init(name, logger, playerPeopleIndice, TStorageSingleton.GetSingleton().IdCampaign, TStorageSingleton.GetSingleton().AchievementEngine);
            // The channel is initialised with the already initialised client and with this
            // handler.
            channel.Init(worldClient, this);

            SceneSolo.SetChannel(channel);
            SceneSolo.SetWorldSlave(worldClient.WorldSlave);

            // With fog type None, or with fog hidden in the debug config, no fog manager or
            // texture is made and no visibility source is set on the client data.
            if (fogOfWarType != EFogOfWarType.None && !TDebugConfig.GetSingleton().HideFOW)
            {
                // The fog grid and its texture both use FOWGranularity on each axis, so each fog
                // cell maps to one pixel; a granularity of 64 gives a 64x64 texture.
                TFogOfWarManager fowManager = new TFogOfWarManager(worldClient.WorldSlave, TDebugConfig.GetSingleton().FOWGranularity(), TDebugConfig.GetSingleton().FOWGranularity(), logger, fogOfWarType);
                Texture2D texture = THelperUnity.CreateTexture(TDebugConfig.GetSingleton().FOWGranularity(), TDebugConfig.GetSingleton().FOWGranularity());
                m_Texture2DList.Add(texture);
                TImagePixelBuffer image = new TImagePixelBuffer(TColor.Black, new TBitmapUnity(texture, true, true, true, false, 1));
                fowManager.AddTarget(image);
                SceneSolo.InitFogOfWarManager(fowManager, image);
                worldClient.WorldSlave.WorldClientData.SetIsPositionVisible(fowManager);
                fowManager.Start();
            }
            worldClient.WorldSlave.WorldClientData.SetIsInScreen(SceneSolo);

            ChannelList.Add(channel);
            WorldClientList.Add(worldClient);

            // Connect runs only after the channel and client are in ChannelList and
            // WorldClientList.
            channel.Connect();
            return worldClient;
        }

        public override void Stop()
        {
            base.Stop();

            foreach (Texture2D texture in m_Texture2DList)
            {
                UnityEngine.Object.Destroy(texture);
            }
            // Clearing the list means a second Stop finds nothing left to destroy.
            m_Texture2DList.Clear();
        }

    }
}
