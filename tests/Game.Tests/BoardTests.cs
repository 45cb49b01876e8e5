/*
 * Drives the Board scene through World commands (press, click, type, toggle) and checks labels
 * read back by path. The tests cover coin bets on the number and series boards, the combine-maker
 * dialog, and the betting cutoff around a spin. Each test builds its own World in a using block.
 * All amounts follow one balance: stakes raise the total bet and lower the shown balance,
 * cancelling returns them, and OK clears the total.
 */
using UnityEngine;

namespace Game.Tests
{
    public class BoardTests
    {
        /// <summary>
        /// Paths under a board's grid are child indexes: the bet on 12 shows on child 6 and 13 on
        /// child 7, while the series bet A3 shows on child 2 of its own grid.
        /// </summary>
        const string Left = "GameManager.leftNumberBoard.gridContainer/";
        const string SeriesA = "GameManager.leftSeriesBoard.gridContainer/";

        [Fact]
        public void CoinBetsShowOnTheirCellsWithinTheBalanceAndCancelOrOk()
        {
            using var world = new World("Board");
            // With the default coin of 10, each press stakes 10, so the total is 20 and 1000 − 20
            // = 980 is left.
            world.Do("press GameManager.leftNumberBoard 12", "press GameManager.leftSeriesBoard A3");
            Assert.Equal("10", world.Text(Left + "6/pointsBadge/pointsText"));
            Assert.Equal("10", world.Text(SeriesA + "2/pointsBadge/pointsText"));
            Assert.Equal("20", world.Text("GameManager.totalBetText"));
            Assert.Equal("980", world.Text("GameManager.balanceText"));

            // A 1000 coin is more than the 980 left, so the press on 13 is refused and neither the
            // total nor cell 7 changes.
            world.Do("press CoinSelector 1000", "press GameManager.leftNumberBoard 13");
            Assert.Equal("20", world.Text("GameManager.totalBetText"));
            Assert.False(world.Shown(Left + "7/pointsBadge"));

            // cancelBetButton takes back only the latest stake, the 50 on 07, leaving the earlier
            // 20.
            world.Do("press CoinSelector 50", "press GameManager.rightNumberBoard 07", "press CoinSelector cancelBetButton");
            Assert.Equal("20", world.Text("GameManager.totalBetText"));
            Assert.False(world.Shown("GameManager.rightNumberBoard.gridContainer/1/pointsBadge"));
            world.Do("press CoinSelector cancelAllBetsButton");
            Assert.Equal("0", world.Text("GameManager.totalBetText"));
            Assert.False(world.Shown(Left + "6/pointsBadge"));
            Assert.False(world.Shown(SeriesA + "2/pointsBadge"));

            // The coin is still 50 after the cancels, so OK commits one 50 stake: 1000 − 50 = 950.
            world.Do("press GameManager.leftNumberBoard 12", "click GameManager.OnBetOK");
            Assert.Equal("0", world.Text("GameManager.totalBetText"));
            Assert.Equal("950", world.Text("GameManager.balanceText"));
        }

        [Fact]
        public void TheDialogCountsCombinedAndJodiNumbers()
        {
            using var world = new World("Board");
            // After repeats drop, 1123 has the digits 1, 2 and 3, which give the six ordered pairs
            // 12, 13, 21, 23, 31 and 32. At 10 points each that is 60, and the pair 12 puts 10 on
            // its cell.
            world.Do("click GameManager.OnBetCombineMaker", "type BetDialog.valueAInput 1123", "type BetDialog.pointsInput 10", "press BetDialog calculateButton");
            Assert.True(world.Shown("BetDialog.dialogPanel"));
            Assert.Equal("6", world.Text("BetDialog.totalNumbersText"));
            Assert.Equal("60", world.Text("BetDialog.calculatedBetText"));
            Assert.Equal("60", world.Text("GameManager.totalBetText"));
            Assert.Equal("10", world.Text(Left + "6/pointsBadge/pointsText"));

            // Counting doubles adds 11, 22 and 33, so nine numbers at 10 make 90, which is added
            // on top of the earlier 60.
            world.Do("toggle BetDialog.selfToggle on", "press BetDialog calculateButton");
            Assert.Equal("90", world.Text("BetDialog.calculatedBetText"));

            // Jodi pairs each digit of A with each digit of B: 1 or 2 with 3 or 4 gives 13, 14, 23
            // and 24, worth 40, so the total becomes 60 + 90 + 40 = 190.
            world.Do("toggle BetDialog.jodiToggle on", "type BetDialog.valueBInput 34", "type BetDialog.valueAInput 12", "press BetDialog calculateButton");
            Assert.True(world.Shown("BetDialog.valueBContainer"));
            Assert.Equal("4", world.Text("BetDialog.totalNumbersText"));
            Assert.Equal("190", world.Text("GameManager.totalBetText"));

            // Four numbers at 5000 points is 20000, more than the balance, so the dialog shows the
            // sum but adds nothing; cell 6 keeps 20 from the two earlier 12s.
            world.Do("type BetDialog.pointsInput 5000", "press BetDialog calculateButton");
            Assert.Equal("20000", world.Text("BetDialog.calculatedBetText"));
            Assert.Equal("190", world.Text("GameManager.totalBetText"));
            Assert.Equal("20", world.Text(Left + "6/pointsBadge/pointsText"));
            // OK settles the 190 staked: 1000 − 190 = 810.
            world.Do("press BetDialog closeButton", "click GameManager.OnBetOK");
            Assert.False(world.Shown("BetDialog.dialogPanel"));
            Assert.Equal("810", world.Text("GameManager.balanceText"));
        }

        [Fact]
        public void BettingClosesAtTheCutoffAndOpensAgainAfterTheSpin()
        {
            using var world = new World("Board");
            // After 49 seconds the round is past its cutoff, so the press adds nothing.
            world.Run(49f);
            world.Do("press GameManager.leftNumberBoard 12");
            Assert.Equal("0", world.Text("GameManager.totalBetText"));

            // The wheel makes its extra turns on the way to the result, not only the short way there.
            Transform wheel = world.Host.Find("RouletteWheel.outerWheel").transform;
            float turned = 0f;
            // Each frame's change in z is wrapped into −180 to 180 before it is summed, so a
            // crossing from 350 to 10 gives ((−340 + 540) % 360) − 180 = +20 rather than −340.
            for (float t = 0; t < 12f; t += 0.05f)
            {
                float before = wheel.eulerAngles.z;
                world.Frame();
                turned += ((wheel.eulerAngles.z - before) % 360f + 540f) % 360f - 180f;
            }
            Assert.True(turned > 5 * 360f, turned.ToString());
            // The newest history entry is two digits, " * " and a multiplier from 1 to 6, and the
            // winner label holds the same two digits.
            string result = world.Text("GameManager.historyContainer/0");
            Assert.Matches(@"^\d\d \* [1-6]$", result);
            Assert.Equal(result.Substring(0, 2), world.Text("GameManager.winnerText"));

            // Once the spin is over, the same press is accepted again.
            world.Do("press GameManager.leftNumberBoard 12");
            Assert.Equal("10", world.Text("GameManager.totalBetText"));
            Assert.Equal("10", world.Text(Left + "6/pointsBadge/pointsText"));

            // Sixty more seconds bring a new result, which pushes this one down to the second
            // history slot.
            world.Run(60f);
            Assert.Equal(result, world.Text("GameManager.historyContainer/1"));
        }
    }
}
