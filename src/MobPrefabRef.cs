using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs SpawnMob2 places on the map, by key: a mob's short name, an NPC's short name and
/// rarity together (for example "merchantcommon"), "treasure", or a town type. Each prefab in the
/// list is named by its key.
/// </summary>
public class MobPrefabRef : MonoBehaviour
{
    public static MobPrefabRef instance;

    public List<GameObject> prefabs = new List<GameObject>();
    public Dictionary<string, GameObject> prefabObjects = new Dictionary<string, GameObject>();

    void Awake()
    {
        instance = this;

        for (int i = 0; i < prefabs.Count; i++)
        {
            prefabObjects[prefabs[i].name] = prefabs[i];
        }
    }
}
