/*
 * Carries the master client's slot results and bet changes to every client. RPC_SpinSlot finds the
 * machine by view id, marks its SlotMachineState as spinning and starts the reel animation with
 * the given results. RPC_UpdateBetText stores the bet in the plug-in and rewrites the machine's
 * bet label.
 */
using Photon.Pun;
using UnityEngine;

namespace REPOGambling
{
    /// <summary>
    /// Runs the master client's slot spin and bet on every client.
    /// </summary>
    public class SlotMachineRPCHandler : MonoBehaviourPun
    {
        [PunRPC]
        public void RPC_SpinSlot(int viewID, int[] results)
        {
            var slotMachine = PhotonView.Find(viewID)?.gameObject;
            var state = slotMachine?.GetComponent<SlotMachineState>();
            // An unknown view id, or a view without SlotMachineState, logs a warning and leaves
            // the state unchanged.
            if (slotMachine == null || state == null)
            {
                Debug.LogWarning($"[REPOGambling] RPC_SpinSlot: no slot machine with view {viewID}.");
                return;
            }

            // The machine is marked as spinning before the coroutine starts, so it counts as busy
            // from the moment the RPC arrives.
            state.IsSpinning = true;
            var machine = slotMachine.transform;
            var rolls = new[] { machine.Find("Roll"), machine.Find("Roll1"), machine.Find("Roll2") };
            var audio = machine.Find("Audio Source")?.GetComponent<AudioSource>();
            // The coroutine runs on the plug-in instance rather than on this handler. It gets the
            // reels in the order Roll, Roll1, Roll2 together with the results array, the machine's
            // audio source (which may be null) and the grenade origin.
            REPOGambling.Instance.StartCoroutine(EnvironmentPlacementPatch.SpinAndStop(rolls, results, EnvironmentPlacementPatch.ReelFruitAngles, EnvironmentPlacementPatch.FruitNames, audio, state, machine.Find("Nade Origin")));
        }

        [PunRPC]
        public void RPC_UpdateBetText(int viewID, int bet)
        {
            // The bet is stored even when the view or its label is missing, so every client keeps
            // the same bet value.
            REPOGambling.Instance.slotBet = bet;
            var text = PhotonView.Find(viewID)?.transform.Find("Bet Text")?.GetComponent<TMPro.TextMeshPro>();
            if (text != null)
            {
                // A bet of 5 shows as "Bet: $5K".
                text.text = $"Bet: ${bet}K";
            }
        }
    }
}
