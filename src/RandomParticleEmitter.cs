/*
 * Holds a particle emitter silent until a random start time, turns it off after a random stop time
 * and picks one of two materials at random on start.
 */
using UnityEngine;

using System;

[Serializable]
public partial class RandomParticleEmitter : MonoBehaviour
{
    public RandomParticleEmitter() {
        stopTimeMin = 10;
        stopTimeMax = 10;
    }

    public virtual void Start()
    {
        // Saves the emitter's configured flag so FixedUpdate restores it rather than forcing
        // emission on.
        isReallyOn = this.GetComponent<ParticleEmitter>().emit;
        this.GetComponent<ParticleEmitter>().emit = false;
        spawnTime = Time.time;
        startTime = UnityEngine.Random.value * (startTimeMax - startTimeMin) + startTimeMin + Time.time;
        stopTime = UnityEngine.Random.value * (stopTimeMax - stopTimeMin) + stopTimeMin + Time.time;
        if(UnityEngine.Random.value > 0.5f)
            GetComponent<Renderer>().material = firstMaterial;
        else
            GetComponent<Renderer>().material = secondMaterial;
    }

    public virtual void FixedUpdate()
    {
        if(Time.time > startTime)
            this.GetComponent<ParticleEmitter>().emit = isReallyOn;    
        // Checked after the start test, so once both times have passed, emission stays off.
        if(Time.time > stopTime)
            this.GetComponent<ParticleEmitter>().emit = false;
    }
}
