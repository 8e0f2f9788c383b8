// Stands in for the game's server: starts it on http://localhost:3001 (or the port given as first argument).
using System;
using System.IO;
using System.Threading;

using Common.ODX;

namespace GameServer
{
    public static class Program
    {
        /// <summary>
        /// Registers the types as the client does (SPageStart), reads Data/ and serves until killed.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? Convert.ToInt32(args[0]) : 3001;
            TServerLog logger = new TServerLog(1);
            TODX odx = CreateODX(logger);
            TServerData data = TServerData.Load(odx, Path.Combine(AppContext.BaseDirectory, "Data"));
            TGameServer server = new TGameServer(odx, data, port, logger);
            server.Start();
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// The types in the order SPageStart registers them, so that type ids match the client's
        /// (Player registers none).
        /// </summary>
        public static TODX CreateODX(Common.Interface.ILog logger)
        {
            TODX odx = new TODX(new TODXDatabase(), logger);
            Common.RegisterCommon.RegisterAll(odx);
            Message.RegisterMessage.RegisterAll(odx);
            Client.RegisterClient.RegisterAll(odx);
            UnitTemplate.RegisterUnitTemplate.RegisterAll(odx);
            UnitTemplate.RegisterUnitTemplate.CreateGlobalObjects(odx);
            return odx;
        }
    }
}
