using System;
using System.IO;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The start: does the host's part that Unity would (data folder, prefabs, scenes, frames, clicks)
    /// and reads commands, one a line, from standard input or from the file given.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataDir = "playerdata";
            string commandFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDir = args[++i];
                }
                else
                {
                    commandFile = args[i];
                }
            }

            Session.Start(Path.GetFullPath(dataDir));
            TextReader input = commandFile != null ? new StreamReader(commandFile) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                Console.Write(Session.Execute(line));
            }
            return 0;
        }
    }
}
