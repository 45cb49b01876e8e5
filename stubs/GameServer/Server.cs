// Stand-in for the game's server: the endpoints the game's scripts post to, on 127.0.0.1, with the
// users from users.json and all other state in memory. JSON in and out, with the field names of the
// scripts' request and response classes.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        const long PeriodMs = 300_000;
        const int PageSize = 10;

        readonly HttpListener listener = new HttpListener();
        readonly string version;
        readonly List<User> users;
        readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        readonly Dictionary<long, (string number, int x)> results = new Dictionary<long, (string, int)>();
        readonly List<Ticket> tickets = new List<Ticket>();
        readonly Random random = new Random();
        long lastDrawn;
        int nextId = 1;

        public Server(string usersFile, string version)
        {
            this.version = version;
            users = JsonSerializer.Deserialize<List<User>>(File.ReadAllText(usersFile), new JsonSerializerOptions { IncludeFields = true });
            nextId = users.SelectMany(u => u.deposits).Select(d => d.id).DefaultIfEmpty(0).Max() + 1;
            // The five periods before the start are drawn, so the history is full from the start.
            lastDrawn = CurrentPeriod() - 6;
        }

        public void Start(int port)
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int code = 200;
                string reply;
                try
                {
                    using var reader = new StreamReader(context.Request.InputStream);
                    string body = reader.ReadToEnd();
                    JsonElement request = JsonDocument.Parse(body.Length == 0 ? "{}" : body).RootElement;
                    lock (tickets)
                    {
                        reply = Answer(context.Request.Url.AbsolutePath.Trim('/'), request);
                    }
                    if (reply == null)
                    {
                        code = 404;
                        reply = "{\"message\":\"Not found\"}";
                    }
                }
                catch (Exception e)
                {
                    code = 400;
                    reply = JsonSerializer.Serialize(new { status = 0, message = e.Message });
                }
                Console.WriteLine($"{context.Request.Url.AbsolutePath} -> {code} {reply}");
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                try
                {
                    context.Response.StatusCode = code;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // The client went away, or the server is stopping.
                }
            }
        }

        string Answer(string endpoint, JsonElement request)
        {
            Draw();
            if (endpoint == "Ulogin")
            {
                return Json(Login(request));
            }
            User user = tokens.GetValueOrDefault(Text(request, "token", "verToken", "Token", "TokenWith") ?? "");
            Func<User, JsonElement, object> handler = endpoint switch
            {
                "livewalletdata" => (u, r) => new { status = 1, u.wallet, bonus = 0, WinAmount = u.winamount, pool = 0 },
                "change_password" => ChangePassword,
                "getdeposithostroy" => (u, r) => new { status = 1, message = "", data = u.deposits },
                "getwhithdrawlshostroy" => (u, r) => new { status = 1, message = "", data = u.withdrawals },
                "withdrawlsrequest" => Withdraw,
                "load_game" => LoadGame,
                "bettingFF" => PlaceBets,
                "winnerout" => TakeWinnings,
                "todaycomm" => Today,
                "takeclaim" => TakeClaim,
                "betrecords" => BetRecords,
                _ => null,
            };
            if (handler == null)
            {
                return null;
            }
            return Json(user == null ? new { status = 4, message = "Session expired, please log in again" } : handler(user, request));
        }

        object Login(JsonElement request)
        {
            if (Text(request, "version") != version)
            {
                return new { status = 9, message = "Please download the new version", ReData = new { message = "Please download the new version" } };
            }
            User user = users.FirstOrDefault(u => u.mobile == Text(request, "mobile") && u.password == Text(request, "password"));
            if (user == null)
            {
                return new { status = 0, message = "Wrong mobile number or password", ReData = new { message = "Wrong mobile number or password" } };
            }
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = user;
            return new
            {
                status = 1,
                message = "Login successful",
                ReData = new { message = "Login successful", user.userid, user.name, user.mobile, user.wallet, user.winamount, vertoken = token, claim_open = "00:00", claim_close = "23:59" },
            };
        }

        object ChangePassword(User user, JsonElement request)
        {
            if (Text(request, "old_password") != user.password)
            {
                return new { status = 0, message = "Old password is wrong" };
            }
            user.password = Text(request, "new_password");
            return new { status = 1, message = "Password changed" };
        }

        object Withdraw(User user, JsonElement request)
        {
            string reason = null;
            if (!double.TryParse(Text(request, "AmountWith"), NumberStyles.Float, CultureInfo.InvariantCulture, out double amount))
            {
                reason = "Enter a valid amount";
            }
            else if (amount <= 0)
            {
                reason = "Amount must be above 0";
            }
            else if (amount > user.wallet)
            {
                reason = "Amount is more than your wallet";
            }
            else if (string.IsNullOrWhiteSpace(Text(request, "upibank")))
            {
                reason = "Enter your UPI or bank details";
            }
            if (reason != null)
            {
                return new { status = 0, message = reason };
            }
            user.wallet -= amount;
            user.withdrawals.Add(new Row { id = nextId++, amount = amount, type = "Pending" });
            return new { status = 1, message = "Withdrawal request of Rs. " + amount + " received" };
        }

        object LoadGame(User user, JsonElement request)
        {
            var data = results.OrderByDescending(r => r.Key).Take(5)
                .Select(r => new { periodid = r.Key.ToString(), xvalue = r.Value.x, win_number = r.Value.number });
            return new { status = 1, user_wallet = user.wallet + user.winamount, winner = (long)user.winner, periodid = OpenPeriod().ToString(), data };
        }

        object PlaceBets(User user, JsonElement request)
        {
            var bets = request.GetProperty("bets").EnumerateArray()
                .Select(b => (number: Text(b, "betNumber"), amount: b.GetProperty("betAmount").GetInt32())).ToList();
            double total = request.GetProperty("Total_betamount").GetDouble();
            long open = OpenPeriod();
            string reason = null;
            if (Text(request, "periodid") != open.ToString())
            {
                reason = "Betting closed";
            }
            else if (bets.Count == 0)
            {
                reason = "No bets placed";
            }
            else if (Math.Abs(total - bets.Sum(b => b.amount)) > 0.001)
            {
                reason = "Total bet amount does not match the bets";
            }
            else if (total > user.wallet + user.winamount)
            {
                reason = "Your wallet is not sufficient";
            }
            if (reason != null)
            {
                return new { status = 2, message = reason };
            }
            // The wallet pays first, then the collected winnings.
            double fromWallet = Math.Min(total, user.wallet);
            user.wallet -= fromWallet;
            user.winamount -= total - fromWallet;
            var ticket = new Ticket { id = nextId++, user = user, period = open, bets = bets, time = DateTime.Now, gamename = Text(request, "gamename") };
            tickets.Add(ticket);
            return new { status = 1, gameid = ticket.gameid, user_wallet = user.wallet + user.winamount, message = "Bet placed" };
        }

        object TakeWinnings(User user, JsonElement request)
        {
            double moved = user.winner;
            user.winamount += moved;
            user.winner = 0;
            string message = moved > 0 ? "Rs. " + moved + " moved to your balance" : "No winnings to take";
            return new { status = 1, user.wallet, user.winner, user.winamount, message };
        }

        object Today(User user, JsonElement request)
        {
            DateTime day = DateTime.Today.AddDays(-request.GetProperty("Fillter").GetInt32());
            return new { status = 1, date = day.ToString("yyyy-MM-dd"), winner = Wins(user, day), commission = Commission(user, day) };
        }

        object TakeClaim(User user, JsonElement request)
        {
            double due = Commission(user, DateTime.Today) - user.claimed.GetValueOrDefault(DateTime.Today);
            if (due <= 0)
            {
                return new { status = 0, message = "Nothing to claim" };
            }
            user.claimed[DateTime.Today] = user.claimed.GetValueOrDefault(DateTime.Today) + due;
            user.wallet += due;
            return new { status = 1, user.wallet, user.winamount, winner = (long)Wins(user, DateTime.Today), message = "Rs. " + due + " claimed" };
        }

        object BetRecords(User user, JsonElement request)
        {
            var own = tickets.Where(t => t.user == user).OrderByDescending(t => t.id).ToList();
            int page = Math.Max(1, request.GetProperty("page").GetInt32());
            var data = own.Skip((page - 1) * PageSize).Take(PageSize).Select(t =>
            {
                var row = new Dictionary<string, object>
                {
                    ["id"] = t.id,
                    ["gameid"] = t.gameid,
                    ["gamename"] = t.gamename,
                    ["bet_amount"] = t.bets.Sum(b => b.amount),
                    ["bet_number"] = JsonSerializer.Serialize(t.bets.Select(b => new Dictionary<string, int> { [b.number] = b.amount })),
                    ["winamount"] = t.winamount,
                    ["time"] = t.time.ToString("yyyy-MM-dd HH:mm:ss"),
                };
                if (t.win_number != null)
                {
                    row["win_number"] = int.Parse(t.win_number);
                }
                return row;
            });
            int pages = Math.Max(1, (own.Count + PageSize - 1) / PageSize);
            return new { data, totalRecords = own.Count, totalPages = pages, currentPage = page };
        }

        static long NowMs()
        {
            // The clock the game's timer runs on.
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 10_000;
        }

        static long CurrentPeriod()
        {
            return NowMs() / PeriodMs;
        }

        long OpenPeriod()
        {
            long current = CurrentPeriod();
            return results.ContainsKey(current) ? current + 1 : current;
        }

        /// <summary>Draws every period that has ended or has less than 10 s left, and pays its tickets.</summary>
        void Draw()
        {
            long current = CurrentPeriod();
            long last = (current + 1) * PeriodMs - NowMs() < 10_000 ? current : current - 1;
            for (long period = lastDrawn + 1; period <= last; period++)
            {
                string number = random.Next(0, 100).ToString("00");
                int x = random.Next(1, 7);
                results[period] = (number, x);
                foreach (Ticket ticket in tickets.Where(t => t.period == period))
                {
                    ticket.win_number = number;
                    ticket.winamount = ticket.bets.Sum(b =>
                        b.number == number ? b.amount * 90 * x
                        : b.number == "A" + number[0] || b.number == "B" + number[1] ? b.amount * 9 * x
                        : 0);
                    ticket.user.winner += ticket.winamount;
                }
            }
            lastDrawn = Math.Max(lastDrawn, last);
        }

        double Wins(User user, DateTime day)
        {
            return tickets.Where(t => t.user == user && t.time.Date == day).Sum(t => t.winamount);
        }

        double Commission(User user, DateTime day)
        {
            return tickets.Where(t => t.user == user && t.time.Date == day).Sum(t => t.bets.Sum(b => b.amount)) * 0.05;
        }

        static string Text(JsonElement element, params string[] names)
        {
            foreach (string name in names)
            {
                if (element.TryGetProperty(name, out JsonElement value))
                {
                    return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
                }
            }
            return null;
        }

        static string Json(object value)
        {
            return JsonSerializer.Serialize(value, new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        class User
        {
            public int userid;
            public string name;
            public string mobile;
            public string password;
            public double wallet;
            public double winamount;
            public double winner;
            public List<Row> deposits = new List<Row>();
            public List<Row> withdrawals = new List<Row>();
            public Dictionary<DateTime, double> claimed = new Dictionary<DateTime, double>();
        }

        class Row
        {
            public int id;
            public double amount;
            public string type;
        }

        class Ticket
        {
            public int id;
            public User user;
            public long period;
            public string gamename;
            public List<(string number, int amount)> bets;
            public DateTime time;
            public string win_number;
            public double winamount;

            public string gameid => period + "-" + id;
        }
    }
}
