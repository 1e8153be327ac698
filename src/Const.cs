/*
 * Holds the game's fixed values in one static class: currency kind numbers, analytics event names,
 * gameplay tuning numbers, Japanese dialog and share text, and lookup lists. Nothing here changes
 * at run time. Scalars are const, and each list is a static readonly ReadOnlyCollection wrapping
 * an array built when the type initializes, so no call order is needed before reading them. Many
 * strings carry composite-format slots such as {0} and {1}, and string.Format throws
 * FormatException when a caller passes fewer arguments than the highest slot needs.
 * CLEAR_DIALOG_TEXT and CLEAR_DIALOG_FACE both hold 17 entries, while REVIEW_SERIF and BUG_SERIF
 * hold 5 with an empty string at index 0.
 */
using System.Collections.ObjectModel;

/// <summary>
/// Every member is static, so the class is read without an instance. Const values are copied into
/// each caller when it compiles, so another assembly sees a changed value only after it is rebuilt.
/// Currency kinds share one int range: DAIYA0 to DAIYA4 are 0 to 4 and SALE_DAIYA0 to SALE_DAIYA3
/// are 5 to 8, so a new kind needs a number not yet used. KARE_DOUBLE_COIN is derived as 50 × 3 =
/// 150 and changes whenever KARE_COIN does. Some texts repeat numbers held in members, such as
/// FEVER_TIME 15 in FEVER_DIALOG_CONFIRM_TEXT and TIME_CYCLE's 4, 12, 20 in FEVER_DIALOG_FREE_TEXT,
/// so those texts must be edited by hand to stay in step.
/// </summary>
public static class Const {
    /// <summary>ダイヤ</summary>
    /// <remarks>購入・引継ぎ用ダイヤ</remarks>
    public const int DAIYA0 = 0;

    /// <summary>ダイヤ</summary>
    /// <remarks>クエスト・報酬用ダイヤ</remarks>
    public const int DAIYA1 = 1;

    /// <summary>ダイヤ</summary>
    /// <remarks>プレゼントでもらえるダイヤ</remarks>
    public const int DAIYA2 = 2;

    /// <summary>ダイヤ</summary>
    /// <remarks>ガチャでもらえるダイヤ</remarks>
    public const int DAIYA3 = 3;

    /// <summary>ダイヤ</summary>
    /// <remarks>ゲーム中に手に入るダイヤ</remarks>
    public const int DAIYA4 = 4;
    
    /// <summary>ダイヤのかけら</summary>
    /// <remarks>購入・引継ぎ用ダイヤのかけら</remarks>
    public const int SALE_DAIYA0 = 5;

    /// <summary>ダイヤのかけら</summary>
    /// <remarks>クエスト・報酬用ダイヤのかけら</remarks>
    public const int SALE_DAIYA1 = 6;

    /// <summary>ダイヤのかけら</summary>
    /// <remarks>プレゼントでもらえるダイヤのかけら</remarks>
    public const int SALE_DAIYA2 = 7;

    /// <summary>ダイヤのかけら</summary>
    /// <remarks>ガチャでもらえるダイヤのかけら</remarks>
    public const int SALE_DAIYA3 = 8;

    /// <summary>広告ID</summary>
    public const string UNITY_ADS_IOS = "YOUR_UNITY_ADS_IOS_GAME_ID";

    /// <summary>広告ID</summary>
    public const string UNITY_ADS_ANDROID = "YOUR_UNITY_ADS_ANDROID_GAME_ID";

    /// <summary>ラッキーダイヤガチャ回した時</summary>
    public const string ANALYTICS_EVENT_GACHA_LUCKY = "gachaLucky";

    /// <summary>プレミアムガチャ回した時</summary>
    public const string ANALYTICS_EVENT_GACHA_PREMIUM = "gachaPremium";

    /// <summary>HPMAXで購入した時</summary>
    public const string ANALYTICS_EVENT_SHOP_HPMAXUP = "shopHPMaxUP";

    /// <summary>キーアイテム鍵で購入した時</summary>
    public const string ANALYTICS_EVENT_SHOP_KEYITEM = "shopKeyItem";

    /// <summary>800コインで購入した時</summary>
    public const string ANALYTICS_EVENT_SHOP_COIN_800 = "shopCoin800";

    /// <summary>初回起動時</summary>
    public const string ANALYTICS_EVENT_INITIAL_ACTIVATION = "initialActivation";

    /// <summary>グループチュートリアル終了時</summary>
    public const string ANALYTICS_EVENT_TUTORIAL_GROUP_FINISHED = "tutorialGroupFinished";

    /// <summary>シングルチュートリアル終了時</summary>
    public const string ANALYTICS_EVENT_TUTORIAL_SINGLE_FINISHED = "tutorialSingleFinished";

    /// <summary>バイトチュートリアル終了時</summary>
    public const string ANALYTICS_EVENT_TUTORIAL_PARTTIME_FINISHED = "tutorialPartTimeFinished";

    /// <summary>グループ通常エンドを初めてクリアしたとき（無課金ユーザー）</summary>
    public const string ANALYTICS_EVENT_GROUPEND_FIRST_CLEAR_PAYLESS_USERS = "groupEndClearPaylessUsers";

    /// <summary>グループ通常エンドを初めてクリアしたとき（課金ユーザー）</summary>
    public const string ANALYTICS_EVENT_GROUPEND_FIRST_CLEAR_PAID_USERS = "groupEndFirstClearPaidUsers";

    /// <summary>シングル通常エンドを初めてクリアしたとき（無課金ユーザー）</summary>
    public const string ANALYTICS_EVENT_SINGLEEND_FIRST_CLEAR_PAYLESS_USERS = "singleEndFirstClearPaylessUsers";

    /// <summary>シングル通常エンドを初めてクリアしたとき（課金ユーザー）</summary>
    public const string ANALYTICS_EVENT_SINGLEEND_FIRST_CLEAR_PAID_USERS = "singleEndFirstClearPaidUsers";

    /// <summary>グループ通常エンドを最後までクリアしたとき（無課金ユーザー）</summary>
    public const string ANALYTICS_EVENT_GROUPEND_ALL_CLEAR_PAYLESS_USERS = "groupEndAllClearPaylessUsers";

    /// <summary>グループ通常エンドを最後までクリアしたとき（課金ユーザー）</summary>
    public const string ANALYTICS_EVENT_GROUPEND_ALL_CLEAR_PAID_USERS = "groupEndAllClearPaidUsers";

    /// <summary>シングル通常エンドを最後までクリアしたとき（無課金ユーザー）</summary>
    public const string ANALYTICS_EVENT_SINGLEEND_ALL_CLEAR_PAYLESS_USERS = "singleEndAllClearPaylessUsers";

    /// <summary>シングル通常エンドを最後までクリアしたとき（課金ユーザー）</summary>
    public const string ANALYTICS_EVENT_SINGLEEND_ALL_CLEAR_PAID_USERS = "singleEndAllClearPaidUsers";

    /// <summary>シングルハッピーエンドを最後までクリアしたとき（無課金ユーザー）</summary>
    public const string ANALYTICS_EVENT_SINGLEEND_ALL_HAPPY_CLEAR_PAYLESS_USERS = "singleEndAllHappyClearPaylessUsers";

    /// <summary>シングルハッピーエンドを最後までクリアしたとき（課金ユーザー）</summary>
    public const string ANALYTICS_EVENT_SINGLEEND_ALL_HAPPY_CLEAR_PAID_USERS = "singleEndAllHappyClearPaidUsers";

    /// <summary>シングルのシナリオを開いた時</summary>
    public const string ANALYTICS_EVENT_SINGLE_CHARACTER_OPEN = "singleCharacterOpen{0}";

    /// <summary>シングルのキャラ+通常エンドを開いた時</summary>
    public const string ANALYTICS_EVENT_SINGLE_NORMAL_END = "singleNormalEnd{0}";

    /// <summary>シングルのキャラ+ハッピーエンドを開いた時</summary>
    public const string ANALYTICS_EVENT_SINGLE_HAPPY_END = "singleHappyEnd{0}";

    /// <summary>ホームでHP回復剤を使った時</summary>
    public const string ANALYTICS_EVENT_ITEM_HPRECOVERY = "itemHPRecovery";

    /// <summary>ホームでダイヤでHP回復したとき</summary>
    public const string ANALYTICS_EVENT_DIA_HPRECOVERY = "diaHPRecovery";

    /// <summary>ホームでフィーバーマネキネコを使った時</summary>
    public const string ANALYTICS_EVENT_ITEM_FEVER = "itemFever";

    /// <summary>ホームでダイヤでフィーバーしたとき</summary>
    public const string ANALYTICS_EVENT_DIA_FEVER = "diaFever";

    /// <summary>ホームでヒントアイテムを使った時</summary>
    public const string ANALYTICS_EVENT_ITEM_HINT = "itemHint";

    /// <summary>ホームでダイヤでヒントを開放したとき</summary>
    public const string ANALYTICS_EVENT_DIA_HINT = "diaHint";

    /// <summary>動画広告でHP回復剤を獲得した時</summary>
    public const string ANALYTICS_EVENT_MOVIE_HPRecovery = "movieHPRecovery";

    /// <summary>ためなおせた時</summary>
    public const string ANALYTICS_EVENT_MOVIE_REDOING_CHOICE = "movieRedoingChoice";

    /// <summary>デイリーボーナスを受け取った時</summary>
    public const string ANALYTICS_EVENT_MOVIE_LOGIN_BONUS = "movieLoginBonus";

    /// <summary>動画広告でクリアボーナスを獲得した時</summary>
    public const string ANALYTICS_EVENT_MOVIE_CLEAR_BONUS = "movieClearBonus";

    /// <summary>20なら2～21人が登場し、休憩を挟む</summary>
    public const int ADD_MOB_MAX = 20;

    /// <summary>通常速度</summary>
    public const float NORMAL_SPEED = 1.0f;

    /// <summary>フィーバー速度</summary>
    public const float FEVER_SPEED = 5.0f;

    /// <summary>一般お客コイン</summary>
    public const int MOB_COIN = 3;

    /// <summary>一般お客経験値</summary>
    public const int MOB_EXP = 3;

    /// <summary>複カレ間の合間</summary>
    public const float MOB_INTERVAL = 3;

    /// <summary>登場コイン</summary>
    public const int KARE_COIN = 50;

    /// <summary>フィーバー登場コイン</summary>
    public const int KARE_DOUBLE_COIN = KARE_COIN * 3;

    /// <summary>単カレの間に入る一般客数</summary>
    public const float KARE_INTERVAL = 50.0f;

    /// <summary>Happy/Normal確率 / この数値の半分 / この数値分入れ替わって登場</summary>
    public const float KARE_RETRUN = 180.0f;

    /// <summary>最大レベル</summary>
    public const int MAX_LV = 80;

    /// <summary>ダイアリーでのスタンプ最大値</summary>
    public const int MAX_STAMP = 5;

    /// <summary>マネキネコ時間</summary>
    public const int FEVER_TIME = 15;

    /// <summary>マネキネコ</summary>
    public const int FEVER_MAX_COUNT = 3;

    /// <summary>マネキネコダイヤ消費数</summary>
    public const int FEVER_USE_DIA = 3;

    /// <summary>グループトーク割合</summary>
    public const int KARE_GROUP_PERCENT = 20;

    /// <summary>条件達成本文</summary>
    public const string PARTTIME_LV_UP_DIALOG_TITLE1 = "バイトレベルアップ！\nシナリオが解放されました";

    /// <summary>条件達成本文</summary>
    public const string PARTTIME_LV_UP_DIALOG_TITLE2 = "バイトレベルアップ！\nLv {0} → Lv {1}";

    /// <summary>条件達成本文</summary>
    public const string PARTTIME_LV_UP_DIALOG_TITLE3 = "確認";

    /// <summary>条件達成本文</summary>
    public const string PARTTIME_LV_UP_DIALOG_MIDDLE1 = "今すぐ読みますか？";

    /// <summary>条件達成本文</summary>
    public const string PARTTIME_LV_UP_DIALOG_MIDDLE2 = "{0}×{1}を入手しました";

    /// <summary>条件達成本文</summary>
    public const string PARTTIME_LV_UP_DIALOG_MIDDLE3 = "ストーリー中に\nまだ出会っていないカレが登場します";

    /// <summary>条件達成本文</summary>
    public const string PARTTIME_LV_UP_DIALOG_BOTTOM1 = "※「ダイアリー」からいつでも読むことができます";

    /// <summary>条件達成本文</summary>
    public const string PARTTIME_LV_UP_DIALOG_BOTTOM2 = "※ホームの「プレゼント」から受け取ることができます";

    /// <summary>条件達成本文</summary>
    public const string PARTTIME_LV_UP_DIALOG_BOTTOM3 = "よろしいですか？";

    /// <summary>グループトーク起動時</summary>
    public const string PARTTIME_TUTO_GROUP_DIALOG_TEXT1 = "彼らは稀にふたり連れだって来店することも。\nカレとカレとの秘密の”おしゃべり”を\nのぞき見できるかも？";

    /// <summary>3人以上になった時</summary>
    public const string PARTTIME_TUTO_GROUP_DIALOG_TEXT2 = "おしゃべりログは\n「ダイアリー」から確認できます。\nコンプリートを目指しましょう♪";

    /// <summary>フィーバーボタンタッチ</summary>
    public const string FEVER_DIALOG_TITLE = "フィーバーをはじめますか？";

    /// <summary>フィーバーボタンタッチ</summary>
    public const string FEVER_DIALOG_SUB_TITLE = "効果時間中、お客さんが絶えず来店します";

    /// <summary>フィーバーボタンタッチ</summary>
    public const string FEVER_DIALOG_FREE_TEXT = "1日3回無料\n（4・12・20時に回復）";

    /// <summary>フィーバーボタンタッチ</summary>
    public const string FEVER_DIALOG_ITEM_TEXT = "マネキネコやダイヤを\n使う";

    /// <summary>フィーバーボタンタッチ</summary>
    public const string FEVER_DIALOG_CONFIRM_TITLE = "マネキネコを使用しますか？";

    /// <summary>フィーバーボタンタッチ</summary>
    public const string FEVER_DIALOG_CONFIRM_TEXT = "15秒間、お客さんを絶えず来店させます";

    /// <summary>フィーバーボタンタッチ</summary>
    public const string FEVER_DIALOG_COUNT = "所持数：{0} → {1}";

    /// <summary>フィーバーボタンタッチ</summary>
    public const string FEVER_DIALOG_SHORTAGE_TITLE = "マネキネコを持っていません";

    /// <summary>フィーバーボタンタッチ</summary>
    public const string FEVER_DIALOG_SHORTAGE_TEXT = "ダイヤを消費してフィーバーをはじめますか？";

    /// <summary>フィーバーボタンタッチ</summary>
    public const string FEVER_DIALOG_SHORTAGE_DIA = "ダイヤが不足しています";

    /// <summary>フィーバーボタンタッチ</summary>
    public const string FEVER_DIALOG_USE_DIA_TEXT = "消費ダイヤ：{0}\n所持数　　：{1}";

    /// <summary>鍵獲得時</summary>
    public const string FEVER_GET_KEY_DIALOG_TEXT = "{0}の鍵を入手しました！";

    /// <summary>鍵獲得時</summary>
    public const string FEVER_GET_KEY_DIALOG_COUNT = "所持数：{0} → {1}";

    /// <summary>フィーバー終了時</summary>
    public const string FEVER_MOVIE_DIALOG_FINISH = "さらに{0}コイン入手しました！";

    /// <summary>フィーバー終了時</summary>
    public const string FEVER_MOVIE_DIALOG_FAILED = "動画を視聴することができませんでした。";

    /// <summary>フィーバー終了時</summary>
    public const string FEVER_MOVIE_TITLE = "{0}コイン入手しました";

    /// <summary>フィーバー終了時</summary>
    public const string FEVER_MOVIE_DOUBLE_CHANCE = "動画広告を見て\nさらに{0}コインを入手しますか？";

    /// <summary>ホームの解放メッセージ</summary>
    public const string HOME_NEW_MESSAGE = "新着メッセージがあります";

    /// <summary>HURDLE</summary>
    public const string HOME_HURDLE_NOW = "キーアイテムが必要です";

    /// <summary>HURDLE</summary>
    public const string HOME_HURDLE_LACK_LIKABILITY = "好感度が足りません";

    /// <summary>HP回復したときに使うダイヤ</summary>
    public const int HP_RECOVERY_DIA_COST = 3;

    /// <summary>HP回復やフィーバー時に使うダイヤの表示</summary>
    public const string VARIATION_POSSESSION_NUMBER_FORMAT = "所持数:{0}→{1}";

    /// <summary>ヘルプメニュー/ゲームの始め方</summary>
    public const string HOME_HELP_1 = "しばらく待つと、カレから返事が届きます。\n今すぐ返事がほしいときは、もっている「♡」を\n使って進めましょう。";

    /// <summary>ヘルプメニュー/HPゲージの使い方</summary>
    public const string HOME_HELP_2 = "タップで♡をいっぱいにしましょう。\nゲージを満タンにすると、すぐに返事が届きます！\n♡は15秒に1つ回復します。";

    /// <summary>ヘルプメニュー/カレとの出会い方</summary>
    public const string HOME_HELP_3 = "時間が経つと、ほかのグループからも\nメッセージが届きます！\n♡を使うとすぐに始めることができるので\nきになるペアはタップしてみましょう。";

    /// <summary>デイリーボーナス</summary>
    public const string HOME_DAILY_REWARD = "今回獲得できるアイテムは…「{0}{1}個」！";

    /// <summary>デイリーボーナス</summary>
    public const string HOME_DAILY_REWARD_AKS = "動画広告を視聴してボーナスを入手しますか？";

    /// <summary>デイリーボーナス</summary>
    public const string HOME_DAILY_REWARD_GOT = "本日の動画視聴ボーナスは受け取り済みです";

    /// <summary>クエストタブ</summary>
    public const string QUEST_LIST_TITLE_1 = "未達成のクエスト";

    /// <summary>クエストタブ</summary>
    public const string QUEST_LIST_TITLE_2 = "達成済みのクエスト";

    /// <summary>クエスト報酬</summary>
    public const string QUEST_RECEIVED = "クエスト報酬を受け取りました";

    /// <summary>クエスト報酬受け取りエラー</summary>
    public const string QUESET_RECEIVED_ERROR = "受け取れませんでした\n\nクエストを確認してください";

    /// <summary>アルバム</summary>
    public const string ALBUM_STILL_OPEN = "スチルを解放しました！";

    /// <summary>ダイヤゲット</summary>
    public const string TALK_LIST_DIA_GET = "ダイヤをゲットしました！";

    /// <summary>ダイヤのかけら</summary>
    public const string TALK_LIST_FRAGMENT_DIA_COUNT_PTN = "所持数 : {0} → {1}";

    /// <summary>ダイヤのかけら</summary>
    public const string TALK_LIST_FRAGMENT_DIA_GET = "ダイヤのかけらをゲットしました！";

    /// <summary>ダイヤのかけら</summary>
    public const string TALK_LIST_FRAGMENT_DIA_DESCRIPTION = "※ダイヤのかけらを3つあつめると、\nダイヤが1個もらえます。";

    /// <summary>シングル・ハピエンの条件/閾値</summary>
    public const int TALK_SINGLE_HAPPY_CONDITION_HURDLE_1 = 60;

    /// <summary>シングル・ハピエンの条件/閾値</summary>
    public const int TALK_SINGLE_HAPPY_CONDITION_HURDLE_2 = 80;

    /// <summary>シングル・ハピエンの条件/閾値</summary>
    public const int TALK_SINGLE_HAPPY_CONDITION_HURDLE_3 = 100;

    /// <summary>シングル・ハピエンの条件/好感度不足</summary>
    public const string TALK_CAP_CONDITION = "次に進むには好感度が{0}%必要です\nリトライして好感度を達成しましょう\n\n攻略チャートから「リトライ」ができます";

    /// <summary>ハードル・コインでの開放条件</summary>
    public const string TALK_HURDLE_NEED_ITEM_PTN = "{0}コイン";

    /// <summary>ハードル・鍵での開放条件</summary>
    public const string TALK_HURDLE_NEED_ITEM2_PTN = "{0}の鍵 × {1}";

    /// <summary>ためなおし</summary>
    public const string REDOING_MOVIE_TITLE = "今の選択で後悔しませんか？";

    /// <summary>ためなおし</summary>
    public const string REDOING_MOVIE_MSG = "動画広告を見ると\n返事を送りなおすことが出来ます。\n\n動画を再生しますか？";

    /// <summary>ためなおし</summary>
    public const string REDOING_MOVIE_TITLE_COMPLETE = "選択肢をリセットしました！";

    /// <summary>ためなおし</summary>
    public const string REDOING_MOVIE_HINT_OPEN_TITLE_COMPLETE = "ヒントが開放されました！";

    /// <summary>ためなおし</summary>
    public const string REDOING_MOVIE_MSG_COMPLETE_FINISH = "ご視聴ありがとうございます";

    /// <summary>ためなおし</summary>
    public const string REDOING_MOVIE_MSG_COMPLETE = "つづけて動画を見ることで\n返信のヒントが表示されます。";

    /// <summary>ヒント開放時に使うダイヤ</summary>
    public const int HINT_DIA_COST = 2;

    /// <summary>ヒントや選択しリセットで使うダイヤの表示</summary>
    public const string HINT_DIA_USE_CURRENT_DIA = "消費ダイヤ：{0}\n所持数　　：{1}";

    /// <summary>シングルチャット/アイテム消費</summary>
    public const string SINGLE_TALK_PART_RESET_TITLE = "{0}からリトライしますか？";

    /// <summary>シングルチャット/アイテム消費</summary>
    public const string SINGLE_TALK_PART_START_TITLE = "{0}を始めますか？";

    /// <summary>シングルチャット/アイテム消費</summary>
    public const string SINGLE_TALK_PART_RESET_MSG = "※{0}以降のやりとりはリセットされます";

    /// <summary>シングルチャット/アイテム消費</summary>
    public const string SINGLE_TALK_PART_START_MSG = "下記のアイテムを消費します";

    /// <summary>シングルチャット/アイテム消費の所持数</summary>
    public const string SINGLE_TALK_PART_RESET_COIN_PTN = "コイン\n{0}";

    /// <summary>シングルチャット/アイテム消費の所持数</summary>
    public const string SINGLE_TALK_PART_RESET_KEY_ITEM_PTN = "{0}の鍵\n{1}";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_TITLE_1 = "引き継ぎ各種設定";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_MENU_1 = "端末上のデータを\nサーバーに保存します";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_MENU_2 = "別の端末からデータを引き継ぎます";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_MENU_1_TITLE = "データの保存";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_MENU_1_MSG_1 = "セーブデータをサーバーに送信します";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_MENU_1_MSG_2 = "引き継ぎに必要なパスワードを\n半角英数字5〜12文字で設定してください";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_MENU_1_ERROR = "※半角英数字5〜12文字で設定してください";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_MENU_1_COMPLETE_MSG = "データの保存が完了しました\nIDとパスワードは、\n必ずメモをして大切に保管して下さい。";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_MENU_2_TITLE = "データの引き継ぎ";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_MENU_2_MSG_1 = "データを引き継ぐと、以前の端末のデータは初期化されます。";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_MENU_2_ERROR = "※ユーザーIDまたはパスワードが間違っています";

    /// <summary>データ引き継ぎ</summary>
    public const string INHERITANCE_MENU_2_COMPLETE = "データの引き継ぎが完了しました";

    /// <summary>音量調整</summary>
    public const string SOUND_BGM = "BGM";

    /// <summary>音量調整</summary>
    public const string SOUND_SE = "効果音";

    /// <summary>音量調整</summary>
    public const string SOUND_VOICE = "ボイス";

    /// <summary>不具合/開発者メール</summary>
    public const string CONTACT_TITLE = "個人情報の取扱に関する告知文";

    /// <summary>不具合/開発者メール</summary>
    public const string CONTACT_MSG_1 = "不具合、ご意見などがありましたら、\n不具合報告より報告いただけると助かります。";

    /// <summary>不具合/開発者メール</summary>
    public const string CONTACT_MSG_2 = "上記に同意してメールを送る";

    /// <summary>不具合/開発者メール</summary>
    public const string CONTACT_PRIVACY = "\n個人情報取り扱いに関する告知文\nああああああああああああああああああああああああ\n\nあああああああああああああああああああああああああああああああああああああああああああああああああああああ\n\n\n\n\nあああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああああ";

    /// <summary>一括ダウンロード</summary>
    public const string DATA_DOWNLOAD_TITLEL = "一括ダウンロード";

    /// <summary>一括ダウンロード</summary>
    public const string DATA_DOWNLOAD_COMPLETE = "データダウンロードが完了しました";

    /// <summary>一括ダウンロード</summary>
    public const string DATA_DOWNLOAD_MESSAGE = "ゲームに必要なデータを\nまとめてダウンロードします。\n宜しいですか？";

    /// <summary>シェア/ショートURL</summary>
    public const string SHARE_SITE_URL = "http://studio.example/choice-darling/";

    /// <summary>シェア/アプリダウンロードリンク</summary>
    public const string SHARE_URL_ANDROID = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID";

    /// <summary>シェア/アプリダウンロードリンク</summary>
    public const string SHARE_URL_IOS = "https://itunes.apple.com/jp/app/idYOUR_APP_STORE_ID";

    /// <summary>シェア/シェア本文</summary>
    public const string SHARE_APP_TEXT = "グループトークでつながる、ふたりのカレ。\nひとりを選ぶ？それとも――\n\n個性豊かなカレとやりとりできる＜メッセージアプリ×恋愛ゲーム＞。\n\n▼あなたは誰に返信する？";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_NORMAL_1 = "姉弟でいられるなら、\nそれでいっか…";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_HAPPY_1 = "〇〇〇…うん。\nこれから呼び慣れてく";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_NORMAL_2 = "まだまだ時間がかかる\nかな…";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_HAPPY_2 = "俺だけのあなたで\nいてください";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_NORMAL_3 = "チョコでしょ、グミ…\nあっ俺の好物ばっかり";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_HAPPY_3 = "ひどい先輩に好かれて\nきみ、可哀そうだね？";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_NORMAL_4 = "たまには洋食も\n頑張ってみようかな…";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_HAPPY_4 = "ここにふたりきりで\nよかった";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_NORMAL_5 = "水族館限定パーカー…\nお揃いで着ちゃう！？";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_HAPPY_5 = "俺たち、やっと一緒に\nなれるんだね";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_HAPPY_BLACK_5 = "俺たち、やっと一緒に\nなれるんだ…";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_NORMAL_6 = "ていうかペンペンに\n性別ってあんのかな";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_HAPPY_6 = "お前が楽しそうだと\n俺も楽しい";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_NORMAL_7 = "〇〇〇をからかう\nのは楽しいわぁ";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_HAPPY_7 = "今日はめいっぱい\n楽しみましょう？";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_NORMAL_8 = "たまには雨もいいかも\nね…♪";

    /// <summary>クリア/セリフ</summary>
    public const string CLEAR_DIALOG_TEXT_HAPPY_8 = "カップル限定パフェ…\nなんてどう？";

    private static string なかなか帰省しないあなたに;

    /// <summary>ダイヤガチャ/レアポイント</summary>
    public const int DIA_GACHA_1_ROLL_POINT = 20;

    /// <summary>ダイヤガチャ/レアポイント</summary>
    public const int DIA_GACHA_5_ROLL_POINT = 95;

    /// <summary>チケットガチャ/レアポイント</summary>
    public const int TICKET_GACHA_1_ROLL_POINT = 1;

    /// <summary>ガチャ品一覧</summary>
    public const string GACHA_PRODUCT_LIST_TEXT = "景品一覧（{0}/{1}）";

    /// <summary>ガチャ/不足時</summary>
    public const string GACHA_SHORTAGE_TITLE = "アイテム不足";

    /// <summary>イベントピックアップバナー</summary>
    public const string FREE_GACHA_PRE_TEXT = "【予告】明日から7日間、ラッキーダイヤガチャが毎日1回無料！";

    /// <summary>イベントピックアップバナー</summary>
    public const string FREE_GACHA_START_TEXT = "【7日間限定】毎日1回ラッキーダイヤガチャが無料！                                ";

    /// <summary>イベントピックアップバナー/有料ガチャ/本文</summary>
    public const string DIA_GACHA_TITLE = "ラッキーダイヤガチャを\n{0}回引きますか？";

    /// <summary>イベントピックアップバナー/無料ガチャ/本文</summary>
    public const string DIA_GACHA_FREE_TITLE = "7日間限定キャンペーン";

    /// <summary>イベントピックアップバナー/無料ガチャ/本文</summary>
    public const string DIA_GACHA_FREE_TOP = "ラッキーダイヤガチャを\n無料で1回引きますか？";

    /// <summary>イベントピックアップバナー/有料確認時の消費</summary>
    public const string DIA_GACHA_CONFIRM_TEXT = "ダイヤを{0}消費します\n所持数 {1} → {2}";

    /// <summary>イベントピックアップバナー/無料確認時の消費</summary>
    public const string DIA_GACHA_FREE_CONFIRM_TEXT = "※ダイヤを消費しません\n※毎日0時更新";

    /// <summary>イベントピックアップバナー/有料確認時の不足</summary>
    public const string DIA_GACHA_SHORTAGE = "ダイヤが不足しています\nショップに買いに行きますか？";

    /// <summary>イベントピックアップバナー/チケットガチャ/本文</summary>
    public const string TICKET_GACHA_TITLE = "プレミアムチケットガチャを\n{0}回引きますか？";

    /// <summary>イベントピックアップバナー/有料確認時の消費</summary>
    public const string TICKET_GACHA_CONFIRM_TEXT = "チケットを{0}消費します\n所持数 {1} → {2}";

    /// <summary>イベントピックアップバナー/有料確認時の不足</summary>
    public const string TICKET_GACHA_SHORTAGE = "プレミアムガチャチケットが不足しています\nショップに買いに行きますか？";

    /// <summary>ガチャ結果/シナリオ</summary>
    public const string GET_SCENARIO_TITLE = "『{0}』を\n入手しました！";

    /// <summary>ガチャ結果/シナリオ</summary>
    public const string GET_SCENARIO_READ = "今すぐ読みますか？";

    /// <summary>ガチャ結果/シナリオ</summary>
    public const string GET_SCENARIO_BOTTOM = "※入手したシナリオは「アルバム」から確認できます";

    /// <summary>ガチャ結果/アイテム</summary>
    public const string GET_ITEM_TITLE = "アイテムを入手しました";

    /// <summary>ガチャ結果/アイテム</summary>
    public const string GET_ITEM_BOTTOM = "※入手したアイテムはホームの「プレゼント」から確認できます";

    /// <summary>ガチャ結果/5回引いた時</summary>
    public const string GET_GACHA_5_TITLE = "以下の景品をゲットしました";

    /// <summary>ガチャ結果/5回引いた時</summary>
    public const string GET_GACHA_5_BOTTOM = "※入手したシナリオは「アルバム」から確認できます\n※入手したアイテムはホームの「プレゼント」から受け取れます";

    /// <summary>フィーバータイマー</summary>
    public static readonly ReadOnlyCollection<int> TIME_CYCLE = new ReadOnlyCollection<int>(
        new int[]{
            4,
            12,
            20,
        });

    /// <summary>ホームのチビキャラ/モーション名</summary>
    public static readonly ReadOnlyCollection<string> MINI_CHARA_MOTION_STATES = new ReadOnlyCollection<string>(
        new string[]{
            "Default",
            "Walk",
            "Run",
            "Jump",
            "Shy",
            "Wave",
            "Angry",
            "Bow",
            "Disgust",
            "FeelDown",
            "Flapping",
            "Laugh",
            "SmileJump",
            "Surprise",
            "Unique",
        }
    );

    /// <summary>チビキャラ/モーションの表示名</summary>
    public static readonly ReadOnlyCollection<string> MINI_CHARA_MOTION_NAME = new ReadOnlyCollection<string>(
        new string[]{
            "0 待機",
            "1 歩く",
            "2 走る",
            "3 ジャンプ",
            "4 照れる",
            "5 手を振る",
            "6 怒り&ドヤ",
            "7 お辞儀",
            "8 呆れる",
            "9 しょんぼり",
            "10 手パタパタ",
            "11 笑う",
            "12 にっこりジャンプ",
            "13 驚き",
            "14 ユニーク",
        }
    );

    /// <summary>チビキャラ/表情名</summary>
    public static readonly ReadOnlyCollection<string> MINI_CHARA_FACE_NAME = new ReadOnlyCollection<string>(
        new string[]{
            "0 無し",
            "1 通常",
            "2 通常（右）",
            "3 開き笑い",
            "4 開き笑い（右）",
            "5 笑い1",
            "6 笑い1（右）",
            "7 笑い2",
            "8 笑い2（右）",
            "9 怒り",
            "10 怒り（右）",
            "11 哀しみ",
            "12 哀しみ（右）",
            "13 驚き",
            "14 驚き（右）",
            "15 ぽかん",
            "16 ぽかん（右）",
            "17 ドヤ",
            "18 ドヤ（右）",
            "19 呆れ",
            "20 呆れ（右）",
            "21 困り笑い",
            "22 困り笑い（右）",
            "23 キメ",
            "24 キメ（右）",
            "25 開き（右）",
            "26 開き（右）",
            "27 目閉じ怒（右）",
            "28 はわわ（右）",
        }
    );

    /// <summary>本日のカレ/セリフ</summary>
    public static readonly ReadOnlyCollection<string> HOME_DAILY_CHARACTER_SERIFU = new ReadOnlyCollection<string>(
        new string[]{
            "あ…来たんだ。…べ、別に喜んでねーーし！",
            "もっとあなたとお話ししたいです。\n…明日も会いに来てくれますか？",
            "ねぇねぇ、もしかして会うの1週間ぶり？\nあ、違う…？",
            "はは、子どもの頃を思い出すなぁ。\n実は俺、ラジオ体操は欠席したことないんだ。",
            "あはっ。きみに会えるなんて今日はツイてる♪",
            "なんかお前、疲れてない？\n話して元気になってくれるといいけど。",
            "あらっ、来たわね～？\n今日もたくさんおしゃべりしましょ！",
            "もう、待ってたんだよ～！\nほら、はやく返信ちょうだい？",
        }
    );

    /// <summary>本日のカレ/最終日のセリフ</summary>
    public static readonly ReadOnlyCollection<string> HOME_DAILY_CHARACTER_SERIFU_LAST = new ReadOnlyCollection<string>(
        new string[]{
            "ほら、これ。\nお前が気に入ると思ったんだけど…違うかよ。",
            "毎日たくさんお話してるのに、話したいことが\n尽きないんですよね…不思議です。",
            "毎日きみの顔見てたから、\n明日も見ないと物足りない気がするな～。",
            "継続は力なり、とはちょっと違うかな？\n頑張った証、受け取ってくれ。",
            "毎日会えて嬉しいよ。\nでも、明日も明後日もずーっと会いたい…。",
            "こんなに俺に構ってて、大丈夫なのか？\nいや俺はうれしい、です、けど。",
            "待ってたわよ、一週間お疲れさま！\n頑張り屋さんに…ご褒美♪",
            "なーんか、1週間ってあっと言う間～！\nきみと一緒だからかな？",
        }
    );

    /// <summary>
    /// Mirrors MINI_CHARA_MOTION_STATES, because each member's value is its index in that list and
    /// in MINI_CHARA_MOTION_NAME. A member's ToString() also gives the same text as the entry at
    /// that index. For example, Laugh is 11, MINI_CHARA_MOTION_STATES[11] is "Laugh", and
    /// MINI_CHARA_MOTION_NAME[11] begins with "11". All three hold 15 entries, numbered 0 to 14.
    /// Adding, removing or reordering an entry in one without the other two breaks this match.
    /// Casting an int outside 0 to 14 gives an unnamed value whose ToString() is only the number.
    /// </summary>
    public enum MOTION_STATES
    {
        /// <summary>
        /// Set to 0 explicitly, and each later member takes the previous value plus one. Inserting
        /// a member in the middle therefore shifts every value after it and breaks the index match
        /// with both motion lists.
        /// </summary>
        Default = 0,
        Walk,
        Run,
        Jump,
        Shy,
        Wave,
        Angry,
        Bow,
        Disgust,
        FeelDown,
        Flapping,
        Laugh,
        SmileJump,
        Surprise,
        /// <summary>
        /// Unique is 14, the last value, matching the final entry of MINI_CHARA_MOTION_STATES and
        /// the entry numbered 14 in MINI_CHARA_MOTION_NAME.
        /// </summary>
        Unique
    }

    /// <summary>シェア/シングルのカレ</summary>
    public static readonly ReadOnlyCollection<string> SHARE_SINGLE_TEXT = new ReadOnlyCollection<string>(
        new string[]{
            "血のつながらない義理の弟（CV：青木太郎）\n「今よりずっと子どもの頃から…お前が好きだったんだ、俺」\n\n\u3000わたしの返事は――\n\n▼メッセージアプリ風恋愛ゲーム",
            "昔からかわいがっている男子高校生（CV：石井次郎）\n「好きな人がいるんです。応援してくれますか？」\n\n\u3000いつまでも子どもだって、思っていたけど――？\n\n▼メッセージアプリ風恋愛ゲーム",
            "マイルール・気分屋・サボり魔な先輩（CV：上田三郎）\n「授業なんかどうでもいいって。遊びに行こ～？」\n\n\u3000そんな場合じゃない。なんて返信したらいい！？\n\n▼メッセージアプリ風恋愛ゲーム",
            "世話焼きで頼れる先輩（CV：江口四郎）\n「ご褒美があれば、頑張れるかな」\n\n\u3000わたしのお願い、かなえてくれるっていうけど――\n\n▼メッセージアプリ風恋愛ゲーム",
            "飲み会で一緒になったノリの軽い大学生（CV：小川五郎）\n「…ということで！\u3000きみが俺の『運命の人』なんだよっ」\n\n\u3000たしかに――はじめて会った気がしないかも？\n\n▼メッセージアプリ風恋愛ゲーム",
            "飲み会で知り合った強面の大学生（CV：加藤六郎）\n「待て違う！\u3000俺のじゃないから…！」\n\n\u3000送られてきた謎の画像。ビックリしたけど、これって――\n\n▼メッセージアプリ風恋愛ゲーム",
            "雑誌で話題のオネェ系美容師（CV：北野七郎）\n「トキメキに無縁だわ。癒しがほしいのよねぇ、癒しが」\n\n\u3000なんて返せば、わたしを意識してくれる？\n\n▼メッセージアプリ風恋愛ゲーム",
            "自信満々。人気の女装モデル（CV：久保八郎）\n「あんなチャラ男が好みなの？\u3000…ボクより好きなの！？」\n\n\u3000ご機嫌ナナメなメッセージが届いたので――\n\n▼メッセージアプリ風恋愛ゲーム",
        }
    );

    /// <summary>シェア/グループのカレ</summary>
    public static readonly ReadOnlyCollection<string> SHARE_GROUP_TEXT = new ReadOnlyCollection<string>(
        new string[]{
            "義理の弟と、その親友。\nなかなか帰省しないあなたに、甘えるようなグループトークが届いて…？\n\u3000綾瀬 カズイ（CV：青木太郎）\n\u3000垣内 雅生（CV：石井次郎）\n\n▼どっちを選んで返信する？\n\u3000メッセージアプリ風恋愛ゲーム・Choice×Darling-チョイダリ",
            "世話焼かれ→←世話焼き系の先輩たち。\n手ごわいレポートについて相談すると、対照的な意見が…？\n\u3000佐士原 亨（CV：上田三郎）\n\u3000舘川 太輔（CV：江口四郎）\n\n▼どっちを選んで返信する？\n\u3000メッセージアプリ風恋愛ゲーム・Choice×Darling-チョイダリ",
            "飲み会で出会った対照的なふたりは、これでも親友同士らしい。\nグループトークでそれぞれアプローチしてきて…？\n\u3000納西 智昭（CV：小川五郎）\n\u3000灰崎 昴（CV：加藤六郎）\n\n▼どっちを選んで返信する？\n\u3000メッセージアプリ風恋愛ゲーム・Choice×Darling-チョイダリ",
            "オネェ美容師と女装モデル。\nグループトークで次の《スイーツ会》の予定を立てていると、特別な招待券が見つかって…？\n\u3000間宮 由紀夫（CV：北野七郎）\n\u3000矢井田 巧（CV：久保八郎）\n\n▼どっちを選んで返信する？\n\u3000メッセージアプリ風恋愛ゲーム・Choice×Darling-チョイダリ",
        }
    );

    /// <summary>クリア画面/セリフ</summary>
    public static readonly ReadOnlyCollection<string> CLEAR_DIALOG_TEXT = new ReadOnlyCollection<string>(
        new string[]{
            "姉弟でいられるなら、\nそれでいっか…",
            "〇〇〇…うん。\nこれから呼び慣れてく",
            "俺が大人になったら、\nそのときは",
            "俺だけのあなたで\nいてください",
            "チョコでしょ、グミ…\nあっ俺の好物ばっかり",
            "ひどい先輩に好かれて\nきみ、可哀そうだね？",
            "トオルと3人の夕飯も\n悪くないな",
            "こら。まだこっち見る\nなってば…",
            "水族館限定パーカー…\nお揃いで着ちゃう！？",
            "俺たち、やっと一緒に\nなれるんだね",
            "ていうかペンペンに\n性別ってあんのかな",
            "次は、あー…\n俺もそれ、食べたい",
            "〇〇〇をからかう\nのは楽しいわぁ",
            "いつもと雰囲気が違っ\nた？\u3000そう？",
            "たまには雨もいいかも\nね…♪",
            "カップル限定パフェ…\nなんてどう？",
            "僕たち、やっと一緒に\nなれるんだ…",
        }
    );

    /// <summary>クリア画面/顔</summary>
    public static readonly ReadOnlyCollection<int> CLEAR_DIALOG_FACE = new ReadOnlyCollection<int>( 
        new int[] {
           87,
113,  
4,  10, 8,  7,   4, 70, 13, 13,  3, 19, 7, 90, 10, 74, 13
         } );

    /// <summary>クリア画面/感想</summary>
    public static readonly ReadOnlyCollection<string> REVIEW_SERIF = new ReadOnlyCollection<string>( 
        new string[] {
         string.Empty,
        "ねーちゃん、\n次は俺らとどこ行きたい？",  
        "これからも\nいっぱい遊んでくれる？",  
        "きみが気に入る男はいた？\n教えてくれると嬉しいな", 
        "○○○○○の応援があれば\nもっと頑張れちゃうわ" 
         } );

    /// <summary>不具合報告する</summary>
    public static readonly ReadOnlyCollection<string> BUG_SERIF = new ReadOnlyCollection<string>( 
        new string[] {
         string.Empty,
        "○○○○○さんのために\nがんばりますね！",  
        "楽しんでもらえるように\n尽力するからな",  
        "悪いとこ\n直すから言ってほしい…", 
        "なんか困ってる？\nよかったら教えて♪" 
         } );

}
