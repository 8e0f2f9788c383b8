using System;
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
        [Fact]
        public void Start_ReachesChooseAvatar()
        {
            THostRun.Check(typeof(StartTests), nameof(RunStart));
        }

        /// <summary>Server and host as the two start commands run them; null once TSceneChooseAvatar shows, else the host's output.</summary>
        public static string RunStart()
        {
            return THostRun.Play(new THost { UntilScene = "TSceneChooseAvatar", MaxFrames = 3000 });
        }
    }
}
