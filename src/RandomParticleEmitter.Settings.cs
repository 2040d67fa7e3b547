using UnityEngine;

/// <summary>
/// The settings and state of RandomParticleEmitter (its behaviour is in RandomParticleEmitter.cs): emission starts
/// and stops at random times within these ranges, with one of two materials.
/// </summary>
public partial class RandomParticleEmitter
{
    public float startTimeMin;
    public float startTimeMax;
    public float stopTimeMin;
    public float stopTimeMax;
    public Material firstMaterial;
    public Material secondMaterial;

    private bool isReallyOn;
    private float spawnTime;
    private float startTime;
    private float stopTime;
}
