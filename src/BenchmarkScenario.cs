/*
 * Runs a fixed sequence of timed frame-rate measurements, combines them into one weighted score
 * and uploads that score with a description of the hardware. StartScenario launches two
 * coroutines: Becnhmark, which runs SinteticTests and then Skirmish, and LagDetector, which keeps
 * running alongside them. Each measurement goes through Check, which appends a Mark to the shared
 * marks list, so the order of Check calls is the order of the values in the uploaded result
 * string. After the last measurement, SendResults builds the description and EncodeRequestWWWPost
 * reads marks and Lags to compute the score, send the request and show the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

class BenchmarkScenario : NativeScenario
{
    /// <summary>
    /// One measurement result: the label it is reported under, the measured value, and the weight
    /// it gets in GetMark.
    /// </summary>
    class Mark
    {
        internal string name;
        internal float fps;
        /// <summary>
        /// Weight in GetMark; a weight of 0 keeps the result in the report but out of the score.
        /// </summary>
        public float scale;

        /// <summary>
        /// Chooses precision by size: 45.6 gives "46", 5.43 gives "5.4" and 0.567 gives "0.57". The
        /// same text goes into both the uploaded result and the dialog.
        /// </summary>
        public string fpsString { get { return fps >= 10 ? fps.ToString("F0") : fps >= 1 ? fps.ToString("F1") : fps.ToString("F2"); } }

        public float GetTestMark()
        {
            return fps;
        }
    }

    delegate void Callback();

    public Node EmptyPlace;
    public Node Fog;
    public Node Middle;
    public AudioClip shot1;
    public AudioClip shot2;
    public AudioClip shot3;
    public AudioClip shot4;
    public AudioClip shot5;
    public Node HumanSpawn;
    public Node ComputerSpawn;

    List<AudioSource> audios = new List<AudioSource>();
    /// <summary>
    /// Index into audios used by PlaySoundAll; ResetPlay sets it back to 0.
    /// </summary>
    int number;
    /// <summary>
    /// Results in the order the Check calls ran; both GetMark and the upload read this list.
    /// </summary>
    List<Mark> marks = new List<Mark>();
    /// <summary>
    /// Real-time lengths, in seconds, of frames that took longer than 1/30 s, recorded by
    /// LagDetector.
    /// </summary>
    List<float> Lags = new List<float>();
    /// <summary>
    /// Quality level read before any test runs; SendResults compares it with the final level.
    /// </summary>
    Quality IntitiqlQuality;

    public override InitialProgress HumanPlayer
    {
        get
        {
            return DevSetup.HumanRace;
        }
    }

    public override InitialProgress ComputerPlayer
    {
        get
        {
            return DevSetup.NatureRace;
        }
    }

    /// <summary>
    /// Starts the measurement sequence and the lag recorder side by side, so neither one blocks the
    /// other.
    /// </summary>
    protected override void StartScenario()
    {
        StartCoroutine(Becnhmark());
        StartCoroutine(LagDetector());
    }

    /// <summary>
    /// Measures each frame in real, unscaled time, so a 50 ms frame is recorded even if the time
    /// scale changes. The threshold of 1/30 s is about 33 ms. The loop has no exit, so it keeps
    /// adding entries to Lags for as long as the coroutine runs.
    /// </summary>
    IEnumerator LagDetector()
    {
        float lastFrame = Time.realtimeSinceStartup;
        while (true)
        {
            yield return null;
            float current = Time.realtimeSinceStartup;
            float delta = current - lastFrame;
            if (delta > 1f / 30)
            {
                Lags.Add(delta);
            }
            lastFrame = current;
        }
    }

    IEnumerator Becnhmark()
    {
        IntitiqlQuality = QualityDetection.GetQualityLevel();
        // With vSyncCount at 0 the frame rate is not held to the display refresh, so the fps
        // figures can go above it.
        QualitySettings.vSyncCount = 0;
        Debug.Log("Quality " + QualityDetection.GetQualityLevel());
        // Each yield waits for the nested coroutine to finish, so the synthetic results always
        // come before the skirmish results in marks.
        yield return StartCoroutine(SinteticTests());
        yield return StartCoroutine(Skirmish());
        // Runs only after both phases have finished; SendResults starts the upload but does not
        // wait for it.
        SendResults(true);
        SdUtils.SetTimeScale(0.01f, false);
    }

    /// <summary>
    /// Times each of the five clips for 3 s with weight 1. The first pass goes through PlaySoundAll
    /// and stops all sources before each clip; the second pass goes through PlaySound with no reset
    /// in between. Check runs the callback once per frame.
    /// </summary>
    private IEnumerator AudioTest()
    {
        yield return new WaitForSeconds(1);
        ResetPlay();
        yield return StartCoroutine(Check("native_memory", delegate { PlaySoundAll(shot1); }, 3, 1f));
        ResetPlay();
        yield return StartCoroutine(Check("native_stream", delegate { PlaySoundAll(shot2); }, 3, 1f));
        ResetPlay();
        yield return StartCoroutine(Check("compressed_decompress_on_load", delegate { PlaySoundAll(shot3); }, 3, 1f));
        ResetPlay();
        yield return StartCoroutine(Check("compressed_memoty_", delegate { PlaySoundAll(shot4); }, 3, 1f));
        ResetPlay();
        yield return StartCoroutine(Check("compressed_stream", delegate { PlaySoundAll(shot5); }, 3, 1f));

        yield return new WaitForSeconds(1);

        yield return StartCoroutine(Check("native_memory", delegate { PlaySound(shot1); }, 3, 1f));
        yield return StartCoroutine(Check("native_stream", delegate { PlaySound(shot2); }, 3, 1f));
        yield return StartCoroutine(Check("compressed_decompress_on_load", delegate { PlaySound(shot3); }, 3, 1f));
        yield return StartCoroutine(Check("compressed_memoty_", delegate { PlaySound(shot4); }, 3, 1f));
        yield return StartCoroutine(Check("compressed_stream", delegate { PlaySound(shot5); }, 3, 1f));
    }

    private void CpuTest()
    {
        for (int i = 0; i < 1; i++)
        {
            The.AllGraph.BuildGraph();
        }
    }

    private void InstatiateTest()
    {
        Monster heroMonster = Spawn(MonsterKind.Hammer, Player.Human, null, true);
        heroMonster.Destroy();
    }

    /// <summary>
    /// Each of the ten passes assigns the clip to audios[0] and calls Play, with a pitch drawn from
    /// 0.5 to 1.5.
    /// </summary>
    private void PlaySound(AudioClip clip)
    {
        float volume = 0.5f;
        for (int i = 0; i < 10; ++i)
        {
            AudioSource source = audios[0];
            source.pitch = 1 + UnityEngine.Random.Range(-volume, volume);
            source.clip = clip;
            source.Play();
        }
    }

    /// <summary>
    /// Plays the clip on audios[number] with a random pitch from 0.5 to 1.5 when that index exists,
    /// then sets number to 0.
    /// </summary>
    private void PlaySoundAll(AudioClip clip)
    {
        float volume = 0.5f;
        if (number < audios.Count)
        {
            AudioSource source = audios[number];
            source.pitch = 1 + UnityEngine.Random.Range(-volume, volume);
            source.clip = clip;
            source.Play();
            number = 0;
        }
    }

    private void ResetPlay()
    {
        number = 0;
        foreach (AudioSource item in audios)
        {
            item.Stop();
        }
    }

    /// <summary>
    /// Unlocks the camera only if it was locked, points it at the node, and leaves it locked there.
    /// </summary>
    void LookAt(Node node)
    {
        bool lockCamera = The.ui.IsCameraLocked;
        if (lockCamera)
        {
            The.ui.UnlockCamera();
        }
        The.ui.CameraFollow(node.transform, 100, 2);
        The.ui.LockCamera();
    }

    /// <summary>
    /// Works like the Node overload, but calls UnlockCamera without checking the lock first.
    /// </summary>
    void LookAt(Monster m)
    {
        The.ui.UnlockCamera();
        The.ui.CameraFollow(m.transform, 100, 2);
        The.ui.LockCamera();
    }

    /// <summary>
    /// Re-enables the components that HideComponent collected; entries that now compare equal to
    /// null, as destroyed Unity objects do, are skipped.
    /// </summary>
    static void ShowComponents<T>(HashSet<T> ais) where T : Behaviour
    {
        foreach (var ai in ais)
        {
            if (ai != null)
            {
                ai.enabled = true;
            }
        }
    }

    /// <summary>
    /// Disables every enabled T that FindObjectsOfType returns and stops its coroutines. It returns
    /// only the components it changed, so ShowComponents can restore exactly those; components that
    /// were already disabled are left out of the set.
    /// </summary>
    static HashSet<T> HideComponent<T>() where T : MonoBehaviour
    {
        HashSet<T> result = new HashSet<T>();
        foreach (T c in MonoBehaviour.FindObjectsOfType(typeof(T)))
        {
            if (c.enabled)
            {
                c.enabled = false;
                result.Add(c);
                c.StopAllCoroutines();
            }
        }

        return result;
    }

    /// <summary>
    /// Every 0.1 s posts "total/kinds" under the key "unitCount"; for example, 12 Monsters of 3
    /// kinds shows "12/3".
    /// </summary>
    IEnumerator DrawUnitCount()
    {
        while (true)
        {
            HashSet<MonsterKind> units = new HashSet<MonsterKind>();
            int totalUnits = 0;
            foreach (Monster m in MonoBehaviour.FindObjectsOfType(typeof(Monster)))
            {
                ++totalUnits;
                units.Add(m.MonsterKind);
            }
            The.ui.messages.Add(totalUnits + "/" + units.Count, MessageKind.SubCentred, "unitCount", 1f, null);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Both runs pass weight 0, so fillrate and nothing appear in the report but do not count in
    /// GetMark. Timing starts 2 s after the camera is pointed at Fog, and 0.1 s after it is pointed
    /// at EmptyPlace.
    /// </summary>
    IEnumerator SinteticTests()
    {
        LookAt(Fog);
        yield return new WaitForSeconds(2);

        yield return StartCoroutine(Check("fillrate", null, 5, 0));

        LookAt(EmptyPlace);
        yield return new WaitForSeconds(0.1f);
        yield return StartCoroutine(Check("nothing", null, 5, 0));
    }

    /// <summary>
    /// Measures with parts of the scene switched off in stages. For the cpu run, cameras render
    /// nothing (culling mask 0) and animators stop. For nothing, spawning, AI, units and game logic
    /// are also disabled. Rendering and animators then come back for graph+ui, and the UI is turned
    /// off for graph-ui. The cameras dictionary keeps the original culling masks so they can be
    /// restored.
    /// </summary>
    IEnumerator SiteticTest2()
    {
        Dictionary<Camera, int> cameras = new Dictionary<Camera, int>();
        foreach (Camera camera in UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
        {
            if (camera.gameObject.activeSelf)
            {
                cameras.Add(camera, camera.cullingMask);
                camera.cullingMask = 0;
            }
        }
        HashSet<Animator> animators = new HashSet<Animator>();
        foreach (Animator ani in UnityEngine.Object.FindObjectsOfType(typeof(Animator)))
        {
            if (ani.enabled)
            {
                ani.enabled = false;
                animators.Add(ani);
            }
        }

        RunAllUnits(3);
        yield return StartCoroutine(Check("cpu", null, 5, 0));

        The.gameLogic.DisallowSpawn(Player.Human);
        The.gameLogic.DisallowSpawn(Player.Computer);
        HideComponent<AbstractAI>();
        HideComponent<SkirmishAI>();
        HideComponent<Monster>();
        HideComponent<GraphTraveler>();
        HideComponent<Attackable>();
        HideComponent<Spell>();
        HideComponent<HealthBar>();
        HideComponent<Building>();
        The.gameLogic.enabled = false;
        yield return StartCoroutine(Check("nothing", null, 5, 0));

        foreach (var c in cameras)
        {
            c.Key.cullingMask = c.Value;
        }
        ShowComponents<Animator>(animators);
        yield return StartCoroutine(Check("graph+ui", null, 5, 0));
        HideComponent<UIPanel>();
        HideComponent<SmallBuildPanel>();
        HideComponent<AbilityButtonUnity>();
        The.ui.enabled = false;
        yield return StartCoroutine(Check("graph-ui", null, 5, 0));
        The.ui.enabled = true;
        The.gameLogic.enabled = true;

        The.gameLogic.RemoveSkimishAI(The.Players.Human);
        The.gameLogic.RemoveSkimishAI(The.Players.Computer);
        RemoveMobs();
    }

    /// <summary>
    /// Sets both players' resources to 0 and clears existing monsters, then spawns one unit of each
    /// kind that TiersSetup lists up to maxTier, for each race.
    /// </summary>
    private void RunAllUnits(int maxTier)
    {
        SetMoney(0, 0);
        RemoveMobs();
        foreach (MonsterKind kind in TiersSetup.GetMonsters(The.Players.Human.Race, maxTier))
        {
            Spawn(kind, Player.Human, null, false);
        }
        foreach (MonsterKind kind in TiersSetup.GetMonsters(The.Players.Computer.Race, maxTier))
        {
            Spawn(kind, Player.Computer, null, false);
        }
    }

    /// <summary>
    /// Replaces both players' resources with the same amounts rather than adding to them.
    /// </summary>
    private void SetMoney(int wood, int crystals)
    {
        The.Players.Human.Resources = new ProtectedResources(wood, crystals);
        The.Players.Computer.Resources = new ProtectedResources(wood, crystals);
    }

    /// <summary>
    /// Every 5 s adds 10000 HP to each player's Main; it changes hit points only, not resources.
    /// </summary>
    private IEnumerator AddMoney()
    {
        while (true)
        {
            The.Players.Human.Main.attackable.AddHP(10000);
            The.Players.Computer.Main.attackable.AddHP(10000);
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Kills every unit that has a monster. It iterates over a copy of GetAllUnits, so the loop
    /// does not walk the live collection while Die runs.
    /// </summary>
    private static void RemoveMobs()
    {
        foreach (Attackable cellDatum in new List<Attackable>(The.Cells.GetAllUnits()))
        {
            if (cellDatum.monster != null)
            {
                cellDatum.monster.Die(0, true);
            }
        }
    }

    /// <summary>
    /// Counts frames until duration seconds of game time (Time.time) have passed, then divides by
    /// the real elapsed time. For example, 150 frames in 5 s of game time that took 5.2 s of real
    /// time give 28.8 fps, shown as "29". The do-while counts at least one frame even when duration
    /// is 0, and the callback runs once per frame before each yield.
    /// </summary>
    private IEnumerator Check(string name, Callback callback = null, float duration = 3, float markScale = 1)
    {
        float startTime = Time.time;
        float realStartTime = Time.realtimeSinceStartup;
        int frames = 0;
        do
        {
            if (callback != null)
            {
                callback();
            }
            yield return null;
            ++frames;
        } while (Time.time - startTime < duration);
        float deltaTime = Time.realtimeSinceStartup - realStartTime;
        float fps = frames / deltaTime;
        Mark mark = new Mark() { name = name, fps = fps, scale = markScale };
        marks.Add(mark);
        Debug.Log(name + ": " + mark.fpsString);
    }

    /// <summary>
    /// Runs the callback count times within one frame and stores the total real seconds in the fps
    /// field, so for this mark a larger value means slower.
    /// </summary>
    private void CheckTime(string name, Callback callback, int count = 100, float markScale = 1)
    {
        float realStartTime = Time.realtimeSinceStartup;
        int frames = 0;
        for (int i = 0; i < count; ++i)
        {
            callback();
            ++frames;
        }
        float deltaTime = Time.realtimeSinceStartup - realStartTime;
        Mark mark = new Mark() { name = name, fps = deltaTime, scale = markScale };
        marks.Add(mark);
        Debug.Log(name + ": " + mark.fpsString);
    }

    /// <summary>
    /// Builds one description string from the quality level (written as initial-&gt;current when it
    /// changed), a slash-separated list of estimation, GPU and CPU details, the screen resolution,
    /// system and graphics memory in MB, the operating system, the device name and the game
    /// version.
    /// </summary>
    private void SendResults(bool showDialog)
    {
        string platformName = Application.platform.ToString();
        string description;

        {
            string resolution = string.Format("{0}x{1}", Screen.width, Screen.height);
            string quality = QualityDetection.GetQualityLevel().ToString();
            if (QualityDetection.GetQualityLevel() != IntitiqlQuality)
            {
                quality = IntitiqlQuality + "->" + quality;
            }
            // The format {0:0} rounds the estimation to a whole number.
            string s1 = string.Format("{0:0}/{1}/{2}/{3}/{4}/{5}/{6}/{7}/{8}", QualityDetection.GetEstimation(), SystemInfo.graphicsShaderLevel,
                SystemInfo.graphicsPixelFillrate, SystemInfo.graphicsMemorySize, SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceID,
                SystemInfo.graphicsDeviceVendorID, SystemInfo.processorCount, SystemInfo.processorType);

            description = string.Format("{0}({1}) {2} {3}/{4} Mb {5} ({6}) {7}", quality, s1, resolution, SystemInfo.systemMemorySize, SystemInfo.graphicsMemorySize,
                SystemInfo.operatingSystem, SystemInfo.deviceName, GlobalSetup.GameVersion);
        }


        string device = Utils.GetDeviceType(true);

        // The coroutine is started rather than awaited, so SendResults returns before the request
        // completes.
        StartCoroutine(EncodeRequestWWWPost(device, platformName, description, showDialog));
    }

    /// <summary>
    /// Joins every mark's fpsString with tabs, in marks order, to form the result value. It also
    /// builds a readable text of "name = value" lines followed by the longest lags. It then sends
    /// everything as URL query parameters with WWW, waits for the reply and, if showDialog is set,
    /// shows the reply through a newly spawned human hero.
    /// </summary>
    private IEnumerator EncodeRequestWWWPost(string device, string platform, string description, bool showDialog)
    {
        StringBuilder s = new StringBuilder();
        bool first = true;
        foreach (var mark in marks)
        {
            if (!first)
            {
                s.Append("\t");
            }
            s.Append(mark.fpsString);
            first = false;
        }
        string result = s.ToString();
        s = new StringBuilder();
        first = true;
        foreach (var mark in marks)
        {
            if (!first)
            {
                s.Append("\n");
            }
            s.Append(string.Format("{0} = {1}", mark.name, mark.fpsString));
            first = false;
        }
        // Sorts the longest lag first by comparing values in milliseconds; at most 50 are listed,
        // with two decimals each.
        Lags.Sort((float x, float y) => (int)(y * 1000 - x * 1000));
        for (int i = 0; i < Mathf.Min(Lags.Count, 50); ++i)
        {
            Debug.Log("Lag: " + Lags[i]);
            s.AppendFormatLine("{0:0.00}", Lags[i]);
        }
        string debugResult = s.ToString();
        int mark1 = GetMark();
        var request = GlobalSetup.BenchmartPath + "?description=" + WWW.EscapeURL(description) + "&device=" + WWW.EscapeURL(device) + "&platform=" + WWW.EscapeURL(platform) + "&result=" + WWW.EscapeURL(result) + "&mark=" + mark1;
        Debug.Log(request);
        WWW www = new WWW(request);
        yield return www;
        if (showDialog)
        {
            Monster hero = SpawnHero(Player.Human, null);
            // An empty reply text is shown as a no-internet message, and device and description
            // are cut to their first 25 characters.
            ShowDialog(new DialogConfig(hero, (string.IsNullOrEmpty(www.text) ? "No internet - can't send results!\n" : (www.text + "\n")) +
                                        "Mark: " + mark1 +
                                        "\nDeviceName: " + device.Substring(0, Math.Min(device.Length, 25)) +
                                        "\nPlatform: " + platform +
                                        "\nDescription: " + description.Substring(0, Math.Min(description.Length, 25)) + "\n" +
                                        debugResult, 0f));
        }
    }

    /// <summary>
    /// Returns the weighted mean of all marks times 10, truncated to an int. In the default
    /// sequence only skirmish1, units1 and units2 have weight 1, so at 30, 40 and 50 fps the result
    /// is 10 * 120 / 3 = 400.
    /// </summary>
    private int GetMark()
    {
        float total = 0;
        float totalScale = 0;
        foreach (var item in marks)
        {
            float mark = item.GetTestMark();
            total += mark * item.scale;
            totalScale += item.scale;
        }
        var result = (int)(10 * total / totalScale);
        return result;
    }

    /// <summary>
    /// Sets up an AI-versus-AI match at InitialTier 4.5 for both sides, with the human side under
    /// computer control, fog off and the camera on Middle, then measures 30 s of it. It then fills
    /// the field with every unit up to tier 2, and then up to tier 4, measuring 20 s each time.
    /// RunAllUnits resets resources to 0, so the 5000/5000 set here lasts only through skirmish1.
    /// </summary>
    private IEnumerator Skirmish()
    {
        The.Players.Human.UnlockAll();
        The.Players.Computer.UnlockAll();
        The.Players.Human.ResearchDefaultAttack(DevSetup.InitialSpells[The.Players.Human.Race]);
        The.Players.Computer.ResearchDefaultAttack(DevSetup.InitialSpells[The.Players.Computer.Race]);
        LookAt(Middle);
        The.Players.Local.Vision.DisableFog();
        The.gameLogic.AddComputerAI(The.Players.Human, new SkirmishConfig() { InitialTier = 4.5f });
        The.gameLogic.AddComputerAI(The.Players.Computer, new SkirmishConfig() { InitialTier = 4.5f });
        The.Players.Human.Control = PlayerControl.Computer;
        StartCoroutine(RespawnHero(The.Players.Human, 0, 1f, false));
        StartCoroutine(RespawnHero(The.Players.Computer, 0, 1f, false));
        StartCoroutine(AddMoney());
        SetMoney(5000, 5000);


        yield return StartCoroutine(Check("skirmish1", null, 30));
        RunAllUnits(2);
        yield return StartCoroutine(Check("units1", null, 20));
        RunAllUnits(4);
        yield return StartCoroutine(Check("units2", null, 20));
    }
}
