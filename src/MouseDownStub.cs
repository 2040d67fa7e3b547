using UnityEngine;

/// <summary>
/// Unity never calls OnMouseDownManual itself; it runs only when invoked by name.
/// </summary>
internal class MouseDownStub : MonoBehaviour
{
  void OnMouseDownManual(){     } //This does nothing, its just a stub
}
