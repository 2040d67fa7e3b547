/*
 * Each frame, copies the parent animator's float named paramName into the same-named parameter of
 * this object's Animator; does nothing while no parent is set.
 */
using UnityEngine;

class MobAnimatorMecanimSimple : MobAnimatorEmpty
{
    private Animator animator;

    public string paramName = string.Empty;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (parent == null)
        {
            return;
        }

        var value = parent.GetFloat(paramName);
        animator.SetFloat(paramName, value);
    }
}
