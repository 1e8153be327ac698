/*
 * Declares shared value types for several namespaces: shop dialog, object and tab states with a
 * parameterless void delegate type, ad network and server request and status codes, a three-hook
 * gesture interface, a cache-file connection status, and gacha roll and currency kinds. Only type
 * declarations appear here, with no behavior.
 */
using DG.Tweening;
using TouchScript.Hit;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Shop
{
	public enum ShopDialogState
	{
		NotActive,
		Open,
		InAnim,
		Wait,
		OutAnim,
		Close,
		Change
	}

	public enum ShopObjectType
	{
		/// <summary>
		/// Members after an explicit value count up from it, so Button is -98 and Page -97, not 0
		/// and 1.
		/// </summary>
		none = -99,
		Button,
		Page
	}

	/// <summary>
	/// Special is 0, Dia 1, Other 2 and Max 3: ShopScene walks the tabs as 0..2.
	/// </summary>
	public enum ShopTabState
	{
		none = -99,
		Special = 0,
		Dia,
		Other,
		Max
	}

	public delegate void UsefulDelegate();
}

namespace Callerel
{
	public enum AdNetwork
	{
		NONE = -99,
		HIDE = 0,
		ADFURIKUN = 1,
		ADCROPS = 2,
		GAME_FEAT = 3,
		APPC = 4,
		NEND = 5,
		APPLI_PROMOTION = 6,
		I_MOBILE = 7,
		UNITY_ADS = 8,
		ZUCKS = 9,
		FLUCT = 10,
		ADMOB = 11,
		AD_GENERATION = 12
	}

	public enum AdType
	{
		BANNER = 1,
		ICON,
		INTERSTITIAL,
		WALL,
		VIDEO,
		NATIVE
	}

	public enum GameState
	{
		GAME_ACTIVE = 200,
		GAME_MAINTENANCE = 300,
		GAME_DETH = 400
	}

	public enum Platform
	{
		ALL_DEVICE = 99,
		IOS = 1,
		ANDROID_OS = 2
	}

	public enum ReleaseStatus
	{
		ERROR = -99,
		DEVELOPMENT = 0,
		IN_REVIEW = 1,
		READY_FOR_SALE = 2
	}

	public enum RequestType
	{
		GetGifts = 1,
		ReceiveGifts,
		LoadPoints,
		AddBuyPoints,
		AddPoints,
		UsePoints,
		AddClientUser,
		SendGameData,
		ReceiveGameData,
		ReceiveComplete,
		CheckInheritance
	}

	/// <summary>
	/// Codes follow on from each explicit start: 200 to 210 for the first block, then 400 to 408,
	/// 500 to 501, and finally 1200 and 1404.
	/// </summary>
	internal enum StatusCode
	{
		ADD_INHERITANCE = 200,
		RECEIVE_INHERITANCE_DATA,
		COMPLETE_INHERITANCE,
		SUCCESS_ADD_CLIENT_USER,
		SUCCESS_GET_POINT,
		SUCCESS_ADD_SETTLEMENT,
		SUCCESS_USE_HISTORY,
		SUCCESS_ADD_FREEPOINT,
		SUCCESS_USE_FREEPOINT,
		EXIST_GIFT,
		SUCCESS_RECEIVE_GIFT,
		ERROR_INHERITANCE = 400,
		ERROR_CODE_MISSING,
		ERROR_ADD_CLIENT_USER,
		ERROR_ADD_SETTLEMENT,
		ERROR_USE_HISTORY,
		ERROR_ADD_FREEPOINT,
		ERROR_USE_FREEPOINT,
		EMPTY_GIFT,
		ERROR_RECEIVE_GIFT,
		ERROR_GAME_MISSING = 500,
		ERROR_CLIENT_USER_MISSING,
		SUCCESS_GET_AD_MANAGE = 1200,
		NONE_AD_MANAGE = 1404
	}
}

namespace TouchScript
{
	public interface IGestureDelegate
	{
		bool ShouldReceivePointer(TouchScript.Gestures.Gesture gesture, TouchScript.Pointers.Pointer pointer);

		bool ShouldBegin(TouchScript.Gestures.Gesture gesture);

		bool ShouldRecognizeSimultaneously(TouchScript.Gestures.Gesture first, TouchScript.Gestures.Gesture second);
	}
}

namespace CacheFile
{
	/// <summary>
	/// Shares its name with Callerel.StatusCode, so code that imports both namespaces must qualify
	/// which one it means.
	/// </summary>
	internal enum StatusCode {
		WAIT,
		CONNECTING,
		SUCCESS,
		ERROR
	}
}

namespace Gacha
{
	/// <summary>
	/// The underlying values are 1 and 5 rather than 0 and 1.
	/// </summary>
	public enum GachaRoll
	{
		Roll1 = 1,
		Roll5 = 5
	}

	public enum GachaType
	{
		Dia,
		Ticket
	}
}
