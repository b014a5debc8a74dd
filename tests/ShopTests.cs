/*
 * Checks level generation with the plugin. On the shop level the gambling room lands in the
 * dead-end module list once and is spawned once, and its slot and wheel machines get their state,
 * audio and RPC components. A very low room chance keeps the machines out, and on another level a
 * room placed by hand gets no state components.
 */
using System.Linq;
using Photon.Pun;
using REPOGambling.Example;
using TMPro;
using UnityEngine;
using Xunit;

namespace REPOGambling.Tests
{
    public class ShopTests
    {
        [Fact]
        public void TheGamblingRoomReachesTheShopOnceAndItsMachinesAreSetUp()
        {
            var shop = TestShop.Start();
            // The Single checks below require exactly one copy of the room in the module list and
            // one clone in the scene after this generation.
            LevelGenerator.Instance.Generate();

            var room = shop.Plugin.roomModulePrefab[0];
            Assert.Single(LevelGenerator.Instance.Level!.ModulesDeadEnd1, module => module == room);
            Assert.Single(Object.FindObjectsOfType<GameObject>(), o => o.name == room.name + "(Clone)");

            var slot = TestShop.SlotMachine;
            Assert.NotNull(slot.GetComponent<SlotMachineState>());
            Assert.NotNull(slot.GetComponent<GamblingAudioRPCHandler>());
            Assert.NotNull(slot.GetComponent<SlotMachineRPCHandler>());
            Assert.Equal(ViewSynchronization.Off, slot.GetComponent<PhotonView>().Synchronization);
            var label = slot.transform.Find("Bet Text")!.GetComponent<TextMeshPro>();
            // The label shows the default bet of 2 with a K suffix, in the game's font.
            Assert.Equal("Bet: $2K", label.text);
            Assert.Equal("Game Font", label.font!.name);

            var wheel = TestShop.WheelMachine;
            Assert.NotNull(wheel.GetComponent<WheelMachineState>());
            Assert.NotNull(wheel.GetComponent<WheelMachineRPCHandler>());
        }

        [Fact]
        public void TheRoomStaysOutWhenTheChanceFails()
        {
            // A 0.01 spawn chance is expected to fail here, so neither machine exists to be found.
            TestShop.Start("[Customization]\nRoomSpawnChance = 0.01\n");

            Assert.Null(Shop.Machine("Slot Machine"));
            Assert.Null(Shop.Machine("Wheel Machine"));
        }

        [Fact]
        public void OnAnotherLevelNothingIsSetUp()
        {
            var shop = TestShop.Start(level: "Museum");
            // The room is forced into the module list so the machines exist, but Museum is not the
            // shop level, so they must stay without state components.
            LevelGenerator.Instance.Level!.ModulesDeadEnd1.Add(shop.Plugin.roomModulePrefab[0]);
            LevelGenerator.Instance.Generate();

            Assert.Null(TestShop.SlotMachine.GetComponent<SlotMachineState>());
            Assert.Null(TestShop.WheelMachine.GetComponent<WheelMachineState>());
        }
    }
}
