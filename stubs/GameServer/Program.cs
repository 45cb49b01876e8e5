// Stand-in for the game's server: `dotnet run --project stubs/GameServer [-- --port 5080 --version a4]`.
namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 5080;
            string version = "a4";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--version")
                {
                    version = args[i + 1];
                }
            }
            using var server = new Server(Path.Combine(AppContext.BaseDirectory, "users.json"), version);
            server.Start(port);
            Console.WriteLine($"Game server stand-in on http://127.0.0.1:{port}/ (app version {version})");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
