/*
 * On launch, sets the child rocket's animation time to a random point within the clip length, so
 * rockets don't animate in step.
 */
using System;
using UnityEngine;

public class CopterRocketProjectile : Projectile
{
    public override void RocketLaunched()
    {
        var rocket = transform.Find("Steam_Copter_Rocket");
        var animation = rocket.GetComponent<Animation>();
        animation["RocketAnimation"].time =  UnityEngine.Random.Range(0, animation["RocketAnimation"].length);
    }
}
