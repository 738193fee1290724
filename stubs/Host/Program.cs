// Stand-in for the Unity player: boots the game's first scene on the engine stand-in, then reads typed commands, one a
// line, from standard input (see Commands). Debug.Log goes to standard output.
using System;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Host
{
    public static class Program
    {
        /// <summary>The first scene in the build: the one Unity opens at start.</summary>
        public const string BootScene = "Loading";

        /// <summary>Registers the scene stand-ins and opens the boot scene, with PlayerPrefs kept in dataDir.</summary>
        public static void Boot(string dataDir)
        {
            Engine.Reset(Path.GetFullPath(dataDir));
            KdTool.Register();
            Scenes.Register();
            SceneManager.LoadNow(BootScene);
        }

        public static int Main(string[] args)
        {
            string data = "data";
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "--data") data = args[i + 1];
            Boot(data);
            var commands = new Commands(Console.Out);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!commands.Run(line)) break;
            }
            return 0;
        }
    }
}
