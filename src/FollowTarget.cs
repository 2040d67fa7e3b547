/*
 * Every frame, moves this object to the target's position plus a fixed world-space offset.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
	public Transform target;
	public Vector3 offset;

	void Update ()
	{
		if (target != null)
		{
			transform.position = target.position + offset;
		}   
	}
}
