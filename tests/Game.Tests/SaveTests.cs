/*
 * Exercises the save system end to end: resetting the profile from the options menu, saving to the
 * server and soft-saving, listing and restoring backups, reading an encrypted save back field by
 * field, and rejecting a stored save that was altered. Fresh puts the static session and save
 * settings into a known state, so a test starts with no save held in memory. Every save here lives
 * in PlayerPrefs under keys from SessionPlayer.SaveFileData and SaveFileHash, with an empty first
 * argument.
 */
using UnityEngine;
using Xunit;

public class SaveTests : EngineTest, IClassFixture<GameServerFixture> {
    public SaveTests(GameServerFixture server) { }

    static void Fresh() {
        GlobalSetup.EncryptSave = true;
        // Clears hacking state left by an earlier test, which could otherwise make a valid save
        // fail to load.
        PintHelper.ClearHacking();
        Session.IntegrationService = null;
        Session.Save = Session.sessionPlayer = null;
    }

    // Job 3: Options → Reset profile → confirm writes the default save over the old one and asks for a campaign;
    // progress saved with a backup, then changed and soft-saved, loads back; restoring the backup brings it back.
    [Fact]
    public void ResetProfileSaveLoadAndRestoreBackup() {
        MenuTests.OpenMainMenu();
        // A stored save with 777 gold gives the reset something to overwrite; after the reset, the
        // loaded gold must be 0.
        var old = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        old.Gold[Campaign.HumanCampaign] = 777;
        old.SaveProgress(false);
        MenuTests.ClosePopups();

        Object.FindObjectOfType<LanguageSelectorSmall>().keyboardButton.SendMessage("OnClick");
        // The options menu opens over the engine loop, so the test waits up to 2 seconds for the
        // Reset profile button to appear.
        RunUntil(() => MenuTests.MenuButton("Reset profile") != null, 2f);
        MenuTests.MenuButton("Reset profile").SendMessage("OnClick");
        MenuInput.Click(Object.FindObjectOfType<ConfirmPopup>().ConfirmButton.gameObject);
        Assert.Equal(0, SessionPlayer.LoadProgress().CurrentGold);
        Assert.True(MenuInput.CampaignSlot(Campaign.HumanCampaign).GetComponent<Collider>().enabled);

        Session.Save.Gold[Campaign.HumanCampaign] = 100;
        Session.SaveToServer();
        Session.Save.Gold[Campaign.HumanCampaign] = 250;
        Session.SoftSave();
        // Clearing Session.Save makes LoadSave read from storage rather than return the object in
        // memory, so 250 proves the soft save was written.
        Session.Save = null;
        Assert.Equal(250, (int)Session.LoadSave().Gold[Campaign.HumanCampaign]);

        var backups = SessionPlayer.GetSaveBackups();
        Assert.Equal(2, backups.Count); // the reset profile's and the one of 100
        // The assertion on 100 depends on backups[1] being the backup written by SaveToServer, not
        // the one written by the reset.
        SessionPlayer.RestoreBackup(backups[1]);
        Session.Save = null;
        Assert.Equal(100, (int)Session.LoadSave().Gold[Campaign.HumanCampaign]);
    }

    // Progress written by SessionPlayer with EncryptSave on reads back the same.
    [Fact]
    public void ProgressSavedEncryptedReadsBackTheSame() {
        Fresh();
        var save = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        save.Gold[Campaign.HumanCampaign] = 1234;
        var levels = CampaignSetup.Campaigns[Campaign.HumanCampaign].Levels;
        save.DifficultyLevel = DifficultyLevel.Hard;
        save.CompleteLevel(levels[0]);
        save.UnlockLevel(levels[1]);
        save.MonsterLevel[MonsterKind.RevoGirl] = 3;
        var artifact = save.CreateArtifact(ArtifactKind.PlatinumReactionCatalyst, 2);
        artifact.Durability = 0.5f;
        Assert.True(save.CollectArtifactRaw(artifact, false));
        save.SaveProgress(false);
        // The stored string starts with the #AES1# marker only when EncryptSave was honoured; a
        // plain save would fail this check.
        Assert.StartsWith("#AES1#", PlayerPrefs.GetString(SessionPlayer.SaveFileData("", SessionPlayer.RWMode.Read)));

        var loaded = SessionPlayer.LoadProgressRaw("");
        Assert.Equal(1234, loaded.CurrentGold);
        Assert.Equal(DifficultyLevel.Hard, loaded.CompletedLevels["level01"]);
        Assert.True(loaded.IsLevelUnlocked("level02"));
        Assert.Equal(3, (int)loaded.MonsterLevel[MonsterKind.RevoGirl]);
        var back = loaded.GetArtifact(artifact.Serial);
        Assert.Equal(ArtifactKind.PlatinumReactionCatalyst, back.ArtifactKind);
        Assert.Equal(2, back.Level);
        Assert.Equal(0.5f, back.Durability, 3);
        // An artifact collected without a slot is expected at index 0 of ArtifactSlot.None, with
        // its serial kept across the save.
        Assert.Equal(artifact.Serial, loaded.GetArtifactInSlot(ArtifactSlot.None, 0).Serial);
    }

    // The saves' guard: gold edited in a stored save (its hash made to fit) no longer loads, nor does a save whose
    // text was changed without its hash.
    [Fact]
    public void EditedSaveIsRejected() {
        Fresh();
        var save = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        save.Gold[Campaign.HumanCampaign] = 100;
        save.SaveProgress(false);
        string dataKey = SessionPlayer.SaveFileData("", SessionPlayer.RWMode.Read);
        string text = Encryption.AutoDecryptJson(PlayerPrefs.GetString(dataKey));
        var json = Boomlagoon.JSON.JsonObject.Parse(text.Substring("/*json*/".Length));
        var gold = json.GetObject("Gold").GetObject("HumanCampaign");
        // XOR with 1000 changes the stored number (100 would become 908) and leaves everything
        // else in the save as it was.
        gold.Add("v", (Boomlagoon.JSON.JSONValue)(double)((int)gold.GetNumber("v") ^ 1000));
        string edited = "/*json*/" + json;

        PlayerPrefs.SetString(dataKey, Encryption.Encrypt(edited));
        Assert.Throws<InvalidSaveException>(() => SessionPlayer.LoadProgressRaw(""));
        // The first rejected load leaves hacking state behind; clearing it lets the second load be
        // judged only on the re-hashed edit.
        PintHelper.ClearHacking();
        PlayerPrefs.SetString(SessionPlayer.SaveFileHash("", SessionPlayer.RWMode.Write), Encryption.HashString(edited));
        Assert.Throws<InvalidSaveException>(() => SessionPlayer.LoadProgressRaw(""));
        // Cleared again so that the hacking state from this rejection cannot reach the next test.
        PintHelper.ClearHacking();
    }
}
