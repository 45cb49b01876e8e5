/*
 * Register sets the server base address that the Login script uses and registers one builder for
 * each scene name that Host.Load accepts. Each builder makes a SceneBuilder, places the scene's
 * scripts and sets by hand the fields that need a particular shape. It then calls Fill, which
 * creates objects only for fields still null. Anything that depends on objects Fill creates, such
 * as dropdown options and grid layouts, is set up after Fill.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The game's four scenes, built from code as the engine would load them.</summary>
    public static class Scenes
    {
        public const string DefaultServer = "http://127.0.0.1:5080/";

        /// <summary>Points the scripts at the server (GAME_SERVER_URL) and registers the scenes; call before any scene is built.</summary>
        public static void Register()
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            // GAME_SERVER_URL is used when it is set and non-empty, with any trailing slashes cut
            // down to exactly one; otherwise DefaultServer is used.
            global::Login.Baseurl = string.IsNullOrEmpty(url) ? DefaultServer : url.TrimEnd('/') + "/";
            Engine.RegisterScene("Login", BuildLogin);
            Engine.RegisterScene("Lobby", BuildLobby);
            Engine.RegisterScene("Game", BuildGame);
            Engine.RegisterScene("Board", BuildBoard);
        }

        static void BuildLogin()
        {
            var scene = new SceneBuilder();
            scene.Place<global::Login>();
            scene.Place<ScreenScalling>();
            scene.Fill();
        }

        static void BuildLobby()
        {
            var scene = new SceneBuilder();
            scene.Place<Home>();
            scene.Place<ChangePasswordAPI>();
            // The row prefab is assigned before Fill, which fills only fields that are still null,
            // so the prefab built here is kept.
            scene.Place<DepositHistory>().DepositPrefab = scene.Rows("DepositHistory.DepositPrefab", "id", "amount", "type");
            scene.Place<WithdrawalAPI>();
            scene.Place<withdrawHistroy>().WithdrawPrefab = scene.Rows("withdrawHistroy.WithdrawPrefab", "id", "amount", "type");
            TodayAPI today = scene.Place<TodayAPI>();
            scene.Place<Modal>();
            scene.Place<ExitApp>();
            scene.Place<DatePicker>();
            DropdownSample sample = scene.Place<DropdownSample>();
            // Fill must come first: it creates the child object that holds the TMP_Dropdown in
            // userDropdown, and the options are added to that dropdown.
            scene.Fill();

            today.userDropdown.options.Add(new TMP_Dropdown.OptionData("Today"));
            today.userDropdown.options.Add(new TMP_Dropdown.OptionData("Yesterday"));
            // The direct children of the sample are the objects Fill hung under it for its fields;
            // each that has a TMP_Dropdown gets the same three options.
            foreach (Transform child in sample.transform)
            {
                TMP_Dropdown dropdown = child.GetComponent<TMP_Dropdown>();
                if (dropdown != null)
                {
                    dropdown.options.AddRange(new[] { "First", "Second", "Third" }.Select(o => new TMP_Dropdown.OptionData(o)));
                    // The placeholder dropdown starts with nothing selected.
                    if (child.gameObject.name.EndsWith("WithPlaceholder"))
                    {
                        dropdown.value = -1;
                    }
                }
            }
        }

        static void BuildGame()
        {
            var scene = new SceneBuilder();
            scene.Place<SpinWheelGame>();
            Betting betting = scene.Place<Betting>();
            Records records = scene.Place<Records>();
            scene.Place<Getbetsdata>();
            scene.Place<RawPrinterHelper>();
            scene.Place<PrinterPage>();
            scene.Place<Modal>();

            // The arrays are built here because Fill would give an empty array: 120 hidden panels,
            // each with an image and a "label" text child, and five visible coin images.
            betting.Betpanle = Enumerable.Range(0, 120).Select(i =>
            {
                GameObject panel = SceneBuilder.Child(betting.transform, $"Betting.Betpanle[{i}]", true);
                panel.AddComponent<Image>();
                SceneBuilder.Child(panel.transform, "label").AddComponent<TextMeshProUGUI>();
                return panel;
            }).ToArray();
            betting.Coins = Enumerable.Range(0, 5).Select(i =>
            {
                GameObject coin = SceneBuilder.Child(betting.transform, $"Betting.Coins[{i}]");
                coin.AddComponent<Image>();
                return coin;
            }).ToArray();
            // The 120 record labels hang under this hidden panel, so Host's Show skips them until
            // the panel is shown.
            records.BetshowPanle = SceneBuilder.Child(records.transform, "Records.BetshowPanle", true);
            records.betsPanel = Enumerable.Range(0, 120)
                .Select(i => SceneBuilder.Child(records.BetshowPanle.transform, $"Records.betsPanel[{i}]").AddComponent<TextMeshProUGUI>())
                .ToArray();
            records.DespositePerfab = scene.Rows("Records.DespositePerfab", "gameid", "bet_amount", "winamount", "bet_number", "gameid_view", "win_number");
            scene.Fill();
        }

        static void BuildBoard()
        {
            var scene = new SceneBuilder();
            GameManager manager = scene.Place<GameManager>();
            // Each board is placed under its own name, so its own empty fields get children named
            // after it. The boards are assigned to the manager before Fill, because Fill gives an
            // empty component field the first placed script of that type, which would be the left
            // board twice.
            NumberBoard[] numberBoards =
            {
                manager.leftNumberBoard = scene.Place<NumberBoard>("GameManager.leftNumberBoard"),
                manager.rightNumberBoard = scene.Place<NumberBoard>("GameManager.rightNumberBoard"),
            };
            SeriesBoard[] seriesBoards =
            {
                manager.leftSeriesBoard = scene.Place<SeriesBoard>("GameManager.leftSeriesBoard"),
                manager.rightSeriesBoard = scene.Place<SeriesBoard>("GameManager.rightSeriesBoard"),
            };
            scene.Place<RouletteWheel>();
            CoinSelector coins = scene.Place<CoinSelector>();
            scene.Place<BetDialog>();

            foreach (NumberBoard board in numberBoards)
            {
                board.numberCellPrefab = scene.Cell(board.gameObject.name + ".numberCellPrefab", typeof(NumberCell));
            }
            foreach (SeriesBoard board in seriesBoards)
            {
                board.seriesCellPrefab = scene.Cell(board.gameObject.name + ".seriesCellPrefab", typeof(SeriesCell));
            }
            coins.coinButtonPrefab = scene.Cell("CoinSelector.coinButtonPrefab", typeof(CoinButton));
            manager.historyItemPrefab = scene.Label("GameManager.historyItemPrefab");
            scene.Fill();

            // The grid containers exist only once Fill has created them, so the layout components
            // are added afterwards.
            foreach (Transform grid in numberBoards.Select(b => b.gridContainer).Concat(seriesBoards.Select(b => b.gridContainer)))
            {
                grid.gameObject.AddComponent<GridLayoutGroup>();
            }
        }
    }
}
