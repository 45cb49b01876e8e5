/*
 * Exercises the Game scene through World. The tests cover the round's result on the wheels and
 * labels, background music, round timing across a stalled frame loop, the bet slip's coin, panel
 * and wallet rules, pair generation, receipt printing and the records pages. Several tests talk to
 * the server directly with world.Post, to read the current period or to place bets the UI then has
 * to show. Tests that print read back the file path World.InstallPrinter returns. Each test that
 * sends bets to the server calls World.WaitForOpenRound before building its World.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    public class GameTests
    {
        [Fact]
        public void TheRoundShowsTheLatestResultOnItsWheelsAndLabels()
        {
            using var world = new World();
            world.EnterGame();
            // The first entry of load_game's data is the result the scene should show after a
            // little over a second of frames.
            var latest = world.Post("load_game", new { token = PlayerPrefs.GetString("user_token") }).GetProperty("data")[0];
            string number = latest.GetProperty("win_number").GetString();
            int x = latest.GetProperty("xvalue").GetInt32();
            world.Run(1.1f);

            Assert.Equal(number, world.Text("SpinWheelGame.last"));
            Assert.Equal($"{number} × {x}", world.Text("SpinWheelGame.last1"));
            Assert.Equal("X" + x, world.Host.Get<Image>("SpinWheelGame.XImages").sprite.name);
            Assert.Equal("1000.00", world.Text("SpinWheelGame.userwallet"));
            // Each wheel turns 36 degrees per digit, so a result of 47 puts the outer wheel at 144
            // and the middle one at 252.
            Assert.Equal((number[0] - '0') * 36f, world.Host.Find("SpinWheelGame.outerWheel").transform.eulerAngles.z);
            Assert.Equal((number[1] - '0') * 36f, world.Host.Find("SpinWheelGame.middleWheel").transform.eulerAngles.z);
            Assert.Equal(SpinWheelGame.Timerr.ToString(), world.Text("SpinWheelGame.timerText"));

            // BGSound flips the music: the first click stops it and shows the bgMusicfalse sprite
            // on XImages, and the second click plays it again.
            world.Do("click SpinWheelGame.BGSound SpinWheelGame.XImages");
            Assert.False(world.Host.Get<AudioSource>("SpinWheelGame.BGMusic").isPlaying);
            Assert.Equal("bgMusicfalse", world.Host.Get<Image>("SpinWheelGame.XImages").sprite.name);
            world.Do("click SpinWheelGame.BGSound SpinWheelGame.XImages");
            Assert.True(world.Host.Get<AudioSource>("SpinWheelGame.BGMusic").isPlaying);

            // Eight-second rounds, with no check from 1.5 s before one ends until just after: the next
            // round still fetches and spins its result.
            UnityEngine.Object.FindObjectOfType<SpinWheelGame>().slotDuration = 8f;
            // Gives the seconds left in the current eight-second round, with rounds counted from
            // 10 seconds past the epoch. Here % and / run left to right, so a remainder of 3000 ms
            // leaves 8 − 3 = 5.
            float Left() => 8f - (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 10_000) % 8_000 / 1000f;
            // Starting from a fresh round start means the count below is taken late in a round the
            // scene has run through.
            Assert.True(world.RunUntil(() => Left() >= 7f));
            Assert.True(world.RunUntil(() => Left() <= 1.5f));
            int spins = Regex.Matches(world.Output.ToString(), "Spin stopped").Count;
            // Sleeping runs no frames, so the scene misses the whole boundary and the first 0.3
            // seconds of the next round; the frames after that must still add exactly one Spin
            // stopped line.
            Thread.Sleep((int)((Left() + 0.3f) * 1000));
            Assert.True(world.RunUntil(() => Left() <= 2.5f));
            Assert.Equal(spins + 1, Regex.Matches(world.Output.ToString(), "Spin stopped").Count);
        }

        [Fact]
        public void TakeAmountCollectsTheWinnings()
        {
            World.WaitForOpenRound();
            using var world = new World();
            world.EnterGame("meena456", "9123456780");
            world.Do("click SpinWheelGame.TakeAmount_");
            Assert.True(world.RunUntil(() => world.Text("Betting.Error_") == "No winnings to take"));
            Assert.Equal("290.00", world.Text("SpinWheelGame.userwallet"));

            // The wallet alone (250) can't cover this slip; the collected winnings (40) make it up.
            world.Do("click Betting.CoinsChange 70", "click Betting.Bet 12", "click Betting.Bet 34", "click Betting.Bet 56", "click Betting.Bet 78", "click Betting.BetPlace");
            // Four bets of 70 make 280, so 290 − 280 leaves 10.00.
            Assert.True(world.RunUntil(() => world.Text("Betting.user_wallet") == "10.00"), world.Output.ToString());
            Assert.Equal("Bet placed", world.Text("Betting.Error_"));

            // The slip is empty after a successful placement, so a second BetPlace is refused.
            world.Do("click Betting.BetPlace");
            Assert.True(world.RunUntil(() => world.Text("Betting.Error_") == "No bets placed"), world.Output.ToString());
        }

        [Fact]
        public void TheSlipTakesCoinsBetsAndPanelsWithinTheWallet()
        {
            using var world = new World();
            world.EnterGame();
            // A coin of 3 is under the minimum of 5 and is refused. So 12 takes the default 10,
            // and 34 and A3 take 400 each: 10 + 400 + 400 = 810. The error text is matched as the
            // scene spells it, trailing space included.
            world.Do("click Betting.CoinsChange 3", "click Betting.Bet 12", "click Betting.CoinsChange 400", "click Betting.Bet 34", "click Betting.Bet A3");
            Assert.Equal("Minmun Rs. 5 Select ", world.Text("Betting.Error_"));
            Assert.Equal("810", world.Text("Betting.TotalbetAmount"));

            // Another 400 would bring the slip to 1210, past the 1000 wallet, so 45 is refused.
            // The repeat press on 34 fails the same way, which is why its panel still reads 400.
            world.Do("click Betting.Bet 45");
            Assert.Equal("Your wallet is not sufficient.", world.Text("Betting.Error_"));
            world.Do("click Betting.Bet 34", "click Betting.BetImages Betting.Betpanle[34]");
            Assert.Equal("400", world.Text("Betting.Betpanle[34]/label"));

            // The A3 stake shows on panel 102.
            world.Do("click Betting.ActivatePanels");
            Assert.Equal("10", world.Text("Betting.Betpanle[12]/label"));
            Assert.Equal("400", world.Text("Betting.Betpanle[102]/label"));
            // RemoveOne drops the latest stake, the 400 on A3, leaving 10 + 400 = 410.
            world.Do("click Betting.RemoveOne");
            Assert.False(world.Shown("Betting.Betpanle[102]"));
            Assert.True(world.Shown("Betting.Betpanle[34]"));
            Assert.Equal("410", world.Text("Betting.TotalbetAmount"));
            world.Do("click Betting.ClearBetAll");
            Assert.False(world.Shown("Betting.Betpanle[12]"));
            Assert.Equal("0", world.Text("Betting.TotalbetAmount"));

            // Only the chosen coin image is white; the others are tinted.
            world.Do("click Betting.BetIcons Betting.Coins[1]");
            Assert.Equal(Color.white, world.Host.Get<Image>("Betting.Coins[1]").color);
            Assert.NotEqual(Color.white, world.Host.Get<Image>("Betting.Coins[0]").color);

            // Jodi and Combo exclude each other: turning Combo on clears Jodi and swaps which
            // inputs are shown.
            world.Do("toggle Betting.Jodi on");
            Assert.True(world.Shown("Betting.valueB") && world.Shown("Betting.jodiBtn") && !world.Shown("Betting.myCheckbox"));
            world.Do("toggle Betting.Combo on");
            Assert.False(world.Host.Get<Toggle>("Betting.Jodi").isOn);
            Assert.True(!world.Shown("Betting.valueB") && !world.Shown("Betting.jodiBtn") && world.Shown("Betting.myCheckbox"));
        }

        [Fact]
        public void GeneratedPairsArePlacedWithTheirTotal()
        {
            World.WaitForOpenRound();
            // The printer is installed before the World is built, so the placed slip's receipt
            // lands in the returned file.
            string printer = World.InstallPrinter(true);
            using var world = new World();
            world.EnterGame();
            // With doubles on, A = 12 gives 11, 12, 21 and 22.
            world.Do("type Betting.valueA 12", "type Betting.Amount 10", "toggle Betting.myCheckbox on", "click Betting.GeneratePairs");
            Assert.Equal("4", world.Text("Betting.TotalCount"));
            Assert.True(world.Shown("Betting.Betpanle[11]") && world.Shown("Betting.Betpanle[22]"));

            // A new generation replaces the old set: 123 without doubles gives 12, 13, 21, 23, 31
            // and 32, and 11 is gone.
            world.Do("type Betting.valueA 123", "toggle Betting.myCheckbox off", "click Betting.GeneratePairs");
            Assert.Equal("6", world.Text("Betting.TotalCount"));
            Assert.False(world.Shown("Betting.Betpanle[11]"));
            // The Jodi pairing of 4 with 45 brings the count to 7, and at 10 each the slip totals
            // 70.
            world.Do("type Betting.valueA 4", "type Betting.valueB 45", "click Betting.GeneratePairsJodi");
            Assert.Equal("7", world.Text("Betting.TotalCount"));
            Assert.Equal("70", world.Text("Betting.TotalPoint"));

            world.Do("click Betting.BetPlace");
            // Placing the 70 leaves 1000 − 70 = 930.00, and the receipt repeats the count and the
            // amount.
            Assert.True(world.RunUntil(() => world.Text("Betting.user_wallet") == "930.00"), world.Output.ToString());
            Assert.Equal("Bet placed", world.Text("Betting.Error_"));
            string receipt = File.ReadAllText(printer);
            Assert.Contains("Total Bets   : 7", receipt);
            Assert.Contains("Total Amount : Rs. 70", receipt);
            Assert.Equal("0", world.Text("Betting.TotalbetAmount"));
        }

        [Fact]
        public void TestPrintReachesTheSpoolerOnlyWhenThePrinterIsInstalled()
        {
            // With no printer installed, the returned path must stay absent and the scene only
            // logs that it cannot print.
            string missing = World.InstallPrinter(false);
            using var world = new World();
            world.EnterGame();
            world.Do("click RawPrinterHelper.TestPrint");
            Assert.True(world.Printed("Cannot print: Printer not available"));
            Assert.False(File.Exists(missing));

            string printer = World.InstallPrinter(true);
            // The test receipt carries fixed sample lines and a Game ID starting with TEST-.
            world.Do("click RawPrinterHelper.TestPrint");
            string receipt = File.ReadAllText(printer);
            Assert.Contains("Game ID : TEST-", receipt);
            Assert.Contains("12   Rs. 100    04   Rs. 50", receipt);
            Assert.Contains("Total Amount : Rs. 500", receipt);
        }

        [Fact]
        public void BetPlaceIsRefusedInTheLastFifteenSeconds()
        {
            using var world = new World();
            world.EnterGame();
            world.Do("click Betting.Bet 12");
            // Fourteen seconds left is inside the last 15, so the slip is kept and nothing is
            // placed.
            SpinWheelGame.Timerr = 14;
            world.Do("click Betting.BetPlace");
            Assert.Equal("bet time close last 15 sec.", world.Text("Betting.Error_"));
            Assert.Equal("10", world.Text("Betting.TotalbetAmount"));
        }

        [Fact]
        public void RecordsPageThroughTicketsAndShowOneOnTheBoard()
        {
            World.WaitForOpenRound();
            string printer = World.InstallPrinter(true);
            using var world = new World();
            world.EnterGame();
            string token = PlayerPrefs.GetString("user_token");
            string period = world.Post("load_game", new { token }).GetProperty("periodid").GetString();
            // Ten small tickets and then one larger one make 11 tickets. At ten rows a page that
            // is two pages, with the newest ticket, the 150 one, at the top of the first.
            for (int i = 0; i < 10; i++)
            {
                world.Post("bettingFF", new { token, gamename = "Testing", periodid = period, Total_betamount = 5, bets = new[] { new { betNumber = "07", betAmount = 5 } } });
            }
            world.Post("bettingFF", new { token, gamename = "Testing", periodid = period, Total_betamount = 150, bets = new[] { new { betNumber = "12", betAmount = 100 }, new { betNumber = "A3", betAmount = 50 } } });

            world.Do("click Records.GetMarketId");
            Assert.True(world.RunUntil(() => world.Text("Records.ShowPage") == "1/2"));
            world.Frame();
            Assert.Equal(10, world.Host.Find("Records.DespositeConatiner").transform.childCount);
            Assert.Equal("150", world.Text("Records.DespositeConatiner/0/bet_amount"));

            // Opening row 0 shows only that ticket on the board: 12 at 100 in red and A3 at 50 on
            // panel 103. The 07 panel reads 0, although other tickets bet on 07.
            world.Do("click Getbetsdata.BetsData Records.DespositeConatiner/0/bet_number", "click Getbetsdata.GetGameid Records.DespositeConatiner/0/gameid_view");
            Assert.True(world.Shown("Records.BetshowPanle"));
            Assert.Equal("100", world.Text("Records.betsPanel[12]"));
            Assert.Equal(Color.red, world.Host.Get<TMPro.TMP_Text>("Records.betsPanel[12]").color);
            Assert.Equal("50", world.Text("Records.betsPanel[103]"));
            Assert.Equal("0", world.Text("Records.betsPanel[7]"));
            string gameId = world.Text("Records.DespositeConatiner/0/gameid");
            Assert.Equal(gameId, world.Text("Records.GameidShow"));

            // The reprint writes amounts as Rs 100, without the point the slip receipt uses, and
            // also writes PrintReceipt.txt under persistentDataPath. The printer file holds both
            // the "Game ID :" and "Game ID:" forms.
            world.Do("click Records.PrinThis", "click PrinterPage.OnPrintButtonClick");
            string receipt = File.ReadAllText(printer);
            Assert.Contains("Game ID : " + gameId, receipt);
            Assert.Contains("12   Rs 100     A3   Rs 50", receipt);
            Assert.Contains("Game ID: " + gameId, File.ReadAllText(Path.Combine(Application.persistentDataPath, "PrintReceipt.txt")));
            Assert.Contains("Game ID: " + gameId, File.ReadAllText(printer));

            // The second page holds the one remaining ticket.
            world.Do("click Records.NextPage");
            Assert.True(world.RunUntil(() => world.Text("Records.ShowPage") == "2/2"));
            world.Frame();
            Assert.Equal(1, world.Host.Find("Records.DespositeConatiner").transform.childCount);
            world.Do("click Records.BackPage");
            Assert.True(world.RunUntil(() => world.Text("Records.ShowPage") == "1/2"));
        }
    }
}
