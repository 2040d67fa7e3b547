/*
 * Links a map node to the spawn components on the same object. ManualStart must run first: it
 * marks the slot free, caches the node and keeps the first BuildingSpawn and MonsterSpawn found;
 * ManualStart2 then calls OnCreate on every spawn. Enabled records whether the slot is free, and
 * SetEnabledLocal also shows or hides its renderers and lights.
 */
using System.Collections.Generic;
using UnityEngine;

public class Slot : Script
{

    internal bool Enabled;

    internal Node Node;

    private List<Spawn> Spawns;

    internal BuildingSpawn buildingSpawn;
    internal MonsterSpawn monsterSpawn;


    public void ManualStart()
    {
        Enabled = true;
        Node = GetComponentAssert<Node>();
        Spawns = new List<Spawn>(GetComponents<Spawn>());
        foreach (var spawn in Spawns)
        {
            // ?? keeps the first match, so further spawns of the same type are not stored here.
            buildingSpawn = buildingSpawn ?? spawn as BuildingSpawn;
            monsterSpawn = monsterSpawn ?? spawn as MonsterSpawn;
        }
        if (Node == null)
        {
            Debug.LogError(string.Format("Slot {0} has no node", name));
        }
    }
    
    public void ManualStart2()
    {
        foreach (var spawn in Spawns)
        {
            spawn.OnCreate();
        }
    }

    private void OnMouseDownManual()
    {
    }

    private void OnMouseDown()
    {
    }

    #region Networking

    public void SetEnabled(bool e)
    {
        SetEnabledLocal(e);
        if (NetworkLogic.IsNetworkGame())
        {
            GetComponent<NetworkView>().RPC("SetEnabledRPC", RPCMode.Others, e);
        }
    }

    [RPC]
    private void SetEnabledRPC(bool e)
    {
        SetEnabledLocal(e);
    }

    #endregion

    public void SetEnabledLocal(bool e) 
    {
        foreach (Renderer child in GetComponentsInChildren<Renderer>())
        {
            // Children named Edge keep their current state.
            if (child.name != "Edge")
            {
                child.enabled = e;
            }
        }

        foreach (Light child in GetComponentsInChildren<Light>())
        {
            if (child.name != "Edge")
            {
                child.enabled = e;
            }
        }

        Enabled = e;
    }


    public bool CanBuildOnSlotAny()
    {
        // Needs a BuildingSpawn with no building, a slot visible to the local player and at least
        // one allowed role.
        return buildingSpawn != null && buildingSpawn.building == null && The.Players.Local.Vision.IsVisible(transform.position) && buildingSpawn.GetAllowedBuildings().Count > 0;
    }

}
