/*
 * A dropped artifact in the world that plays its animation on start and, when a walker reaches it,
 * gives the artifact to that player as found.
 */
using UnityEngine;

public class ArtifactObject : AbstractDroppedResource
{
    internal Artifact Artifact;
    public AudioClip soundToPlay;

    public void ManualStart(Artifact artifact, GraphPosition graphPosition, int index)
    {
        base.ManualStart(graphPosition, index);
        Artifact = artifact;

        childAnimation.PlayQueued("ArtifactAnimation");
    }

    public override WalkResult Collect(PlayerClass walker)
    {
        if (!collected)
        {
            // The flag makes collection happen once; later calls still report Destroyed.
            collected = true;
            SdUtils.PlaySound(soundToPlay);
            walker.sessionPlayer.CollectArtifact(Artifact, ArtifactCollectType.Found, false);
            Object.Destroy(gameObject, 0.1f);
        }
        return WalkResult.Destroyed;
    }
}
