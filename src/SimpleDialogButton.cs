/*
 * Tags a dialog button object with the DialogButton value it stands for.
 */
using UnityEngine;

public class SimpleDialogButton : MonoBehaviour
{
	public DialogButton CurrentDialogButton;
}
