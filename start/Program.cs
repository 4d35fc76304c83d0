// The start program: it does the engine host's part. It registers the scene and prefab builders,
// loads the first scene and runs the commands read from standard input (see README.md).
using System;
using System.IO;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = "save";
            int scene = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
                else if (args[i] == "--scene" && i + 1 < args.Length) scene = int.Parse(args[++i]);
            }
            var game = new Game(Path.GetFullPath(save), Console.Out);
            game.Boot(scene);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!game.Run(line)) break;
            }
            return 0;
        }
    }
}
