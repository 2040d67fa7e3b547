using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks a race with previous/next buttons or the scroll wheel and keeps the choice in a player
/// pref. The player picks among the allowed races; the computer's list starts with Race.None, the
/// random race. The portrait shows the race's hero.
/// </summary>
public class RaceSelector : MonoBehaviour {
    public UIButton prevButton;
    public UIButton nextButton;
    public UILabel raceName;
    public UITexture unitTexture;

    public Action<Race> OnChange;

    List<Race> races = new List<Race>();
    int index;
    PrefsInt prefsData;

    void Awake() {
        if (prevButton != null) {
            UIEventListener.Get(prevButton.gameObject).onClick = go => Step(-1);
            UIEventListener.Get(prevButton.gameObject).onScroll = Scroll;
        }
        if (nextButton != null) {
            UIEventListener.Get(nextButton.gameObject).onClick = go => Step(1);
            UIEventListener.Get(nextButton.gameObject).onScroll = Scroll;
        }
    }

    void Scroll(GameObject go, float delta) {
        Step(delta > 0 ? -1 : 1);
    }

    static List<Race> Races(bool isPlayer) {
        List<Race> result = new List<Race>();
        if (!isPlayer) result.Add(Race.None);
        result.AddRange(GlobalSetup.AllowedRaces);
        // With no allowed race only the random one is left.
        if (result.Count == 0) result.Add(Race.None);
        return result;
    }

    /// <summary>
    /// The saved race of the key, or the first of the list when none is saved or it is no longer
    /// allowed.
    /// </summary>
    static Race PrefsRace(string key, bool isPlayer, List<Race> races) {
        Race saved = (Race)(int)new PrefsInt(key, (int)races[0]);
        return races.Contains(saved) ? saved : races[0];
    }

    public void SetPrefsKey(string key, bool isPlayer) {
        races = Races(isPlayer);
        prefsData = new PrefsInt(key, (int)races[0]);
        SetIndex(races.IndexOf(PrefsRace(key, isPlayer, races)));
    }

    void Step(int delta) {
        if (races.Count == 0) return;
        SetIndex((index + delta + races.Count) % races.Count);
    }

    void SetIndex(int newIndex) {
        index = newIndex;
        Race race = races[index];
        if (prefsData != null) prefsData.SetValue((int)race);
        if (raceName != null) Utils.Localize(raceName, race.ToString());
        if (unitTexture != null) SetUnitTexture(unitTexture, GetMonster());
        if (OnChange != null) OnChange(race);
    }

    public Race GetRace() {
        return races.Count > 0 ? races[index] : Race.None;
    }

    /// <summary>
    /// The hero of the chosen race (the unknown monster for the random race).
    /// </summary>
    public MonsterKind GetMonster() {
        return SdUtils.RaceMonster(GetRace());
    }

    public static void GetPrefsTexture(UITexture holder, string key, bool isPlayer) {
        List<Race> races = Races(isPlayer);
        SetUnitTexture(holder, SdUtils.RaceMonster(PrefsRace(key, isPlayer, races)));
    }

    public static void SetUnitTexture(UITexture holder, MonsterKind monster) {
        VersusImages.SetTexture(holder, ref monster, VersusImageKind.Small);
    }
}
