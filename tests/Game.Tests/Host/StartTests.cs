using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using GameServer;
using Host;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The start job as the player runs it: the server stand-in on localhost:3001 (where the client
    /// goes in editor mode) and the host playing the start scene in process, until the main menu.
    /// </summary>
    [Collection("Server")]
    public class StartTests
    {
        /// <summary>Loads the game's assemblies afresh, so that the run starts from clean statics (singletons, scene stack) whatever other tests did.</summary>
        private class TFreshContext : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName assemblyName)
            {
                string path = Path.Combine(AppContext.BaseDirectory, assemblyName.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        [Fact]
        public void Start_ReachesChooseAvatar()
        {
            Assembly tests = new TFreshContext().LoadFromAssemblyPath(typeof(StartTests).Assembly.Location);
            string failure = (string)tests.GetType(typeof(StartTests).FullName).GetMethod(nameof(RunStart)).Invoke(null, null);
            Assert.True(failure == null, failure);
        }

        /// <summary>Server and host as the two start commands run them; null once TSceneChooseAvatar shows, else the host's output.</summary>
        public static string RunStart()
        {
            TServerLog logger = new TServerLog(0);
            Common.ODX.TODX odx = GameServer.Program.CreateODX(logger);
            TGameServer server = new TGameServer(odx, TServerData.Load(odx, Path.Combine(AppContext.BaseDirectory, "Data")), 3001, logger);
            server.Start();
            try
            {
                StringWriter output = new StringWriter();
                THost host = new THost { UntilScene = "TSceneChooseAvatar", MaxFrames = 3000, Output = output };
                return host.Run() ? null : output.ToString();
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
