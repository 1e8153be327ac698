/*
 * Declares the internal enums a talk scene uses for blink, scene, ending, favor, item and gift
 * values, plus a one-method tap interface.
 */
using DG.Tweening;
using TouchScript.Hit;
using UnityEngine;
using UnityEngine.SceneManagement;

internal enum BlinkState
{
	BlinkStateStart = 1,
	BlinkStateLoop,
	BlinkStateEnd
}

internal enum GroupLimeEnding
{
	Playing,
	BadEnd,
	LeftRoot,
	RightRoot,
	MiddleRoot
}

internal enum GroupLimeFav
{
	Keep,
	/// <summary>
	/// Keep is 0, so the members carry 0, 5 and -5.
	/// </summary>
	Left = 5,
	Right = -5
}

internal enum ItemNo
{
	HPRecovery = 1,
	HintGlass,
	HPMaxUP,
	Fever
}

internal enum KeyItemNo
{
	Green,
	Orange,
	Blue,
	Red
}

/// <summary>
/// Coin takes 3 where ItemNo has HPMaxUP, so the two item enums agree only on 1 and 2; key items
/// run 4 to 7 and Fever is 8.
/// </summary>
internal enum LocalGiftItemID
{
	HPRecovery = 1,
	HintGlass,
	Coin,
	KeyItemGreen,
	KeyItemOrange,
	KeyItemBlue,
	KeyItemRed,
	Fever
}

internal enum ResetType
{
	Reset = 1,
	Start
}

internal enum SingleLimeEnding
{
	Playing,
	BadEnd,
	HappyEnd,
	NormalEnd
}

internal enum SingleLimeFav
{
	Good = 3,
	Excelent = 6,
	Bad = -5
}

internal enum TalkSceneStates
{
	SetUp,
	Wait,
	UserChoice,
	End,
	BadEnd,
	Posting
}

public interface ITap
{
	void Tap();
}
