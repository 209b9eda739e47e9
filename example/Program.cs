// Starts the game as the Unity player would, then reads commands from standard input (see README).
using System;

public static class Program
{
    public static void Main()
    {
        Host.RealTime = true;
        GameServer.Start();
        Host.Boot();
        string line, panels = null;
        do
        {
            // Shows the open panels whenever they change, e.g. when the loading screen closes.
            var now = Host.Execute("panels", out var open) ? open : null;
            if (now != panels) Console.WriteLine("[panels: " + (panels = now) + "]");
            if ((line = Console.ReadLine()) == null) break;
            Console.WriteLine("> " + line);
            if (!Host.Execute(line, out var output)) break;
            if (output != null) Console.WriteLine(output);
        }
        while (true);
    }
}
