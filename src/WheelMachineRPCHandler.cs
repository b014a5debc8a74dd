/*
 * Carries a wheel spin to every client and applies upgrades on the master client. RPC_SpinWheel
 * resolves the machine by view id and the prize by name. It records who spun in WheelMachineState,
 * then starts the wheel coroutine on the plug-in with the configured cost and the spinner's
 * avatar. RPC_ApplyUpgrade only forwards to ApplyUpgradeDirect.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;

namespace REPOGambling
{
    /// <summary>
    /// Runs a wheel spin on every client, and applies wheel upgrades on the master client.
    /// </summary>
    public class WheelMachineRPCHandler : MonoBehaviourPun
    {
        [PunRPC]
        public void RPC_SpinWheel(int viewID, string prizeName, int actorNumber)
        {
            var wheelMachine = PhotonView.Find(viewID)?.gameObject;
            // Exact name match against the plug-in's prize list; with duplicate names the first
            // entry wins.
            var prize = REPOGambling.Instance.prizeEntries.FirstOrDefault(p => p.name == prizeName);
            var wheel = wheelMachine?.transform.Find("Rotator");
            var state = wheelMachine?.GetComponent<WheelMachineState>();
            // A missing view, Rotator, state or prize logs one shared warning and starts no spin.
            if (prize == null || wheel == null || state == null)
            {
                Debug.LogWarning($"[REPOGambling] RPC_SpinWheel: no wheel with view {viewID}, or no prize '{prizeName}'.");
                return;
            }

            state.IsSpinning = true;
            // The spinner's actor number is kept on the machine's state.
            state.LastActorNumber = actorNumber;
            // The avatar is the first whose view is owned by that actor. It is null when none is
            // found, and the spin still starts with it.
            var avatar = Object.FindObjectsOfType<PlayerAvatar>().FirstOrDefault(a => a.photonView != null && a.photonView.OwnerActorNr == actorNumber);
            // The spin cost is read from the config entry when the RPC runs, not when the spin was
            // requested.
            REPOGambling.Instance.StartCoroutine(EnvironmentPlacementPatch.SpinWheelCoroutine(wheel, prize, REPOGambling.Instance.wheelSpinCost.Value, avatar, state));
        }

        [PunRPC]
        public void RPC_ApplyUpgrade(int upgradeIndex, string steamID)
        {
            EnvironmentPlacementPatch.ApplyUpgradeDirect(upgradeIndex, steamID);
        }
    }
}
