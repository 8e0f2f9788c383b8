// Stands in for the Unity engine's player: the command line of the host.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Options: --frames N, --until TSceneName, --click "text" [--after N] (repeatable),
        /// --script file (lines "frame click text"). Exit code 0 when the --until scene was reached.
        /// </summary>
        public static int Main(string[] args)
        {
            THost host = new THost();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--frames":
                        host.MaxFrames = int.Parse(args[++i]);
                        break;
                    case "--until":
                        host.UntilScene = args[++i];
                        break;
                    case "--click":
                        host.Clicks.Add(new TClick { Text = args[++i] });
                        break;
                    case "--after":
                        host.Clicks[host.Clicks.Count - 1].Frame = int.Parse(args[++i]);
                        break;
                    case "--script":
                        foreach (string line in File.ReadAllLines(args[++i]))
                        {
                            string[] parts = line.Split(' ', 3);
                            if (parts.Length == 3 && parts[1] == "click")
                            {
                                host.Clicks.Add(new TClick { Frame = int.Parse(parts[0]), Text = parts[2] });
                            }
                        }
                        break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            bool isReached = host.Run();
            Console.WriteLine("end in " + host.SceneName);
            // The game's own threads do not end by themselves: the player ends the process, as the engine does.
            Environment.Exit(isReached ? 0 : 1);
            return isReached ? 0 : 1;
        }
    }
}
