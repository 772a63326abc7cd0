// Starts the game as Unity's first scene would, then reads commands (one a line) from a script file or stdin.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new GameHost();
            host.Boot();
            Console.WriteLine(host.TakeLog() + host.Screen());
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while (!host.Quit && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(host.Run(line));
            }
            host.Shutdown();
            return 0;
        }
    }
}
