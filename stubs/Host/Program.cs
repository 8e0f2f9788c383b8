// Stands in for the Unity engine's player: the command line of the host.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Options: --frames N, --until TSceneName [--then N (frames played once it shows loaded,
        /// 180)], --click "text" [--after N] (repeatable),
        /// --script file (lines "frame click text"); input at a point x,y of the screen (pixels from
        /// the top left, as the GUI's rectangles): --tap x,y (mouse press and release), --drag
        /// x,y,x2,y2 (a finger pressed at x,y moved to x2,y2), --move x,y (mouse moved), --key
        /// Name[+Name] (keys of UnityEngine.KeyCode pressed together), each [--after N]; --in
        /// TSceneName: the frames of the clicks and inputs that follow count from the first frame
        /// that scene shows loaded. Exit code 0 when the --until scene was reached.
        /// </summary>
        public static int Main(string[] args)
        {
            THost host = new THost();
            string inputScene = null;
            Action<int> setFrame = null;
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
                    case "--then":
                        host.FramesAfterUntil = int.Parse(args[++i]);
                        break;
                    case "--click":
                        TClick click = new TClick { Scene = inputScene, Text = args[++i] };
                        host.Clicks.Add(click);
                        setFrame = frame => click.Frame = frame;
                        break;
                    case "--tap":
                    case "--drag":
                    case "--move":
                        float[] xy = Array.ConvertAll(args[i + 1].Split(','), text => float.Parse(text, CultureInfo.InvariantCulture));
                        TPointer pointer = new TPointer { Scene = inputScene, From = new Vector2(xy[0], xy[1]), To = new Vector2(xy[0], xy[1]), IsPress = args[i] != "--move" };
                        if (args[i] == "--drag")
                        {
                            pointer.To = new Vector2(xy[2], xy[3]);
                            pointer.Frames = 30;
                            pointer.IsTouch = true;
                        }
                        i++;
                        host.Pointers.Add(pointer);
                        setFrame = frame => pointer.Frame = frame;
                        break;
                    case "--key":
                        TKeyPress press = new TKeyPress { Scene = inputScene, Keys = Array.ConvertAll(args[++i].Split('+'), Enum.Parse<KeyCode>) };
                        host.Keys.Add(press);
                        setFrame = frame => press.Frame = frame;
                        break;
                    case "--in":
                        inputScene = args[++i];
                        break;
                    case "--after":
                        setFrame(int.Parse(args[++i]));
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
