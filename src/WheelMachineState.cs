using UnityEngine;

namespace REPOGambling
{
    /// <summary>
    /// A wheel's state: whether it spins, when its last spin started and who started it.
    /// </summary>
    public class WheelMachineState : MonoBehaviour
    {
        public bool IsSpinning;
        public float LastSpinTime;
        public int LastActorNumber = -1;
    }
}
