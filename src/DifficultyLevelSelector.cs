/*
 * Implements a difficulty picker that cycles through the non-zero DifficultyLevel values with
 * prev/next buttons, mouse scroll or a popup list. Awake builds three lookups that share one
 * position index: index to enum, the popup's names, and name back to index. Every input path ends
 * in SetDifficulty, which saves the enum value, syncs the popup and label, and raises OnChange.
 * SetPrefsKey must come after Awake and before any change takes effect, because SetDifficulty does
 * nothing until PrefsData exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DifficultyLevelSelector : MonoBehaviour
{
	public UIPopupList list;
	public UIButton prevButton;
	public UIButton nextButton;
	public UILabel DifficultyName;

	/// <summary>
	/// The selection is kept twice, as the enum and as its list position; SetDifficulty updates
	/// both together.
	/// </summary>
	DifficultyLevel currentDifficulty;
	public Action OnChange;
	Dictionary<int,DifficultyLevel> difficultyLevels;
	List<string> difficultyLevelsList;
	Dictionary<string, int> difficultyLevelsDics;
	int currentDifficultyIndex;
	PrefsInt PrefsData;

	void Awake()
	{
		UIEventListener.Get(prevButton.gameObject).onClick = PrevDifficulty;
		UIEventListener.Get(nextButton.gameObject).onClick = NextDifficulty;

		difficultyLevels = new Dictionary<int,DifficultyLevel>();
		difficultyLevelsList = new List<string>();
		difficultyLevelsDics = new Dictionary<string, int>();
		// Indices count only the values kept, so they run 0..N-1 in the order Enum.GetValues
		// returns.
		int index = 0;
		// Making lists
		foreach (DifficultyLevel level in Enum.GetValues(typeof(DifficultyLevel)))
		{
			if ((int)level != 0){
				difficultyLevels.Add(index, level);
				difficultyLevelsList.Add(level.ToString());
				difficultyLevelsDics.Add(level.ToString(), index);
				index++;
			}
		}
		// The popup shows the enum names, and difficultyLevelsDics maps a picked name back to its
		// index.
		list.items = difficultyLevelsList;
		EventDelegate.Set(list.onChange, ChangeList);

		UIEventListener.Get(list.gameObject).onScroll = Scroll;
		UIEventListener.Get(prevButton.gameObject).onScroll = Scroll;
		UIEventListener.Get(nextButton.gameObject).onScroll = Scroll;
	}

	void Scroll(GameObject go, float delta)
	{
		// A positive delta moves back; zero or negative moves forward.
		if (delta > 0)
			PrevDifficulty(go);
		else
			NextDifficulty(go);
	}

	void ChangeList()
	{
		// The popup's value must be one of the names in difficultyLevelsDics.
		SetDifficulty(difficultyLevelsDics[UIPopupList.current.value]);
	}

	internal DifficultyLevel GetDifficulty()
	{
		return currentDifficulty;
	}

	void NextDifficulty(GameObject go)
	{
		// Wraps around: with three levels, Next from index 2 gives 0, and Prev from 0 gives 2.
		int nextDiffIndex = currentDifficultyIndex + 1;
		if (nextDiffIndex >= difficultyLevels.Count)
			nextDiffIndex = 0;
		SetDifficulty(nextDiffIndex);
	}

	void PrevDifficulty(GameObject go)
	{
		int prevDiffIndex = currentDifficultyIndex - 1;
		if (prevDiffIndex < 0)
			prevDiffIndex = difficultyLevels.Count - 1;
		SetDifficulty(prevDiffIndex);
	}

	void SetDifficulty(int newDiffindex)
	{
		// Until SetPrefsKey creates PrefsData, buttons, scroll and popup changes are ignored.
		if (difficultyLevels == null || PrefsData == null) return;
		currentDifficultyIndex = newDiffindex;

		DifficultyLevel dif = difficultyLevels[currentDifficultyIndex];
		currentDifficulty = dif;
		
		// This stores the enum value, which SetPrefsKey turns back into a list index.
		PrefsData.SetValue((int)currentDifficulty);
		string diffName = currentDifficulty.ToString();
		// Difficulty List.
		if (list.value != diffName)
			list.value = diffName;
		
		// Difficulty Label
		Utils.Localize(DifficultyName, diffName);
		if (OnChange != null)
			OnChange();
	}

	public void SetPrefsKey(string newPrefKey)
	{
		// With no saved value the default is Normal.
		PrefsData = new PrefsInt(newPrefKey, (int)DifficultyLevel.Normal);
		// The stored enum value sits at list index value - 1, as value 0 is left out. A value not
		// in the list is only logged and the current difficulty stays unchanged.
		int index = (int)PrefsData - 1;
		// Needs Awake to have run, since difficultyLevels is created there.
		if (difficultyLevels.ContainsKey(index))
		{
			currentDifficulty = difficultyLevels[index];
			SetDifficulty(index);
		}
		else
			Debug.Log("Current Difficulty not found:" + PrefsData);
	}
}
