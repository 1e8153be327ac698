/*
 * Runs the part-time café screen. Mini characters (mobs) spawn on timers and from offline time,
 * and visiting kare characters come and go. Taps on either award coins, experience and key stamps,
 * and enough experience raises the level through a reward dialog. Awake builds the player state as
 * UniRx reactive properties from GameManager data, and Start binds the header, stamp tables and
 * diary lists to them, so changing a property is what redraws the UI. One shared Update stream
 * drives tap detection and the spawn countdowns, while the pauseMob and pauseKare flags freeze
 * input, mobs and kares during dialogs, fever, scenarios and the diary. Progress is written back
 * to GameManager and PlayerPrefs on destroy and on application pause, and tutorials replace this
 * loop until the group tutorial is finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using SimpleJSON;

public class PartTimeScene : MonoBehaviour
{
    /// <summary>
    /// Editor switch: ticking it in the inspector makes OnValidate wipe the saved data and then
    /// turn the switch back off.
    /// </summary>
    public bool isValidate;

    private GameManager gameManager;
    // 仕様上すべてのアイテムが入ったアトラス
    private UnityEngine.U2D.SpriteAtlas _spriteAtlas;
    [SerializeField]
    private Transform dialogCanvas; // ダイアログ類を生成するより親のCanvasTransform
    [SerializeField]
    private Camera cam; // メインカメラ
    [SerializeField]
    public PartTimeHeader header; // ヘッダーの情報集合体
    [SerializeField]
    public StampTables stampTables; // キーアイテム用スタンプの情報集合体
    [SerializeField]
    public MobManager mobManager; // ミニキャラの発生源
    [SerializeField]
    private PartTimeTalkManager talkManager; // シーン上のケーブルを管理
    [SerializeField]
    private EffectManger effectManager; // エフェクト（タップ時やいろんなとこ）
    [SerializeField]
    private Diary diary; // ダイアリー情報集合体
    [SerializeField]
    private Fever fever; // フィーバーの情報集合体
    [SerializeField]
    private Telop telop; // ダイアリー登録テロップ
    [SerializeField]
    private FeverDialog feverDialog; // フィーバーダイアログ
    [SerializeField]
    private LvupDialog lvupDialog; // レベルアップダイアログ
    [SerializeField]
    private GetKeyDialog getKeyDialog; // 新規鍵ゲットダイアログ
    [SerializeField]
    private FeverMovieDialog feverMovieDialog; // フィーバームービーダイアログ

    // バッジONOFF
    [SerializeField]
    private BoolReactiveProperty[] IsBadgeLvTalk;
    // レベル解放ダイアリー解放状態
    [SerializeField]
    private BoolReactiveProperty[] IsAnLockLvTalk;
    // グループ解放ダイアリー解放状態
    [SerializeField]
    private BoolReactiveProperty[] IsAnLockGroupTalk;

    // タップ入力判定
    public bool isTapOk = false;
    // ダイアログ表示中
    public bool isDialog = false;

    [SerializeField]
    private bool isFever; // フィーバー中フラグ
    [SerializeField]
    private bool isMobMax; // ミニキャラMAXフラグ
    [SerializeField]
    private bool isFinishScenario; // 機能終了シナリオ読了チェック
    [SerializeField]
    private int nextLvExp; // 現在のレベルからレベルアップに必要な次の経験値
    [SerializeField]
    private int badgeCount; // バッジがついたダイアリーの数
    [SerializeField]
    private BoolReactiveProperty newBadge = new BoolReactiveProperty(); // 新規ダイアリー登録時
    [SerializeField]
    private BoolReactiveProperty pauseMob = new BoolReactiveProperty(false); // ミニキャラ制御
    [SerializeField]
    private BoolReactiveProperty pauseKare = new BoolReactiveProperty(false); // カレ制御
    [SerializeField]
    private IntReactiveProperty MyLv = new IntReactiveProperty(); // 管理してるレベル
    [SerializeField]
    private IntReactiveProperty MyExp = new IntReactiveProperty(); // 管理してる経験値
    [SerializeField]
    private IntReactiveProperty MyCoin = new IntReactiveProperty(); // 管理してる金

    /// <summary>
    /// Four key counters, one for each item index that GetKeyItemID returns. Awake seeds them from
    /// GameManager, Start binds each to the header slot with the same index, and AddKeyStamp raises
    /// them.
    /// </summary>
    [SerializeField]
    private IntReactiveProperty[] MyKeyItems = new IntReactiveProperty[4]; // 管理してる鍵
    [SerializeField]
    private int mobCount; // 出現以降数えてる現在いるミニキャラ
    /// <summary>
    /// Seconds until the next mob spawns. The Update countdown lowers it only while mobs are below
    /// the cap and no fever runs, and resets it to 3 after each spawn.
    /// </summary>
    [SerializeField]
    private float mobAddTime; // ミニキャラ出現間隔
    [SerializeField]
    private bool isShowKare; // カレ出現中フラグ
    /// <summary>
    /// Seconds until the next kare visit. Awake loads it from GameManager so the countdown carries
    /// across sessions, ElapsedTime shortens it by the offline time, and each visit re-rolls it to
    /// 40–50 seconds.
    /// </summary>
    [SerializeField]
    private float kareAddTime; // カレ出現間隔

    // テストダイアリー（イベント・シングル専用）
    [SerializeField]
    private bool isTestSingle;

    // ミニキャラカレ用のパートナー固定リスト
    [SerializeField]
    private List<int> charaIds = new List<int>() { 1, 2, 3, 4, 5, 6, 7, 8 };
    // 最後に登場したキャラリスト
    [SerializeField]
    private List<int> rentKareIds = new List<int>();

    [SerializeField]
    private string colliderTag;
    /// <summary>
    /// Last dialog object passed to ShowDialog. If it is still active, ShowDialog defers the next
    /// dialog until it is disabled, and ShowFeverDialog and ShowDiary refuse to open. Only this
    /// last registered object is checked, and it is replaced on every ShowDialog call.
    /// </summary>
    private GameObject dialog;
    private Footer footer;

    /// <summary>
    /// Publish().RefCount() makes every per-frame subscriber in this class share one Update
    /// subscription, which ends when this object is destroyed.
    /// </summary>
    private System.IObservable<Unit> update;  // 機能実行中のみここにユニまとめ

    /// <summary>
    /// Awake fills the local reactive state before Start binds anything to it. The badge and unlock
    /// arrays are sized from the diary tables, so a diary id indexes them directly.
    /// </summary>
    private void Awake()
    {
        gameManager = GameManager.Instance;
        //アイテムのアトラス読み込み
        _spriteAtlas = Resources.Load<UnityEngine.U2D.SpriteAtlas>("SpriteAtlas/Item");

        // カレ出現時間の不揃い調整用（メインで使っているの最後のタイム保存するので）
        kareAddTime = gameManager.GetAddKareRemainingTime();

        // 解放宣言
        // レベルアップ後の次解放分作成
        int lvLength = gameManager.partTimeDiaryLv.Count;
        // One badge flag and one unlock flag per level diary row, each holding its saved value.
        // The subscriptions made in Start therefore receive the stored state at once.
        IsBadgeLvTalk = new BoolReactiveProperty[lvLength];
        IsAnLockLvTalk = new BoolReactiveProperty[lvLength];
        for (int i = 0; i < lvLength; i++)
        {
            IsBadgeLvTalk[i] = new BoolReactiveProperty(gameManager.GetBadgeDiaryLvTalk(i));
            IsAnLockLvTalk[i] = new BoolReactiveProperty(gameManager.GetAnLockDiaryLvTalk(i));
        }

        // Group diary rows get unlock flags only; group entries take no part in the badge count.
        int groupLength = gameManager.partTimeDiaryGroup.Count;
        IsAnLockGroupTalk = new BoolReactiveProperty[groupLength];
        for (int i = 0; i < groupLength; i++)
        {
            IsAnLockGroupTalk[i] = new BoolReactiveProperty(gameManager.GetAnLockDiaryGroupTalk(i));
        }

        // 初期値設定
        MyLv.Value = gameManager.GetPartTimeLv();
        MyExp.Value = gameManager.GetPartTimeExp();
        // The coin count from GetCoinCount is cast to int for the reactive property.
        MyCoin.Value = (int)gameManager.GetCoinCount();
        // The threshold is read from the reward row of the current level; at level 3, for example,
        // it is partTimeLvReward[3]["NextLvExp"]. AddLv reloads it after every level-up.
        nextLvExp = gameManager.partTimeLvReward[MyLv.Value]["NextLvExp"].AsInt;

        // ミニスタンプの初期値
        for(int i = 0; i < MyKeyItems.Length; i++)
        {
            // Key counts are read for the same indices that Start binds to the header slots.
            MyKeyItems[i].Value = gameManager.GetKeyItemCount(i);
        }


        // ここで一度だけ出したい・フリーフィーバー無しON OFFの制御はゲームマネージャ使いますフリーフィーバーが秒からしかまだできないので妥協でボタンで渡す
        feverDialog.Init(() => { FreeFever(); }, () => { ItemFever(); }, () => { DiaFever(); });
    }

    /// <summary>
    /// Start binds the UI to the reactive state, builds the diary lists and respawns the saved
    /// mobs. It then takes either the scenario-return path or resumes any fever, and finally hands
    /// control to StartPartTime.
    /// </summary>
    private void Start()
    {
        // The footer is created under the parent of dialogCanvas, so it sits beside the dialog
        // canvas and not inside it.
        footer = Instantiate(FooterCreator.CreateParts("PartTimeScene"), dialogCanvas.parent).GetComponent<Footer>();

        // Notifications named "ShowKeyGetDialog" reach the method of the same name further down.
        NotificationCenter.DefaultCenter.AddObserver(this, "ShowKeyGetDialog");

        // 最大までは逐一ゲートに知らせて上限に近い時はレベルアップに知らせる
        if (MyLv.Value < Const.MAX_LV)
        {
            MyLv.TakeUntilDestroy(gameObject).Subscribe(level => header.SetLvValue(level));
            MyExp.TakeUntilDestroy(gameObject).Subscribe(value => 
            { 
                // Reaching the threshold hands over to AddLv, which writes the surplus back into
                // MyExp and so re-enters this handler. A large gain can raise several levels in a
                // row: with threshold 100, a next threshold of 120 and 250 experience, the first
                // pass leaves 150, the second leaves 30, and the bar ends at 30/120.
                if (value >= nextLvExp)
                {
                    AddLv();
                }
                else
                {
                    // The bar takes a fraction between 0 and 1; 45 of 100 becomes 0.45. The float
                    // cast stops integer division from truncating it to 0.
                    header.SetExpValue((float)value / nextLvExp);
                    // レベルアップ経験値デバッグ
                    header.SetDebugExp(value, nextLvExp);
                }
            });
        }
        // 80はMAX
        else
        {
            // At the cap the experience subscription is never made, so only the level number is
            // drawn; AddExp also rejects experience at this level.
            header.SetLvValue(MyLv.Value);
        }

        MyCoin.TakeUntilDestroy(gameObject).Subscribe(value => header.SetCoinValue(value));
        for(int i = 0; i < MyKeyItems.Length; i++)
        {
            // Copying the loop index gives each closure its own slot number instead of the shared
            // loop variable.
            int id = i;
            MyKeyItems[id].TakeUntilDestroy(gameObject).Subscribe(value => header.SetKeyItemValue(id, value));
        }
        // Stamp tables are set up for a fixed four items, the same count as MyKeyItems.
        for(int i = 0; i < 4; i++)
        {
            stampTables.InitStamp(i, gameManager.GetKeyStamp(i));
        }
        // The menu badge is shared with newBadge. It lights when either the free fever is usable
        // or a diary badge is pending, and goes dark only when both are off, which is why each
        // handler checks the other flag before clearing it.
        gameManager.useOKFreeFever.TakeUntilDestroy(gameObject).Subscribe(value =>
        {
            if (value)
            {
                // 両方表示
                header.ImageBadgeFever.color = Color.white;
                header.ImageBadgeMenu.color = Color.white;
            }
            else
            {
                if (!newBadge.Value)
                {
                    // ダイアリーが新規じゃない場合はメニューも消灯
                    header.ImageBadgeMenu.color = Color.clear;
                }
                header.ImageBadgeFever.color = Color.clear;
            }
        });


        // ダイアリー初期化
        for (int i = 0; i < IsAnLockLvTalk.Length; i++)
        {
            // Each level diary row gets a list part tied to the flags of its own id. That id must
            // lie within the arrays sized in Awake, because it indexes IsAnLockLvTalk and
            // IsBadgeLvTalk directly.
            DiaryTalkListParts parts = diary.CreateLvTalkListParts();
            JSONNode node = gameManager.partTimeDiaryLv[i];

            // The flags below are chosen by the table id, but talkValue follows the row position:
            // row 0 gives 10 and row 2 gives 30.
            int diaryId = node["id"].AsInt;
            // 回数は1ずつ確実に上がるため固定値にする。
            int talkValue = (i * 10) + 10;
            string talkTitle = node["title"];
            int talkNum = node["talkNum"].AsInt;

            JSONArray characters = node["characters"].AsArray;
            // カレ固定リストID取得
            int[] kareIds = new int[characters.Count];
            for (int j = 0; j < characters.Count; j++)
            {
                kareIds[j] = characters[j].AsInt;
            }

            talkInfo info = new talkInfo()
            {
                diaryId = diaryId,
                talkValue = talkValue,
                talkTitle = talkTitle,
                talkNum = talkNum,
                kareIds = kareIds,
            };

            // ダイアリー登録
            parts.Init(info);
            // Where(value => value) lets only true through, so a part unlocks when its flag turns
            // true, or at once if it already is. This binding never locks a part again.
            IsAnLockLvTalk[diaryId].Where(value => value).TakeUntilDestroy(gameObject).Subscribe(value => parts.AnLock());
            // badgeCount changes only when parts.Badge returns true, and newBadge stays true while
            // the count is non-zero. For example, two badges on followed by one cleared leaves a
            // count of 1, so newBadge stays true.
            IsBadgeLvTalk[diaryId].TakeUntilDestroy(gameObject).Subscribe(value =>
            {
                if (parts.Badge(value))
                {
                    if (value)
                    {
                        badgeCount += 1;
                    }
                    else
                    {
                        badgeCount -= 1;
                    }
                    newBadge.Value = badgeCount != 0;
                }
            });

        }

        // ダイアリーグループトーク
        for (int i = 0; i < IsAnLockGroupTalk.Length; i++)
        {
            // Group rows mirror the level rows, but talkValue is the row position plus one. They
            // also carry the talk key used to look up the conversation and get no badge binding.
            DiaryTalkListParts parts = diary.CreateGroupTalkListParts();
            JSONNode node = gameManager.partTimeDiaryGroup[i];
            int diaryId = node["id"].AsInt;
            string talkTitle = node["title"];
            int talkNum = node["talkNum"].AsInt;

            JSONArray characters = node["characters"].AsArray;
            // カレ固定リストID取得
            int[] kareIds = new int[characters.Count];
            for (int j = 0; j < characters.Count; j++)
            {
                kareIds[j] = characters[j].AsInt;
            }

            talkInfo info = new talkInfo()
            {
                isGroupTalk = true,
                diaryId = diaryId,
                talkValue = i + 1,
                talkTitle = talkTitle,
                talkGroupKey = node["talkKey"],
                talkNum = talkNum,
                kareIds = kareIds
            };

            // ダイアリー登録
            parts.Init(info);
            // As with level rows, only a true flag unlocks the part.
            IsAnLockGroupTalk[diaryId].Where(value => value).TakeUntilDestroy(gameObject).Subscribe(value => parts.AnLock());
        }

        // newBadge drives the diary badge directly; the shared menu badge follows the same
        // either-flag rule as the free-fever handler above.
        newBadge.TakeUntilDestroy(gameObject).Subscribe(value =>
        {
            if (value)
            {
                // 両方表示
                header.ImageBadgeDiary.color = Color.white;
                header.ImageBadgeMenu.color = Color.white;
            }
            else
            {
                // フリーフィーバーが新規じゃない場合
                if (!gameManager.useOKFreeFever.Value)
                {
                    // ダイアリーが新規じゃない場合はメニューも消灯
                    header.ImageBadgeMenu.color = Color.clear;
                }

                // ダイアリーはフリーフィーバー状態に関わらず通常に戻る
                header.ImageBadgeDiary.color = Color.clear;
            }
        });

        // The stream is subscribed lazily: the first subscriber below starts the Update hook, and
        // later subscribers reuse it.
        update = this.UpdateAsObservable().TakeUntilDestroy(gameObject).Publish().RefCount();

        // ミニキャラタップ
        update.Where(_ => isTapOk && !isDialog && Input.GetMouseButton(0))
            .Select(_ => Physics2D.OverlapPoint(cam.ScreenToWorldPoint(Input.mousePosition)))
            .Subscribe(collider =>
             {
                 // GetMouseButton stays true for every frame the button is held. Sweeping across
                 // mobs therefore taps each one the pointer passes over, and Tap is called on
                 // every frame a mob stays under the pointer.
                 if (collider && collider.tag == "mob")
                 {
                     collider.GetComponent<ITap>().Tap();
                 }
             });

        // A tap on a kare needs both a press and a release over a kare collider. Each press that
        // hit a kare listens only for the next release.
        update.Where(_ => isTapOk && !isDialog && Input.GetMouseButtonDown(0))
            .Select(_ => Physics2D.OverlapPoint(cam.ScreenToWorldPoint(Input.mousePosition)))
            .Where(collider => collider && collider.tag == "kare")
            .SelectMany(update.Where(_ => Input.GetMouseButtonUp(0)).First().Where(_ => isTapOk && !isDialog)
            .Select(_ => Physics2D.OverlapPoint(cam.ScreenToWorldPoint(Input.mousePosition)))
            .Where(collider => collider && collider.tag == "kare"))
            .Subscribe(collider => collider.GetComponent<ITap>().Tap());


        // ダイアリーからくる
        // グループ・シングル
        MessageBroker.Default.Receive<talkInfo>().TakeUntilDestroy(gameObject).Subscribe(data =>
        {
            // Diary entries publish their talkInfo through MessageBroker. Group entries play a
            // conversation inline, and single entries open a scenario dialog.
            AudioManager.Instance.PlaySE("sounds/ses/button00", null);
            if (data.isGroupTalk)
            {
                // グループトーク
                JSONNode node = gameManager.partTimeTalk[data.talkGroupKey][data.talkNum];
                // If the talk key and number give no node, the tap only plays the button sound.
                if (node != null)
                {
                    // 一時的にダイアリーを無表示に
                    diary.canvasGroup.alpha = 0.0f;
                    // Alpha and blocksRaycasts hide the diary while keeping it active, so the
                    // group talk created under it stays visible; the end callback restores both
                    // values.
                    diary.canvasGroup.blocksRaycasts = false;

                    GroupTalk group = Instantiate(GroupTalkCreator.CreateTalk(), diary.transform);
                    group.gameObject.SetActive(true);
                    group.StartDiaryTalk(data.kareIds, node["content"], node["init"],() =>
                    {
                        // ダイアリーを戻す
                        diary.canvasGroup.alpha = 1.0f;
                        diary.canvasGroup.blocksRaycasts = true;
                    });
                }
            }
            else
            {
                // ShowScenario also clears that entry's badge.
                ShowScenario(data.diaryId);
            }
        });


        // ミニキャラ・カレフィーバー時に固定するやつ
        // 操作もしたいから登録は最後にする
        pauseMob.TakeUntilDestroy(gameObject).Subscribe(value =>
        {
            // pauseMob delivers its current value, false, on subscription. Start therefore enables
            // taps and resumes mobs here unless the scenario-return path sets it to true below.
            if (value)
            {
                // 操作不可
                isTapOk = false;

                mobManager.Pause();
            }
            else
            {
                // 操作可能
                isTapOk = true;

                mobManager.Resume();
            }

        });

        // デバッグボタン
        DebugButtons();

        // ヘッダー制御
        header.Init(() => { ShowFeverDialog(); }, () => { ShowDiary(); });

        // ExitDialog
        diary.BtnClose.OnClickAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ => HideDiary());

        // ミニキャラ登場
        int mobMax = Mathf.Min(20, gameManager.GetMobCount());
        // Saved mobs are respawned up to 20, the same cap AddMob flags, and appear with the
        // screen-in variant.
        for (int i = 0; i < mobMax; i++)
        {
            AddMob(true);
        }

        // 経過時間考慮一範囲的に経過分流し込んだ方がエフェクトとかも優しい気がする
        ElapsedTime(true);

        // （シナリオ終了前提で組んでます）
        if (PlayerPrefs.GetInt("parttime_scenario_loading", 0) == 1)
        {
            // ロードされてたらロードされてるフラグおろして
            PlayerPrefs.SetInt("parttime_scenario_loading", 0);

            // タップ・ミニキャラ止めて、カレも止める
            pauseMob.Value = true;
            // Returning from a scenario, both pause flags go on. ScenarioDialogFinishScenario
            // releases them later, partly directly and partly through ContinueFever.
            pauseKare.Value = true;
            string scenarioType = "parttime";
            // The scenario number stored before the scenario ran; if none was stored it defaults
            // to 0.
            int scenarioNo = PlayerPrefs.GetInt("parttime_scenario_no", 0);

            isFinishScenario = true;
            // 機能終了ダイアログを出して、ダイアログが出ちゃったフラグを送ります
            GameObject scenarioObj = ScenarioDialogCreator.CreateDialog(scenarioType, scenarioNo);
            scenarioObj = Instantiate(scenarioObj, diary.transform);

            // メッセージ
            NotificationCenter.DefaultCenter.AddObserver(this, "ScenarioDialogFinishScenario");
        }
        else
        {
            // Without the scenario path, a stored fever remainder restarts fever; otherwise the
            // normal BGM starts and both pause flags are released.
            ContinueFever();
        }

        // 現在チュートリアル状態であるかによって制御
        StartPartTime();
    }

    /// <summary>
    /// Once the group tutorial is finished, this sets up saving, tap rewards, spawn timers and
    /// server-time catch-up. Before that, posting and the footer are disabled and tutorial 1 or
    /// tutorial 2 runs instead, so none of the normal loop is wired.
    /// </summary>
    private void StartPartTime()
    {
        // グループ達成時がチュートリアル状態ではない
        if (gameManager.IsPartTimeGroupTutorialEnd())
        {
            // Destroy-time save. Coins, experience, mob count, close time and the kare countdown
            // are written back. While a kare is on screen the countdown is saved as 0, so in the
            // next session a visit starts on the first update frame.
            this.OnDestroyAsObservable().Subscribe(_ => {
                // 時刻保存
                gameManager.SetPartTimeCloseTime();

                // ミニキャラの数
                gameManager.SetMobCount(mobCount);

                // カレ出現時間を保存、もしシングル出現中だったら出た方のタイムを出した時間にしておく
                gameManager.SetAddKareRemainigTime(isShowKare ? 0 : kareAddTime);

                // 持ったコイン
                gameManager.SetCoinCount(MyCoin.Value);

                // 獲得経験値
                gameManager.SetPartTimeExp(MyExp.Value);

                // フィーバーは残り時間だけ（ロビー戻る際に制御します）記録しておきます
                if (isFever)
                {
                    // The fever remainder is stored only while a fever runs. Fever's end callback
                    // deletes the key, so a stored value means the fever was cut short.
                    PlayerPrefs.SetFloat("RemainFeverTime", fever.GetFeverTime());
                }
                
            });
            // ミニキャラ・カレクリック
            MessageBroker.Default.Receive<TapInfo>().TakeUntilDestroy(gameObject).Subscribe(tap =>
            {
                AudioManager.Instance.PlaySE("sounds/ses/se_cafe_tap");
                // charaId 0 marks a mob and isSingle marks a single kare. Any other tap is a
                // group-talk character, which only pauses mobs until AddGroup's subscription
                // completes and releases them.
                if (tap.charaId == 0)
                {
                    // ミニキャラのタップ
                    mobCount -= 1;
                    isMobMax = false;
                    AddCoin(Const.MOB_COIN);
                    AddExp(Const.MOB_EXP);

                    // 出る場所違うが、タイミングはどちらも同じ
                    // mob：2 single:3 group:8
                    effectManager.CoinParticle(2, tap.position, Const.MOB_COIN);
                }
                else if (tap.isSingle)
                {
                    // カレのタップ
                    AddCoin(Const.KARE_COIN);
                    // The kare's id maps to a key item. AddKeyStamp updates the stamp table and
                    // raises the key count when GameManager reports a new key.
                    AddKeyStamp(tap.charaId);

                    // 出る場所違うが、タイミングはどちらも同じ
                    // mob：2 single:3 group:8
                    effectManager.CoinParticle(3, tap.position, Const.KARE_COIN);

                }
                else
                {
                    // グループトークの時はストップ
                    pauseMob.Value = true;
                }


            });

            // The decrement sits inside the Where, so the countdown only advances while no fever
            // runs and mobs are below the cap. At 60 fps a 3.0-second wait is about 180 frames.
            update.Where(_ => !isFever).Select(_ => Time.deltaTime)
                .Where(deltaTime => !isMobMax && (mobAddTime -= deltaTime) <= 0)
                .Subscribe(_ =>
                {
                    // ミニキャラ出現
                    mobAddTime = 3.0f;
                    AddMob();
                });


            // The kare countdown advances only while no kare or group is showing and no fever
            // runs.
            update.Where(_ => !isFever).Select(_ => Time.deltaTime)
            .Where(deltaTime => !isShowKare && (kareAddTime -= deltaTime) <= 0)
            .Subscribe(_ =>
            {
                // カレ出現
                //消えた時にもまたここを通るため、ここで毎回ランダムとるようにしているが・・・
                kareAddTime = Random.Range(40f, 50f);
                // AddKare sets isShowKare, which holds this countdown until the visit object is
                // destroyed.
                AddKare();
            });

            // Application pause saves the close time, coins, experience and fever remainder, but
            // not the mob count or kare countdown that the destroy handler also writes.
            Observable.EveryApplicationPause().TakeUntilDestroy(gameObject).Subscribe(pause => {
                if (pause)
                {
                    gameManager.SetPartTimeCloseTime();
                    // 持ったコイン
                    gameManager.SetCoinCount(MyCoin.Value);

                    // 獲得経験値
                    gameManager.SetPartTimeExp(MyExp.Value);

                    // フィーバーは残り時間だけ（ロビー戻る際に制御します）記録しておきます
                    if (isFever)
                    {
                        PlayerPrefs.SetFloat("RemainFeverTime", fever.GetFeverTime());
                    }
                }
            });

            // Each server-time update reruns ElapsedTime without the screen-in variant.
            NotificationCenter.DefaultCenter.AddObserver(this, "OnServerTimeUpdated");
        }
        else
        {
            // 送信禁止
            gameManager.postCheckEnabled = false;
            // フッターInputをOFF
            footer.canvasGroup.interactable = false;

            // 一部制御
            if (!gameManager.IsPartTimeTutorialEnd())
            {
                // できてない場合
                StartTutorial();
            }
            else
            {
                StartTutorialGroup();
            }
        }
    }

    // チュートリアル1
    private void StartTutorial()
    {
        // Tutorial 1 resets key stamp 1 to zero, both on screen and in the save, before it starts.
        int id = 1;
        stampTables.SetStampValue(id, 0);
        gameManager.SetKeyStamp(id, 0);

        // When the tutorial finishes, coins and experience are saved, the tutorial flag is set,
        // and the group tutorial starts at once.
        PartTimeTutorial partTimeTutorial = Instantiate(PartTimeTutorialCreator.Create(),dialogCanvas);
        partTimeTutorial.Init(this, () => 
        {
            gameManager.SetCoinCount(MyCoin.Value);
            gameManager.SetPartTimeExp(MyExp.Value);

            // フラグ崩して
            gameManager.SetPartTimeTutorialEnd();
            StartTutorialGroup();
        });


        // ミニキャラ・カレタップ
        MessageBroker.Default.Receive<TapInfo>().TakeUntilDestroy(partTimeTutorial).Subscribe(tap =>
        {
            // Tutorial taps mirror the main handler, but live only as long as the tutorial object
            // and leave mobCount alone. Kare stamps go straight to GameManager without touching
            // stampTables or MyKeyItems.
            AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_tap", null);

            if (tap.charaId == 0)
            {
                // ミニキャラのタップ
                AddCoin(Const.MOB_COIN);
                AddExp(Const.MOB_EXP);

                // 出る場所違うが、タイミングはどちらも同じ
                // mob：2 single:3 group:8
                effectManager.CoinParticle(2, tap.position, Const.MOB_COIN);
            }
            else if (tap.isSingle)
            {
                // カレのタップ
                AddCoin(Const.KARE_COIN);
                int itemID = gameManager.GetKeyItemID(tap.charaId);
                gameManager.AddKeyStamp(itemID, 1);

                // 出る場所違うが、タイミングはどちらも同じ
                // mob：2 single:3 group:8
                effectManager.CoinParticle(3, tap.position, Const.KARE_COIN);
            }
        });
    }

    //チュートリアル２
    private void StartTutorialGroup()
    {
        // The group talk becomes the first child of the diary, so it draws beneath the diary's
        // other children.
        GroupTalk group = Instantiate(GroupTalkCreator.CreateTalk(), diary.transform);
        group.transform.SetSiblingIndex(0); // 一番下に移動
        JSONNode node = null;

        // The tutorial uses the group row with id 0. If no row has that id, the loop ends with
        // node at the last row.
        int tutoID = 0;
        for (int i = 0; i < gameManager.partTimeDiaryGroup.Count; i++)
        {
            node = gameManager.partTimeDiaryGroup[i];
            if (node["id"].AsInt == tutoID)
            {
                break;
            }
        }
        JSONArray charaID = node["characters"].AsArray;
        // The conversation is looked up by the row's talkKey and then by its talkNum.
        JSONNode init = gameManager.partTimeTalk[node["talkKey"].Value][node["talkNum"].AsInt];

        PartTimeTutorialGroup groupTuto = Instantiate(PartTimeTutorialGroupCreator.Create(), dialogCanvas);
        TutorialGroupDialog groupTutoDialog = Instantiate(TutorialGroupDialogCreator.CreateDialog(), dialogCanvas);

        // The header menu is hidden during the intro and shown again later with raycasts blocked,
        // so only the talk can be tapped.
        header.menuGroup.gameObject.SetActive(false);
        group.gameObject.SetActive(true);
        groupTuto.gameObject.SetActive(true);

        // Completion reward: 150 coins, group 0 unlocked, and a key stamp for each of the two
        // characters.
        group.Init(init["content"], () =>
        {
            effectManager.CoinParticleGroup(8, talkManager.GetGroupTalkEffectPosition(), 150);
            AnLockGroupTalk(tutoID);
            AddCoin(150);
            AddKeyStamp(charaID[0].AsInt, charaID[1].AsInt);
        });

        AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_bell", null);
        group.SetCharacter(charaID[0].AsInt, charaID[1].AsInt, init["init"]);

        // One second after screen-in the talk is hidden and the tutorial dialog is shown. Closing
        // that dialog brings the talk back, points a finger at the right-hand kare and makes the
        // talk ready to be tapped.
        group.ScreenIn(() => {
            DOVirtual.DelayedCall(1.0f, () =>
            {
                group.Visible(false);
                groupTutoDialog.gameObject.SetActive(true);
                groupTutoDialog.Init(() =>
                {
                    group.Visible(true);
                    header.menuGroup.gameObject.SetActive(true);
                    header.Menu(true);
                    header.menuGroup.blocksRaycasts = false;
                    groupTuto.CharacterFinger(group.kareR.transform.position);
                    group.SetReceiver();
                    group.ReadyTalk(true);
                });
            });
        });

        // Any tap on a non-mob character plays the tap sound and ends the finger guide.
        MessageBroker.Default.Receive<TapInfo>().TakeUntilDestroy(groupTuto).Subscribe(tap =>
        {
            // 音
            if (tap.charaId != 0)
            {
                AudioManager.Instance.PlaySE("sounds/ses/se_cafe_tap");
                groupTuto.End();
            }
        });

        // Destroying the group talk ends the group tutorial, keeps the coins and records the close
        // time. Two seconds later a return-home dialog appears.
        group.OnDestroyAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            // フラグ崩して
            gameManager.SetPartTimeGroupTutorialEnd();
            gameManager.SetCoinCount(MyCoin.Value);
            gameManager.SetPartTimeCloseTime();
            // ２秒後帰還ダイアログ
            DOVirtual.DelayedCall(2.0f, () =>
            {
                GameObject obj = ReturnHomeDialogCreator.CreateDialog();
                obj = Instantiate(obj, dialogCanvas);
                obj.SetActive(true);
            });
        });
    }
    /// <summary>
    /// Header and diary shortcut buttons that set the same state the normal flow uses.
    /// </summary>
    private void DebugButtons()
    {
        // カレ出現コールタイム減算
        header.kareDebugBtn.OnClickAsObservable().Where(_ => !isShowKare).TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            // A countdown of 1 makes the update timer start a visit about one second later; clicks
            // are ignored while a kare is showing.
            kareAddTime = 1;
        });

        // 経験値獲得・レベルアップ
        header.kareDebugBtn1.OnClickAsObservable().Where(_ => MyLv.Value < Const.MAX_LV).TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            // Adds exactly the remaining gap, so 70 of 100 adds 30 and triggers AddLv through the
            // MyExp handler.
            AddExp(nextLvExp - MyExp.Value);
        });

        header.kareDebugBtn2.OnClickAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            // Loads another scene by name; leaving this scene destroys this object.
            UnityEngine.SceneManagement.SceneManager.LoadScene("MiniCharaAnimation");
        });

        // カレ登場
        header.kareDebugBtn3.OnClickAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ => AddSingleDebug(header.kare + 1));

        // 次カレ指定
        header.kareDebugBtn3Next.OnClickAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ => header.NextDebugKare());

        // レベル解放全解放
        diary.debugLv.OnClickAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            // Unlocks every level diary row in memory only. No badge is set and nothing is saved
            // to GameManager.
            for (int i = 0; i < IsAnLockLvTalk.Length; i++)
            {
                IsAnLockLvTalk[i].Value = true;
            }
        });
        // グループ全解放
        diary.debugTalk.OnClickAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            for (int i = 0; i < IsAnLockGroupTalk.Length; i++)
            {
                IsAnLockGroupTalk[i].Value = true;
            }
        });
    }

    /// <summary>
    /// Handler for the notification registered in StartPartTime under this method's name.
    /// </summary>
    private void OnServerTimeUpdated()
    {
        ElapsedTime();
    }

    /// <summary>
    /// Catches up on time spent away. The elapsed seconds from GameManager become one mob per 3
    /// seconds and shorten the kare countdown. Nothing happens until the group tutorial is
    /// finished.
    /// </summary>
    private void ElapsedTime(bool screenIn = false)
    {
        // グループ達成時がチュートリアル状態ではない
        if (!gameManager.IsPartTimeGroupTutorialEnd())
        {
            Debug.Log("グループチュートリアルが未達成");
            return;
        }

        int value = gameManager.GetPartTimeElapsedTime();
        Debug.LogFormat("前回から{0}秒経過", value);

        // For example, 10 seconds away gives 3 mobs, but with 18 mobs present only 2 are added
        // because the loop stops at the cap. A running fever stops it as well.
        if (!isMobMax && value > 0)
        {
            // 3秒に1体増加
            int count = value / 3;
            Debug.LogFormat("{0}キャラ追加",count);
            for (; !isMobMax && !isFever && count > 0; count--)
            {
                AddMob(screenIn);
            }
        }

        // For example, 45 seconds left with 30 seconds away leaves 15; 60 seconds away clamps to
        // 0, so the visit starts on the next update frame.
        if (!isShowKare && value > 0)
        {
            // カレ登場カウント
            kareAddTime = Mathf.Max(0f, kareAddTime - value);
            Debug.LogFormat("カレ追加まで{0}秒", kareAddTime);
        }
    }

    /// <summary>
    /// Counts the mob and sets isMobMax once 20 exist. AddMob does not refuse past the cap itself,
    /// so callers check isMobMax first.
    /// </summary>
    private void AddMob(bool screenIn = false)
    {
        mobCount += 1;
        mobManager.AddMob(screenIn);
        isMobMax = mobCount >= 20;
    }

    // ランダムで登場させる。
    private void AddKare()
    {
        // isShowKare is set before the choice, so the countdown stops for both single and group
        // visits.
        isShowKare = true;
        // Random.Range(0, 100) returns 0 to 99, and only values above KARE_GROUP_PERCENT pick a
        // single. Values 0 through KARE_GROUP_PERCENT pick a group, a chance of KARE_GROUP_PERCENT
        // + 1 in 100.
        if (Random.Range(0, 100) > Const.KARE_GROUP_PERCENT)
        {
            AddSingle();
        }
        else
        {
            AddGroup();
        }
    }

    /// <summary>
    /// Plays one kare visit as a DOTween sequence that ends by timeout, tap or destruction.
    /// </summary>
    private void AddSingle()
    {
        // GetRandomKareIds keeps the previous single visitor from being picked again straight
        // away.
        int kareId = GetRandomKareIds(1)[0];

        Kare kare = talkManager.CreateKare(kareId);

        // キャラスポーン
        kare.Init(true, talkManager.GetFaceData(kare.id), null);
        kare.transform.SetPositionXY(talkManager.startR);
        // ちゃんとしたデフォルトへ
        kare.Face(talkManager.GetFaceData(kare.id));

        // Three independent 12–15 second waits. An untapped visit lasts its screen-in, 36–45
        // seconds of waits, 3 more seconds, and then its screen-out.
        float appealDelay = Random.Range(12.0f, 15.0f);
        float appealDelay2 = Random.Range(12.0f, 15.0f);
        float returnDelay = Random.Range(12.0f, 15.0f);

        // Shows the node's text with the user name substituted, sets face and blush from the node,
        // and plays the motion chosen by motionId. It returns the float from kare.Animation, which
        // no caller here uses.
        System.Func<JSONNode, float, float, float> Reaction = (node, fadeDelay, faceWait) => 
        {
            string text = node["text"];
            text = Common.GetUserNameReplace(text);
            talkManager.ShowSingleBalloon(text, fadeDelay);
            kare.Face(talkManager.GetFaceData(kare.id, node["faceId"].AsInt));
            kare.FaceBlush(node["blush"].AsBool);
            return kare.Animation(Const.MINI_CHARA_MOTION_STATES[node["motionId"].AsInt], faceWait);
        };

        // あらわれて
        Sequence seq = DOTween.Sequence()
        .AppendCallback(() => AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_bell", null))
        .Append(talkManager.ScreenIn(0, kare))
        .AppendCallback(() =>
        {
            AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_appeal", null);
            // The collider is enabled only after the screen-in finishes and is disabled again
            // before the goodbye, so the kare can be tapped only while it waits.
            kare.circleCollider2d.enabled = true;
            Reaction(talkManager.GetRandomCommingReact(kare.id), 3.0f, 2.5f);
        })
        // 時間経過でも依頼する
        .Append(DOVirtual.DelayedCall(appealDelay, () =>
        {
            AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_appeal", null);
            Reaction(talkManager.GetRandomAppealReact(kare.id), 3.0f, 0.0f);
        }))
        // さらに時間経過でも依頼する
        .Append(DOVirtual.DelayedCall(appealDelay2, () =>
        {
            AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_appeal", null);
            Reaction(talkManager.GetRandomAppealReact(kare.id), 3.0f, 0.0f);
        }))
        // 満足したらバイバイ
        .Append(DOVirtual.DelayedCall(returnDelay, () =>
        {
            kare.circleCollider2d.enabled = false;
            Reaction(talkManager.GetRandomReturnReact(kare.id), 0.0f, 0.5f);
        }))
        .AppendInterval(3.0f)
        .Append(talkManager.ScreenOut(0, kare))
        .AppendCallback(() => Destroy(kare.gameObject))
        .SetEase(Ease.Linear);

        // Destruction is the one exit for every path. It clears isShowKare so the countdown
        // resumes, and kills the sequence so no later step touches the destroyed kare.
        kare.gameObject.OnDestroyAsObservable().Subscribe(_ => {
            isShowKare = false;
            seq.Kill();
        });

        // Any non-mob tap skips the rest of the visit: the sequence is killed, the tap reaction
        // plays, and the kare fades after one second and is destroyed.
        MessageBroker.Default.Receive<TapInfo>().TakeUntilDestroy(kare).Subscribe(tap =>
        {
            if (tap.charaId != 0)
            {
                // スキップ
                seq.Kill();
                Reaction(talkManager.GetRandomTapReact(kare.id), 0f, 0f);
                // 一秒余韻を残して
                kare.FadeOut().SetDelay(1.0f).OnComplete(() => Destroy(kare.gameObject));
            }
        }).AddTo(this);

        // フィーバー時停止
        pauseKare.Where(_ => !isFever).TakeUntilDestroy(kare).Subscribe(value =>
        {
            // The Where drops changes made during fever. Fever sets pauseKare before isFever, and
            // its end clears isFever before releasing pauseKare, so both changes still pass. The
            // current value is also delivered when this subscription is made.
            if (value)
            {
                talkManager.HideSingleBalloon();
                seq.Pause();
                kare.Pause();
            }
            else
            {
                seq.Play();
                kare.Resume();
            }
        }).AddTo(this);
    }

    /// <summary>
    /// Same visit as AddSingle, but with an explicit id. It returns if a kare is already showing,
    /// and it bypasses GetRandomKareIds, leaving the recent-visitor list unchanged.
    /// </summary>
    private void AddSingleDebug(int id)
    {
        if (isShowKare)
        {
            return;
        }

        isShowKare = true;
        Kare kare = talkManager.CreateKare(id);

        // キャラスポーン
        kare.Init(true, talkManager.GetFaceData(kare.id), null);
        kare.transform.SetPositionXY(talkManager.startR);
        // ちゃんとしたデフォルトへ
        kare.Face(talkManager.GetFaceData(kare.id));

        float appealDelay = Random.Range(12.0f, 15.0f);
        float appealDelay2 = Random.Range(12.0f, 15.0f);
        float returnDelay = Random.Range(12.0f, 15.0f);

        System.Func<JSONNode, float, float, float> Reaction = (node, fadeDelay, faceWait) =>
        {
            string text = node["text"];
            text = Common.GetUserNameReplace(text);
            talkManager.ShowSingleBalloon(text, fadeDelay);
            kare.Face(talkManager.GetFaceData(kare.id, node["faceId"].AsInt));
            kare.FaceBlush(node["blush"].AsBool);
            return kare.Animation(Const.MINI_CHARA_MOTION_STATES[node["motionId"].AsInt], faceWait);
        };

        // あらわれて
        Sequence seq = DOTween.Sequence()
        .AppendCallback(() => AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_bell", null))
        .Append(talkManager.ScreenIn(0, kare))
        .AppendCallback(() =>
        {
            AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_appeal", null);
            kare.circleCollider2d.enabled = true;
            Reaction(talkManager.GetRandomCommingReact(kare.id), 3.0f, 2.5f);
        })
        // 時間経過でも依頼する
        .Append(DOVirtual.DelayedCall(appealDelay, () =>
        {
            AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_appeal", null);
            Reaction(talkManager.GetRandomAppealReact(kare.id), 3.0f, 0.0f);
        }))
        // さらに時間経過でも依頼する
        .Append(DOVirtual.DelayedCall(appealDelay2, () =>
        {
            AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_appeal", null);
            Reaction(talkManager.GetRandomAppealReact(kare.id), 3.0f, 0.0f);
        }))
        // 満足したらバイバイ
        .Append(DOVirtual.DelayedCall(returnDelay, () =>
        {
            kare.circleCollider2d.enabled = false;
            Reaction(talkManager.GetRandomReturnReact(kare.id), 0.0f, 0.5f);
        }))
        .AppendInterval(3.0f)
        .Append(talkManager.ScreenOut(0, kare))
        .AppendCallback(() => Destroy(kare.gameObject))
        .SetEase(Ease.Linear);

        kare.gameObject.OnDestroyAsObservable().Subscribe(_ => {
            isShowKare = false;
            seq.Kill();
        });

        MessageBroker.Default.Receive<TapInfo>().TakeUntilDestroy(kare).Subscribe(tap =>
        {
            if (tap.charaId != 0)
            {
                // スキップ
                seq.Kill();
                Reaction(talkManager.GetRandomTapReact(kare.id), 0f, 0f);
                // 一秒余韻を残して
                kare.FadeOut().SetDelay(1.0f).OnComplete(() => Destroy(kare.gameObject));
            }
        }).AddTo(this);

        // フィーバー時停止
        pauseKare.Where(_ => !isFever).TakeUntilDestroy(kare).Subscribe(value =>
        {
            if (value)
            {
                talkManager.HideSingleBalloon();
                seq.Pause();
                kare.Pause();
            }
            else
            {
                seq.Play();
                kare.Resume();
            }
        }).AddTo(this);
    }

    // 登場させカレを用意とグループトークを走らせる処理
    private void AddGroup()
    {
        // Starts a group visit. A random group row supplies two characters and their conversation,
        // and the talk object is placed beneath the diary's other children.
        GroupTalk group = Instantiate(GroupTalkCreator.CreateTalk(), diary.transform);
        group.transform.SetSiblingIndex(0); // 一番下に移動
        group.gameObject.SetActive(true);
        int num = Random.Range(0, gameManager.partTimeDiaryGroup.Count);
        JSONNode node = gameManager.partTimeDiaryGroup[num];
        int id = node["id"].AsInt;
        JSONArray charaID = node["characters"].AsArray;

        int charaL = charaID[0].AsInt;
        int charaR = charaID[1].AsInt;
        JSONNode init = gameManager.partTimeTalk[node["talkKey"].Value][node["talkNum"].AsInt];
        // The talk is shown blurred while the row at index num is still locked.
        bool blurTalk = !IsAnLockGroupTalk[num].Value;

        // SetTalk gets two callbacks: one adds key stamps for both characters, and the other plays
        // the coin effect, unlocks the group row by its id and adds 150 coins.
        group.SetTalk(charaL, charaR, init["content"], init["init"],
            () => AddKeyStamp(charaL, charaR),
            () =>
            {
                effectManager.CoinParticleGroup(8, talkManager.GetGroupTalkEffectPosition(), 150);
                AnLockGroupTalk(id);
                AddCoin(150);
            },
            blurTalk);

        // Destroying the group completes this stream, which clears isShowKare and releases
        // pauseMob, including the pause set by a group tap. Pause changes reach the group only
        // outside fever.
        pauseKare.TakeUntilDestroy(group).DoOnCompleted(() => { isShowKare = false; pauseMob.Value = false; }).Where(_ => !isFever).Subscribe(value => group.Pause(value));
    }
    private void FreeFever()
    {
        // The next free-fever time is scheduled before the fever starts.
        gameManager.SetNextFreeFeverTime();
        Fever();
    }

    private void ItemFever()
    {
        // Consumes one fever item and sends an analytics event.
        gameManager.MinusItemCount((int)ItemNo.Fever,1);
        Common.sendUnityAnalyze("itemFever", null);
        Fever();
    }

    private void DiaFever()
    {
        AudioManager audioManager = AudioManager.Instance;
        // A diamond fever needs CallerelManager to accept a point request and not be
        // mid-connection; otherwise an error sound and dialog appear and no fever starts.
        if (!CallerelManager.Instance.CanPointRequest() || CallerelManager.Instance._isConnecting)
        {
            audioManager.PlaySE("sounds/res/ng");

            // CallerelConnectingErrorを表示
            GameObject obj = CommonDialogCreator.CreateDialog("CallerelConnectingError");
            Instantiate(obj, Common.GetActiveSceneCanvas().transform);
        }
        else
        {
            // Taps stay off while the diamond request runs, and only the success callback turns
            // them back on and starts the fever.
            isTapOk = false;

            gameManager.MinusPointCount(Const.FEVER_USE_DIA, "dia", 1, () => 
            {
                Common.sendUnityAnalyze("diaFever", null);
                isTapOk = true;
                Fever();
            });

        }
    }

    // 1回15秒
    private void Fever(int time = Const.FEVER_TIME)
    {
        // Coins before the fever, used to report the fever's earnings; 500 before and 740 after
        // reports 240.
        int tempCoin = MyCoin.Value;

        // pauseKare is set while isFever is still false, so the kare subscriptions that filter on
        // fever still see the pause.
        pauseKare.Value = true;

        isFever = true;
        header.menuGroup.alpha = 0f;
        stampTables.stampGroup.alpha = 0f;

        mobManager.Fever();
        AudioManager.Instance.PlayBgm("sounds/bgms/bgm_cafe_fever");
        fever.SetFeverTime(time);

        // The intro animation runs first, then FeverCoroutine. Each value it emits adds a mob if
        // below the cap, and its completion ends the fever. The chain is disposed with this
        // object.
        Observable.FromCoroutine(fever.StartFeverAnimation)
            .SelectMany(_ => Observable.FromCoroutine<Unit>(value => fever.FeverCoroutine(value)))
            .DoOnCompleted(() =>
            {
                isTapOk = false;
                mobManager.Pause();
                // Mobs stay paused and taps off until EndFever's callback deletes the stored
                // remainder, restores the BGM and header, and clears isFever.
                fever.EndFever(() =>
                {
                    PlayerPrefs.DeleteKey("RemainFeverTime");
                    AudioManager.Instance.PlayBgm("sounds/bgms/bgm_cafe");
                    isTapOk = true;
                    isFever = false;
                    header.menuGroup.alpha = 1.0f;
                    stampTables.stampGroup.alpha = 1.0f;

                    int coin = MyCoin.Value - tempCoin;
                    // With no coins earned, kares and mobs resume at once. Otherwise mobs return
                    // to normal speed but stay paused until ShowFeverMovieDialog releases them.
                    if (coin == 0)
                    {
                        // 動作再開
                        pauseKare.Value = false;
                        mobManager.Play();
                    }
                    else
                    {
                        // 動画広告みるかとうか、動画見るか見ないかはダイアログ側で動かします
                        mobManager.SetSpeed(Const.NORMAL_SPEED);
                        mobManager.Pause();
                        ShowFeverMovieDialog(coin);
                    }
                });
            })
            .Subscribe(_ => { if (!isMobMax) { AddMob(); } })
            .AddTo(gameObject);

        // フィーバー時停止
        pauseMob.Skip(1).TakeUntilDisable(fever.content).Subscribe(value => fever.Pause(value));
    }

    private void ContinueFever()
    {
        // Resumes a fever cut short in a previous session. A stored 7.2 seconds becomes 8 through
        // CeilToInt; 0 or a missing key starts the normal BGM and releases both pause flags.
        float remainFeverTime = PlayerPrefs.GetFloat("RemainFeverTime", 0f);

        if (remainFeverTime > 0)
        {
            Debug.Log("フィーバー再開");
            Debug.Log("残りフィーバー : " + remainFeverTime);
            Fever(Mathf.CeilToInt(remainFeverTime));
        }
        else
        {
            AudioManager.Instance.PlayBgm("sounds/bgms/bgm_cafe");
            pauseMob.Value = false;
            pauseKare.Value = false;
        }
    }

    // ダイアリー登録通知
    private void ShowTelop(string text)
    {
        // Announces the diary title added by a level-up.
        telop.ShowTelop(string.Format("ダイアリーに「{0}」が追加されました", text));
    }

    private void ShowScenario(int scenarioId, System.Action comp = null)
    {
        // Opening a level scenario clears that row's badge, in memory and in the save.
        SetBadgeLvTalk(scenarioId, false);
        string scenarioType = "parttime";
        GameObject obj = ScenarioDialogCreator.CreateDialog(scenarioType, scenarioId);
        obj = Instantiate(obj, diary.transform);

        // First() makes the closing logic run once: the optional callback runs, then the fever or
        // normal BGM returns depending on isFever.
        obj.OnDestroyAsObservable().First().Subscribe(_ => {
            if (comp != null)
            {
                comp();
            }

            // フィーバー中だったら
            if (isFever)
            {
                AudioManager.Instance.PlayBgm("sounds/bgms/bgm_cafe_fever");
            }
            else
            {
                AudioManager.Instance.PlayBgm("sounds/bgms/bgm_cafe");
            }
        });

    }

    /// <summary>
    /// Acts only after Start's scenario-return path set isFinishScenario, and clears it so repeated
    /// notifications do nothing. pauseKare is released by ContinueFever or by the fever's end.
    /// </summary>
    private void ScenarioDialogFinishScenario()
    {
        // 機能終了関連処理
        if (isFinishScenario)
        {
            isFinishScenario = false;
            pauseMob.Value = false;
            ContinueFever();
        }
    }
    // レベルアップ通知
    private void ShowLvUpDialog(int lv)
    {
        // lv is the level before AddLv increments it, so this is the reward row of the level being
        // left; the scenario dialog shows lv + 1 and the item dialog shows lv.
        JSONNode reward = gameManager.partTimeLvReward[lv];
        int type = reward["RewardType"].AsInt;
        System.Action comp = null;

        // EventID
        if (type == 1000)
        {
            // シナリオロード
            int scenarioId = reward["RewardCount"].AsInt;
            // RewardType 1000 is a scenario reward: RewardCount indexes the level diary table, and
            // the matching row is unlocked and badged right away, before the dialog opens.
            JSONNode node = gameManager.partTimeDiaryLv[scenarioId];
            if (node != null)
            {
                AnLockLvTalk(node["talkNum"].AsInt);
                comp = () => 
                {
                    JSONArray characters = node["characters"].AsArray;
                    List<int> kareIds = new List<int>();

                    // Only character ids 3 to 8 can be listed, and each pair only while its
                    // prologue is unread. For characters [1, 3, 6], 1 is always dropped, 3 is kept
                    // if prologue 1 is unread, and 6 is kept if prologue 2 is unread.
                    for (int i = 0; i < characters.Count; i++)
                    {
                        int charaId = characters[i].AsInt;
                        if (charaId > 2)
                        {

                            if (charaId <= 4)
                            {
                                // プロ1
                                if (!gameManager.IsReadScenario("prologue", 1))
                                {
                                    kareIds.Add(charaId);
                                }
                            }
                            else if (charaId <= 6)
                            {
                                // プロ2
                                if (!gameManager.IsReadScenario("prologue", 2))
                                {
                                    kareIds.Add(charaId);
                                }
                            }
                            else if (charaId <= 8)
                            {
                                // プロ3
                                if (!gameManager.IsReadScenario("prologue", 3))
                                {
                                    kareIds.Add(charaId);
                                }
                            }
                        }
                    }

                    // The level-up dialog gets two callbacks: one plays the scenario and releases
                    // the pauses when it closes, and the other releases them and shows the title
                    // telop.
                    AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_lvup", null);
                    pauseMob.Value = true;
                    pauseKare.Value = true;
                    lvupDialog.ShowLvScenario(lv + 1, kareIds.ToArray(),
                        () =>
                        {
                            ShowScenario(scenarioId, () =>
                            {
                                pauseMob.Value = false;
                                pauseKare.Value = false;
                            });
                        },
                        () => {
                            pauseMob.Value = false;
                            pauseKare.Value = false;
                            ShowTelop(node["title"]);
                        });
                };

            }
            else
            {
                Debug.LogError("ShowLvUpDialog : Null");
            }
        }
        else 
        {
            // 各報酬
            if (type == 999)
            {
                // Type 999 grants diamonds and any other type grants the item with that id. The
                // gift key joins the server time with the type and count, for example time_3_5 for
                // type 3 and count 5.
                gameManager.AddLocalGift("dia", 0, reward["RewardCount"].AsInt, DateTimeServer.GetNowTimeStr() + "_dia", 4, "バイトLvアップの報酬");
            }
            else
            {
                gameManager.AddLocalGift(string.Empty, reward["RewardType"].AsInt, reward["RewardCount"].AsInt, DateTimeServer.GetNowTimeStr() + "_" + (string)reward["RewardType"] + "_" + (string)reward["RewardCount"], 4, "バイトLvアップの報酬");
            }
            comp = () =>
            {
                string spriteName = null;
                string itemName = null;
                // Picks the sprite and display name for the reward type; types not listed leave
                // both null.
                switch (type)
                {
                    case (int)LocalGiftItemID.HPRecovery:
                        spriteName = "image_item01";
                        itemName = "エナジーバー";
                        break;
                    case (int)LocalGiftItemID.HintGlass:
                        spriteName = "image_item02";
                        itemName = "ヒントメガネ";
                        break;
                    case (int)LocalGiftItemID.Coin:
                        spriteName = "image_item04";
                        itemName = "コイン";
                        break;
                    case (int)LocalGiftItemID.KeyItemGreen:
                        spriteName = "image_keyitem1";
                        itemName = "キミドリの鍵";
                        break;
                    case (int)LocalGiftItemID.KeyItemOrange:
                        spriteName = "image_keyitem2";
                        itemName = "ダイダイの鍵";
                        break;
                    case (int)LocalGiftItemID.KeyItemBlue:
                        spriteName = "image_keyitem3";
                        itemName = "ミズイロの鍵";
                        break;
                    case (int)LocalGiftItemID.KeyItemRed:
                        spriteName = "image_keyitem4";
                        itemName = "モモイロの鍵";
                        break;
                    case (int)LocalGiftItemID.Fever:
                        spriteName = "image_item03";
                        itemName = "マネキネコ";
                        break;
                    case 999:
                        // 999固有
                        spriteName = "image_item05";
                        itemName = "ダイヤ";
                        break;
                }

                AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_lvup", null);
                pauseMob.Value = true;
                pauseKare.Value = true;
                lvupDialog.ShowLvReward(_spriteAtlas.GetSprite(spriteName), lv, spriteName, itemName, reward["RewardCount"].AsInt);

                // 閉じたらスタート
                lvupDialog.OnDisableAsObservable().First().Subscribe(_ =>
                {
                    pauseMob.Value = false;
                    pauseKare.Value = false;
                });
            };
        }

        // Queued through ShowDialog, so it waits for any registered dialog that is still open.
        ShowDialog(comp, lvupDialog.gameObject);
    }

    /// <summary>
    /// 鍵ゲットのお知らせ
    /// </summary>
    /// <param name="note">groupId を含む通知</param>
    private void ShowKeyGetDialog(NotificationCenter.Notification note)
    {
        // Notifications without data are ignored.
        if (note.data != null)
        {
            // The stamp animation stays paused until the key dialog closes.
            stampTables.seq.Pause();
            int groupId = 0;
            foreach (System.Collections.DictionaryEntry dic in note.data)
            {
                // groupId stays 0 unless an entry with key "groupId" is present.
                if (dic.Key.Equals("groupId")) groupId = (int)dic.Value;
            }

            System.Action comp = () => 
            {
                AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_getkey", null);
                isDialog = true;
                pauseMob.Value = true;
                // The sprite name uses groupId + 1, so group 0 shows image_keyitem1. isDialog
                // blocks both tap handlers until the dialog is disabled.
                getKeyDialog.Show(_spriteAtlas.GetSprite(string.Format("image_keyitem{0}", groupId + 1)), groupId, gameManager.GetKeyItemCount(groupId));
                getKeyDialog.OnDisableAsObservable().Subscribe(_ => 
                {
                    isDialog = false;
                    stampTables.seq.Play();
                    pauseMob.Value = false;
                });

            };
            ShowDialog(comp, getKeyDialog.gameObject);
        }
    }

    // フィーバー通知
    private void ShowFeverDialog()
    {
        // The fever dialog will not open while the registered dialog is still active.
        if (dialog && dialog.activeSelf) 
        {
            return;
        }
        System.Action comp = () => 
        {
            pauseMob.Value = true;
            pauseKare.Value = true;
            feverDialog.Show();
            feverDialog.OnDisableAsObservable().First().Subscribe(_ => {
                pauseMob.Value = false;
                pauseKare.Value = false;
            });

            // フリーフィーバーボタン挙動
            gameManager.useOKFreeFever.TakeUntilDisable(feverDialog).Subscribe(value => feverDialog.UseOk(value));
        };

        ShowDialog(comp, feverDialog.gameObject);
    }

    private void ShowFeverMovieDialog(int coin)
    {
        // If no video ad is ready, the pauses are released at once and no dialog is shown.
        if (VideoAdManager.Instance.isReadyPlayMovie())
        {
            System.Action comp = () =>
            {
                pauseMob.Value = true;
                pauseKare.Value = true;
                feverMovieDialog.Show(coin);
                feverMovieDialog.OnDisableAsObservable().Subscribe(_ => {
                    pauseMob.Value = false;
                    pauseKare.Value = false;
                });
            };

            ShowDialog(comp, feverMovieDialog.gameObject);
        }
        else
        {
            pauseMob.Value = false;
            pauseKare.Value = false;
        }
    }

    // 最後に呼び出すダイアログが出てたタラな
    private void ShowDialog(System.Action show, GameObject obj)
    {
        // ダイアログが出ちゃってたら
        if (dialog && dialog.activeSelf)
        {
            // 終わり次第今回のを出す
            dialog.OnDisableAsObservable().First().Subscribe(_ => show()).AddTo(gameObject);
        }
        else
        {
            // そのまま表示
            show();
        }
        // 同時に登録
        dialog = obj;
    }

    // ダイアリー通知
    private void ShowDiary()
    {
        // The diary opens only when no registered dialog is active, and mobs and kares stay paused
        // until HideDiary.
        if (dialog && dialog.activeSelf)
        {
            return;
        }
        AudioManager.Instance.PlaySE("sounds/ses/button00");
        pauseMob.Value = true;
        pauseKare.Value = true;
        diary.content.SetActive(true);
    }

    // ダイアリー閉じる通知
    private void HideDiary()
    {
        // Releases both pause flags unconditionally.
        AudioManager.Instance.PlaySE("sounds/ses/button00");
        pauseMob.Value = false;
        pauseKare.Value = false;
        diary.content.SetActive(false);
    }

    // 経験値追加
    public void AddExp(int value)
    {
        // 上限突破は許可無し
        if (MyLv.Value >= Const.MAX_LV)
        {
            return;
        }

        // The MyExp subscription in Start performs any level-up that this change causes.
        MyExp.Value += value;
        effectManager.ExpParticle();
    }

    // レベルアップ関連処理（ダイアログ）
    public void AddLv()
    {
        // The dialog is prepared from the level before the increment below.
        ShowLvUpDialog(MyLv.Value);

        // The surplus carries over. It is written back after the level and threshold update, so
        // the MyExp handler checks it against the new threshold.
        int surplusExp = MyExp.Value - nextLvExp;

        // Raising MyLv redraws the header through its subscription, and the new level is then
        // saved.
        MyLv.Value += 1;

        // 次のレベルに上がるのに必要な経験値
        nextLvExp = gameManager.partTimeLvReward[MyLv.Value]["NextLvExp"].AsInt;

        gameManager.SetPartTimeLv(MyLv.Value);

        MyExp.Value = surplusExp;

        // レベルアップ経験値デバッグ
        header.SetDebugExp(MyExp.Value, nextLvExp);
    }

    // 金獲得
    public void AddCoin(int value)
    {
        AudioManager.Instance.PlaySE("sounds/ses/se_cafe_coin");
        MyCoin.Value += value;
    }

    // 鍵シングル
    private void AddKeyStamp(int charaID)
    {
        // A single visit gives one stamp on the card of the key item that matches the character.
        int itemNum = gameManager.GetKeyItemID(charaID);
        // 実績スタンプ
        stampTables.PutStamp(itemNum, gameManager.GetKeyStamp(itemNum), 1);

        // 鍵追加
        if (gameManager.AddKeyStamp(itemNum, 1))
        {
            // GameManager's true result is taken as a completed key and raises the header count.
            MyKeyItems[itemNum].Value += 1;
        }
    }

    // キー２人
    private void AddKeyStamp(int charaA, int charaB)
    {
        int itemIDA = gameManager.GetKeyItemID(charaA);
        int itemIDB = gameManager.GetKeyItemID(charaB);

        // When both characters map to the same item, that card gets two stamps in one call and
        // gains at most one key. Distinct items each get one stamp and may each gain a key.
        bool overlap = itemIDA == itemIDB;
        // 実績スタンプの処理
        if (overlap)
        {
            stampTables.PutStamp(itemIDA, gameManager.GetKeyStamp(itemIDA), 2);
        }
        else
        {
            stampTables.PutStamps(itemIDA, itemIDB, gameManager.GetKeyStamp(itemIDA), gameManager.GetKeyStamp(itemIDB), 1);
        }
        // 鍵追加
        if (overlap)
        {
            if (gameManager.AddKeyStamp(itemIDA, 2))
            {
                MyKeyItems[itemIDA].Value += 1;
            }
        }
        else
        {
            if (gameManager.AddKeyStamp(itemIDA, 1))
            {
                MyKeyItems[itemIDA].Value += 1;
            }

            if (gameManager.AddKeyStamp(itemIDB, 1))
            {
                MyKeyItems[itemIDB].Value += 1;
            }
        }
    }

    /// <summary>
    /// バッジONOFF
    /// </summary>
    /// <param name="num">ダイアリー番号</param>
    /// <param name="value">ON:true</param>
    public void SetBadgeLvTalk(int num, bool value)
    {
        // The flag update drives the diary part's badge and badgeCount, and the value is saved to
        // GameManager.
        IsBadgeLvTalk[num].Value = value;
        gameManager.SetBadgeDiaryLvTalk(num, value);
    }

    // レベル解放
    public void AnLockLvTalk(int num)
    {
        // Repeated unlocks do nothing. The badge is set before the unlock flag, so the row appears
        // already badged.
        if (IsAnLockLvTalk[num].Value)
        {
            return;
        }
        SetBadgeLvTalk(num, true);
        IsAnLockLvTalk[num].Value = true;
        gameManager.SetAnLockDiaryLvTalk(num);
    }

    // グループ解放
    public void AnLockGroupTalk(int num)
    {
        // Group rows unlock without a badge.
        if (IsAnLockGroupTalk[num].Value)
        {
            return;
        }
        IsAnLockGroupTalk[num].Value = true;
        gameManager.SetAnLockDiaryGroupTalk(num);
    }

    // コインTrans取得
    public Transform GetCoinIconTrans()
    {
        // Transform.Find returns null if the path under the header does not exist.
        return header.transform.Find("CoinView/ImageCoin");
    }

    // 経験値バーTrans取得
    public Transform GetExpBarTrans()
    {
        return header.transform.Find("Level/barFrame");
    }

    /// <summary>
    /// 直前に登場したキャラを除いてランダムに取得する
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    private List<int> GetRandomKareIds(int count)
    {
        // Draws count ids without repeats from the pool, then returns the previous picks to the
        // pool and records this call's picks as the new recent list. With pool 1–8, picking 5
        // leaves 5 out of the next draw, and the next pick, say 2, puts 5 back.
        List<int> outputIds = new List<int>();
        for (int i = 0; i < count; i++)
        {
            int id = charaIds[Random.Range(0, charaIds.Count)];
            charaIds.Remove(id);
            outputIds.Add(id);
        }

        if (rentKareIds.Count > 0)
        {
            charaIds.AddRange(rentKareIds);
            rentKareIds.Clear();
        }
        rentKareIds.AddRange(outputIds);

        return outputIds;
    }

    private void OnValidate()
    {
        // Unity calls OnValidate in the editor when inspector values change, so ticking isValidate
        // clears SaveData, resets the user key and deletes all PlayerPrefs.
        if (isValidate == true)
        {
            isValidate = false;

            // すべてのデータを削除
            SaveData.Clear();
            CallerelManager.Instance.ResetUserKey();
            PlayerPrefs.DeleteAll();
        }
    }
}
