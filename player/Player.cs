// The start: does what the Unity player would do (the scene table, the frame loop in real time) and reads
// the player's commands from standard input: show, tap NAME, type NAME TEXT, slide NAME VALUE, key escape,
// wait SECONDS, quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    /// <summary>Each scene that the code loads, with the classes on its root "GameObject".</summary>
    public static readonly Dictionary<string, Type[]> SceneTable = new Dictionary<string, Type[]>
    {
        ["TitleScene"] = new[] { typeof(TitleScene), typeof(TitleEffect) },
        ["EmptyLoadingScene"] = new[] { typeof(EmptyLoadingScene) },
        ["LoadingScene"] = new[] { typeof(LoadingScene) },
        ["HomeScene"] = new[] { typeof(HomeScene) },
        ["TalkScene"] = new[] { typeof(TalkScene) },
        ["TalkListScene"] = new[] { typeof(TalkListScene) },
        ["ShopScene"] = new[] { typeof(Shop.ShopScene) },
        ["GachaScene"] = new[] { typeof(Gacha.GachaScene) },
        ["MyPageScene"] = new[] { typeof(MyPageScene) },
        ["QuestScene"] = new[] { typeof(QuestScene) },
        ["AlbumStoryScene"] = new[] { typeof(AlbumStoryScene) },
        ["AlbumStillScene"] = new[] { typeof(AlbumStillScene) },
        ["PartTimeScene"] = new[] { typeof(PartTimeScene) },
        ["DaiyaScene"] = new[] { typeof(DaiyaScene) },
        ["ItemScene"] = new[] { typeof(ItemScene) },
    };

    /// <summary>What a scene holds beyond placeholders, where the code needs it (counts of children, objects
    /// the scene keeps hidden until the code shows them); run after the roots are made, before they wake.</summary>
    public static readonly Dictionary<string, Action<GameObject>> SceneSetup = new Dictionary<string, Action<GameObject>>
    {
        ["TitleScene"] = root =>
        {
            // The retry button sits in the retry dialog, shown only when the points could not be loaded.
            Move(root.transform, root.transform.Find("RetryDialog"), "_btnRetry");
            root.transform.Find("RetryDialog").gameObject.SetActive(false);
        },
        ["MyPageScene"] = root =>
        {
            // The sounds dialog carries its class; it, the credits, the debug panel and the scene's own transfer and notice
            // dialogs (which the code never shows) stay hidden until the code shows them.
            var t = root.transform;
            t.Find("SoundsDialog").gameObject.AddComponent<SoundsDialog>();
            Move(t, t.Find("CreditDialog"), "TextCredit", "ButtonCreditClose");
            Move(t, t.Find("TestResetDialog"), t.Cast<Transform>().Select(c => c.name).Where(n => n.StartsWith("_btnTest") && n != "_btnTestReset").ToArray());
            foreach (var name in new[] { "SoundsDialog", "CreditDialog", "TestResetDialog", "InheritanceDialog", "NoticeDialog" })
                t.Find(name).gameObject.SetActive(false);
        },
        ["ShopScene"] = root =>
        {
            // A tab button and a page for each tab (TabContent registers them by tab in Awake), the connecting overlay,
            // and the dialog's parts inside its panel (the heart-max view hidden until a heart max purchase shows it).
            foreach (var tab in new[] { Shop.ShopTabState.Special, Shop.ShopTabState.Dia, Shop.ShopTabState.Other })
                foreach (var type in new[] { Shop.ShopObjectType.Button, Shop.ShopObjectType.Page })
                {
                    var content = root.transform.Find((type == Shop.ShopObjectType.Button ? "tab" : "page") + tab).gameObject.AddComponent<Shop.TabContent>();
                    SetField(content, "tabState", tab);
                    SetField(content, "objectType", type);
                }
            root.transform.Find("ShopConnectingEffect").gameObject.AddComponent<ShopConnectingEffect>();
            var dialog = root.transform.Find("_shopDialog");
            Move(dialog, dialog.Find("_recttransformDialog"), "_imgItemIcon", "_txtTitle", "_txtDescription", "_txtTop", "_txtMiddle", "_txtBottom",
                "recttransformHpLimitObjects", "_btnYes", "_btnNo", "_btnRightUp", "_imgPenpenYell", "_imgPenpenSad");
            Move(dialog, dialog.Find("_recttransformDialog/_btnYes"), "_txtYesButton");
            Move(dialog, dialog.Find("_recttransformDialog/_btnNo"), "_txtNoButton");
            Move(dialog, dialog.Find("_recttransformDialog/recttransformHpLimitObjects"), "_recttransformHPBase", "_txtHpLimitCount1", "_txtHpLimitCount2");
            dialog.Find("_recttransformDialog/recttransformHpLimitObjects").gameObject.SetActive(false);
        },
        ["HomeScene"] = root =>
        {
            var t = root.transform;
            // 24 heart slots (8, and 4 more per heart-max-up item), each with its lit heart; 10 skip hearts on each
            // character button and group balloon.
            for (int i = 1; i <= 24; i++) t.Find("imgHPBase/imgHP" + i + "/imgHP");
            for (int g = 1; g <= 4; g++)
                foreach (var row in new[] { "btnGroup" + g + "/imgBalloon", "btnChara" + (2 * g - 1), "btnChara" + 2 * g })
                    for (int i = 1; i <= 10; i++) t.Find((g <= 2 ? "_page1" : "_page2") + "/imgBg" + g + "/" + row + "/hearts/imgHeart" + i + "/imgHeartOn");
            for (int i = 1; i <= 10; i++) t.Find("_imgTutorialGray/btnTutorialGroup1/imgBalloon/hearts/imgHeart" + i + "/imgHeartOn");
            // The scene's dialogs and tutorial overlays, hidden until the code shows them.
            t.Find("HPRecoveryUseConfirmDialog").gameObject.AddComponent<HPRecoveryUseConfirmDialog>();
            t.Find("_HPRecoveryDiaUseConfirmDialog").gameObject.AddComponent<HPRecoveryDiaUseConfirmDialog>();
            t.Find("_TutorialGroupOpenDialog").gameObject.AddComponent<TutorialGroupOpenDialog>();
            t.Find("_TutorialFinishBonusDialog").gameObject.AddComponent<TutorialFinishBonusDialog>();
            t.Find("_HomeSingleTutorialDialog").gameObject.AddComponent<HomeSingleTutorialDialog>();
            var full = t.Find("HPRecoveryUseConfirmDialog/_txtAlert");
            full.GetComponent<Text>().text = "ハートは満タンです";
            full.gameObject.SetActive(false);
            for (int i = 1; i <= 4; i++)
                foreach (var row in new[] { "Power", "Gauge" }) t.Find("_HomeSingleTutorialDialog/rtDialog/" + row + "/img" + i).GetComponent<Image>();
            foreach (var name in new[] { "HPRecoveryUseConfirmDialog", "_HPRecoveryDiaUseConfirmDialog", "_btnMovieHPRecovery", "_TutorialGroupOpenDialog",
                "_TutorialFinishBonusDialog", "_HomeSingleTutorialDialog", "_imgTutorialGray", "_imgTutorialStartDash", "_imgPartTimeTutorialHand",
                "_imgOpen2Bg", "_imgOpen3Bg", "_imgOpen4Bg", "_particleTopLeft", "_particleTopRight", "_particleBottomLeft", "_particleBottomRight" })
                t.Find(name).gameObject.SetActive(false);
        },
        ["GachaScene"] = root =>
        {
            var t = root.transform;
            // The tab buttons are _tab/Dia and _tab/Ticket; the draw buttons sit in their tab's panel, the banner
            // texts in their banner; the confirm dialog's parts inside its _dialog, the button texts in their button.
            foreach (var (name, parent, rename) in new[] { ("_btnTabDia", "_tab", "Dia"), ("_btnTabTicket", "_tab", "Ticket"),
                ("_btnDiaGacha1", "_gacha/Dia", null), ("_btnDiaGacha5", "_gacha/Dia", null), ("_btnTicketGacha1", "_gacha/Ticket", null),
                ("_txtFreeBanner", "_objFreeBanner", null), ("_txtFreeGachaDay", "_objFreeProgress", null),
                ("_imgFreeGachaProgressBar", "_objFreeProgress", null), ("_transFreeGachaFrame", "_objFreeProgress", null) })
            {
                var c = t.Find(name);
                c.SetParent(t.Find(parent), false);
                c.name = rename ?? name;
            }
            var d = t.Find("confirmGachaDialog");
            var dialog = d.Find("_dialog");
            foreach (var c in d.Cast<Transform>().Where(c => c != dialog && c.name != "_imgBackground").ToArray()) c.SetParent(dialog, false);
            dialog.Find("_txtYes").SetParent(dialog.Find("_btnYes"), false);
            dialog.Find("_txtNo").SetParent(dialog.Find("_btnNo"), false);
            // Hidden until the code shows them: the dialog's optional parts, the dialog, the prize lists, the dia
            // panel (the ticket tab is the current one).
            foreach (var name in new[] { "_objFree", "_objFullVoice", "_objCountFrame", "_objLight" }) dialog.Find(name).gameObject.SetActive(false);
            foreach (var name in new[] { "confirmGachaDialog/_dialog", "confirmGachaDialog/_imgBackground", "diaGachaListDialog", "ticketGachaListDialog",
                "_gacha/Dia", "_objFreeBanner", "_objFreeProgress" })
                t.Find(name).gameObject.SetActive(false);
            t.Find("_tab/Ticket").GetComponent<Button>().interactable = false;
            // The draw's phone (as Load<SmartPhone> gives it): the ticket draw's tap button turns on when its intro has played.
            var phone = Resources.Load<Gacha.SmartPhone>("Prefabs/SmartPhone");
            if (prefabsSetUp.Add(phone.gameObject)) phone.transform.Find("_btnTap").GetComponent<Button>().interactable = false;
        },
        ["LoadingScene"] = root =>
        {
            // Five tip pages, and a page point for each; the "complete" note shows when there is nothing (left) to fetch.
            for (int i = 1; i <= 5; i++) { root.transform.Find("_tips/txtTip" + i); root.transform.Find("_pagePoints/imgPage" + i + "/imgCurrent"); }
            root.transform.Find("_txtComplete").gameObject.SetActive(false);
        },
        ["TalkScene"] = root =>
        {
            // The scene's dialogs carry their classes and start hidden, the chart holds its single and group
            // contents; the choice buttons sit in the keyboard panels, which open only with the keyboard.
            var t = root.transform;
            foreach (var (name, type) in new[] { ("_RedoingMovieDialog", typeof(RedoingMovieDialog)), ("_TalkHelpDialog", typeof(TalkHelpDialog)),
                ("HintUseConfirmDialog", typeof(HintUseConfirmDialog)), ("HintDiaUseConfirmDialog", typeof(HintDiaUseConfirmDialog)),
                ("_chartDialog", typeof(ChartDialog)), ("_TalkSingleTutorialDialog", typeof(TalkSingleTutorialDialog)) })
                t.Find(name).gameObject.AddComponent(type);
            var chart = t.Find("_chartDialog");
            foreach (var name in new[] { "SingleTalkPartResetDialog", "_btnDebugHappy1", "_btnDebugHappy2", "_btnDebugHappy3" }) chart.Find(name).gameObject.SetActive(false);
            // The chart's contents: each row is its own image (not the chart's), their read and retry buttons are the rows'.
            foreach (var (name, type, rows) in new[] { ("_scrollSingleKazui", typeof(ChartSingleContents), "Event1/Read1 Event2/Read2 Talk1/Retry1 Talk2/Retry2 Talk3/Retry3"),
                ("_scrollSingle", typeof(ChartSingleContents), "Event1/Read1 Event2/Read2 Talk1/Retry1 Talk2/Retry2 Talk3/Retry3"), ("_scrollGroup", typeof(ChartGroupContents), "Event1/Read1 Talk1/Retry1") })
            {
                var c = chart.Find(name);
                var contents = c.gameObject.AddComponent(type);
                foreach (var f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Where(f => f.FieldType == typeof(Image)))
                    f.SetValue(contents, c.Find(f.Name).GetComponent<Image>());
                foreach (var row in rows.Split(' '))
                {
                    var button = c.Find("_btn" + row.Split('/')[1]);
                    button.SetParent(c.Find("_img" + row.Split('/')[0]));
                    button.name = "btn" + row.Split('/')[1];
                }
            }
            t.Find("_btnSingleTutorialClose").SetParent(t.Find("_TalkSingleTutorialDialog"));
            foreach (var name in new[] { "_txtHurdleTitle", "_txtHurdleItem", "_txtHurdleItem2", "_txtHurdlePayed", "_txtHurdleMessage", "_btnHurdle" })
                t.Find(name).SetParent(t.Find("_imgHurdle"));
            foreach (var name in new[] { "TextLeftCharaName", "TextRightCharaName", "ImageBarLeft", "ImageBarPin", "ImageLeftCharaIcon", "ImageRightCharaIcon" })
                t.Find(name).SetParent(t.Find("Groups"));
            foreach (var name in new[] { "TextSingleCharaName", "TextSingleRate", "ImageSingleBar", "ImageSingleCharaIcon" }) t.Find(name).SetParent(t.Find("Singles"));
            for (int i = 1; i <= 3; i++)
            {
                t.Find("ButtonTextChoice" + i).SetParent(t.Find("choiceTexts"));
                t.Find("TextChoice" + i).SetParent(t.Find("choiceTexts/ButtonTextChoice" + i));
                t.Find("ButtonStamp" + i).SetParent(t.Find("choiceStamps"));
                t.Find("ImageStamp" + i).SetParent(t.Find("choiceStamps/ButtonStamp" + i));
            }
            foreach (var name in new[] { "_RedoingMovieDialog", "_TalkHelpDialog", "HintUseConfirmDialog", "HintDiaUseConfirmDialog", "_chartDialog",
                "_TalkSingleTutorialDialog", "choiceTexts", "choiceStamps", "_imgHurdle", "_btnRedoingMovie" })
                t.Find(name).gameObject.SetActive(false);
        },
        ["PartTimeScene"] = PartTimeSetup,
        // Five diamond packs (catalogue products 0..4, in order); the item screen's dialogs hidden until shown.
        ["DaiyaScene"] = root => { for (int i = 1; i <= 5; i++) root.transform.Find("_content/normal/btnDia" + i).GetComponent<Button>(); },
        ["ItemScene"] = root =>
        {
            var t = root.transform;
            Move(t, t.Find("HPMaxUPDialog"), "HPMaxUPConfirms", "HPMaxUPCompletes");
            Move(t, t.Find("HPMaxUPDialog/HPMaxUPConfirms"), "TextCurrentMaxHP", "ButtonHPMaxConfirmYes", "ButtonHPMaxConfirmNo");
            Move(t, t.Find("HPMaxUPDialog/HPMaxUPCompletes"), "TextChangeAfterDescription", "TextChangeAfterMaxHP", "ButtonHPMaxCompYes");
            Move(t, t.Find("DiaShortageDialog"), "ButtonBuyDiaConfirmYes", "ButtonBuyDiaConfirmNo");
            foreach (var name in new[] { "HPMaxUPDialog", "DiaShortageDialog" }) t.Find(name).gameObject.SetActive(false);
        },
        // These scenes hold the footer in the scene itself (the others make theirs in code).
        ["TalkListScene"] = SceneFooter,
        ["AlbumStoryScene"] = SceneFooter,
        ["AlbumStillScene"] = SceneFooter,
    };

    /// <summary>What a prefab holds beyond placeholders (children in the order the code reads them); run once on
    /// the prefab as Resources.Load(path) gives it, when a scene is built.</summary>
    public static readonly Dictionary<string, Action<GameObject>> PrefabSetup = new Dictionary<string, Action<GameObject>>
    {
        ["Prefabs/InheritanceDialog"] = dialog =>
        {
            // Each panel holds its controls; the same-user notice and the connection error stay hidden until a reply shows them.
            var t = dialog.transform;
            Move(t, t.Find("_choices"), "_btnChoiceSend", "_btnChoiceReceive");
            Move(t, t.Find("_sends"), "_inputField", "_btnSend", "_txtSendAlert");
            Move(t, t.Find("_sendComplete"), "_txtClientUserId", "_txtClientPassword");
            Move(t, t.Find("_sendFailed"), "_btnSendFailedRetry");
            Move(t, t.Find("_receives"), "_inputFieldUserId", "_inputFieldPassword", "_btnReceive", "_txtReceiveAlert", "_txtReceiveErrorConnect");
            foreach (var name in new[] { "_receiveErrorSameUser", "_receives/_txtReceiveErrorConnect" }) t.Find(name).gameObject.SetActive(false);
        },
        ["Prefabs/Footer"] = footer =>
        {
            // Footer reads btn1..btn5 as its only children, in order; its CanvasGroup is its own, the time-sale
            // badge and clock sit in btn5.
            var f = footer.GetComponent<Footer>();
            UnityEngine.Object.DestroyImmediate(f.canvasGroup.gameObject);
            f.canvasGroup = footer.GetComponent<CanvasGroup>();
            for (int i = 1; i <= 5; i++) footer.transform.Find("btn" + i).SetSiblingIndex(i - 1);
            foreach (var name in new[] { "_imgTimeSale", "_txtNowTime" }) footer.transform.Find(name).SetParent(footer.transform.Find("btn5"), false);
        },
        // The terms cell at the foot of the shop's pages: its class and its two buttons.
        ["Prefabs/Shop/Cell_Policy"] = cell => cell.AddComponent<PolicyCell>(),
        ["Prefabs/HomeScene/HomeHelpDialog"] = dialog =>
        {
            // Two tip pages, in order, and a page point for each.
            for (int i = 1; i <= 2; i++) { dialog.transform.Find("_tips/imgTip" + i).SetSiblingIndex(i - 1); dialog.transform.Find("_pagePoints/imgPage" + i + "/imgCurrent"); }
        },
        ["Prefabs/ItemChangeDialog"] = dialog =>
        {
            // The confirm panel first, the result panel hidden until Yes.
            var t = dialog.transform;
            Move(t, t.Find("confirms"), "TextConfirmTitle", "ButtonConfirmYes", "ButtonConfirmNo");
            Move(t, t.Find("completes"), "TextCompleteDescription", "ButtonCompYes");
            t.Find("completes").gameObject.SetActive(false);
        },
        ["Prefabs/UserNameDialog"] = dialog =>
        {
            // Three panels, only the input one shown at first; saved inactive, as its creators set it up before activating it.
            var t = dialog.transform;
            Move(t, t.Find("inputs"), "InputFieldLastName", "InputFieldFirstName", "ButtonInputYes");
            Move(t, t.Find("errors"), "_txtErrorTitle", "_txtError", "ButtonErrorYes");
            Move(t, t.Find("confirms"), "TextUserName", "ButtonNameYes", "ButtonNameNo");
            t.Find("errors").gameObject.SetActive(false);
            t.Find("confirms").gameObject.SetActive(false);
            dialog.SetActive(false);
        },
        ["Prefabs/ScenarioDialog"] = dialog =>
        {
            // The text box holds the line, the name and the glyph; the log holds its scroll view and close button. The log,
            // the sound settings and the effect layers stay hidden until the code shows them.
            var t = dialog.transform;
            foreach (var name in new[] { "text", "TextName", "_txtRuby", "ImageGlyph" }) t.Find(name).SetParent(t.Find("ImageTextBox"), false);
            foreach (var name in new[] { "scrollRect", "ButtonLogClose" }) t.Find(name).SetParent(t.Find("logs"), false);
            foreach (var name in new[] { "logs", "RectTransformSoundsDialog", "_imgBlur", "ImageBgDammy", "ImageHaizakiBgFilter" })
                t.Find(name).gameObject.SetActive(false);
        },
        ["Prefabs/GiftDialog/GiftDialog"] = dialog =>
        {
            // The received items and their close button sit in the received dialog, hidden until gifts are received.
            var received = dialog.transform.Find("_receivedDialog");
            Move(dialog.transform, received, "_receiveItems", "_btnReceiveClose");
            received.gameObject.SetActive(false);
        },
        ["Prefabs/TalkScene/ResultDialog"] = dialog =>
        {
            // The video reward's dialog holds its buttons, texts, items and light; it stays hidden until the video
            // button is tapped.
            var received = dialog.transform.Find("_receivedDialog");
            foreach (var name in new[] { "_receiveItems", "_transLight", "_btnReceiveYes", "_btnReceiveNo", "_btnReceiveClose", "_txtReceiveTitle", "_txtReceiveMessage", "_txtReceiveSubMessage" })
                dialog.transform.Find(name).SetParent(received, false);
            received.gameObject.SetActive(false);
        },
    };
    static readonly HashSet<GameObject> prefabsSetUp = new HashSet<GameObject>();

    static void SceneFooter(GameObject root) => UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/Footer"), root.transform);

    static void SetField(object o, string name, object value) =>
        o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(o, value);
    static T GetField<T>(object o, string name) =>
        (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(o);

    /// <summary>The part-time café: its inspector-filled slots, stamp tables, mob and Kare prefabs (a tappable collider
    /// on the object itself, the tag the scene tests, the id, a face part), and what it keeps hidden.</summary>
    static void PartTimeSetup(GameObject root)
    {
        var scene = root.GetComponent<PartTimeScene>();
        SetField(scene, "MyKeyItems", Enumerable.Range(0, 4).Select(_ => new UniRx.IntReactiveProperty()).ToArray());
        SetField(scene.header, "TextKeyItems", Enumerable.Range(0, 4).Select(i => scene.header.transform.Find("TextKeyItem" + i).GetComponent<Text>()).ToArray());
        for (int i = 0; i < 4; i++)
        {
            var table = scene.stampTables.transform.Find("StampTable" + i);
            table.gameObject.AddComponent<StampTable>();
            for (int j = 0; j < 6; j++) table.Find("Stamps/Stamp" + j).GetComponent<Image>();
        }
        var mob = scene.mobManager.mob;
        mob.gameObject.SetActive(false);
        mob.tag = "mob";
        UnityEngine.Object.DestroyImmediate(GetField<Component>(mob, "circleCollider2d").gameObject);
        SetField(mob, "circleCollider2d", mob.gameObject.AddComponent<CircleCollider2D>());
        var move = GetField<MobMoveData>(mob, "data");
        move.startPositions = new[] { new Vector3(3.5f, -1f, 0f) };
        move.moveDimension = new Vector4(-2f, 0f, -2f, 2f);
        foreach (var name in new[] { "lvupDialog", "feverDialog", "getKeyDialog", "feverMovieDialog", "telop" })
            GetField<Component>(scene, name).gameObject.SetActive(false);
        var lvup = GetField<Component>(scene, "lvupDialog").transform;
        Move(lvup, lvup.Find("_objScenario"), "_objConfirm", "_objReadCaution", "_transIcons", "_txtLv", "_btnYes", "_btnNo");
        var fever = GetField<Component>(scene, "feverDialog").transform;
        Move(fever, fever.Find("_objConfirmFever"), "_btnFreeFever", "_btnItemFever", "_txtFreeFever", "_txtItemFever", "_imgBadgeFree");
        Move(fever, fever.Find("_objConfirmItem"), "_objDia", "_objItem", "_btnYes", "_btnNo", "_btnShop");
        Move(fever, fever.Find("_objConfirmItem/_objDia"), "_txtDiaCount", "_txtShortage");
        Move(fever, fever.Find("_objConfirmItem/_objItem"), "_txtItemCount");
        var movie = GetField<Component>(scene, "feverMovieDialog").transform;
        Move(movie, movie.Find("confirm"), "_txtFeverMovie", "_btnYes", "_btnNo");
        Move(movie, movie.Find("complete"), "_txtEndTitle", "_txtEnd");
        var diary = GetField<Diary>(scene, "diary");
        Move(diary.transform, diary.content.transform, "BtnLv", "BtnGroup", "ImageSwitch", "ScrollLv", "ScrollGroup", "BtnClose", "debugLv", "debugTalk");
        diary.content.SetActive(false);
        // The debug buttons of the header and the diary stay hidden on the release screen.
        foreach (var button in new[] { scene.header.kareDebugBtn, scene.header.kareDebugBtn1, scene.header.kareDebugBtn2, scene.header.kareDebugBtn3,
            scene.header.kareDebugBtn3Next, diary.debugLv, diary.debugTalk })
            button.gameObject.SetActive(false);
        Func<Kare, Kare> kare = k =>
        {
            k.tag = "kare";
            UnityEngine.Object.DestroyImmediate(k.circleCollider2d.gameObject);
            k.circleCollider2d = k.gameObject.AddComponent<CircleCollider2D>();
            k.circleCollider2d.enabled = false;
            SetField(k, "faceParts", new[] { k.transform.Find("Body bone/Neck bone/head/face/part").GetComponent<SpriteRenderer>() });
            return k;
        };
        for (int id = 1; id <= 8; id++)
        {
            var k = Resources.Load<Kare>("Prefabs/PartTime/Kare/0" + id);
            if (k.id == 0) kare(k).id = id;
        }
        // The part-time prefabs, set up once.
        var groupTutorial = Resources.Load<TutorialGroupDialog>("Prefabs/PartTime/TutorialGroupDialog");
        if (prefabsSetUp.Add(groupTutorial.gameObject)) { kare(GetField<Kare>(groupTutorial, "chara4")).id = 4; kare(GetField<Kare>(groupTutorial, "chara5")).id = 5; }
        var frame = Resources.Load<DiaryTalkListParts>("Prefabs/PartTime/LvTalkListFrame");
        if (prefabsSetUp.Add(frame.gameObject)) GetField<GameObject>(frame, "objNew").SetActive(false);
        var group = Resources.Load<GroupTalk>("Prefabs/PartTime/GroupTalk");
        if (prefabsSetUp.Add(group.gameObject))
        {
            foreach (var name in new[] { "btnNext", "btnSkip" }) GetField<Button>(group, name).gameObject.SetActive(false);
            Unset(group, "talkManager", "kareL", "kareR");
        }
        var tutorial = Resources.Load<PartTimeTutorial>("Prefabs/PartTime/PartTimeTutorial");
        if (prefabsSetUp.Add(tutorial.gameObject))
        {
            Unset(tutorial, "_scene", "talkManager", "kare");
            SetField(tutorial, "nextOk", true);
            // Each character icon has one face part, as its face data gives one after the base.
            foreach (var icon in new[] { "_transCharaIcon7", "_transCharaIcon8" }) tutorial.transform.Find(icon + "/faceParts/face").GetComponent<Image>();
        }
    }

    // Fields the code fills at run time from the scene: the prefab holds no object for them.
    static void Unset(Component prefab, params string[] fields)
    {
        foreach (var name in fields)
        {
            UnityEngine.Object.DestroyImmediate(GetField<Component>(prefab, name).gameObject);
            SetField(prefab, name, null);
        }
    }

    static void Move(Transform from, Transform to, params string[] children)
    {
        foreach (var name in children) from.Find(name).SetParent(to, false);
    }

    /// <summary>Registers the scene table with the engine stand-in.</summary>
    public static void RegisterScenes()
    {
        foreach (var kv in SceneTable) Stubs.SceneRegistry.Register(kv.Key, kv.Value);
        Stubs.SceneRegistry.OnBuild = scene =>
        {
            foreach (var kv in PrefabSetup)
                if (prefabsSetUp.Add((GameObject)Resources.Load(kv.Key))) kv.Value((GameObject)Resources.Load(kv.Key));
            if (SceneSetup.TryGetValue(scene.name, out var setup))
                setup(scene.GetRootGameObjects().First(g => g.name == "GameObject"));
        };
    }

    /// <summary>Starts the game server stand-in unless GAME_SERVER_URL names one; returns it (or null).</summary>
    public static Stubs.GameServer StartServer()
    {
        if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL"))) return null;
        var server = new Stubs.GameServer();
        Stubs.Network.BaseUrl = server.Start();
        return server;
    }

    static IEnumerable<GameObject> Live()
    {
        var all = new List<GameObject>();
        // A copy of a UI prefab made with no parent has no canvas: Unity draws it nowhere.
        foreach (var root in Stubs.SceneRegistry.AllRoots())
            if (!(root.name.EndsWith("(Clone)") && root.GetComponentsInChildren<Canvas>(true).Length == 0
                  && root.GetComponentsInChildren<Graphic>(true).Length > 0 && root.GetComponentsInChildren<Collider2D>(true).Length == 0)) Walk(root, all);
        return all;
    }
    static void Walk(GameObject go, List<GameObject> all)
    {
        if (!go.activeInHierarchy) return;
        all.Add(go);
        foreach (Transform c in go.transform) Walk(c.gameObject, all);
    }
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>Finds the active object called NAME (or ending in the path NAME), the newest first.</summary>
    public static GameObject Find(string name) =>
        Live().Where(g => g.name == name || PathOf(g.transform).EndsWith("/" + name))
              .OrderByDescending(g => g.GetComponents<Button>().Length > 0).ThenByDescending(g => g.GetInstanceID()).FirstOrDefault();

    /// <summary>The texts, input fields and buttons on screen (every active object of the loaded scenes), one a line.</summary>
    public static string Show()
    {
        var sb = new StringBuilder($"scene {SceneManager.GetActiveScene().name}\n");
        foreach (var go in Live())
        {
            var text = go.GetComponents<Text>().FirstOrDefault();
            if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append($"text {go.name}: {text.text.Replace("\n", " ")}\n");
            var input = go.GetComponents<InputField>().FirstOrDefault();
            if (input != null) sb.Append($"input {go.name}: {input.text}\n");
            var slider = go.GetComponents<Slider>().FirstOrDefault();
            if (slider != null) sb.Append($"slider {go.name}: {slider.value.ToString(System.Globalization.CultureInfo.InvariantCulture)}\n");
            var button = go.GetComponents<Button>().FirstOrDefault();
            if (button != null) sb.Append($"button {go.name}{(button.interactable ? "" : " (off)")}\n");
        }
        return sb.ToString();
    }

    /// <summary>Runs one command; returns what it prints. "quit" returns null.</summary>
    public static string Execute(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        switch (parts[0])
        {
            case "show": return Show();
            case "tap":
            {
                var go = parts.Length > 1 ? Find(line.Trim().Substring(4).Trim()) : null;
                if (go == null) return "no such object\n";
                // A finger on the screen: the press (touch and mouse) and, on UI, the pointer click.
                Stubs.InputState.PressAt(go.transform.position);
                Stubs.UIInput.Click(go);
                return "";
            }
            case "type":
            {
                var go = parts.Length > 1 ? Find(parts[1]) : null;
                var input = go?.GetComponent<InputField>();
                if (input == null) return "no such input\n";
                input.text = parts.Length > 2 ? parts[2] : "";
                return "";
            }
            case "slide":
            {
                // A finger dragging the slider to VALUE: its value changes and its listeners hear it.
                var slider = parts.Length > 2 ? Find(parts[1])?.GetComponent<Slider>() : null;
                if (slider == null || !float.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value)) return "no such slider\n";
                if (slider.interactable) slider.value = value;
                return "";
            }
            case "key": Stubs.InputState.PressEscape(); return "";
            case "quit": return null;
            default: return "commands: show, tap NAME, type NAME TEXT, slide NAME VALUE, key escape, wait SECONDS, quit\n";
        }
    }

    static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        if (args.Length > 0 && args[0] == "server")
        {
            // The game server stand-in alone, until stopped: starts given its URL in GAME_SERVER_URL share its accounts.
            Console.WriteLine("game server at " + new Stubs.GameServer().Start());
            Thread.Sleep(Timeout.Infinite);
        }
        var server = StartServer();
        RegisterScenes();
        Stubs.SceneRegistry.Load("TitleScene", LoadSceneMode.Single);
        var lines = new BlockingCollection<string>();
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
        double waitUntil = 0;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!Stubs.Engine.QuitRequested)
        {
            if (clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out var line))
            {
                if (line.StartsWith("wait ")) waitUntil = clock.Elapsed.TotalSeconds + double.Parse(line.Substring(5), System.Globalization.CultureInfo.InvariantCulture);
                else
                {
                    var output = Execute(line);
                    if (output == null) break;
                    Console.Write(output);
                }
            }
            else if (lines.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil) break;
            Stubs.Engine.Step();
            Thread.Sleep((int)(Stubs.Engine.FrameTime * 1000));
        }
        Stubs.Engine.Broadcast("OnApplicationQuit");
        server?.Stop();
    }
}
