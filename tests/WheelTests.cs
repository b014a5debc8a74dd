/*
 * Spins the wheel with a forced prize through SpinForced, which starts a shop with 50 money by
 * default, pulls once and waits 10 seconds. The tests then check the money, death, upgrades, the
 * wheel's resting angle and refused pulls. Each pull costs 1.
 */
using System.Linq;
using REPOGambling.Example;
using Xunit;

namespace REPOGambling.Tests
{
    public class WheelTests
    {
        private static Shop SpinForced(string prize, int currency = 50)
        {
            var shop = TestShop.Start($"[Developer]\nForcePrize = {prize}\n", currency);
            shop.Act("wheel");
            // Ten seconds is long enough for the spin and its prize to finish in every test here.
            shop.Act("wait 10");
            return shop;
        }

        /// <summary>
        /// For Jackpot, 50 - 1 for the pull + 6 paid - 1 for the one spin since the last jackpot
        /// gives 54. Lose takes a further 1 after the pull, and Bankruptcy empties the money.
        /// </summary>
        [Theory]
        [InlineData("Jackpot", 50 - 1 + 6 - 1)]
        [InlineData("Lose", 50 - 1 - 1)]
        [InlineData("Bankruptcy", 0)]
        public void CurrencyPrizesChangeTheMoney(string prize, int expected)
        {
            SpinForced(prize);

            Assert.Equal(expected, TestShop.Currency);
        }

        [Fact]
        public void TheDeathPrizeKillsTheSpinnerAfterTheChatLine()
        {
            var shop = SpinForced("Death");

            Assert.True(shop.Player.isDisabled);
        }

        [Fact]
        public void TheUpgradePrizeUpgradesTheSpinner()
        {
            // The lowercase "upgrade" must still select the Upgrade prize.
            var shop = SpinForced("upgrade");

            Assert.Equal(1, TestShop.Upgrades(shop.Player));
        }

        [Fact]
        public void AnUnknownPrizeFallsBackToARandomOneAndTheWheelStopsOnItsAngle()
        {
            var shop = SpinForced("Nothing");

            var angle = TestShop.WheelMachine.transform.Find("Rotator")!.localEulerAngles.z;
            // The rotator's final z angle must equal one prize entry's angle exactly.
            Assert.Contains(shop.Plugin.prizeEntries, prize => prize.angle == angle);
            Assert.False(TestShop.WheelMachine.GetComponent<WheelMachineState>().IsSpinning);
        }

        [Fact]
        public void PullsWhileSpinningOrWithoutMoneyAreRefused()
        {
            var shop = TestShop.Start("[Developer]\nForcePrize = Bankruptcy\n", 5);

            shop.Act("wheel");
            shop.Act("wait 2");
            // This pull comes 2 seconds in, while the wheel still spins, and is refused, so the
            // money shows one charge: 5 - 1 = 4.
            shop.Act("wheel");
            Assert.Equal(4, TestShop.Currency);
            shop.Act("wait 6");
            // By 8 seconds the bankruptcy has set the money to 0, so this pull is refused and no
            // spin starts.
            shop.Act("wheel");

            Assert.Equal(0, TestShop.Currency);
            Assert.False(TestShop.WheelMachine.GetComponent<WheelMachineState>().IsSpinning);
        }

        [Fact]
        public void TheWheelJackpotPaysLessTheSpinsSinceTheLastJackpot()
        {
            var shop = SpinForced("Lose");
            // The Lose spin gives 50 - 1 for the pull - 1 = 48.
            Assert.Equal(48, TestShop.Currency);

            shop.Plugin.devForcePrize.Value = "Jackpot";
            shop.Act("wheel");
            shop.Act("wait 10");
            // Two spins count since the last jackpot, the Lose and this one, so the pay is 6 - 2:
            // 48 - 1 + 6 - 2 = 51.
            Assert.Equal(48 - 1 + 6 - 2, TestShop.Currency);
            shop.Act("wheel");
            shop.Act("wait 10");

            // The jackpot resets the count, so the next jackpot takes off only 1: 51 - 1 + 6 - 1 =
            // 55.
            Assert.Equal(51 - 1 + 6 - 1, TestShop.Currency);
        }
    }
}
