/*
 * Covers the Lobby scene after World.LogIn. The tests check the home wallet and user label,
 * opening the game, the change-password modal and logout, the deposit and withdrawal histories
 * with a withdrawal request, a stale token, and the day's commission with its claim. Server
 * answers are awaited with RunUntil, and some tests place bets straight through world.Post so the
 * lobby has data to show. Scene names are read after a further Frame, and reloading Lobby is how
 * tests see data the server has changed.
 */
using UnityEngine;

namespace Game.Tests
{
    public class LobbyTests
    {
        [Fact]
        public void HomeShowsTheWalletAndOpensTheGame()
        {
            using var world = new World();
            world.LogIn();
            Assert.True(world.RunUntil(() => world.Text("Home.walletText") == "1000.00"));
            Assert.Equal("Ravi (101)", world.Text("Home.user_idText"));

            world.Do("click Home.Open_kholo");
            world.Frame();
            Assert.Equal("Game", Engine.SceneName);
        }

        [Fact]
        public void ChangePasswordShowsEachAnswerAndLogoutReturnsToLogin()
        {
            using var world = new World();
            world.LogIn();
            // Mismatched new and confirm passwords are caught before any request, so the error is
            // checked at once without RunUntil, and the modal stays open.
            world.Do("click Modal.OpenModel ChangePasswordAPI.HideModal",
                "type ChangePasswordAPI.oldPasswordInput wrong", "type ChangePasswordAPI.newPasswordInput new1", "type ChangePasswordAPI.confirmPasswordInput new2",
                "click ChangePasswordAPI.OnSubmitChangePassword");
            Assert.Equal("New password and confirm password do not match!", world.Text("ChangePasswordAPI.Error"));
            Assert.True(world.Shown("ChangePasswordAPI.Model"));
            Assert.True(world.Shown("ChangePasswordAPI.HideModal"));

            world.Do("type ChangePasswordAPI.confirmPasswordInput new1", "click ChangePasswordAPI.OnSubmitChangePassword");
            Assert.True(world.RunUntil(() => world.Text("ChangePasswordAPI.Error") == "Old password is wrong"));

            // With the right old password the change is accepted: HideModal closes at once and the
            // whole modal about two seconds later.
            world.Do("type ChangePasswordAPI.oldPasswordInput " + World.Password, "click ChangePasswordAPI.OnSubmitChangePassword");
            Assert.True(world.RunUntil(() => world.Text("ChangePasswordAPI.Error") == "Password changed"));
            Assert.False(world.Shown("ChangePasswordAPI.HideModal"));
            world.Run(2.1f);
            Assert.False(world.Shown("ChangePasswordAPI.Model"));

            world.Do("click ChangePasswordAPI.Logout");
            world.Frame();
            Assert.Equal("Login", Engine.SceneName);
            // Logout deletes the stored token, and logging in again with new1 shows the change
            // reached the server.
            Assert.False(PlayerPrefs.HasKey("user_token"));
            world.LogIn("new1");
        }

        [Fact]
        public void HistoriesShowTheRowsAndAWithdrawalShowsTheServersMessage()
        {
            using var world = new World();
            world.LogIn();
            // Row 1 is the second deposit: id 2, 500, from Bank.
            Assert.True(world.RunUntil(() => world.Host.Find("DepositHistory.DepositContainer").transform.childCount == 2));
            Assert.Equal("2", world.Text("DepositHistory.DepositContainer/1/id"));
            Assert.Equal("500", world.Text("DepositHistory.DepositContainer/1/amount"));
            Assert.Equal("Bank", world.Text("DepositHistory.DepositContainer/1/type"));

            // The server judges the amount: 5000 is more than the 1000 wallet and is refused,
            // while 40 is accepted.
            world.Do("type WithdrawalAPI.amountInput 5000", "type WithdrawalAPI.upiInput ravi@upi", "click WithdrawalAPI.OnSubmitWithdrawal");
            Assert.True(world.RunUntil(() => world.Text("WithdrawalAPI.Error") == "Amount is more than your wallet"));
            world.Do("type WithdrawalAPI.amountInput 40", "click WithdrawalAPI.OnSubmitWithdrawal");
            Assert.True(world.RunUntil(() => world.Text("WithdrawalAPI.Error") == "Withdrawal request of Rs. 40 received"));
            Assert.True(world.Shown("WithdrawalAPI.Model"));

            // Reloading Lobby fetches again: the request is listed as Pending, and the 40 is
            // already off the wallet, 1000 − 40 = 960.
            world.Host.Load("Lobby");
            Assert.True(world.RunUntil(() => world.Host.Find("withdrawHistroy.WithdrawContainer").transform.childCount == 1));
            Assert.Equal("Pending", world.Text("withdrawHistroy.WithdrawContainer/0/type"));
            Assert.True(world.RunUntil(() => world.Text("Home.walletText") == "960.00"));
        }

        [Fact]
        public void AnUnknownTokenSendsDepositHistoryBackToLogin()
        {
            using var world = new World();
            // A token the server does not know makes the lobby clear it and load Login.
            PlayerPrefs.SetString("user_token", "stale");
            world.Host.Load("Lobby");
            Assert.True(world.RunUntil(() => Engine.SceneName == "Login"));
            Assert.False(PlayerPrefs.HasKey("user_token"));
        }

        [Fact]
        public void TodayShowsTheCommissionAndTheClaimRefreshesHome()
        {
            World.WaitForOpenRound();
            using var world = new World();
            world.LogIn();
            string token = PlayerPrefs.GetString("user_token");
            string period = world.Post("load_game", new { token }).GetProperty("periodid").GetString();
            // A 20 bet on 12 placed straight on the server gives the day's figures something to
            // show.
            world.Post("bettingFF", new { token, gamename = "Testing", periodid = period, Total_betamount = 20, bets = new[] { new { betNumber = "12", betAmount = 20 } } });
            Assert.True(world.Shown("TodayAPI.HideClaim"));

            // Index 1 is chosen before 0 because the stub dropdown starts at 0 and fires
            // onValueChanged only on a change. The first entry shows 1.00 on the 20 bet and the
            // second shows 0.00.
            world.Do("choose TodayAPI.userDropdown 1");
            Assert.True(world.RunUntil(() => world.Text("TodayAPI.commissionText") == "Commission: 0.00"));
            world.Do("choose TodayAPI.userDropdown 0");
            Assert.True(world.RunUntil(() => world.Text("TodayAPI.commissionText") == "Commission: 1.00"));
            Assert.Equal("0", world.Text("TodayAPI.winner"));

            // Claiming the 1.00 gives 1000 − 20 + 1 = 981, and a second claim has nothing left to
            // take.
            world.Do("click TodayAPI.CallTakeClaim");
            Assert.True(world.RunUntil(() => world.Text("Home.walletText") == "981.00"));
            world.Do("click TodayAPI.CallTakeClaim");
            Assert.True(world.RunUntil(() => world.Printed("Claim Failed: Nothing to claim")));

            // An open time of 23:59 with a close of 00:00 leaves the claim button hidden once
            // Lobby reloads.
            PlayerPrefs.SetString("claim_open", "23:59");
            PlayerPrefs.SetString("claim_close", "00:00");
            world.Host.Load("Lobby");
            world.Frame();
            Assert.False(world.Shown("TodayAPI.HideClaim"));
        }
    }
}
