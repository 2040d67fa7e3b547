using UnityEngine;

/// <summary>
/// One page of a comic, with its speech balloon.
/// </summary>
public class ComixPage : MonoBehaviour {
    public GameObject Baloon;
}
