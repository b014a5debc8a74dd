// Stand-in for the game's items and enemies: Item, ItemAttributes, ItemGrenade and EnemySetup.
using System;
using System.Collections;
using UnityEngine;

public class Item : UnityEngine.Object
{
}

public class ItemAttributes : MonoBehaviour
{
    public Item? item;

    public bool shopItem;

    public int value;
}

public class ItemGrenade : MonoBehaviour
{
    public bool isSpawnedGrenade;

    public bool isTicking;

    /// <summary>
    /// Starts the fuse: the grenade explodes three seconds later.
    /// </summary>
    public void TickStart()
    {
        isTicking = true;
        StartCoroutine(Explode());
    }

    private IEnumerator Explode()
    {
        yield return new WaitForSeconds(3f);
        Console.WriteLine($"[Game] {name} explodes at {transform.position}");
        Destroy(gameObject);
    }
}

public class EnemySetup : UnityEngine.Object
{
    public GameObject prefab = null!;
}
