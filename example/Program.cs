// Starts the game and reads one host command a line from standard input (see Host.Execute).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Host.Start();
        BlockingCollection<string> lines = new BlockingCollection<string>();
        // A background thread, so a blocked ReadLine never keeps the process alive. End of input
        // completes the queue, which ends the loop once it drains.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!EngineHost.QuitRequested && !lines.IsCompleted)
        {
            // The engine advances only when no command is waiting, 0.05 s at a time.
            if (lines.TryTake(out string command))
            {
                string output = Host.Execute(command);
                if (output.Length > 0) Console.WriteLine(output);
            }
            else
            {
                EngineHost.RunFor(0.05f);
            }
        }
        return 0;
    }
}
