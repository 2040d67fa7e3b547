/*
 * Lets a minimap button act as a click on its parent switch.
 */
using UnityEngine;

public class SwitchMinimapButtonHandler : MonoBehaviour
{
	internal Switch ParentSwitch;

	public void OnMouseDownManual()
	{
		ParentSwitch.OnMouseDown();
	}
}
