// Stand-in for REPOLib (REPOLib.Modules), the mod library: network prefab registration into
// Photon's prefab pool, and the game's enemies.
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

namespace REPOLib.Modules
{
    public static class NetworkPrefabs
    {
        public static void RegisterNetworkPrefab(GameObject prefab)
        {
            RegisterNetworkPrefab(prefab.name, prefab);
        }

        public static void RegisterNetworkPrefab(string prefabId, GameObject prefab)
        {
            if (PhotonNetwork.PrefabPool.ResourceCache.ContainsKey(prefabId))
            {
                Debug.LogError($"[REPOLib] Failed to register network prefab \"{prefabId}\": one is registered under that id already.");
                return;
            }
            PhotonNetwork.PrefabPool.ResourceCache[prefabId] = prefab;
            Debug.Log($"[REPOLib] Registered network prefab \"{prefabId}\"");
        }
    }

    public static class Enemies
    {
        /// <summary>
        /// The game's enemy setups; the host adds them.
        /// </summary>
        public static List<EnemySetup> AllEnemies { get; } = new List<EnemySetup>();

        /// <summary>
        /// Places that enemy's prefab there. No enemy director runs here, so spawnDespawned changes
        /// nothing.
        /// </summary>
        public static GameObject SpawnEnemy(EnemySetup enemySetup, Vector3 position, Quaternion rotation, bool spawnDespawned)
        {
            var enemy = Object.Instantiate(enemySetup.prefab, position, rotation);
            Debug.Log($"[REPOLib] Spawned {enemySetup.name} at {position}");
            return enemy;
        }
    }
}
