/*
 * A lazily created, persistent singleton that loads master data once and wraps saved progress
 * behind getters and setters. Nearly every setter loads the value from SaveData, changes it and
 * saves at once, so progress has no in-memory copy. Only a few runtime flags and _endEventOpened
 * live in memory. Talks are addressed by a group flag g and a 1-based id, and one set of private
 * helpers serves both the public Single and Group wrappers. Each second, Update advances the talk
 * on screen with PostCheck and the other open talks with CatchUp. Points are delegated to
 * CallerelManager, while local gifts are kept as a JSON array in the save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using SimpleJSON;
using UniRx;

// The game's progress and master data. Every piece of progress lives in SaveData (account transfer
// moves only that file); talk progress is one JSON text per talk ("gm_lime_s{c}" / "gm_lime_g{g}").
// Master data is read from Resources/infos in Awake. Update ticks the server clock once a second
// and delivers talk replies whose wait has passed.
public class GameManager : MonoBehaviour
{
    static GameManager mInstance = null;
    /// <summary>
    /// Creating the object runs Awake, which loads every master file, before the first caller gets
    /// the instance.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject("GameManager");
                mInstance = go.AddComponent<GameManager>();
                DontDestroyOnLoad(go);
            }
            return mInstance;
        }
    }

    const int BASE_MAX_HP = 8;          // + 4 per HP-max-up item (max 4 buys: 24 hearts)
    const int HP_RECOVERY_SECONDS = 15; // Const.HOME_HELP_2
    const int REPLY_LATENCY = 120;      // default reply wait of a block (seconds)
    const int GROUP_FIRST_WAIT = 1800;  // groups 2-4 start (g-1) x this after they open
    /// <summary>
    /// These counts bound the talk files loaded in Awake, the loops in Update and the id checks in
    /// PostCheck.
    /// </summary>
    const int CHARACTER_COUNT = 8;
    const int GROUP_COUNT = 4;
    /// <summary>
    /// Indexed by key id 0 to 3. GetKeyItemID maps characters to it in pairs.
    /// </summary>
    static readonly string[] KEY_NAMES = { "キミドリ", "ダイダイ", "ミズイロ", "モモイロ" };

    // ### master data ###
    public JSONNode characterInfos;
    public JSONNode groupInfos;
    /// <summary>
    /// Aliases of the _singles entries, filled in Awake. _groups is mirrored the same way on the
    /// next line.
    /// </summary>
    public JSONNode single1Talks, single2Talks, single3Talks, single4Talks, single5Talks, single6Talks, single7Talks, single8Talks;
    public JSONNode group1Talks, group2Talks, group3Talks, group4Talks;
    public JSONNode questInfos;
    public JSONNode partTimeDiaryLv;
    public JSONNode partTimeDiaryGroup;
    public JSONNode partTimeLvReward;
    public JSONNode partTimeTalk;

    // ### runtime flags ###
    public bool postCheckEnabled = false;
    /// <summary>
    /// Cleared whenever no talk scene is shown and when a talk finishes or is rewound.
    /// </summary>
    public bool _isTapProgress = false;
    public bool _isSceneChanging = false;
    public bool _showingMovieReward = false;
    public bool _isScenarioTest = false;
    public bool notReceivedQuestReward = false;
    /// <summary>
    /// Id of the character most recently opened for the first time, or 0. CheckInheritance resets
    /// it.
    /// </summary>
    public int _singleCharacterOpenAnimation = 0;
    /// <summary>
    /// Mirrors IsFreeFeverReady. Update refreshes it each second, and SetNextFreeFeverTime sets it
    /// to false.
    /// </summary>
    public BoolReactiveProperty useOKFreeFever;

    bool _isThereDialog = false;
    /// <summary>
    /// Collects frame time so the work in Update runs once per whole second.
    /// </summary>
    float _tick = 0f;
    /// <summary>
    /// Talk scripts indexed by id − 1. Script() guards the range.
    /// </summary>
    JSONNode[] _singles;
    JSONNode[] _groups;
    /// <summary>
    /// Holds "s{c}" or "g{g}" for talks whose end-event dialog was created this session. It stops a
    /// second dialog before the matching Showed flag is set.
    /// </summary>
    readonly HashSet<string> _endEventOpened = new HashSet<string>();

    void Awake()
    {
        characterInfos = LoadInfo("infos/Characters");
        groupInfos = LoadInfo("infos/Groups");
        _singles = new JSONNode[CHARACTER_COUNT];
        // Numbers are zero-padded: character 1 reads "infos/SingleTalk01".
        for (int i = 0; i < CHARACTER_COUNT; i++) _singles[i] = LoadInfo(string.Format("infos/SingleTalk{0:00}", i + 1));
        _groups = new JSONNode[GROUP_COUNT];
        for (int i = 0; i < GROUP_COUNT; i++) _groups[i] = LoadInfo(string.Format("infos/GroupTalk{0:00}", i + 1));
        single1Talks = _singles[0]; single2Talks = _singles[1]; single3Talks = _singles[2]; single4Talks = _singles[3];
        single5Talks = _singles[4]; single6Talks = _singles[5]; single7Talks = _singles[6]; single8Talks = _singles[7];
        group1Talks = _groups[0]; group2Talks = _groups[1]; group3Talks = _groups[2]; group4Talks = _groups[3];
        questInfos = LoadInfo("infos/Quests");
        JSONNode partTime = LoadInfo("infos/PartTimeData");
        // All four part-time tables come from one PartTimeData file.
        partTimeDiaryLv = partTime["diaryLv"];
        partTimeDiaryGroup = partTime["diaryGroup"];
        partTimeLvReward = partTime["lvReward"];
        partTimeTalk = partTime["talk"];

        _isScenarioTest = PlayerPrefs.GetInt("test_scenario_check", 0) == 1;
        // Seeded from the save so subscribers see the right state before the first Update.
        useOKFreeFever = new BoolReactiveProperty(IsFreeFeverReady());
    }

    static JSONNode LoadInfo(string path)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        // A missing asset yields an empty object, so later lookups read as missing instead of
        // failing.
        return asset == null ? new JSONObject() : JSON.Parse(asset.text);
    }

    // ### clock, post check ###
    void Update()
    {
        _tick += Time.deltaTime;
        // Everything below runs at most once per second.
        if (_tick < 1f) return;
        // A long frame is caught up in whole seconds. Example: _tick 2.5 gives two server-time
        // increments and keeps 0.5.
        while (_tick >= 1f)
        {
            _tick -= 1f;
            DateTimeServer.IncrementServerTime();
        }

        bool feverReady = IsFreeFeverReady();
        // Assigns only when the readiness changed.
        if (useOKFreeFever.Value != feverReady) useOKFreeFever.Value = feverReady;

        TalkScene talkScene = ActiveTalkScene();
        if (talkScene == null) _isTapProgress = false;
        bool shownGroup = talkScene != null && talkScene.Param.GroupID >= 1;
        // A GroupID of 1 or more means a group talk is shown; otherwise the CharacterID names the
        // single talk.
        int shownId = talkScene == null ? 0 : (shownGroup ? talkScene.Param.GroupID : talkScene.Param.CharacterID);
        for (int c = 1; c <= CHARACTER_COUNT; c++)
        {
            // Every open single talk except the one on screen is caught up. While a group talk is
            // shown, all open single talks are.
            if ((shownGroup || shownId != c) && IsSingleCharacterOpen(c)) CatchUp(false, c);
        }
        for (int g = 1; g <= GROUP_COUNT; g++)
        {
            // The same rule for groups: only a shown group talk with this id is skipped.
            if ((!shownGroup || shownId != g) && IsGroupOpen(g)) CatchUp(true, g);
        }
        // Only the talk on screen posts line by line, and only while postCheckEnabled is set.
        if (talkScene != null && postCheckEnabled) PostCheck(talkScene, false);
    }

    // The save is written when the app goes to the background or quits, so values set since the
    // last scene move are kept.
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus) SaveData.Save();
        // On resume, server time is requested again unless a reward movie is showing or the test
        // preference (default 1) is set to 0.
        if (!pauseStatus && !_showingMovieReward && PlayerPrefs.GetInt("test_time_server", 1) == 1)
        {
            StartCoroutine(DateTimeServer.RequestServerTime());
        }
    }

    void OnApplicationQuit()
    {
        SaveData.Save();
    }

    static TalkScene ActiveTalkScene()
    {
        // The scene name is checked first, so FindObjectOfType runs only in the talk scene.
        if (SceneManager.GetActiveScene().name != "TalkScene") return null;
        TalkScene talkScene = FindObjectOfType<TalkScene>();
        // A scene without Param is treated as not ready, and every caller then skips it.
        if (talkScene == null || !talkScene.isActiveAndEnabled || talkScene.Param == null) return null;
        return talkScene;
    }

    // Posts the next line of the talk on screen when it is due (or at once for a tap), shows the
    // choices when the block waits for one, decides the ending on the last block and opens the
    // end event once all ending lines are posted.
    void PostCheck(TalkScene talkScene, bool tap)
    {
        bool g = talkScene.Param.GroupID >= 1;
        int id = g ? talkScene.Param.GroupID : talkScene.Param.CharacterID;
        // Ids outside 1..count are ignored.
        if (id < 1 || id > (g ? GROUP_COUNT : CHARACTER_COUNT)) return;

        JSONNode lime = LoadLime(g, id);
        // b is the current block, ch the chosen branch (0 while none is chosen) and p the index of
        // the next line to post.
        int b = lime["cur"]["intBlockNo"].AsInt, ch = lime["cur"]["intChoiceNo"].AsInt, p = lime["cur"]["intProgress"].AsInt;
        int ending = lime["ending"].AsInt, max = MaxBlock(g, id);
        // A block past the last one means every block has been played.
        if (b > max)
        {
            // A tap after the end event rebuilds the finished talk, as entering it does (reset offer, taps back).
            if (tap && (g ? ShowedGroupNakabiEvent(id) : ShowedSingleEndEvent(id))) NotificationCenter.DefaultCenter.PostNotification(this, "OnTalkPartReset");
            // This runs on each tick after the end. FinishTalk returns for endings below 2, and
            // its own guards stop repeats.
            FinishTalk(g, id, ending);
            return;
        }
        JSONNode block = Script(g, id)["Block" + b];
        // The last block takes no player choice. On arrival the ending is decided and stored as
        // that block's choice, so its lines come from the branch numbered by the ending.
        if (b == max && ch == 0 && ending == 0)
        {
            // HurdleCount is the number of the last part. Example: hurdles No 0, 1 and 2 give 3,
            // so part 3 is checked against its cap.
            ending = g ? GroupEnding(id) : (IsClearSingleTalkCondition(id, HurdleCount(id)) ? (int)SingleLimeEnding.HappyEnd : (int)SingleLimeEnding.NormalEnd);
            SetEnding(g, id, ending);
            SetBlockChoice(g, id, b, ending);
            ch = ending;
            p = 0;
        }
        // Nothing of the block is posted and the choices are on screen, so the player must pick
        // first.
        if (ch == 0 && p == 0 && talkScene.IsChoiceMode) return;
        // A single-talk block with a Hurdle stays closed while the scene's IsHurdle check holds.
        if (!g && ch == 0 && p == 0 && block["Hurdle"] != null && talkScene.IsHurdle(block, true)) return;

        // Lines prefers the block's EndChoice list over its Choice list.
        JSONArray lines = Lines(block, ch);
        if (p < lines.Count)
        {
            if (!tap && ch >= 1 && p == 1 && b < max && !WaitPassed(g, id, b, ch)) return;
            JSONNode entry = lines[p];
            // Only line p is handed to the scene; this method moves no progress itself.
            if (g) talkScene.PostingGroupTalk(entry["CharacterID"].AsInt, entry, p, lines);
            else talkScene.PostingSingleTalk(entry["CharacterID"].AsInt, entry, p, lines);
        }
        else if (ch == 0 && ending == 0)
        {
            // All lines are posted and no branch is chosen yet, so the scene is switched to choice
            // mode.
            talkScene.SetUserChoiceMode(block);
        }
    }

    void TapPost(bool g, int id)
    {
        TalkScene talkScene = ActiveTalkScene();
        if (talkScene == null || !postCheckEnabled) return;
        // A tap counts only for the talk on screen: both its kind and its id must match.
        if ((talkScene.Param.GroupID >= 1) != g || (g ? talkScene.Param.GroupID : talkScene.Param.CharacterID) != id) return;
        PostCheck(talkScene, true);
    }

    public void TapPostSingleCheck(int c) { TapPost(false, c); }
    public void TapPostCheck(int g) { TapPost(true, g); }

    // All ending lines are posted: keep the root, open the group's two single talks, stop tap
    // progress and play the end event (once).
    void FinishTalk(bool g, int id, int ending)
    {
        // Only endings 2 and above count as finished. QuestProgress checks the same values.
        if (ending < 2) return;
        // Example: character 3 with ending 2 sets "gm_single_root_3_2".
        string rootKey = (g ? "gm_group_root_" : "gm_single_root_") + id + "_" + ending;
        if (Flag(rootKey) == 0) SetFlag(rootKey, 1);
        // Finishing a group talk opens the two single talks paired with it.
        if (g) OpenGroupCharacters(id);
        _isTapProgress = false;

        bool showed = g ? ShowedGroupNakabiEvent(id) : ShowedSingleEndEvent(id);
        string talkKey = (g ? "g" : "s") + id;
        Canvas canvas = Common.GetActiveSceneCanvas();
        // Without a canvas nothing is recorded, so the dialog is tried again on a later tick.
        if (showed || _endEventOpened.Contains(talkKey) || canvas == null) return;
        // Recorded before the dialog is built, so the next tick cannot create a second one.
        _endEventOpened.Add(talkKey);
        GameObject obj = g
            ? ScenarioDialogCreator.CreateEndEventDialog(string.Format("group{0:00}", id), 0, 0, id, 1)
            : ScenarioDialogCreator.CreateEndEventDialog(string.Format("chara{0:00}", id), ending == 2 ? 3 : 2, id, 0, 1);
        Instantiate(obj, canvas.transform);
    }

    void OpenGroupCharacters(int g)
    {
        int first = 0;
        // Group g pairs with characters 2g−1 and 2g; group 3 opens characters 5 and 6.
        for (int c = g * 2 - 1; c <= g * 2; c++)
        {
            if (IsSingleCharacterOpen(c)) continue;
            SetIsSingleCharacterOpen(c, 1);
            // Characters that were already open are skipped. The first newly opened one is named
            // in the dialog, and no dialog appears when none was new.
            if (first == 0) first = c;
        }
        Canvas canvas = Common.GetActiveSceneCanvas();
        if (first == 0 || canvas == null) return;
        // The tutorial variant of the dialog is used while the single tutorial has not reached
        // START_TIME.
        string key = GetSingleTutorial() < (int)SingleTutorialState.START_TIME ? "TutorialSingleNewTalkOpen_Tutorial" : "TutorialSingleNewTalkOpen";
        Instantiate(CommonDialogCreator.CreateDialog(key, first), canvas.transform);
    }

    // Off screen, a chosen branch whose reply wait has passed is delivered whole (posted, unread)
    // and the talk moves to its next block. Branches ending in a bad end stay tap-driven.
    void CatchUp(bool g, int id)
    {
        JSONNode lime = LoadLime(g, id);
        int b = lime["cur"]["intBlockNo"].AsInt, ch = lime["cur"]["intChoiceNo"].AsInt, p = lime["cur"]["intProgress"].AsInt;
        // Only a chosen branch with at least its first line posted, no ending yet and not the last
        // block can be caught up.
        if (ch == 0 || p < 1 || lime["ending"].AsInt != 0 || b >= MaxBlock(g, id)) return;
        JSONArray lines = Lines(Script(g, id)["Block" + b], ch);
        // Nothing happens when every line is already posted or the wait is still running.
        if (p >= lines.Count || lines[lines.Count - 1]["BadEnd"] != null || !WaitPassed(g, id, b, ch)) return;
        // Each remaining line gets the current time as its post time. Any read flag is kept.
        for (int i = p; i < lines.Count; i++) SetPosted(g, id, b, ch, i);
        // The cursor then moves to the next block at once, so the new choices wait there.
        NextBlock(g, id);
    }

    bool WaitPassed(bool g, int id, int b, int ch)
    {
        return RemainingWait(g, id, b, ch) <= 0;
    }

    int RemainingWait(bool g, int id, int b, int ch)
    {
        DateTime posted = DateTimeServer.GetDateTime((string)ProgInfo(g, id, b, ch, 0)["strPostTime"]);
        return Latency(g, id, b) - (int)(DateTimeServer.GetNowTime() - posted).TotalSeconds;
    }

    // ### talk progress storage ###
    JSONNode Script(bool g, int id)
    {
        JSONNode[] list = g ? _groups : _singles;
        // An out-of-range id gives an empty object, so MaxBlock is −1 and scans find nothing.
        return id >= 1 && id <= list.Length ? list[id - 1] : new JSONObject();
    }

    static JSONArray Lines(JSONNode block, int ch)
    {
        return block["EndChoice" + ch] != null ? block["EndChoice" + ch].AsArray : block["Choice" + ch].AsArray;
    }

    /// <summary>
    /// Every top-level key of the script counts as a block named "Block0".."BlockN", so N is the
    /// key count − 1.
    /// </summary>
    int MaxBlock(bool g, int id) { return Script(g, id).Count - 1; }
    /// <summary>
    /// Example: single talk 3 is saved under "gm_lime_s3".
    /// </summary>
    static string LimeKey(bool g, int id) { return (g ? "gm_lime_g" : "gm_lime_s") + id; }

    static JSONNode LoadLime(bool g, int id)
    {
        // The lime object holds cur, ending, favLeft and imm. Per-block tables "choice", "fav" and
        // "latency" are keyed by block number. "prog" is keyed "block_choice_line".
        JSONNode lime = JSON.Parse(SaveData.GetString(LimeKey(g, id), string.Empty));
        if (lime == null || lime.AsObject == null)
        {
            // A missing or non-object save starts at block 0 with no choice or ending, favLeft 50
            // and imm 0. The tables stay absent until first written.
            lime = JSON.Parse("{\"cur\":{\"intBlockNo\":0,\"intChoiceNo\":0,\"intProgress\":0},\"ending\":0,\"favLeft\":50,\"imm\":0}");
        }
        return lime;
    }

    static void SaveLime(bool g, int id, JSONNode lime)
    {
        // Every change writes the whole lime text and saves the file at once.
        SaveData.SetString(LimeKey(g, id), lime.ToString());
        SaveData.Save();
    }

    static JSONNode Current(bool g, int id) { return LoadLime(g, id)["cur"]; }
    static int Ending(bool g, int id) { return LoadLime(g, id)["ending"].AsInt; }
    static void SetEnding(bool g, int id, int e) { SetLimeValue(g, id, "ending", e); }

    static void SetLimeValue(bool g, int id, string key, int v)
    {
        JSONNode lime = LoadLime(g, id);
        lime[key] = v;
        SaveLime(g, id, lime);
    }

    /// <summary>
    /// A block with no entry reads as 0.
    /// </summary>
    static int BlockValue(bool g, int id, string table, int b) { return LoadLime(g, id)[table][b.ToString()].AsInt; }

    static void SetBlockValue(bool g, int id, string table, int b, int v)
    {
        JSONNode lime = LoadLime(g, id);
        lime[table][b.ToString()] = v;
        SaveLime(g, id, lime);
    }

    static void SetBlockChoice(bool g, int id, int b, int ch)
    {
        JSONNode lime = LoadLime(g, id);
        lime["choice"][b.ToString()] = ch;
        // A choice for the block the cursor is on also moves the cursor to the start of that
        // branch. Choices for other blocks only fill the table.
        if (lime["cur"]["intBlockNo"].AsInt == b)
        {
            lime["cur"]["intChoiceNo"] = ch;
            lime["cur"]["intProgress"] = 0;
        }
        SaveLime(g, id, lime);
    }

    static JSONNode ProgInfo(bool g, int id, int b, int ch, int p)
    {
        JSONNode info = LoadLime(g, id)["prog"][b + "_" + ch + "_" + p];
        // A line with no entry reads as not posted, unread, with an empty post time.
        return info != null ? info : JSON.Parse("{\"intPosted\":0,\"intAlreadyRead\":0,\"strPostTime\":\"\"}");
    }

    static void SetPosted(bool g, int id, int b, int ch, int p)
    {
        JSONNode lime = LoadLime(g, id);
        string key = b + "_" + ch + "_" + p;
        JSONNode info = lime["prog"][key];
        // The entry is rebuilt with the current time, and the read flag is kept.
        lime["prog"][key] = JSON.Parse("{\"intPosted\":1,\"intAlreadyRead\":" + info["intAlreadyRead"].AsInt + ",\"strPostTime\":\"" + DateTimeServer.GetNowTimeStr() + "\"}");
        JSONNode cur = lime["cur"];
        if (cur["intBlockNo"].AsInt == b && cur["intChoiceNo"].AsInt == ch && cur["intProgress"].AsInt <= p) cur["intProgress"] = p + 1;
        SaveLime(g, id, lime);
    }

    static void SetRead(bool g, int id, int b, int ch, int p)
    {
        JSONNode lime = LoadLime(g, id);
        string key = b + "_" + ch + "_" + p;
        // Marking a line read creates an unposted entry when none exists.
        if (lime["prog"][key] == null) lime["prog"][key] = JSON.Parse("{\"intPosted\":0,\"intAlreadyRead\":0,\"strPostTime\":\"\"}");
        lime["prog"][key]["intAlreadyRead"] = 1;
        SaveLime(g, id, lime);
    }

    static void ResetRead(bool g, int id, int b, int ch, int p)
    {
        JSONNode lime = LoadLime(g, id);
        string prefix = b + "_" + ch + "_";
        // Entries at or after line p are removed entirely, posted state included. The trailing
        // underscore keeps "4_2_" from matching "4_21_0".
        lime["prog"] = Without(lime["prog"], k => k.StartsWith(prefix) && int.Parse(k.Substring(prefix.Length)) >= p);
        SaveLime(g, id, lime);
    }

    static void NextBlock(bool g, int id)
    {
        JSONNode lime = LoadLime(g, id);
        // Only the cursor moves on. The ending and all tables are left as they are.
        lime["cur"] = JSON.Parse("{\"intBlockNo\":" + (lime["cur"]["intBlockNo"].AsInt + 1) + ",\"intChoiceNo\":0,\"intProgress\":0}");
        SaveLime(g, id, lime);
    }

    // Rewinds a talk to the start of block b: later choices, favour, waits and lines are dropped.
    static void Rewind(bool g, int id, int b)
    {
        JSONNode lime = LoadLime(g, id);
        lime["cur"] = JSON.Parse("{\"intBlockNo\":" + b + ",\"intChoiceNo\":0,\"intProgress\":0}");
        // The ending and the immediate-message points are cleared, but favLeft is kept;
        // ResetGroupLime resets it separately.
        lime["ending"] = 0;
        lime["imm"] = 0;
        foreach (string table in new[] { "choice", "fav", "latency" })
        {
            // Example with b = 3: entries for blocks "3", "4" and so on are dropped, and "0".."2"
            // stay.
            lime[table] = Without(lime[table], k => int.Parse(k) >= b);
        }
        // Progress keys are matched on their block part, the text before the first underscore.
        lime["prog"] = Without(lime["prog"], k => int.Parse(k.Split('_')[0]) >= b);
        SaveLime(g, id, lime);
    }

    static JSONObject Without(JSONNode node, Func<string, bool> drop)
    {
        JSONObject result = new JSONObject();
        // A missing node has no keys, so the result is an empty object.
        foreach (string key in node.Keys)
        {
            if (!drop(key)) result[key] = node[key];
        }
        return result;
    }

    int Latency(bool g, int id, int b)
    {
        // Setting the test preference to 0 removes every wait.
        if (PlayerPrefs.GetInt("test_stay_time", 1) == 0) return 0;
        // A wait stored for the block overrides the defaults.
        JSONNode set = LoadLime(g, id)["latency"][b.ToString()];
        if (set != null) return set.AsInt;
        // Group block 0 waits (id − 1) × 1800 s: group 1 starts at once, group 3 after 3600 s.
        if (g && b == 0) return (id - 1) * GROUP_FIRST_WAIT;
        return REPLY_LATENCY;
    }

    static int Immediately(bool g, int id) { return LoadLime(g, id)["imm"].AsInt; }
    /// <summary>
    /// Immediate-message points are kept between 0 and 10.
    /// </summary>
    static void SetImmediately(bool g, int id, int v) { SetLimeValue(g, id, "imm", Mathf.Clamp(v, 0, 10)); }

    List<int> BadEndBlocks(bool g, int id)
    {
        List<int> blocks = new List<int>();
        JSONNode script = Script(g, id);
        // Choices 1 to 3 of each block are scanned. A block is listed once, as soon as one branch
        // ends in a BadEnd line.
        for (int b = 0; b < script.Count; b++)
        {
            for (int ch = 1; ch <= 3; ch++)
            {
                JSONArray lines = script["Block" + b]["Choice" + ch].AsArray;
                if (lines.Count > 0 && lines[lines.Count - 1]["BadEnd"] != null)
                {
                    blocks.Add(b);
                    break;
                }
            }
        }
        return blocks;
    }

    bool AllBadEnds(string type, bool g, int id)
    {
        List<int> blocks = BadEndBlocks(g, id);
        // True only when the talk has bad ends and each of them is flagged. A talk without any bad
        // end gives false.
        return blocks.Count > 0 && blocks.TrueForAll(b => IsBadEnd(type, id, b));
    }

    // ### flags ###
    static int Flag(string key) { return SaveData.GetInt(key, 0); }

    /// <summary>
    /// Every flag write saves the whole file at once.
    /// </summary>
    static void SetFlag(string key, int v)
    {
        SaveData.SetInt(key, v);
        SaveData.Save();
    }

    /// <summary>
    /// Uses the invariant culture so the stored day string does not depend on the device locale.
    /// </summary>
    static string Today() { return DateTimeServer.GetNowTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }

    // Whole days from the saved date (yyyy-MM-dd) to today, or -1 when none is saved.
    static int DaysSince(string key)
    {
        string day = SaveData.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(day)) return -1;
        // Only dates are compared, so 23:59 to 00:01 the next day counts as 1.
        return (DateTimeServer.GetNowTime().Date - DateTimeServer.GetDateTime(day + " 00:00:00").Date).Days;
    }

    static int SecondsSince(string key)
    {
        string time = SaveData.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(time)) return 0;
        // A missing time gives 0, and a time in the future is clamped to 0.
        return Math.Max(0, (int)(DateTimeServer.GetNowTime() - DateTimeServer.GetDateTime(time)).TotalSeconds);
    }

    // ### core ###
    public void NotificationAdd()
    {
        // The handlers below carry the same names as these notifications.
        NotificationCenter.DefaultCenter.AddObserver(this, "CallerelConnectingStart");
        NotificationCenter.DefaultCenter.AddObserver(this, "CallerelGiftAllReceiveConnectingStart");
    }

    void CallerelConnectingStart(NotificationCenter.Notification note) { ShowConnecting(); }
    void CallerelGiftAllReceiveConnectingStart(NotificationCenter.Notification note) { ShowConnecting(); }

    static void ShowConnecting()
    {
        Canvas canvas = Common.GetActiveSceneCanvas();
        // Instantiated copies are named with "(Clone)", so this lookup keeps a single connecting
        // overlay on the canvas.
        if (canvas != null && canvas.transform.Find("ConnectingDialog(Clone)") == null)
        {
            Instantiate(ConnectingDialogCreator.CreateDialog(), canvas.transform);
        }
    }

    public void CallerelConnectingFinished()
    {
        // The overlay is closed through a notification, not by reference.
        NotificationCenter.DefaultCenter.PostNotification(this, "ConnectingDialogDestroy");
    }

    public void CheckInheritance()
    {
        CallerelManager.Instance.CheckInheritancedRequest(() =>
        {
            // Runs in the callback of CallerelManager's inheritance check and drops the
            // session-only guards.
            _endEventOpened.Clear();
            _singleCharacterOpenAnimation = 0;
        }, false);
    }

    public void setIsThereDialog(bool flag) { _isThereDialog = flag; }
    public bool getIsThereDialog() { return _isThereDialog; }

    public IEnumerator Share(string text, string url, string imagePath)
    {
        // This is a coroutine; the share starts at the end of the current frame.
        yield return new WaitForEndOfFrame();
        new NativeShare().AddFile(imagePath).SetText(text).SetUrl(url).Share();
    }

    // ### master data ###
    public JSONNode GetCharacter(int c) { return characterInfos[c - 1]; }
    /// <summary>
    /// Master tables are 0-based, while ids are 1-based.
    /// </summary>
    public JSONNode GetGroup(int g) { return groupInfos[g - 1]; }
    public JSONNode GetSingleLime(int c) { return Script(false, c); }
    public JSONNode GetGroupLime(int g) { return Script(true, g); }
    /// <summary>
    /// Returns line p of branch ch of block b, looking in EndChoice before Choice.
    /// </summary>
    public JSONNode GetSingleTalkInfo(int c, int b, int ch, int p) { return Lines(Script(false, c)["Block" + b], ch)[p]; }
    public JSONNode GetGroupTalkInfo(int g, int b, int ch, int p) { return Lines(Script(true, g)["Block" + b], ch)[p]; }
    public int GetSingleLimeMaxBlock(int c) { return MaxBlock(false, c); }
    public int GetGroupLimeMaxBlock(int g) { return MaxBlock(true, g); }

    public JSONNode GetHurdle(int c, int hurdleNo)
    {
        int b = HurdleBlock(c, hurdleNo);
        // A hurdle that is not found gives an empty object.
        return b >= 0 ? Script(false, c)["Block" + b]["Hurdle"] : new JSONObject();
    }

    /// <summary>
    /// Returns the first block whose Hurdle.No equals hurdleNo, or −1.
    /// </summary>
    int HurdleBlock(int c, int hurdleNo)
    {
        JSONNode script = Script(false, c);
        for (int b = 0; b < script.Count; b++)
        {
            JSONNode hurdle = script["Block" + b]["Hurdle"];
            if (hurdle != null && hurdle["No"].AsInt == hurdleNo) return b;
        }
        return -1;
    }

    int HurdleCount(int c)
    {
        // Counting stops at the first missing number. Example: No 0, 1 and 2 give 3, while No 0
        // and 2 give 1.
        int n = 0;
        while (HurdleBlock(c, n) >= 0) n++;
        return n;
    }

    // ### hearts ###
    public int GetPlayerMaxHP() { return BASE_MAX_HP + 4 * GetItemCount((int)ItemNo.HPMaxUP); }

    // Credits one heart per 15 s since the stored base time and returns the hearts.
    int RecoverHP(out DateTime baseTime)
    {
        int max = GetPlayerMaxHP();
        // A heart count that was never saved reads as full.
        int hp = SaveData.GetInt("gm_hp", max);
        DateTime now = DateTimeServer.GetNowTime();
        string stored = SaveData.GetString("gm_hp_time", string.Empty);
        baseTime = string.IsNullOrEmpty(stored) ? now : DateTimeServer.GetDateTime(stored);
        // While hearts are full the base time follows the clock, so recovery counts from the
        // moment they drop.
        if (hp >= max)
        {
            baseTime = now;
            return hp;
        }
        // A base time ahead of now is pulled back to now.
        if (baseTime > now) baseTime = now;
        int gained = (int)((now - baseTime).TotalSeconds / HP_RECOVERY_SECONDS);
        if (gained > 0)
        {
            hp = Math.Min(max, hp + gained);
            // Example: max 8, hp 5, base 10:00:00 and now 10:00:40 give 2 hearts, hp 7 and base
            // 10:00:30, keeping the 10 s already spent toward the next heart.
            baseTime = hp >= max ? now : baseTime.AddSeconds(gained * HP_RECOVERY_SECONDS);
        }
        string baseStr = DateTimeServer.GetDateTimeToStr(baseTime);
        // Saves only when hearts or base time changed.
        if (gained > 0 || baseStr != stored)
        {
            SaveData.SetInt("gm_hp", hp);
            SaveData.SetString("gm_hp_time", baseStr);
            SaveData.Save();
        }
        return hp;
    }

    public int GetHP()
    {
        DateTime baseTime;
        return RecoverHP(out baseTime);
    }

    /// <summary>
    /// Brings the saved hearts and base time up to date; the result is discarded.
    /// </summary>
    public void EnterHPRecoveryRemaining() { GetHP(); }

    public int GetHPRecoveryRemaining()
    {
        DateTime baseTime;
        if (RecoverHP(out baseTime) >= GetPlayerMaxHP()) return 0;
        // Example: base 10:00:30 and now 10:00:40 give 5 s left; 0 when full.
        return HP_RECOVERY_SECONDS - (int)(DateTimeServer.GetNowTime() - baseTime).TotalSeconds;
    }

    public void MinusHP(int n)
    {
        int hp = GetHP();
        SaveData.SetInt("gm_hp", Math.Max(0, hp - n));
        // If hearts were full before spending, recovery starts from now.
        if (hp >= GetPlayerMaxHP()) SaveData.SetString("gm_hp_time", DateTimeServer.GetNowTimeStr());
        SaveData.Save();
    }

    public void SetHPFullRecovery()
    {
        SaveData.SetInt("gm_hp", GetPlayerMaxHP());
        SaveData.SetString("gm_hp_time", DateTimeServer.GetNowTimeStr());
        SaveData.Save();
    }

    // ### coins, items, keys ###
    public long GetCoinCount() { return SaveData.GetInt("gm_coin", 0); }
    /// <summary>
    /// Negative totals are stored as 0, so spending 15 of 10 coins leaves 0.
    /// </summary>
    public void SetCoinCount(int n) { SetFlag("gm_coin", Math.Max(0, n)); }
    /// <summary>
    /// Coins are saved as an int, so additions stop at int.MaxValue.
    /// </summary>
    public void AddCoinCount(int n) { SetCoinCount((int)Math.Min(int.MaxValue, GetCoinCount() + n)); }
    public void MinusCoinCount(int n) { SetCoinCount((int)(GetCoinCount() - n)); }
    public int GetItemCount(int id) { return Flag("gm_item_" + id); }
    public void AddItemCount(int id, int n) { SetFlag("gm_item_" + id, GetItemCount(id) + n); }
    public void MinusItemCount(int id, int n) { SetFlag("gm_item_" + id, Math.Max(0, GetItemCount(id) - n)); }
    public int GetKeyItemCount(int k) { return Flag("gm_key_" + k); }
    public void AddKeyItemCount(int k, int n) { SetFlag("gm_key_" + k, GetKeyItemCount(k) + n); }
    public void MinusKeyItemCount(int k, int n) { SetFlag("gm_key_" + k, Math.Max(0, GetKeyItemCount(k) - n)); }
    /// <summary>
    /// Characters share keys in pairs: 1 and 2 give key 0, 7 and 8 give key 3.
    /// </summary>
    public int GetKeyItemID(int c) { return (c - 1) / 2; }
    /// <summary>
    /// An id outside the table gives an empty name.
    /// </summary>
    public string GetKeyItemName(int k) { return k >= 0 && k < KEY_NAMES.Length ? KEY_NAMES[k] : string.Empty; }

    // ### points (game server) ###
    static bool PointLoaded(string key)
    {
        // Points count as loaded only once CallerelManager has loaded them and holds this key.
        return CallerelManager.Instance._isPointLoad && CallerelManager._points != null && CallerelManager._points.ContainsKey(key);
    }

    public int GetPointCount(string key)
    {
        if (!PointLoaded(key)) return 0;
        // Paid and free balances are each floored at 0 before they are added; unloaded points read
        // as 0.
        return Math.Max(0, CallerelManager.Instance.GetPaidPoint(key)) + Math.Max(0, CallerelManager.Instance.GetFreePoint(key));
    }

    /// <summary>
    /// The request key is the current time plus 8 hex digits of a new GUID, so two requests in the
    /// same second still differ.
    /// </summary>
    static string PointDateKey() { return DateTimeServer.GetNowTimeStr() + "_" + Guid.NewGuid().ToString("N").Substring(0, 8); }

    public void AddFreePointCount(int n, string key, int reason, int giftId = 0, System.Action cb = null)
    {
        // The optional callback is wrapped so a null cb is never invoked.
        CallerelManager.Instance.AddPoint(() => { if (cb != null) cb(); }, false, key, 0, string.Empty,
            PointDateKey(), string.Empty, 0f, string.Empty, n, reason, giftId);
    }

    // Free points are spent first, the rest from paid points.
    public void MinusPointCount(int n, string key, int reason = 1, System.Action cb = null)
    {
        CallerelManager callerel = CallerelManager.Instance;
        // Example: spending 50 with 30 free sends 30 free and 20 paid; with 80 free it sends 50
        // free and 0 paid. With points unloaded, all 50 go as paid.
        int free = PointLoaded(key) ? Mathf.Clamp(callerel.GetFreePoint(key), 0, n) : 0;
        callerel.UsePoint(() => { if (cb != null) cb(); }, false, key, n - free, reason, PointDateKey(), free);
    }

    // ### local gifts ###
    static JSONNode LoadGifts()
    {
        JSONNode gifts = JSON.Parse(SaveData.GetString("gm_local_gifts", string.Empty));
        // A missing or non-array save reads as an empty list.
        return gifts == null || gifts.AsArray == null ? new JSONArray() : gifts;
    }

    static JSONNode FindGift(string primaryKey)
    {
        foreach (JSONNode gift in LoadGifts())
        {
            // The first gift with this key wins.
            if ((string)gift["primaryKey"] == primaryKey) return gift;
        }
        return null;
    }

    public void AddLocalGift(string pointKey, int giftItemId, int count, string primaryKey, int reason, string title)
    {
        JSONNode gifts = LoadGifts();
        string key = primaryKey;
        // Keys are made unique with a suffix: if "k" exists the gift gets "k_2", then "k_3".
        for (int n = 2; FindGift(key) != null; n++) key = primaryKey + "_" + n;
        JSONObject gift = new JSONObject();
        gift["primaryKey"] = key;
        // pointID is 1 or 2 for the two point keys and 0 for an item gift.
        gift["pointID"] = pointKey == CallerelManager.POINT_KEY_1 ? 1 : (pointKey == CallerelManager.POINT_KEY_2 ? 2 : 0);
        gift["giftItemID"] = giftItemId;
        gift["count"] = count;
        gift["reason"] = reason;
        gift["title"] = title;
        gifts.Add(gift);
        SaveData.SetString("gm_local_gifts", gifts.ToString());
        SaveData.Save();
    }

    public void AddLocalGiftItem(int giftItemId, int count)
    {
        // Quest rewards are item gifts keyed by the current time with "_quest" appended.
        AddLocalGift(string.Empty, giftItemId, count, DateTimeServer.GetNowTimeStr() + "_quest", (int)CallerelManager.PointGiveReason.QUEST, "クエスト報酬");
    }

    static Dictionary<string, object> GiftDictionary(JSONNode gift)
    {
        return new Dictionary<string, object>
        {
            { "primaryKey", (string)gift["primaryKey"] },
            { "pointID", gift["pointID"].AsInt },
            { "giftItemID", gift["giftItemID"].AsInt },
            { "count", gift["count"].AsInt },
            { "reason", gift["reason"].AsInt },
            { "title", (string)gift["title"] },
        };
    }

    public List<Dictionary<string, object>> GetLocalGifts()
    {
        List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
        foreach (JSONNode gift in LoadGifts()) list.Add(GiftDictionary(gift));
        return list;
    }

    public Dictionary<string, object> GetLocalGift(string primaryKey)
    {
        JSONNode gift = FindGift(primaryKey);
        // An unknown key gives a dictionary with empty strings and zeros.
        return gift != null ? GiftDictionary(gift) : GiftDictionary(JSON.Parse("{\"primaryKey\":\"\",\"title\":\"\"}"));
    }

    public Sprite GetLocalGiftItemSprite(int pointID, int giftItemId, SpriteAtlas sa)
    {
        string name;
        if (pointID == 1) name = "image_item05";
        else if (pointID == 2) name = "image_ticket";
        else if (giftItemId >= (int)LocalGiftItemID.KeyItemGreen && giftItemId <= (int)LocalGiftItemID.KeyItemRed) name = "image_keyitem" + (giftItemId - 3);
        else if (giftItemId == (int)LocalGiftItemID.Coin) name = "image_item04";
        else if (giftItemId == (int)LocalGiftItemID.Fever) name = "image_item03";
        else name = string.Format("image_item{0:00}", giftItemId);
        // Without an atlas no sprite is returned.
        return sa != null ? sa.GetSprite(name) : null;
    }

    // Receives one gift: points through the game server (removed only once granted), items at once.
    // Posts ShowLocalGiftReceivedDialog, and GiftReceived when flag is set.
    public void ReceiveLocalGiftRequest(string primaryKey, bool flag)
    {
        ReceiveGift(primaryKey, flag, null);
    }

    void ReceiveGift(string primaryKey, bool flag, System.Action done)
    {
        JSONNode gift = FindGift(primaryKey);
        // An unknown key still calls done, so ReceiveNext moves on.
        if (gift == null)
        {
            if (done != null) done();
            return;
        }
        int pointID = gift["pointID"].AsInt, itemID = gift["giftItemID"].AsInt, count = gift["count"].AsInt;
        System.Action received = () =>
        {
            // The list is reloaded at grant time and filtered by key, so only this gift is
            // removed.
            JSONArray rest = new JSONArray();
            foreach (JSONNode other in LoadGifts())
            {
                if ((string)other["primaryKey"] != primaryKey) rest.Add(other);
            }
            SaveData.SetString("gm_local_gifts", rest.ToString());
            SaveData.Save();
            Hashtable data = new Hashtable { { "pointID", pointID }, { "giftItemID", itemID }, { "count", count } };
            NotificationCenter.DefaultCenter.PostNotification(this, "ShowLocalGiftReceivedDialog", data);
            if (flag) NotificationCenter.DefaultCenter.PostNotification(this, "GiftReceived");
            if (done != null) done();
        };
        if (pointID >= 1)
        {
            // While points are not loaded AddPoint drops the request without a word: say so and end the run here.
            if (!CallerelManager.Instance.CanPointRequest())
            {
                // Returning without done also ends a ReceiveAll run, and the overlay is closed
                // here.
                Instantiate(CommonDialogCreator.CreateDialog("CallerelConnectingError", 0), Common.GetActiveSceneCanvas().transform);
                CallerelConnectingFinished();
                return;
            }
            // The gift stays saved until the server's callback runs received.
            AddFreePointCount(count, pointID == 1 ? CallerelManager.POINT_KEY_1 : CallerelManager.POINT_KEY_2, gift["reason"].AsInt, 0, received);
            return;
        }
        // Items are granted at once. Example: the green key item adds to key 0. An id matched by
        // no branch is only removed.
        if (itemID == (int)LocalGiftItemID.HPRecovery || itemID == (int)LocalGiftItemID.HintGlass) AddItemCount(itemID, count);
        else if (itemID == (int)LocalGiftItemID.Coin) AddCoinCount(count);
        else if (itemID >= (int)LocalGiftItemID.KeyItemGreen && itemID <= (int)LocalGiftItemID.KeyItemRed) AddKeyItemCount(itemID - (int)LocalGiftItemID.KeyItemGreen, count);
        else if (itemID == (int)LocalGiftItemID.Fever) AddItemCount((int)ItemNo.Fever, count);
        received();
    }

    // Receives every gift, one server request at a time; closes the connecting overlay at the end.
    public void ReceiveAllLocalGiftRequest()
    {
        List<string> keys = new List<string>();
        // The keys are copied before the run, so removals during it do not change the order.
        foreach (JSONNode gift in LoadGifts()) keys.Add((string)gift["primaryKey"]);
        ReceiveNext(keys);
    }

    void ReceiveNext(List<string> keys)
    {
        if (keys.Count == 0)
        {
            CallerelConnectingFinished();
            return;
        }
        string key = keys[0];
        keys.RemoveAt(0);
        // The next gift starts only from the previous one's done, keeping one request at a time.
        ReceiveGift(key, true, () => ReceiveNext(keys));
    }

    // ### tutorials ###
    public int GetFinishedGroupTutorial() { return Flag("gm_tutorial_group"); }

    public void SetFinishedGroupTutorial(int step)
    {
        SetFlag("gm_tutorial_group", step);
        // Moving past END opens groups 2 to 4 and stamps their opening times.
        if (step > (int)GroupTutorialState.END)
        {
            for (int g = 2; g <= GROUP_COUNT; g++) SetIsGroupOpen(g, 1);
        }
    }

    public int GetSingleTutorial() { return Flag("gm_tutorial_single"); }
    public void SetSingleTutorial(int step) { SetFlag("gm_tutorial_single", step); }
    public bool IsPartTimeTutorialEnd() { return Flag("gm_pt_tutorial") == 1; }
    public void SetPartTimeTutorialEnd() { SetFlag("gm_pt_tutorial", 1); }
    public bool IsPartTimeGroupTutorialEnd() { return Flag("gm_pt_group_tutorial") == 1; }

    public void SetPartTimeGroupTutorialEnd()
    {
        SetFlag("gm_pt_group_tutorial", 1);
        // Finishing the part-time group tutorial moves the group tutorial from END to END + 1,
        // which opens the groups.
        if (GetFinishedGroupTutorial() == (int)GroupTutorialState.END) SetFinishedGroupTutorial((int)GroupTutorialState.END + 1);
    }

    // ### single talk ###
    public JSONNode GetCurrentSingleLime(int c) { return Current(false, c); }
    public int GetCurrentSingleLimeEnding(int c) { return Ending(false, c); }
    public void SetCurrentSingleLimeEnding(int c, int e) { SetEnding(false, c, e); }
    public int GetSingleLimeBlogkChoice(int c, int b) { return BlockValue(false, c, "choice", b); }
    public void SetSingleLimeBlogkChoice(int c, int b, int ch) { SetBlockChoice(false, c, b, ch); }
    public JSONNode GetSingleLimeBlockChoiceProgInfo(int c, int b, int ch, int p) { return ProgInfo(false, c, b, ch, p); }
    public JSONNode GetPrevSingleLimeBlockChoiceProgInfo(int c, int b, int ch, int p) { return ProgInfo(false, c, b, ch, p >= 1 ? p - 1 : -1); }
    public void SetSingleLimeBlockChoiceProgPostedTime(int c, int b, int ch, int p) { SetPosted(false, c, b, ch, p); }
    public void SetSingleLimeBlockChoiceProgAlreadyRead(int c, int b, int ch, int p) { SetRead(false, c, b, ch, p); }
    public void ResetSingleLimeBlockChoiceProgAlreadyRead(int c, int b, int ch, int p) { ResetRead(false, c, b, ch, p); }
    public void SetSingleLimeNextBlock(int c) { NextBlock(false, c); }
    public int GetSingleLimeBlockLatency(int c, int b) { return Latency(false, c, b); }
    public void SetSingleLimeBlockLatency(int c, int b, int sec) { SetBlockValue(false, c, "latency", b, sec); }
    public int GetSingleLimeImmediatelyMessagePoint(int c) { return Immediately(false, c); }
    public void AddSingleLimeImmediatelyMessagePoint(int c, int n) { SetImmediately(false, c, Immediately(false, c) + n); }
    public void SetSingleLimeImmediatelyMessagePoint(int c, int v) { SetImmediately(false, c, v); }
    public void SetSingleLimeBlockFav(int c, int b, int code) { SetBlockValue(false, c, "fav", b, code); }

    int PartOfBlock(int c, int b)
    {
        int part = 1;
        // Parts start at the blocks of hurdles 1 and up. Example: hurdles at blocks 0, 5 and 10
        // put blocks 0–4 in part 1, 5–9 in part 2 and 10 onward in part 3.
        for (int h = 1; h < HurdleCount(c); h++)
        {
            if (b >= HurdleBlock(c, h)) part = h + 1;
        }
        return part;
    }

    // Favour of a LIME part, 0..100: the points of its answered blocks (bad -5, good +3,
    // excellent +6) as a share of all-excellent answers.
    int PartFav(int c, int part)
    {
        JSONNode lime = LoadLime(false, c);
        int sum = 0, n = 0;
        for (int b = 0; b <= MaxBlock(false, c); b++)
        {
            JSONNode fav = lime["fav"][b.ToString()];
            // Only blocks of this part that have both a favour code and a choice count.
            if (fav == null || lime["choice"][b.ToString()].AsInt == 0 || PartOfBlock(c, b) != part) continue;
            n++;
            // Favour code 0 counts as bad, 1 as good and any other value as excellent.
            sum += fav.AsInt == 0 ? (int)SingleLimeFav.Bad : (fav.AsInt == 1 ? (int)SingleLimeFav.Good : (int)SingleLimeFav.Excelent);
        }
        // Integer division truncates. With the points above, one excellent and one good answer
        // give 9 × 100 / 12 = 75, and a negative total clamps to 0.
        return n == 0 ? 0 : Mathf.Clamp(sum * 100 / ((int)SingleLimeFav.Excelent * n), 0, 100);
    }

    int CurrentPart(int c)
    {
        int b = Current(false, c)["intBlockNo"].AsInt;
        // Past the end, the last part (at least 1) is used; otherwise the part of the current
        // block.
        return b > MaxBlock(false, c) ? Math.Max(1, HurdleCount(c)) : PartOfBlock(c, Math.Min(b, MaxBlock(false, c)));
    }

    public int GetSingleLimeCurrentFav(int c) { return PartFav(c, CurrentPart(c)); }

    public JSONNode GetCurrentSingleTalkAndEventPartNo(int c)
    {
        JSONObject info = new JSONObject();
        int talk = CurrentPart(c);
        info["Talk"] = talk;
        // Event parts go no higher than 2.
        info["Event"] = Math.Min(talk, 2);
        // Fav1 to Fav3 are always filled, and a part with no answered blocks reads as 0.
        for (int part = 1; part <= 3; part++) info["Fav" + part] = PartFav(c, part);
        return info;
    }

    public int GetSingleTalkCapClearCondition(int c, int hurdleNo)
    {
        if (hurdleNo <= 0) return 0;
        // Hurdle numbers 3 and above all use the third cap.
        if (hurdleNo == 1) return Const.TALK_SINGLE_HAPPY_CONDITION_HURDLE_1;
        return hurdleNo == 2 ? Const.TALK_SINGLE_HAPPY_CONDITION_HURDLE_2 : Const.TALK_SINGLE_HAPPY_CONDITION_HURDLE_3;
    }

    // Hurdle h (h ≥ 1) opens once part h reached its cap; the last part's cap decides the happy end.
    public bool IsClearSingleTalkCondition(int c, int hurdleNo)
    {
        return hurdleNo <= 0 || PartFav(c, hurdleNo) >= GetSingleTalkCapClearCondition(c, hurdleNo);
    }

    /// <summary>
    /// Part n counts as played once hurdle n − 1 is open, so part 1 depends on hurdle 0.
    /// </summary>
    public bool IsSingleTalkPlayed(int c, int part) { return IsSingleCharacterHurdleOpen(c, part - 1); }

    public bool IsSingleLimeFinish(int c)
    {
        // A talk is finished only with an ending of 2 or more and the cursor past the last block.
        return Ending(false, c) >= 2 && Current(false, c)["intBlockNo"].AsInt > MaxBlock(false, c);
    }

    public bool ShowedSingleEndEvent(int c) { return Flag("gm_single_endevent_" + c) == 1; }
    public void SetShowedSingleEndEvent(int c, int v) { SetFlag("gm_single_endevent_" + c, v); }
    public bool IsSingleCharacterOpen(int c) { return Flag("gm_single_open_" + c) == 1; }

    public void SetIsSingleCharacterOpen(int c, int v)
    {
        // The open animation id is set only the first time a character opens.
        if (v == 1 && !IsSingleCharacterOpen(c)) _singleCharacterOpenAnimation = c;
        SetFlag("gm_single_open_" + c, v);
    }

    public bool IsSingleCharacterHurdleOpen(int c, int h) { return Flag("gm_hurdle_" + c + "_" + h) == 1; }
    public void SetIsSingleCharacterHurdleOpen(int c, int h, int v) { SetFlag("gm_hurdle_" + c + "_" + h, v); }
    public bool IsSingleCharacterEventRead(int c, int h) { return Flag("gm_event_" + c + "_" + h) == 1; }
    public void SetIsSingleCharacterEventRead(int c, int h, int v) { SetFlag("gm_event_" + c + "_" + h, v); }
    public bool IsSingleCharacterHintOpen(int c, int b) { return Flag("gm_hint_s" + c + "_" + b) == 1; }
    public void SetIsSingleCharacterHintOpen(int c, int b, int v) { SetFlag("gm_hint_s" + c + "_" + b, v); }
    public bool IsSingleCharacterEndingRoot(int c, int e) { return Flag("gm_single_root_" + c + "_" + e) == 1; }
    public bool IsSingleBadEndComp(int c) { return AllBadEnds("Single", false, c); }

    // Rewinds to the start of LIME part talkNo (1-based); later parts must be paid again.
    public bool ResetSingleTalk(int c, int talkNo)
    {
        // Part talkNo begins at the block of hurdle talkNo − 1. A part not yet reached, or a
        // missing hurdle, returns false and changes nothing.
        int b = HurdleBlock(c, talkNo - 1);
        if (b < 0 || Current(false, c)["intBlockNo"].AsInt < b) return false;
        RewindSingle(c, talkNo, b);
        return true;
    }

    void RewindSingle(int c, int talkNo, int b)
    {
        Rewind(false, c, b);
        // Hurdles from talkNo on are closed. Example: talkNo 2 of three hurdles closes hurdle 2
        // and keeps hurdle 1, so part 2 stays playable.
        for (int h = talkNo; h < HurdleCount(c); h++) SetIsSingleCharacterHurdleOpen(c, h, 0);
        SetShowedSingleEndEvent(c, 0);
        _endEventOpened.Remove("s" + c);
        _isTapProgress = false;
    }

    public bool DebugModeHappySingleTalk(int c, int talkNo)
    {
        int b = HurdleBlock(c, talkNo - 1);
        if (b < 0) return false;
        RewindSingle(c, talkNo, b);
        // Hurdles below talkNo are opened and their events marked read.
        for (int h = 0; h < talkNo; h++)
        {
            SetIsSingleCharacterHurdleOpen(c, h, 1);
            SetIsSingleCharacterEventRead(c, h, 1);
        }
        JSONNode lime = LoadLime(false, c);
        // Every earlier block is given choice 1 and favour code 2, which counts as excellent in
        // PartFav.
        for (int i = 0; i < b; i++)
        {
            lime["choice"][i.ToString()] = 1;
            lime["fav"][i.ToString()] = 2;
        }
        SaveLime(false, c, lime);
        return true;
    }

    public int GetNanishiHairColorChoice(int type)
    {
        if (type != 0) return type;
        // Type 0 reads character 5's choice in its second-to-last block. A choice outside 1 to 3
        // gives 3.
        int choice = GetSingleLimeBlogkChoice(5, MaxBlock(false, 5) - 1);
        return choice >= 1 && choice <= 3 ? choice : 3;
    }

    public bool IsReadNanishiHairColorScenario(int type)
    {
        // Type 1 checks scenario 6, type 2 scenario 7 and any other type scenario 8.
        return IsReadScenario("chara05", type == 1 ? 6 : (type == 2 ? 7 : 8));
    }

    // ### group talk ###
    public JSONNode GetCurrentGroupLime(int g) { return Current(true, g); }
    public int GetCurrentGroupLimeEnding(int g) { return Ending(true, g); }
    public void SetCurrentGroupLimeEnding(int g, int e) { SetEnding(true, g, e); }

    int GroupEnding(int g)
    {
        int favLeft = GetGroupLimeCurrentFavLeft(g);
        // favLeft 80 or more picks the left root, 20 or less the right root. Example: 50 picks the
        // middle root.
        return favLeft >= 80 ? (int)GroupLimeEnding.LeftRoot : (favLeft <= 20 ? (int)GroupLimeEnding.RightRoot : (int)GroupLimeEnding.MiddleRoot);
    }

    public int GetGroupLimeBlogkChoice(int g, int b) { return BlockValue(true, g, "choice", b); }
    public void SetGroupLimeBlogkChoice(int g, int b, int ch) { SetBlockChoice(true, g, b, ch); }
    public JSONNode GetGroupLimeBlockChoiceProgInfo(int g, int b, int ch, int p) { return ProgInfo(true, g, b, ch, p); }
    public void SetGroupLimeBlockChoiceProgPostedTime(int g, int b, int ch, int p) { SetPosted(true, g, b, ch, p); }
    public void SetGroupLimeBlockChoiceProgAlreadyRead(int g, int b, int ch, int p) { SetRead(true, g, b, ch, p); }
    public void ResetGroupLimeBlockChoiceProgAlreadyRead(int g, int b, int ch, int p) { ResetRead(true, g, b, ch, p); }
    public void SetGroupLimeNextBlock(int g) { NextBlock(true, g); }
    public int GetGroupLimeBlockLatency(int g, int b) { return Latency(true, g, b); }
    public void SetGroupLimeBlockLatency(int g, int b, int sec) { SetBlockValue(true, g, "latency", b, sec); }
    public int GetGroupLimeImmediatelyMessagePoint(int g) { return Immediately(true, g); }
    public void AddGroupLimeImmediatelyMessagePoint(int g, int n) { SetImmediately(true, g, Immediately(true, g) + n); }
    public void SetGroupLimeImmediatelyMessagePoint(int g, int v) { SetImmediately(true, g, v); }
    public int GetGroupLimeCurrentFavLeft(int g) { return LoadLime(true, g)["favLeft"].AsInt; }
    /// <summary>
    /// Stored clamped to 0..100.
    /// </summary>
    public void SetGroupLimeCurrentFavLeft(int g, int v) { SetLimeValue(true, g, "favLeft", Mathf.Clamp(v, 0, 100)); }

    public bool IsGroupLimeFinish(int g)
    {
        return Ending(true, g) >= 2 && Current(true, g)["intBlockNo"].AsInt > MaxBlock(true, g);
    }

    public bool ShowedGroupNakabiEvent(int g) { return Flag("gm_group_nakabi_" + g) == 1; }
    public void SetShowedGroupNakabiEvent(int g, int v) { SetFlag("gm_group_nakabi_" + g, v); }
    public bool IsGroupOpen(int g) { return Flag("gm_group_open_" + g) == 1; }

    public void SetIsGroupOpen(int g, int v)
    {
        // Opening an open group again keeps its first opening time.
        if (v == 1 && IsGroupOpen(g)) return;
        // The opening time is saved together with the flag by SetFlag on the next line.
        if (v == 1) SaveData.SetString("gm_group_opentime_" + g, DateTimeServer.GetNowTimeStr());
        SetFlag("gm_group_open_" + g, v);
    }

    // The first wait (block 0 latency, counted from the group's opening) has passed.
    public bool hasPassedFirstTimeGroup(int g)
    {
        if (!IsGroupOpen(g)) return false;
        JSONNode cur = Current(true, g);
        // Any progress in the talk means the first wait is over.
        if (cur["intBlockNo"].AsInt > 0 || cur["intChoiceNo"].AsInt > 0 || cur["intProgress"].AsInt > 0) return true;
        DateTime opened = DateTimeServer.GetDateTime(SaveData.GetString("gm_group_opentime_" + g, string.Empty));
        return Common.LatencyHassPassed(Latency(true, g, 0), opened);
    }

    public bool IsGroupHintOpen(int g, int b) { return Flag("gm_hint_g" + g + "_" + b) == 1; }
    public void SetIsGroupHintOpen(int g, int b) { SetFlag("gm_hint_g" + g + "_" + b, 1); }

    public void ResetGroupLime(int g)
    {
        Rewind(true, g, 0);
        // Rewind keeps favLeft, so it is set back to the starting 50 here.
        SetLimeValue(true, g, "favLeft", 50);
        SetShowedGroupNakabiEvent(g, 0);
        _endEventOpened.Remove("g" + g);
        _isTapProgress = false;
    }

    public bool IsGroupEndingRoot(int g, int e) { return Flag("gm_group_root_" + g + "_" + e) == 1; }
    public bool IsGroupBadEndComp(int g) { return AllBadEnds("Group", true, g); }

    public bool IsGroupBadEndComp(int g, int c1, int c2)
    {
        return IsGroupBadEndComp(g) && IsSingleBadEndComp(c1) && IsSingleBadEndComp(c2);
    }

    // ### bad ends, scenarios, album, gacha ###
    public bool IsBadEnd(string type, int id, int b) { return Flag("gm_badend_" + type + "_" + id + "_" + b) == 1; }
    public void SetIsBadEnd(string type, int id, int b) { SetFlag("gm_badend_" + type + "_" + id + "_" + b, 1); }
    public bool IsReadScenario(string key, int no) { return Flag("gm_scn_" + key + "_" + no) == 1; }
    public void SetIsReadScenario(string key, int no, int v) { SetFlag("gm_scn_" + key + "_" + no, v); }
    public bool IsOpenStill(int no) { return Flag("gm_still_" + no) == 1; }
    public void SetIsOpenStill(int no, int v) { SetFlag("gm_still_" + no, v); }

    static JSONNode OwnedGacha()
    {
        // All ownership lives in one object: ticket prizes as "t{id}", dia prizes as
        // "d{type}_{id}". A missing or non-object save reads as empty.
        JSONNode owned = JSON.Parse(SaveData.GetString("gm_gacha", string.Empty));
        return owned == null || owned.AsObject == null ? new JSONObject() : owned;
    }

    static void SetOwnedGacha(string key, int v)
    {
        JSONNode owned = OwnedGacha();
        owned[key] = v;
        SaveData.SetString("gm_gacha", owned.ToString());
        SaveData.Save();
    }

    /// <summary>
    /// Owned means the stored count is at least v; a missing key reads as 0.
    /// </summary>
    public bool HaveGacha(int id, int v) { return OwnedGacha()["t" + id].AsInt >= v; }
    public void SetHaveGacha(int id, int v) { SetOwnedGacha("t" + id, v); }
    public bool HaveDiaGacha(int id, int v, string type) { return OwnedGacha()["d" + type + "_" + id].AsInt >= v; }
    public void SetHaveDiaGacha(int id, int v, string type) { SetOwnedGacha("d" + type + "_" + id, v); }

    // An owned scenario prize (ticket prize, or dia prize of type Scenario) is still unread.
    public bool IsShowAlbumStoryBatch()
    {
        JSONNode owned = OwnedGacha();
        foreach (string key in owned.Keys)
        {
            bool ticket = key.StartsWith("t");
            if (owned[key].AsInt < 1 || !(ticket || key.StartsWith("dScenario_"))) continue;
            // The id follows "t" (1 character) or "dScenario_" (10 characters), and its scenario
            // number is id − 1. Example: "t3" checks scenario 2 of "gacha01".
            if (!IsReadScenario("gacha01", int.Parse(key.Substring(ticket ? 1 : 10)) - 1)) return true;
        }
        return false;
    }

    public bool CanPlay7DaysFreeGacha()
    {
        int day = GetDaySinceFirstLogin();
        // Playable on days 1 to 7 after the first login, once per server day.
        return day >= 1 && day <= 7 && SaveData.GetString("gm_free_gacha_day", string.Empty) != Today();
    }

    public void SetPlay7DaysFreeGacha()
    {
        SaveData.SetString("gm_free_gacha_day", Today());
        SaveData.Save();
    }

    // ### login, counters, quests, notices ###
    public int GetDaySinceFirstLogin() { return Math.Max(0, DaysSince("first_login_day")); }

    public void SetFirstLogin()
    {
        // The first login day is written only once.
        if (!string.IsNullOrEmpty(SaveData.GetString("first_login_day", string.Empty))) return;
        SaveData.SetString("first_login_day", Today());
        SaveData.Save();
    }

    public int GetDaySinceLastLogin()
    {
        int days = DaysSince("gm_login_bonus_day");
        // A bonus never claimed counts as 9999 days ago, so it is available.
        return days < 0 ? 9999 : days;
    }

    public bool CanGetContinuousLoginBonus() { return GetDaySinceLastLogin() >= 1; }

    // Day of the 1..7 streak; a missed day breaks it.
    public int GetContinuousLoginCount() { return GetDaySinceLastLogin() >= 2 ? 0 : Flag("gm_login_count"); }
    /// <summary>
    /// A count of 0 is also returned whenever two or more days have passed since the last bonus.
    /// </summary>
    public void SetContinuousLoginCount(int n) { SetFlag("gm_login_count", n); }

    public void SetLastContinuousLoginBonus()
    {
        SaveData.SetString("gm_login_bonus_day", Today());
        SaveData.Save();
    }

    public void AddAppLaunchCount() { SetFlag("gm_app_launch", Flag("gm_app_launch") + 1); }
    public void AddPostCount() { SetFlag("gm_post_count", Flag("gm_post_count") + 1); }

    public JSONNode GetQuest(int id)
    {
        // A linear search by ID; an unknown id gives an empty object.
        foreach (JSONNode quest in questInfos)
        {
            if (quest["ID"].AsInt == id) return quest;
        }
        return new JSONObject();
    }

    public int GetQuestState(int id) { return Flag("gm_quest_" + id); }
    public void SetQuestState(int id, int s) { SetFlag("gm_quest_" + id, s); }

    int QuestProgress(string type)
    {
        int n = 0;
        switch (type)
        {
            case "Launch": return Flag("gm_app_launch");
            case "Post": return Flag("gm_post_count");
            case "PartTimeLv": return GetPartTimeLv();
            case "SingleOpen":
                for (int c = 1; c <= CHARACTER_COUNT; c++) if (IsSingleCharacterOpen(c)) n++;
                return n;
            case "SingleEnd":
                // Single talks count with ending 2 or 3, and group talks with ending 2, 3 or 4.
                for (int c = 1; c <= CHARACTER_COUNT; c++) if (IsSingleCharacterEndingRoot(c, 2) || IsSingleCharacterEndingRoot(c, 3)) n++;
                return n;
            case "GroupEnd":
                for (int g = 1; g <= GROUP_COUNT; g++) if (IsGroupEndingRoot(g, 2) || IsGroupEndingRoot(g, 3) || IsGroupEndingRoot(g, 4)) n++;
                return n;
        }
        // An unknown quest type counts as 0.
        return 0;
    }

    // Open quests whose goal (Type reaching Count) is met become cleared (1).
    public void QuestClearCheck()
    {
        bool notReceived = false;
        foreach (JSONNode quest in questInfos)
        {
            int id = quest["ID"].AsInt;
            // Only state 0 moves to 1, and other states are left alone.
            if (GetQuestState(id) == 0 && QuestProgress((string)quest["Type"]) >= quest["Count"].AsInt) SetQuestState(id, 1);
            if (GetQuestState(id) == 1) notReceived = true;
        }
        // True while any quest is cleared but its reward not yet received.
        notReceivedQuestReward = notReceived;
    }

    public int GetQuestNotReceivedCount()
    {
        int n = 0;
        foreach (JSONNode quest in questInfos)
        {
            if (GetQuestState(quest["ID"].AsInt) == 1) n++;
        }
        return n;
    }

    public bool IsNewNotice()
    {
        string latest = CallerelManager.Instance._noticeLatestDatetime;
        // A notice is new when a latest time is known and differs from the one last marked read.
        return !string.IsNullOrEmpty(latest) && latest != SaveData.GetString("gm_notice_read", string.Empty);
    }

    public void SetReadNotice()
    {
        SaveData.SetString("gm_notice_read", CallerelManager.Instance._noticeLatestDatetime ?? string.Empty);
        SaveData.Save();
    }

    // ### local notifications ###
    public bool IsLocalNotificationEnable() { return SaveData.GetInt("gm_notification", 1) == 1; }

    public void SetIsLocalNotificationEnable(bool flag)
    {
        SetFlag("gm_notification", flag ? 1 : 0);
        // Turning notifications off also clears the ones already scheduled.
        if (!flag) LocalNotification.ClearNotifications();
    }

    public void SetSingleLimeLocalNotification(int c) { ScheduleTalkNotification(false, c); }
    public void SetGroupLimeLocalNotification(int g) { ScheduleTalkNotification(true, g); }

    // Schedules "new message" at the end of the talk's current reply wait (id 200+c / 300+g).
    void ScheduleTalkNotification(bool g, int id)
    {
        // Example: single talk 3 uses id 203 and group 2 uses id 302.
        int notificationId = (g ? 300 : 200) + id;
        // The old notification is cancelled first, so each call replaces it or leaves none.
        LocalNotification.CancelNotification(notificationId);
        if (!IsLocalNotificationEnable() || !(g ? IsGroupOpen(id) : IsSingleCharacterOpen(id))) return;
        JSONNode cur = Current(g, id);
        int b = cur["intBlockNo"].AsInt, ch = cur["intChoiceNo"].AsInt;
        int wait = 0;
        // A branch with only its first line posted and no ending waits for its reply. A group
        // still on block 0, with no choice and within its first wait, is timed from its opening
        // instead.
        if (Ending(g, id) == 0 && ch >= 1 && cur["intProgress"].AsInt == 1) wait = RemainingWait(g, id, b, ch);
        else if (g && b == 0 && ch == 0 && !hasPassedFirstTimeGroup(id))
        {
            DateTime opened = DateTimeServer.GetDateTime(SaveData.GetString("gm_group_opentime_" + id, string.Empty));
            wait = Latency(true, id, 0) - (int)(DateTimeServer.GetNowTime() - opened).TotalSeconds;
        }
        // Nothing is scheduled unless a wait is still running.
        if (wait <= 0) return;
        string name = (string)(g ? GetGroup(id) : GetCharacter(id))["Name"];
        // The delay is passed in milliseconds.
        LocalNotification.SendNotification(notificationId, wait * 1000L, string.Empty, Const.HOME_NEW_MESSAGE + "：" + name,
            new Color32(0, 0, 0, 255), true, true, true, "notify_icon_small");
    }

    // A reminder one day after the app is closed (id 400).
    public void SetRegularlyLocalNotification()
    {
        LocalNotification.CancelNotification(400);
        if (!IsLocalNotificationEnable()) return;
        // 24 × 3600 × 1000 = 86,400,000 ms.
        LocalNotification.SendNotification(400, 24L * 3600 * 1000, string.Empty, "Messages may be waiting for you.",
            new Color32(0, 0, 0, 255), true, true, true, "notify_icon_small");
    }

    // ### part-time ###
    public int GetPartTimeLv() { return SaveData.GetInt("gm_pt_lv", 1); }
    /// <summary>
    /// The level is stored clamped to 1..Const.MAX_LV; it reads as 1 when never saved.
    /// </summary>
    public void SetPartTimeLv(int lv) { SetFlag("gm_pt_lv", Mathf.Clamp(lv, 1, Const.MAX_LV)); }
    public int GetPartTimeExp() { return Flag("gm_pt_exp"); }
    public void SetPartTimeExp(int exp) { SetFlag("gm_pt_exp", exp); }

    public void SetPartTimeCloseTime()
    {
        SaveData.SetString("gm_pt_close", DateTimeServer.GetNowTimeStr());
        SaveData.Save();
    }

    public int GetPartTimeElapsedTime() { return SecondsSince("gm_pt_close"); }
    public int GetMobCount() { return Flag("gm_pt_mob"); }
    public void SetMobCount(int n) { SetFlag("gm_pt_mob", n); }

    public float GetAddKareRemainingTime()
    {
        float t;
        // Stored with "R" in the invariant culture so the float reads back exactly. A value that
        // fails to parse gives 0.
        return float.TryParse(SaveData.GetString("gm_pt_kare", "0"), NumberStyles.Float, CultureInfo.InvariantCulture, out t) ? t : 0f;
    }

    public void SetAddKareRemainigTime(float t)
    {
        SaveData.SetString("gm_pt_kare", t.ToString("R", CultureInfo.InvariantCulture));
        SaveData.Save();
    }

    public int GetKeyStamp(int k) { return Flag("gm_stamp_" + k); }
    public void SetKeyStamp(int k, int n) { SetFlag("gm_stamp_" + k, n); }

    // At MAX_STAMP stamps: stamps reset, one key is added and ShowKeyGetDialog is posted.
    public bool AddKeyStamp(int k, int n)
    {
        int stamps = GetKeyStamp(k) + n;
        // Stamps past MAX_STAMP are not carried over, so one call adds at most one key.
        if (stamps < Const.MAX_STAMP)
        {
            SetKeyStamp(k, stamps);
            return false;
        }
        SetKeyStamp(k, 0);
        AddKeyItemCount(k, 1);
        NotificationCenter.DefaultCenter.PostNotification(this, "ShowKeyGetDialog", new Hashtable { { "groupId", k } });
        return true;
    }

    public bool GetBadgeDiaryLvTalk(int i) { return Flag("gm_pt_badge_" + i) == 1; }
    public void SetBadgeDiaryLvTalk(int i, bool v) { SetFlag("gm_pt_badge_" + i, v ? 1 : 0); }
    public bool GetAnLockDiaryLvTalk(int i) { return Flag("gm_pt_lvtalk_" + i) == 1; }
    public void SetAnLockDiaryLvTalk(int i) { SetFlag("gm_pt_lvtalk_" + i, 1); }
    public bool GetAnLockDiaryGroupTalk(int i) { return Flag("gm_pt_grouptalk_" + i) == 1; }
    public void SetAnLockDiaryGroupTalk(int i) { SetFlag("gm_pt_grouptalk_" + i, 1); }

    // One free fever at a time, refilled at the hours of Const.TIME_CYCLE (3 a day).
    static bool IsFreeFeverReady()
    {
        string next = SaveData.GetString("gm_fever_next", string.Empty);
        // A free fever with no saved refill time is ready.
        return string.IsNullOrEmpty(next) || DateTimeServer.GetNowTime() >= DateTimeServer.GetDateTime(next);
    }

    public void SetNextFreeFeverTime()
    {
        DateTime now = DateTimeServer.GetNowTime();
        // The default is the first TIME_CYCLE hour of the next day. The loop takes the first
        // listed hour still ahead today, so with ascending hours after the last one, tomorrow's
        // first hour is used.
        DateTime next = now.Date.AddDays(1).AddHours(Const.TIME_CYCLE[0]);
        foreach (int hour in Const.TIME_CYCLE)
        {
            if (now.Date.AddHours(hour) > now)
            {
                next = now.Date.AddHours(hour);
                break;
            }
        }
        SaveData.SetString("gm_fever_next", DateTimeServer.GetDateTimeToStr(next));
        SaveData.Save();
        // Readiness is cleared at once instead of on the next Update.
        useOKFreeFever.Value = false;
    }
}
