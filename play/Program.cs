/*
 * Runs the game in real time at about thirty frames a second while a background thread queues
 * standard input lines. The main loop takes at most one command per frame, handles wait itself as
 * a real-time pause during which frames keep running, and passes every other line to Host.Execute.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

/// <summary>
/// Starts the game and runs it in real time, taking one command a line from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")));
        // Paths from settings.json are made absolute against the current directory.
        Host host = new Host(Path.GetFullPath((string)settings["parseDataFile"]),
            Path.GetFullPath((string)settings["persistentDataPath"]), Console.Out, (float)settings["latitude"], (float)settings["longitude"]);

        BlockingCollection<string> commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            // End of input marks the queue complete; the loop stops once every queued line is
            // taken and no pause is pending.
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            if (now >= waitUntil)
            {
                if (commands.IsCompleted) break;
                if (commands.TryTake(out string line))
                {
                    string[] words = line.Trim().Split(' ');
                    if (words[0] == "wait" && words.Length > 1)
                    {
                        host.Print("> " + line);
                        waitUntil = now + double.Parse(words[1], CultureInfo.InvariantCulture);
                    }
                    else if (!host.Execute(line)) break;
                }
            }
            host.Frame((float)(now - last));
            last = now;
            // Sleeps what is left of 1/30 s after this pass: about 23 ms if the pass took 10 ms,
            // none if it took longer than a frame.
            Thread.Sleep(Math.Max(0, (int)((Host.FrameTime - (clock.Elapsed.TotalSeconds - now)) * 1000)));
        }
    }
}
