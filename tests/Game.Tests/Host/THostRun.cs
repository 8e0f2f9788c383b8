using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using GameServer;
using Host;

namespace Game.Tests
{
    /// <summary>
    /// Runs a job as the player runs it: the server stand-in on localhost:3001 (where the client goes
    /// in editor mode) and the host playing the start scene, in process, in a fresh load context.
    /// </summary>
    public static class THostRun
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

        /// <summary>Calls the public static method (no argument, returns a failure text or null) of that type in a fresh context.</summary>
        public static string InFreshContext(Type type, string methodName)
        {
            Assembly tests = new TFreshContext().LoadFromAssemblyPath(type.Assembly.Location);
            return (string)tests.GetType(type.FullName).GetMethod(methodName).Invoke(null, null);
        }

        /// <summary>Fails the test with the failure text of that method, run in a fresh context.</summary>
        public static void Check(Type type, string methodName)
        {
            string failure = InFreshContext(type, methodName);
            Xunit.Assert.True(failure == null, failure);
        }

        /// <summary>A tap (press and release) at the screen point (x,y), frame frames after scene shows loaded (after the start for a null scene).</summary>
        public static TPointer Tap(string scene, float x, float y, int frame)
        {
            return new TPointer { Scene = scene, From = new UnityEngine.Vector2(x, y), To = new UnityEngine.Vector2(x, y), IsPress = true, Frame = frame };
        }

        /// <summary>
        /// Starts the server, prepare(server) (state the job needs before the player comes), runs the
        /// host until its UntilScene, then check(server, host) while the server still runs; null when
        /// both went well and the client logged no exception, else the failure and the host's output.
        /// </summary>
        public static string Play(THost host, Func<TGameServer, THost, string> check = null, Action<TGameServer> prepare = null)
        {
            TServerLog logger = new TServerLog(0);
            Common.ODX.TODX odx = GameServer.Program.CreateODX(logger);
            TGameServer server = new TGameServer(odx, TServerData.Load(odx, Path.Combine(AppContext.BaseDirectory, "Data")), 3001, logger);
            server.Start();
            prepare?.Invoke(server);
            StringWriter output = new StringWriter();
            host.Output = output;
            try
            {
                string failure = host.Run() ? null : "not reached " + host.UntilScene;
                if (failure == null && output.ToString().Contains("exception in "))
                {
                    failure = "the client logged an exception";
                }
                if (failure == null && check != null)
                {
                    failure = check(server, host);
                }
                return failure == null ? null : failure + "\n" + output;
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
