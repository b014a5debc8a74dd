// Stand-in for Photon PUN's network (Photon.Pun, Photon.Realtime): the game's server is not rebuilt.
// One local client, which is the master client: RPCs to All and to MasterClient reach this client's
// components, and Others reaches no one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        /// <summary>
        /// Fixed to true here, whereas PUN answers from the live room state.
        /// </summary>
        public static bool IsMasterClient => true;

        public static Realtime.Player LocalPlayer { get; } = new Realtime.Player(1);

        public static DefaultPool PrefabPool { get; } = new DefaultPool();

        /// <summary>
        /// Places a prefab from the network prefab pool, else from Resources.
        /// </summary>
        public static GameObject? InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation)
        {
            // PUN allows room objects only for the master client inside a room and builds them
            // through the pool; this stub needs neither.
            if (!PrefabPool.ResourceCache.TryGetValue(prefabName, out var prefab))
            {
                prefab = Resources.Load<GameObject>(prefabName);
            }
            if (prefab == null)
            {
                Debug.LogError($"Failed to load \"{prefabName}\". Verify that it's in the prefab pool or in Resources.");
                return null;
            }
            return UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
    }

    public class DefaultPool
    {
        public readonly Dictionary<string, GameObject> ResourceCache = new Dictionary<string, GameObject>();
    }

    public enum RpcTarget
    {
        All,
        Others,
        MasterClient
    }

    public enum ViewSynchronization
    {
        Off
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    public class PhotonView : MonoBehaviour
    {
        internal static int lastViewID;

        public int ViewID { get; private set; }

        public int OwnerActorNr { get; set; }

        public List<Component> ObservedComponents { get; set; } = new List<Component>();

        public ViewSynchronization Synchronization { get; set; }

        private void Awake()
        {
            // PUN allocates view ids through the network; here each new view takes the next number
            // from a static counter.
            ViewID = ++lastViewID;
        }

        public static PhotonView? Find(int viewID)
        {
            return UnityEngine.Object.FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.ViewID == viewID);
        }

        /// <summary>
        /// Calls every [PunRPC] method of that name on the components of this view's GameObject.
        /// </summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (target == RpcTarget.Others || (target == RpcTarget.MasterClient && !PhotonNetwork.IsMasterClient))
            {
                return;
            }
            var calls = gameObject.components.ToArray()
                .SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == methodName && m.GetCustomAttribute<PunRPC>() != null)
                    .Select(m => (component: c, method: m)))
                .ToList();
            if (calls.Count == 0)
            {
                Debug.LogError($"PhotonView with ID {ViewID} has no method \"{methodName}\" marked with the [PunRPC] attribute.");
            }
            foreach (var (component, method) in calls)
            {
                method.Invoke(component, parameters);
            }
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

namespace Photon.Realtime
{
    public class Player
    {
        public Player(int actorNumber)
        {
            ActorNumber = actorNumber;
        }

        public int ActorNumber { get; }
    }
}
