/*
 * Every frame in which the parent animator's "HitEvent" float is above 0.01, plays animationName
 * on the legacy Animation component, or its default clip when the name is empty.
 */
using UnityEngine;

class MobAnimatorCurveShotEvent : MobAnimatorEmpty
{
    public string animationName;

    void Update()
    {
        
        var hitEvent = parent.GetFloat("HitEvent");
        if (hitEvent > 0.01)
        {
            if(animationName != string.Empty)
                GetComponent<Animation>().Play(this.animationName);
            else
                GetComponent<Animation>().Play();
        }
    }
}
