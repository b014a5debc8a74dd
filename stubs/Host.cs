// Stand-in for what the game's executable does between two runs: it starts a new, empty world.
// Only a host that runs the game more than once in a process (the tests) calls it.
using Photon.Pun;
using REPOLib.Modules;

namespace UnityEngine
{
    public static class Host
    {
        public static void Reset()
        {
            Object.all.Clear();
            Coroutine.running.Clear();
            Time.Reset();
            Resources.assets.Clear();
            PhotonNetwork.PrefabPool.ResourceCache.Clear();
            PhotonView.lastViewID = 0;
            Enemies.AllEnemies.Clear();
            SemiFunc.Multiplayer = false;
        }
    }
}
