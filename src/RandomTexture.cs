/*
 * Shows a random texture from Textures on this object's UITexture at start and on each enable.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomTexture : MonoBehaviour
{
    public List<Texture2D> Textures;

    void Start()
    {
        SelectRandom();
    }

    void OnEnable()
    {
        SelectRandom();
    }

    public void SelectRandom()
    {
        if (Textures != null && Textures.Count > 0)
        {
            // The upper bound is exclusive, so the index stays in range.
            var randomIndex = Random.Range(0, Textures.Count);
            GetComponent<UITexture>().mainTexture = Textures[randomIndex];
        }
    }
}
