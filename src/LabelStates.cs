/*
 * Tints a UILabel by a named widget state, using colors set per state in an editable list. Awake
 * builds a state-to-entry map from that list and applies the current state's color. Duplicate
 * states in the list are rewritten to unused ones while the map is built. SetState then changes
 * the color only when the state changes, unless told to skip that check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class LabelColorState
{
	/// <summary>
	/// Each entry pairs one state with the label color used for it.
	/// </summary>
	public WidgetState state;
	public Color color = Color.white;
}

/// <summary>
/// Helps to make different color states to UILabel.
/// </summary>
[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class LabelStates : MonoBehaviour
{
	public List<LabelColorState> statesList;
	public WidgetState state;
	UILabel label;
	Dictionary<WidgetState, LabelColorState> statesDics = new Dictionary<WidgetState, LabelColorState>();

	void Awake()
	{
		if (label == null)
			label = GetComponent<UILabel>();

		UpdateDics();
		SetState(state, checkState: false);
	}

	private void UpdateDics()
	{
		// Each entry is a class instance, so changing statesList[index].state also changes
		// colorState, and the foreach still runs because the list itself is not resized.
		statesDics.Clear();
		int index = 0;
		
		if (statesList != null)
		{
			foreach (LabelColorState colorState in statesList)
			{
				var currentState = colorState.state;
				if (statesDics.ContainsKey(currentState))
				{
					// For example, with two entries set to the same state, the second is moved to
					// the first WidgetState value, in Enum.GetValues order, that no entry uses.
					statesList[index].state = GetNewState(currentState);
					currentState = statesList[index].state;
				}

				// When every state is already taken, GetNewState returns the same state, so the
				// entry is left out and only a warning is logged.
				if (!statesDics.ContainsKey(currentState))
					statesDics.Add(currentState, colorState);
				else
					Debug.LogWarning("No other states found :(");
			
				index++;
			}
		}
	}

	WidgetState GetNewState(WidgetState currentState)
	{
		// Checks every entry, including the one being renamed, so the result is a state no entry
		// holds.
		foreach (WidgetState checkState in Enum.GetValues(typeof(WidgetState)))
		{
			bool stateFounded = false;
			foreach (LabelColorState checkColorState in statesList)
			{
				if (checkColorState.state == checkState)
				{
					stateFounded = true;
				}
			}
			if (!stateFounded)
				return checkState;
		}
		return currentState;
	}

	internal void SetState(WidgetState newState, bool checkState = true)
	{
		// Awake passes false because the state field already holds the value being applied.
		if (!checkState || state != newState)
		{
			if (statesDics.ContainsKey(newState))
				label.color = statesDics[newState].color;
			else
				Debug.LogWarning("Trtying to set not existing state for " + gameObject.name + ": " + newState);

			// The state is stored even when no color exists for it.
			state = newState;
		}
	}
}
