using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using Example;
using TMPro;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// A test's world: the server stand-in on a free loopback port and the host on a scene, with
    /// what it printed kept in Output.
    /// </summary>
    public sealed class World : IDisposable
    {
        public const string Mobile = "9876543210";
        public const string Password = "ravi123";

        public readonly GameServer.Server Server;
        public readonly Host Host;
        public readonly StringWriter Output = new StringWriter();
        public readonly string Url;

        static World()
        {
            string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
        }

        public World(string scene = "Login", string version = "a4")
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            Server = new GameServer.Server(Path.Combine(AppContext.BaseDirectory, "users.json"), version);
            Server.Start(port);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Url);
            Scenes.Register();
            PlayerPrefs.DeleteAll();
            Engine.QuitRequested = false;
            Host = new Host(Output);
            Host.Load(scene);
            Frame();
        }

        public void Dispose()
        {
            Host.Dispose();
            Server.Dispose();
        }

        public void Frame()
        {
            Host.Frame(0.05f);
        }

        public void Do(params string[] lines)
        {
            foreach (string line in lines)
            {
                Run(Host.Do(line));
            }
        }

        /// <summary>Runs frames until the condition holds, for at most ten seconds.</summary>
        public bool RunUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Frame();
                Thread.Sleep(5);
            }
            return condition();
        }

        /// <summary>Runs frames for this many seconds of game time.</summary>
        public void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += 0.05f)
            {
                Frame();
                Thread.Sleep(1);
            }
        }

        public string Text(string name)
        {
            return Host.Get<TMP_Text>(name).text;
        }

        public bool Shown(string name)
        {
            return Host.Find(name).activeSelf;
        }

        public bool Printed(string line)
        {
            return Output.ToString().Contains(line);
        }

        /// <summary>Logs in through the Login scene and waits for the Lobby.</summary>
        public void LogIn(string password = Password, string mobile = Mobile)
        {
            Do("type Login.mobile " + mobile, "type Login.password " + password, "click Login.LoginHand");
            Assert.True(RunUntil(() => Engine.SceneName == "Lobby"), Output.ToString());
            Frame();
        }

        /// <summary>Logs in and opens the Game scene once its first result is shown.</summary>
        public void EnterGame(string password = Password, string mobile = Mobile)
        {
            LogIn(password, mobile);
            Do("click Home.Open_kholo");
            Assert.True(RunUntil(() => Engine.SceneName == "Game" && Text("SpinWheelGame.last1") != ""), Output.ToString());
        }

        /// <summary>Waits, when the round is in its last 20 s, for the next one, so that bets are open.</summary>
        public static void WaitForOpenRound()
        {
            long left = 300_000 - (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 10_000) % 300_000;
            if (left < 20_000)
            {
                Thread.Sleep((int)left + 500);
            }
        }

        [DllImport("libc", CharSet = CharSet.Ansi)]
        static extern int setenv(string name, string value, int overwrite);

        /// <summary>Points the spooler stand-in at a new folder, with RawPrinterHelper's printer installed or not; answers the printer's file.</summary>
        public static string InstallPrinter(bool installed)
        {
            string dir = Path.Combine(Path.GetTempPath(), "printers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string printer = Path.Combine(dir, "RP 3200 Plus_ch");
            if (installed)
            {
                File.WriteAllText(printer, "");
            }
            // The spooler reads the process environment, which Environment.SetEnvironmentVariable does not change.
            setenv("WINSPOOL_DIR", dir, 1);
            return printer;
        }

        /// <summary>Posts to the server as a client would, for what a test needs set up.</summary>
        public JsonElement Post(string endpoint, object body)
        {
            using var client = new HttpClient();
            var content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
            return JsonDocument.Parse(client.PostAsync(Url + endpoint, content).Result.Content.ReadAsStringAsync().Result).RootElement;
        }
    }
}
