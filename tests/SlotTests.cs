/*
 * Drives the slot machine through TestShop actions (bet buttons, pulls, and waits that let the
 * reel coroutine finish), then checks the money, the bet label, the spin state, the reel angles,
 * the penalty for pressing bet too often mid-spin and the grenade combo fired by SpinAndStop.
 * Money starts at 50 unless a test passes another amount, and the bet starts at 2.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace REPOGambling.Tests
{
    public class SlotTests
    {
        [Fact]
        public void BetButtonsMoveTheBetWithinItsBounds()
        {
            // The top bet is 4 here, so three up presses from 2 must stop at 4.
            var shop = TestShop.Start("[Customization]\nCustomMaxSlotBet = 4\n");
            var label = TestShop.SlotMachine.transform.Find("Bet Text")!.GetComponent<TextMeshPro>();

            // Pressing down at the starting bet of 2 leaves it at 2, the lower bound.
            shop.Act("down");
            Assert.Equal(2, shop.Plugin.slotBet);
            foreach (var _ in Enumerable.Range(0, 3))
            {
                shop.Act("up");
            }
            Assert.Equal(4, shop.Plugin.slotBet);
            Assert.Equal("Bet: $4K", label.text);
            shop.Act("down");
            Assert.Equal("Bet: $3K", label.text);
        }

        [Fact]
        public void AForcedJackpotPaysTheMultiplierTimesTheBetAfterTheReelsStop()
        {
            var shop = TestShop.Start("[Developer]\nForceSlotResult = 3\n");
            // This raises the bet from 2 to 3.
            shop.Act("up");

            shop.Act("slot");
            // The second pull comes while the reels spin and is refused, so only one bet of 3 is
            // charged: 50 - 3 = 47.
            shop.Act("slot");
            Assert.Equal(47, TestShop.Currency);
            shop.Act("wait 6");
            // After 6 seconds nothing is paid yet, so the payout must land between 6 and 7
            // seconds.
            Assert.Equal(47, TestShop.Currency);
            shop.Act("wait 1");

            // The forced jackpot pays seven times the bet of 3: 47 + 21 = 68.
            Assert.Equal(47 + 7 * 3, TestShop.Currency);
            Assert.False(TestShop.SlotMachine.GetComponent<SlotMachineState>().IsSpinning);
            // The middle reel must come to rest at 105 degrees for this forced result, to three
            // decimals.
            Assert.Equal(105f, TestShop.SlotMachine.transform.Find("Roll1")!.localEulerAngles.x, 3);
        }

        [Fact]
        public void TooLittleMoneyChargesNothingAndDoesNotSpin()
        {
            // With only 1 in hand and a bet of 2, the pull is refused before any charge.
            var shop = TestShop.Start(currency: 1);

            shop.Act("slot");

            Assert.Equal(1, TestShop.Currency);
            Assert.False(TestShop.SlotMachine.GetComponent<SlotMachineState>().IsSpinning);
        }

        [Fact]
        public void TheSeventhBetPressDuringASpinKillsTheSpinner()
        {
            var shop = TestShop.Start();
            shop.Act("slot");

            // Six bet presses during the spin are ignored: the bet stays at 2 and the player stays
            // alive.
            foreach (var _ in Enumerable.Range(0, 6))
            {
                shop.Act("up");
            }
            Assert.False(shop.Player.isDisabled);
            Assert.Equal(2, shop.Plugin.slotBet);
            // The seventh press disables the player, and IsPlayerAlive must agree.
            shop.Act("up");

            Assert.True(shop.Player.isDisabled);
            Assert.False(EnvironmentPlacementPatch.IsPlayerAlive(shop.Player));
        }

        [Fact]
        public void OneCherryAndTwoSpadesFireFiveTickingGrenadesFromTheNadeOrigin()
        {
            var shop = TestShop.Start();
            var machine = TestShop.SlotMachine.transform;
            var rolls = new[] { machine.Find("Roll")!, machine.Find("Roll1")!, machine.Find("Roll2")! };
            var fruitNames = new[] { "Strawberry", "Spade", "Clove", "7", "Cherry" };
            // Every reel uses the same five stop angles, one for each fruit name in order.
            var angles = Enumerable.Repeat(new[] { -45f, -119f, -180f, -255f, -330f }, 3).ToArray();
            var state = machine.GetComponent<SlotMachineState>();

            // Stop indices 4, 1 and 1 pick Cherry on the first reel and Spade on the other two,
            // the combo expected to throw five ticking grenades from Nade Origin.
            shop.Plugin.StartCoroutine(EnvironmentPlacementPatch.SpinAndStop(rolls, new[] { 4, 1, 1 }, angles, fruitNames, null!, state, machine.Find("Nade Origin")!));
            // SpinAndStop is started directly rather than by a pull, so no bet is charged and the
            // money changes only by the payout.
            shop.Act("wait 7");

            var grenades = Object.FindObjectsOfType<ItemGrenade>();
            Assert.Equal(5, grenades.Length);
            Assert.All(grenades, grenade => Assert.True(grenade.isSpawnedGrenade && grenade.isTicking));
            var origin = machine.Find("Nade Origin")!.position;
            Assert.All(grenades, grenade => Assert.InRange((grenade.transform.position - origin).magnitude, 0.19f, 1.01f));
            // The pair of Spades also pays Two Match.
            Assert.Equal(52, TestShop.Currency);

            // Without a Nade Origin the combo is skipped, and the spin still pays.
            Object.Destroy(machine.Find("Nade Origin")!.gameObject);
            shop.Plugin.StartCoroutine(EnvironmentPlacementPatch.SpinAndStop(rolls, new[] { 4, 1, 1 }, angles, fruitNames, null!, state, machine.Find("Nade Origin")!));
            shop.Act("wait 7");
            // The Two Match pay of 2 lands again, taking the money from 52 to 54.
            Assert.Equal(54, TestShop.Currency);
        }
    }
}
