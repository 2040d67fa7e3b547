/*
 * Spawns a copy of the background prefab under the central GUI panel on start and fades that copy
 * in.
 */
using UnityEngine;

public class StartBackgroundLoader : MonoBehaviour
{
	public StartBackground space;
		
	void Start ()
	{
		var go = NGUITools.AddChild (GuiBase.PanelCenter, space.gameObject);
		var background = go.GetComponent <StartBackground> ();
		background.StartAlpha ();
	}
}
