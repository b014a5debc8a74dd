// Stand-in for the game's player: PlayerAvatar and PlayerHealth.
using System;
using Photon.Pun;
using UnityEngine;

public class PlayerAvatar : MonoBehaviour
{
    public static PlayerAvatar instance = null!;

    public PhotonView photonView = null!;

    public PlayerHealth playerHealth = null!;

    public bool isLocal;

    public bool isDisabled;

    public string steamID = "";

    private void Awake()
    {
        instance = this;
    }
}

public class PlayerHealth : MonoBehaviour
{
    internal int health = 100;

    /// <summary>
    /// At 0 the player dies and is disabled; with savingGrace a hit that would kill leaves 1.
    /// </summary>
    public void Hurt(int damage, bool savingGrace)
    {
        health = Math.Max(savingGrace && health > 1 ? 1 : 0, health - damage);
        var avatar = GetComponent<PlayerAvatar>();
        if (health == 0 && avatar != null && !avatar.isDisabled)
        {
            avatar.isDisabled = true;
            Console.WriteLine($"[Game] {avatar.name} died.");
        }
    }
}
