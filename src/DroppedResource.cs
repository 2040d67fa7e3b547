/*
 * A dropped resource pickup that, once collected, flies toward its counter on the HUD and then
 * credits the player. Collect acts only on the first call, while CollectResource shows a popup and
 * starts the flight coroutine, which hands the resources to the player when it finishes.
 */
using UnityEngine;
using System.Collections;

public class DroppedResource : AbstractDroppedResource {
    public AudioClip soundToPlay;
    internal GameResources resources;
    private ResourceType resourceType;
    private Vector3 labelPos;

	/// <summary>
	/// Sets the resources and type that later collection uses, then queues the idle animation after
	/// the base setup.
	/// </summary>
	public void ManualStart(GameResources gameResources, GraphPosition graphPosition, ResourceType key, int index) {
		base.ManualStart(graphPosition, index);

		resources = gameResources;
		resourceType = key;
		childAnimation.PlayQueued("ResourceIdleAnimation");
	}

    public ResourceType ResourceType {
        get {
            return resourceType;
        }
        set {
            resourceType = value;
        }
    }

    public override WalkResult Collect(PlayerClass walker) {
        // The collected flag makes the sound and the game-logic call happen once, but every call
        // still returns Destroyed.
        if (!collected) {
            collected = true;
            SdUtils.PlaySound(soundToPlay);
            The.gameLogic.CollectResource(walker, this, resources);
        }

        return WalkResult.Destroyed;
    }

    public void CollectResource(PlayerClass player, GameResources resources) {
        ShowFloatingPopup(resources);
        StartCoroutine(CollectResourceCoroutine(player, resources));
    }

    private void ShowFloatingPopup(GameResources resources) {
        GuiBase.SpawnYellowText(transform.position, resources);
    }

    private IEnumerator CollectResourceCoroutine(PlayerClass player, GameResources resources) {
        Vector3 startPos = transform.position;
        Vector3 startCamera = The.camera.transform.position;
        float lastUpdate = Time.realtimeSinceStartup;
        // t grows by real seconds times 3, so the flight lasts about a third of a second and
        // ignores Time.timeScale; at 60 fps each frame adds about 0.05.
        for (float t = 0f; t < 1f; t += (Time.realtimeSinceStartup - lastUpdate) * 3f) {
            lastUpdate = Time.realtimeSinceStartup;
            Vector3 flyTo = SdUtils.ScreenToWorldAtCamera(The.gameLogic.gui.resourcePositions[ResourceType]);
            // The start point is shifted by how far the camera has moved, and the target is
            // recomputed each frame, so the path stays fixed relative to the screen.
            transform.position = Vector3.Lerp(startPos + (The.camera.transform.position - startCamera), flyTo, t);
            yield return null;
        }
        // Destruction is delayed by 0.1 seconds, and the player is credited in the same frame.
        Destroy(gameObject, 0.1f);
        player.DropResourcesToPlayer(this, resources);
    }
}
