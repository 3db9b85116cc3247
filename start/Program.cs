// The start: does the engine's part and no more. It loads the main menu and plays typed commands,
// one a line, from standard input.
using System;
using UnityEngine;

namespace Host
{
    static class Program
    {
        static void Main()
        {
            Assets.Boot();
            EngineHost.LoadScene(0);
            Console.WriteLine("Main menu. Commands: click NAME, type NAME TEXT, press/release/tap KEY, hold KEY SECONDS, wait SECONDS, look, quit");
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (Console.IsInputRedirected && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
                Console.Write(Commands.Execute(line));
            }
            if (EngineHost.QuitRequested) Console.WriteLine("The application quit.");
        }
    }
}
