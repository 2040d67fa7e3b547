/*
 * Keeps a table of hosted games in step with the master server's host list. ManualStart clears the
 * list, requests it, polls it and builds rows. Every update requests and polls again, and
 * UpdateList runs whenever the polled array differs. Rows are keyed by host guid and are never
 * removed. A host that disappears only has its row disabled, and a host that returns re-enables
 * the same row.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameListPopup : IngamePopup
{
    public RaceSelector myRace;
    public NameSelector nameSelector;
    public GameListTableRow tableRowPrefab;
    public UITable table;

    private HostData[] data = null;
    /// <summary>
    /// Maps each host guid to its row. Entries are added but never removed.
    /// </summary>
    private Dictionary<string, GameListTableRow> rows = new Dictionary<string, GameListTableRow>();


    public void GoToCreateGame()
    {
        Close();
        GuiBase.ShowCreateMultiplayerGamePopup();
    }

    protected override void ManualStart()
    {
        nameSelector.SetPrefsKey("PlayerName");
        myRace.SetPrefsKey("SelectedRace", true);
        MasterServer.ClearHostList();
        MasterServer.RequestHostList(Multiplayer.GameVersion);
        // The host list request is asynchronous, so this first poll can return fewer hosts than
        // later polls. ManualUpdate picks up the rest.
        data = MasterServer.PollHostList();
        UpdateList();
    }

    void UpdateList()
    {
        // The table is repositioned once, and only when at least one row was added.
        var repositionNeed = false;
        foreach (var h in data)
        {
            if (!rows.ContainsKey(h.guid))
            {
                var row = NGUITools.AddChild(table.gameObject, tableRowPrefab.gameObject).GetComponent<GameListTableRow>();
                rows.Add(h.guid, row);


                row.SetHostData(h, this);
                row.Enable();
                NGUITools.SetActive(row.gameObject, true);
                repositionNeed = true;
            }
        }

        if (repositionNeed)
        {
            table.Reposition();
        }
        foreach (var row in rows)
        {
            // Set when the row's guid is still found in the current data.
            var needDisable = false;
            HostData checkHost = null;
            foreach (var h in data)
            {
                if (h.guid == row.Key)
                {
                    checkHost = h;
                    needDisable = true;
                    break;
                }
            }
            // A row is disabled when its host is gone or the host's comment is empty. Otherwise a
            // disabled row gets the current host data and is enabled again.
            if (!needDisable || checkHost.comment == string.Empty)
            {
                row.Value.Disable();
            }
            else
            {
                if (!row.Value.IsEnabled())
                {
                    row.Value.SetHostData(checkHost, this);
                    row.Value.Enable();
                }
            }
        }
    }

    protected override void ManualUpdate()
    {
        // Runs every frame, requesting and polling the list each time.
        MasterServer.RequestHostList(Multiplayer.GameVersion);
        var newData = MasterServer.PollHostList();
        if (!Equals(newData, data))
        {
            data = newData;
            UpdateList();
        }
    }

    /// <summary>
    /// Arrays of different length differ at once. Arrays of equal length are compared element by
    /// element with !=.
    /// </summary>
    bool Equals(HostData[] a, HostData[] b)
    {
        if (a.Length != b.Length)
        {
            return false;
        }
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != b[i])
            {
                return false;
            }
        }
        return true;
    }
}
