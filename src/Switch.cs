/*
 * Forwards a click on a switch to each graph in its list as a rotation for its node and direction,
 * and redraws the arrow so its side and tilt match the selected edge.
 */
using UnityEngine;
using System.Collections.Generic;

public class Switch : MonoBehaviour
{
	internal List<PlayerGraph> graphs;
	internal Node node;
	public GraphDirection direction;

	internal Transform Arrow;

	private void Awake()
	{
		Arrow = transform.FindChild("SignGroup").FindChild("Arrow");
	}

	//Called when the user presses on the switch
	public void OnMouseDown()
	{
		foreach (PlayerGraph graph in graphs)
		{
			graph.RotateSwitch(node, direction);
		}
	}

	//Rotates the arrow's state
	public void RotateArrow(GraphDirection HorizontalDirection, SwitchDirection VerticalDirection)
	{
		Arrow.localEulerAngles = new Vector3(0, 0, 0);
		// Mirroring the whole object on x lets one arrow model point either way.
		if (HorizontalDirection == GraphDirection.Left)
		{
			//Flip left Horzontally
			transform.localScale = new Vector3(-1, 1, 1);
		}
		else
		{
			transform.localScale = new Vector3(1, 1, 1);
		}
		if (VerticalDirection == SwitchDirection.Down)
		{
			Arrow.localEulerAngles = new Vector3(0, -25, 0);
		}
		else
		{
			Arrow.localEulerAngles = new Vector3(0, 25, 0);
		}
	}
}
