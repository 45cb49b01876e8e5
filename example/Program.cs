/*
 * Runs the scene in real time against standard input. A background thread queues each input line
 * and marks the queue complete at end of input. The main loop advances the engine by the real
 * elapsed time, sleeps about 20 ms, then feeds queued lines to Host.Do. It stops on
 * Engine.QuitRequested, or once input has ended and the last wait is over.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// `dotnet run --project example -- [Scene]`: builds the scene (Login by default), runs the
    /// frames in real time and takes one action a line from standard input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.Register();
            var input = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    input.Add(line);
                }
                input.CompleteAdding();
            }) { IsBackground = true }.Start();

            using var host = new Host(Console.Out);
            host.Load(args.Length > 0 ? args[0] : "Login");
            var clock = Stopwatch.StartNew();
            double last = 0, waitUntil = 0;
            while (!Engine.QuitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                host.Frame((float)(now - last));
                last = now;
                Thread.Sleep(20);
                // Takes lines only after the current wait has passed, and can run several in one
                // pass; after "wait 2", nothing more is taken for two seconds.
                while (clock.Elapsed.TotalSeconds >= waitUntil && !Engine.QuitRequested && input.TryTake(out string line))
                {
                    waitUntil = clock.Elapsed.TotalSeconds + host.Do(line);
                }
                if (input.IsCompleted && input.Count == 0 && clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    break;
                }
            }
        }
    }
}
