// The start: plays the engine player's part (scenes, frames, input) and reads typed commands.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new GameHost(args, out string scriptPath);
            TextReader input = scriptPath != null ? new StreamReader(scriptPath) : Console.In;
            string line;
            while (!host.Finished && (line = input.ReadLine()) != null)
            {
                string output = host.Run(line);
                if (output.Length > 0) Console.Write(output);
            }
            return 0;
        }
    }
}
