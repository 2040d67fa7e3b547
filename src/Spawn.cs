/*
 * Base for components on a slot: Awake caches the slot and the first child renderer, subclasses do
 * their setup in OnCreate, and IsAllowedToBuid maps WhoCanBuild to sides, where Human also covers
 * Network1 and Computer covers Network2.
 */
using UnityEngine;

public abstract class Spawn : Script
{
    public WhoCanBuildEnum WhoCanBuild;

    internal Slot slot;

    internal Renderer childRender;

    private void Awake()
    {
        slot = GetComponentAssert<Slot>();
        childRender = GetComponentInChildren<Renderer>();
    }

    public abstract void OnCreate();

    public bool IsAllowedToBuid(PlayerClass somePlayer)
    {
        switch (WhoCanBuild)
        {
            case WhoCanBuildEnum.All:
                return true;
            case WhoCanBuildEnum.None:
                return false;
            case WhoCanBuildEnum.Human:
                return somePlayer.player == Player.Human || somePlayer.player == Player.Network1;
            case WhoCanBuildEnum.Computer:
                return somePlayer.player == Player.Computer || somePlayer.player == Player.Network2;
            default:
                // Any other value logs an error and refuses.
                Debug.LogError("Unknown WhoCanBuild value " + WhoCanBuild);
                return false;
        }
    }
}
