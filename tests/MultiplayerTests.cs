/*
 * Runs a slot spin and a wheel spin with multiplayer switched on, and checks that the forced
 * results still settle the money, the upgrade and the machine state once the spin time has passed.
 */
using Xunit;

namespace REPOGambling.Tests
{
    public class MultiplayerTests
    {
        [Fact]
        public void ASlotSpinReachesItsResultThroughTheRpcs()
        {
            var shop = TestShop.Start("[Developer]\nForceSlotResult = 3\n", multiplayer: true);

            shop.Act("slot");
            shop.Act("wait 7");

            // Start money of 50, minus the default bet of 2, plus the forced jackpot's pay of
            // seven times that bet gives 62.
            Assert.Equal(50 - 2 + 7 * 2, TestShop.Currency);
            Assert.False(TestShop.SlotMachine.GetComponent<SlotMachineState>().IsSpinning);
        }

        [Fact]
        public void AWheelUpgradeIsAppliedOnTheMasterClient()
        {
            var shop = TestShop.Start("[Developer]\nForcePrize = Upgrade\n", multiplayer: true);

            shop.Act("wheel");
            shop.Act("wait 10");

            Assert.Equal(1, TestShop.Upgrades(shop.Player));
            // The wheel state keeps the actor number of the spinner, which is 1 here.
            Assert.Equal(1, TestShop.WheelMachine.GetComponent<WheelMachineState>().LastActorNumber);
        }
    }
}
