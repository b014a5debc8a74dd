// Stand-in for the game's level generation: LevelGenerator, its Level and EnvironmentDirector.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;

public class Level : Object
{
    public string NarrativeName = "";

    public string ResourcePath = "";

    public List<GameObject> ModulesDeadEnd1 = new List<GameObject>();
}

public class LevelGenerator : MonoBehaviour
{
    public static LevelGenerator Instance = null!;

    public Level? Level;

    private readonly List<GameObject> placedModules = new List<GameObject>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Places each module of the level's dead-end list through Photon, then sets up the environment.
    /// A new level replaces the modules of the last one. Not inlined, so that Harmony can patch it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Generate()
    {
        foreach (var placed in placedModules)
        {
            Destroy(placed);
        }
        placedModules.Clear();
        for (int i = 0; i < Level!.ModulesDeadEnd1.Count; i++)
        {
            var path = $"Level/{Level.ResourcePath}/Modules/{Level.ModulesDeadEnd1[i].name}";
            var module = PhotonNetwork.InstantiateRoomObject(path, new Vector3(20f * i, 0f, 0f), Quaternion.identity);
            if (module != null)
            {
                placedModules.Add(module);
            }
        }
        EnvironmentDirector.instance.Setup();
    }
}

public class EnvironmentDirector : MonoBehaviour
{
    public static EnvironmentDirector instance = null!;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Sets up the level's fog and light, a renderer's work that is not rebuilt here; mods patch this
    /// point. Not inlined, so that Harmony can patch it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Setup()
    {
    }
}
