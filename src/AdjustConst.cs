using UnityEngine;

/// <summary>
/// Adjust event tokens, one per tracked event. Adjust tells events apart by token, so a changed
/// value reports under another event. Clear events come in pairs split by whether a purchase UUID
/// exists, so each clear maps to two tokens. The values are const and get compiled into every
/// assembly that uses them, so rebuild those after changing one.
/// </summary>
public static class AdjustConst
{
	#region カスタムイベントトークン一覧
	/// <summary>
	/// 初回起動
	/// </summary>
	public const string EVENT_INITIAL_ACTIVATION = "EVENT_TOKEN_PLACEHOLDER_01";
	/// <summary>
	/// 初回プレイ（チュートリアル）クリア グループ
	/// </summary>
	public const string EVENT_TUTORIAL_GROUP_FINISHED = "EVENT_TOKEN_PLACEHOLDER_02";
	/// <summary>
	/// 初回プレイ（チュートリアル）クリア ソロ
	/// </summary>
	public const string EVENT_TUTORIAL_SINGLE_FINISHED = "EVENT_TOKEN_PLACEHOLDER_03";
	/// <summary>
	/// 初回プレイ（チュートリアル）クリア パートタイム
	/// </summary>
	public const string EVENT_TUTORIAL_PARTTIME_FINISHED = "EVENT_TOKEN_PLACEHOLDER_04";
	/// <summary>
	/// 初回1クリア グループエンディング 課金UUIDなし
	/// </summary>
	public const string EVENT_GROUPEND_FIRST_CLEAR_PAYLESS_USERS = "EVENT_TOKEN_PLACEHOLDER_05";
	/// <summary>
	/// 初回1クリア グループエンディング 課金UUIDあり
	/// </summary>
	public const string EVENT_GROUPEND_FIRST_CLEAR_PAID_USERS = "EVENT_TOKEN_PLACEHOLDER_06";
	/// <summary>
	/// 初回1クリア ソロエンディング 課金UUIDなし
	/// </summary>
	public const string EVENT_SINGLEEND_FIRST_CLEAR_PAYLESS_USERS = "EVENT_TOKEN_PLACEHOLDER_07";
	/// <summary>
	/// 初回1クリア ソロエンディング 課金UUIDあり
	/// </summary>
	public const string EVENT_SINGLEEND_FIRST_CLEAR_PAID_USERS = "EVENT_TOKEN_PLACEHOLDER_08";
	/// <summary>
	/// 初回全クリア グループエンディング 課金UUIDなし
	/// </summary>
	public const string EVENT_GROUPEND_ALL_CLEAR_PAYLESS_USERS = "EVENT_TOKEN_PLACEHOLDER_09";
	/// <summary>
	/// 初回全クリア グループエンディング 課金UUIDあり
	/// </summary>
	public const string EVENT_GROUPEND_ALL_CLEAR_PAID_USERS = "EVENT_TOKEN_PLACEHOLDER_10";
	/// <summary>
	/// 初回全クリア ソロエンディング 課金UUIDなし
	/// </summary>
	public const string EVENT_SINGLEEND_ALL_CLEAR_PAYLESS_USERS = "EVENT_TOKEN_PLACEHOLDER_11";
	/// <summary>
	/// 初回全クリア ソロエンディング 課金UUIDあり
	/// </summary>
	public const string EVENT_SINGLEEND_ALL_CLEAR_PAID_USERS = "EVENT_TOKEN_PLACEHOLDER_12";
	/// <summary>
	/// 初回全クリア（ハッピー）ソロエンディング 課金UUIDなし
	/// </summary>
	public const string EVENT_SINGLEEND_ALL_HAPPY_CLEAR_PAYLESS_USERS = "EVENT_TOKEN_PLACEHOLDER_13";
	/// <summary>
	/// 初回全クリア（ハッピー）ソロエンディング 課金UUIDあり
	/// </summary>
	public const string EVENT_SINGLEEND_ALL_HAPPY_CLEAR_PAID_USERS = "EVENT_TOKEN_PLACEHOLDER_14";
	#endregion
}
