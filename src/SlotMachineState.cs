using UnityEngine;

namespace REPOGambling
{
    /// <summary>
    /// A slot machine's state: whether it spins, who spun it last, and the bet presses made during a
    /// spin.
    /// </summary>
    public class SlotMachineState : MonoBehaviour
    {
        public bool IsSpinning;
        public int lastActorNumber = -1;
        public int cheaterCount;
    }
}
