/*
 * Builds a layered character portrait under this UI transform and animates its eyes. Awake loads
 * the part lists from a JSON resource. SetCharacter looks up the sprite atlas and part names for a
 * character and pattern, creates one Image child per part, swaps in a body named by a note
 * keyword, applies scale and fade, and queues a blink sequence. GetBlinkID and GetEyePath convert
 * between eye sprite names and eye numbers and share _eyeTypeExFlg, so for regular IDs GetBlinkID
 * must run before GetEyePath. Update then steps through _blinkNumbers one frame per 0.05 seconds,
 * waits a random pause, and moves from the start frames to the loop frames chosen by
 * GetBlinkPattern.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using DG.Tweening;

/// 立ち絵元
public class ScenarioCharacterParts : MonoBehaviour
{
    //! 瞬きの番号リスト
    public IList _blinkNumbers = new List<int>();
    //! JSONデータ（もじもじ）
    private JSONNode _mmCharacters;
    //! キャラクター番号
    public int _characterID = -1;
    //! 立ち絵番号
    private int _patternID = -1;
    //! 現在の瞬きの番号
    private int _blinkCurrentIndex = 0;
    //! 現在の目の瞬きの番号
    private int _currentEyeNo = 0;
    //! 瞬きのフレーム間隔時間
    private float _interval = 0.05f;
    //! 瞬きの状態
    private int _blinkState = 1;
    //! 目の種類がEXの場合
    private bool _eyeTypeExFlg = false;
    //! 瞬き再生判定
    private bool _isBlinkAnimation = true;
    /// <summary>
    /// Body sprite name taken from the last note keyword that matched. It survives across
    /// SetCharacter calls, so once set it replaces any body part whose name fits the body pattern,
    /// even when a later note has no keyword. Only a new matching keyword changes it.
    /// </summary>
    private string _pathBody = string.Empty; 

    //! 瞬きパターン
    private int[] _blinkNewNumbers = new int[] { };
    //! 瞬き
    public  bool _isBlink = true;
    //! 瞬きのループ判定
    private bool _isLoop = false;
    //! ループ時のインターバル
    private float _loopInterval = 0;
    //! シナリオかどうか
    public bool _isScenarioDialog = true;
    //! 目波形ノーマルスタート
    private int[] _blinkNormalStart = { 5, 2, 1 };
    //! 目波形ノーマルループ
    private int[] _blinkNormalLoop = { 1, 2, 5, 2, 1 };
    //! 目波形ノーマルエンド
    private int[] _blinkNormalEnd = { 1, 2};
    //! 目波形ハーフスタート
    private int[] _blinkHalfStart = { 5, 8, 2 };
    //! 目波形ハーフループ
    private int[] _blinkHalfLoop = { 2, 8, 5, 8, 2 };
    //! 目波形ハーフエンド
    private int[] _blinkHalfEnd = { 2, 8 };
    //! 目波形ノーマル視線ずらしスタート
    private int[] _blinkNormalAvertStart = { 5, 4, 3 };
    //! 目波形ノーマル視線ずらしループ
    private int[] _blinkNormalAvertLoop = { 3, 4, 5, 4, 3 };
    //! 目波形ノーマル視線ずらしエンド
    private int[] _blinkNormalAvertEnd = { 3, 4 };
    //! 目波形ハーフ視線ずらしスタート
    private int[] _blinkHalfAvertStart = { 5, 9, 4 };
    //! 目波形ハーフ視線ずらしループ
    private int[] _blinkHalfAvertLoop = { 4, 9, 5, 9, 4 };
    //! 目波形ハーフ視線ずらしエンド
    private int[] _blinkHalfAvertEnd = { 4, 9 };
    //! 目波形涙目スタート
    private int[] _blinkTearsStart = { 5 };
    //! 目波形涙ループ
    private int[] _blinkTearsLoop = { };
    //! 目波形涙エンド
    private int[] _blinkTearsEnd = { };
    //! 目波形笑顔スタート
    private int[] _blinkSmileStart = { 6 };
    //! 目波形笑顔ループ
    private int[] _blinkSmileLoop = { };
    //! 目波形笑顔エンド
    private int[] _blinkSmileEnd = { };
    //! 目波形驚きスタート
    private int[] _blinkSurpriseStart = { 5, 2, 7 };
    //! 目波形驚きループ
    private int[] _blinkSurpriseLoop = { };
    //! 目波形驚きエンド
    private int[] _blinkSurpriseEnd = { 7, 2 };
    //! 目波形ウィンクスタート
    private int[] _blinkWinkStart = { 5, 2, 1, 11, 10 };
    //! 目波形ウィンクループ
    private int[] _blinkWinkLoop = { };
    //! 目波形ウィンクエンド
    private int[] _blinkWinkEnd = { 10, 11, 1, 2 };  
    //! 目波形涼しげ笑顔スタート
    private int[] _blinkNormalNanishiHappyStart = { 5, 2, 12 };
    //! 目波形涼しげ笑顔ループ
    private int[] _blinkNormalNanishiHappyLoop = { 12, 0 ,5 ,2 ,12 };
    //! 目波形涼しげ笑顔エンド
    private int[] _blinkNormalNanishiHappyEnd = { 12, 2};
    //! 目波形驚き涼しげ笑顔スタート
    private int[] _blinkSurpriseNanishiHappyStart = { 5 ,4, 13 };
    //! 目波形驚き涼しげ笑顔ループ
    private int[] _blinkSurpriseNanishiHappyLoop = { };
    //! 目波形驚き涼しげ笑顔エンド
    private int[] _blinkSurpriseNanishiHappyEnd = { 13, 4 };

    //! スプライトアトラス
    private SpriteAtlas _targetAtlas;
    //! 瞬きパターンの番号
    private int _blinkID = 0;
    //! 目
    private Image _imgEye = null;
    //! フレーム間隔
    private float timeleft = 0.0f;
    //! フェードインアウトアニメーション中判定
    public bool isFading =false;
    /// <summary>
    /// SetCharacter sets the portrait's height relative to this value, 50 units higher when a scale
    /// keyword is present. If SetCharacter runs before Start, this is still 0.
    /// </summary>
    public float _basePosY = 0;

    void Awake()
    {
        Debug.Log("ScenarioCharacterParts アウェイク");

        //キャラクターJSONをロードして退避
        var prefabJson = Instantiate(Resources.Load("infos/mojimoji/Characters")) as TextAsset;
        JSONNode json = JSONNode.Parse(prefabJson.text);
        // Only the character_pattern node is kept. It is indexed as [character ID][pattern ID],
        // and each entry is an array of part file names.
        _mmCharacters = json["character_pattern"].AsObject;
    }

    void Start()
    {
        Debug.Log("ScenarioCharacterParts スタート");
        _basePosY = this.transform.localPosition.y;
    }

    /// <summary>
    /// 瞬きパターンの取得
    /// </summary>
    /// <param name="blinkID">瞬きID</param>
    /// <param name="blinkState">瞬きの状態</param>
    /// <returns>瞬きの配列パターン</returns>
    private int[] GetBlinkPattern(int blinkID, int blinkState)
    {
        // Maps a blink ID and phase to one of the frame arrays above. Start frames play once when
        // the eyes change, and loop frames repeat with a pause between runs. SetCharacter places
        // the end frames in front of the new start frames when the same character switches eyes.
        // Any state other than Start or Loop selects the end array. The field arrays themselves
        // are returned, not copies, so writing into a result changes that pattern for every later
        // call.
        int[] result = null;
        switch (blinkID)
        {
            // For ID 1, start frames 5, 2, 1 are shown one per step where their sprites exist.
            // After each pause the loop 1, 2, 5, 2, 1 then repeats.
            case 1:
                if (blinkState == (int)BlinkState.BlinkStateStart)
                {
                    result = _blinkNormalStart;
                }
                else if (blinkState == (int)BlinkState.BlinkStateLoop)
                {
                    result = _blinkNormalLoop;
                }
                else
                {
                    result = _blinkNormalEnd;
                }
                break;
            case 2:
                if (blinkState == (int)BlinkState.BlinkStateStart)
                {
                    result = _blinkHalfStart;
                }
                else if (blinkState == (int)BlinkState.BlinkStateLoop)
                {
                    result = _blinkHalfLoop;
                }
                else
                {
                    result = _blinkHalfEnd;
                }
                break;
            case 3:
                if (blinkState == (int)BlinkState.BlinkStateStart)
                {
                    result = _blinkNormalAvertStart;
                }
                else if (blinkState == (int)BlinkState.BlinkStateLoop)
                {
                    result = _blinkNormalAvertLoop;
                }
                else
                {
                    result = _blinkNormalAvertEnd;
                }
                break;
            case 4:
                if (blinkState == (int)BlinkState.BlinkStateStart)
                {
                    result = _blinkHalfAvertStart;
                }
                else if (blinkState == (int)BlinkState.BlinkStateLoop)
                {
                    result = _blinkHalfAvertLoop;
                }
                else
                {
                    result = _blinkHalfAvertEnd;
                }
                break;
            case 5:
                if (blinkState == (int)BlinkState.BlinkStateStart)
                {
                    result = _blinkTearsStart;
                }
                else if (blinkState == (int)BlinkState.BlinkStateLoop)
                {
                    result = _blinkTearsLoop;
                }
                else
                {
                    result = _blinkTearsEnd;
                }
                break;
            // ID 6 has one start frame and no loop or end frames, so its eye is set once and does
            // not blink afterwards. SetCharacter also treats a previous ID of 6 specially.
            case 6:
                if (blinkState == (int)BlinkState.BlinkStateStart)
                {
                    result = _blinkSmileStart;
                }
                else if (blinkState == (int)BlinkState.BlinkStateLoop)
                {
                    result = _blinkSmileLoop;
                }
                else
                {
                    result = _blinkSmileEnd;
                }
                break;
            case 7:
                if (blinkState == (int)BlinkState.BlinkStateStart)
                {
                    result = _blinkSurpriseStart;
                }
                else if (blinkState == (int)BlinkState.BlinkStateLoop)
                {
                    result = _blinkSurpriseLoop;
                }
                else
                {
                    result = _blinkSurpriseEnd;
                }
                break;
            case 10:
                if (blinkState == (int)BlinkState.BlinkStateStart)
                {
                    result = _blinkWinkStart;
                }
                else if (blinkState == (int)BlinkState.BlinkStateLoop)
                {
                    result = _blinkWinkLoop;
                }
                else
                {
                    result = _blinkWinkEnd;
                }
                break;
            case 12:
                if (blinkState == (int)BlinkState.BlinkStateStart)
                {
                    result = _blinkNormalNanishiHappyStart;
                }
                else if (blinkState == (int)BlinkState.BlinkStateLoop)
                {
                    result = _blinkNormalNanishiHappyLoop;
                }
                else
                {
                    result = _blinkNormalNanishiHappyEnd;
                }
                break;
            case 13:
                if (blinkState == (int)BlinkState.BlinkStateStart)
                {
                    result = _blinkSurpriseNanishiHappyStart;
                }
                else if (blinkState == (int)BlinkState.BlinkStateLoop)
                {
                    result = _blinkSurpriseNanishiHappyLoop;
                }
                else
                {
                    result = _blinkSurpriseNanishiHappyEnd;
                }
                break;
            default:
                // IDs without a case, such as 0, 8, 9 or 11, get the empty surprise-loop array, so
                // they yield no frames in any phase.
                result = _blinkSurpriseLoop;
                break;
        }

        return result;
    }

    /// <summary>
    /// キャラクターのセット
    /// </summary>
    /// <param name="characterID">キャラクターのID</param>
    /// <param name="patternId">顔パターンのID</param>
    /// <param name="grayscale">カラーリングの指定</param>
    /// <param name="noteCharacter">立ち絵キーワード</param>
    public void SetCharacter(int characterID, int patternId, bool grayscale = false, string noteCharacter = "", int animation = 0, float duration = 0f, bool isCenter = true)
    {
        Debug.Log("セットキャラクター");
        // Holds the eye ID of the previous portrait. The eye code below uses it to decide whether
        // to restart the blink sequence and which leading frames to drop.
        int beforeBlinkID = _blinkID;
        int[] faceNumbers = new int[] { };
        if (characterID == _characterID)
        {
            // For the same character, the end frames of the previous eye ID lead into the new
            // start frames. For example, going from ID 1 to ID 2 gives end {1, 2} plus start {5,
            // 8, 2}, played as 1, 2, 5, 8, 2.
            faceNumbers = GetBlinkPattern(_blinkID, (int)BlinkState.BlinkStateEnd);
        }
        else
        {
            faceNumbers = new int[] { };
            // A different character has no previous eyes to close, so beforeBlinkID is reset to 0,
            // which forces SetBlink to run below.
            beforeBlinkID = 0;
        }
        _characterID = characterID;
        _patternID = patternId;

        //アトラスの取得
        _targetAtlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/character" + _characterID.ToString());
        // The IDs are stored before this check. With a missing atlas, the method returns with the
        // new IDs recorded but no parts, scaling or fade applied.
        if (_targetAtlas == null)
        {
            return;
        }

        // Parts are created in array order. Each one becomes a later sibling under this transform,
        // so later entries draw over earlier ones. Each call adds new children, and this method
        // removes none of the existing ones.
        JSONNode targetCharacter = _mmCharacters[_characterID.ToString()][_patternID.ToString()].AsArray;
        //パーツの数だけループ
        for (int i = 0; i <= targetCharacter.Count - 1; i++)
        {
            string path = (string)targetCharacter[i];
            // Atlas lookups below use the bare name, so .png and .jpg suffixes are removed.
            path = path.Replace(".png", string.Empty);
            path = path.Replace(".jpg", string.Empty);

            bool eyeFlag = false;
            // A name containing both body and eye is treated as a body part, because this check
            // comes first.
            if (path.IndexOf("body") >= 0)
            {
                //立ち絵キーワードから体のパターンを指定する
                Regex pattern1 = new Regex(@"\bchara(?<CharaID>[0-9]+)(?<Connection>.*)body(?<BodyID>[0-9]+)+\b", RegexOptions.IgnoreCase);
                // The pattern needs chara, digits, any text, body and digits, with a word boundary
                // before chara. Underscore counts as a word character, so cg_chara01_body02 does
                // not match at chara. Because .* is greedy, a note holding several bodyNN parts
                // matches up to the last one. A note of chara01_body02 makes that whole text the
                // body path and remembers it.
                Match match = pattern1.Match(noteCharacter);
                if (match.Success)
                {
                    _pathBody = match.Value;
                    path = _pathBody;
                }
                else
                {
                    string patternBodyID = "01";
                    Regex pattern2 = new Regex(@"\bchara(?<CharaID>[0-9]+)(?<Connection>.*)body(?<BodyID>[0-9]+)+\b", RegexOptions.IgnoreCase);
                    Match match2 = pattern2.Match(path);
                    // Without a note keyword, a remembered _pathBody replaces this body part
                    // whether its body number is 01 or not. The number read here does not change
                    // the result.
                    if (match2.Success)
                    {
                        patternBodyID = match2.Groups["BodyID"].ToString();
                        if (patternBodyID.Equals("01"))
                        {
                            if (!_pathBody.Equals(string.Empty))
                            {
                                path = _pathBody;
                            }
                        }
                        else
                        {
                            if (!_pathBody.Equals(string.Empty))
                            {
                                path = _pathBody;
                            }
                        }
                    }
                }
            }
            else if (path.IndexOf("eye") >= 0)
            {
                //目
                eyeFlag = true;
                // GetBlinkID also sets or clears _eyeTypeExFlg, which every GetEyePath call below
                // relies on for regular IDs.
                this._blinkID = GetBlinkID(characterID, path);
                int[] blinkNumbers = { _blinkID };

                // After a previous ID of 6, the first start frame is dropped. For example,
                // switching to ID 1 plays 2, 1 instead of 5, 2, 1.
                if (beforeBlinkID != 6)
                {
                    blinkNumbers = GetBlinkPattern(_blinkID, (int)BlinkState.BlinkStateStart);
                }
                else
                {
                    int[] pattern = GetBlinkPattern(_blinkID, (int)BlinkState.BlinkStateStart);
                    // If the new start array is empty, blinkNumbers keeps its initial single
                    // entry, the blink ID itself.
                    if (pattern.Length >= 1)
                    {
                        int[] newBlinkNumbers = new int[pattern.Length - 1];
                        for (int j = 1; j <= pattern.Length - 1; j++)
                        {
                            newBlinkNumbers[j - 1] = pattern[j];
                        }
                        blinkNumbers = newBlinkNumbers;
                    }
                }

                // blinkFrames is a local array, not the _blinkNumbers field. The field is only filled
                // later through SetBlink, which also drops frames that have no sprite in the atlas.
                int[] blinkFrames = new int[faceNumbers.Length + blinkNumbers.Length];
                faceNumbers.CopyTo(blinkFrames, 0);
                blinkNumbers.CopyTo(blinkFrames, faceNumbers.Length);

                // A fresh Image child is made for the eye even when no sprite turns up. _imgEye is
                // pointed at it, so Update animates only the newest eye object.
                var baseobj = new GameObject();
                baseobj.transform.SetParent(this.transform);
                baseobj.AddComponent<Image>();
                baseobj.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
                baseobj.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
                baseobj.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
                // IDs of 100 or more sit at y 0. Below that, a centered portrait sits at y -30. An
                // off-center one uses -60 for ID 1, -50 for IDs 2 and 5, -100 for ID 8 and -30
                // otherwise. The same table is repeated for non-eye parts, and the two must stay
                // in step.
                if (characterID >= 100)
                {
                    baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
                }
                else
                {
                    if (!isCenter)
                    {
                        switch (characterID)
                        {
                            case 1:
                                baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f - 30.0f, 0);
                                break;
                            case 2:
                                baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f - 20.0f, 0);
                                break;
                            case 5:
                                baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f - 20.0f, 0);
                                break;
                            case 8:
                                baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f - 70.0f, 0);
                                break;
                            default:
                                baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f, 0);
                                break;
                        }
                    }
                    else
                    {
                        baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f, 0);   
                    }
                }
                baseobj.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // グレースケールの設定
                if (!grayscale)
                {
                    baseobj.GetComponent<Image>().color = new Color(100, 100, 100);
                }
                else
                {
                    // Image color multiplies the sprite, so 150/255 on each channel darkens it to
                    // about 59 percent grey.
                    baseobj.GetComponent<Image>().color = new Color(150f / 255f, 150f / 255f, 150f / 255f);
                }
                _imgEye = baseobj.GetComponent<Image>();

                // 目波形取得がないとき通常目に入れ替え
                bool noApply = true;
                // If the first queued frame has no sprite in the atlas, or blinking is off, the
                // eye shows the sprite numbered by the blink ID itself. For example, ID 2 with
                // frames 5, 8, 2 starts on eye05 when it exists, otherwise on eye02.
                if ( blinkFrames.Length >= 1 ) {
                    if ( _targetAtlas.GetSprite( GetEyePath(characterID, blinkFrames[0]) ) != null ) {
                        noApply = false;
                    }
                }
                int applyEyeNo = 0;
                if (blinkFrames.Length >= 1 && _isBlink && noApply == false)
                {
                    applyEyeNo = blinkFrames[0];
                }
                else
                {
                    applyEyeNo = _blinkID;
                }
                string spriteName = GetEyePath(characterID, applyEyeNo);

                Sprite sprite = _targetAtlas.GetSprite(spriteName);
                // When that sprite is missing too, the eye Image stays empty until Update reaches
                // a frame whose sprite exists.
                if (sprite != null)
                {
                    _imgEye.sprite = sprite;
                    baseobj.GetComponent<Image>().SetNativeSize();
                }
                //選別された瞬きのパターン
                if (beforeBlinkID != _blinkID || beforeBlinkID == 0)
                {
                    _blinkCurrentIndex = 0;
                    // The sequence restarts only when the eye ID changes or there was no previous
                    // eye. For the same ID, the running blink cycle continues and blinkFrames is
                    // not applied. The false flag marks this as the start run, so Update swaps in
                    // the loop frames after it.
                    SetBlink(1, blinkFrames,false);
                }

            }

            if (!eyeFlag)
            {
            	//目以外
                Sprite sprite = _targetAtlas.GetSprite(path);
                // Non-eye parts get an object only when their sprite exists. Missing ones are
                // skipped without any log.
                if (sprite != null)
                {
                    var baseobj = new GameObject();
                    baseobj.transform.SetParent(this.transform);
                    Image image = baseobj.AddComponent<Image>();
                    image.sprite = sprite;
                    baseobj.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
                    baseobj.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
                    baseobj.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
                    if (characterID >= 100)
                    {
                        baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
                    }
                    else
                    {
                        if (!isCenter)
                        {
                            switch (characterID)
                            {
                                case 1:
                                    baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f - 30.0f, 0);
                                    break;
                                case 2:
                                    baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f - 20.0f, 0);
                                    break;
                                case 5:
                                    baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f - 20.0f, 0);
                                    break;
                                case 8:
                                    baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f - 70.0f, 0);
                                    break;
                                default:
                                    baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f, 0);
                                    break;
                            }
                        }
                        else
                        {
                            baseobj.GetComponent<RectTransform>().localPosition = new Vector3(0, -30.0f, 0);
                        }
                        
                    }
                    baseobj.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

                    // SetNativeSize sizes the Image to its sprite. With the shared top-center
                    // anchor and pivot, parts align along their top edge.
                    baseobj.GetComponent<Image>().SetNativeSize();

                    // グレースケールの設定
                    if (!grayscale)
                    {
                        baseobj.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    }
                    else
                    {
                        baseobj.GetComponent<Image>().color = new Color(150f / 255f, 150f / 255f, 150f / 255f, 1);
                    }

                    //顔色設定
                    if (path.IndexOf("face") >= 0)
                    {
                        // Parts whose name contains face are kept but made fully transparent. This
                        // overrides the grayscale tint set just above.
                        baseobj.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                    }
                }
            }
        }

        // Scale and height are applied only for scenario dialogs. Otherwise the transform is left
        // as it is.
        if (_isScenarioDialog)
        {
            float scale = 1;

            //立ち絵座標判定
            Regex pattern = new Regex(@"\b拡大_(?<Scale>([1-9]\d*|0)(\.\d+))+\b", RegexOptions.IgnoreCase);
            // The keyword needs a decimal point. 拡大_1.5 scales by 1.5 and raises the portrait 50
            // units above _basePosY. 拡大_2 does not match, so the portrait goes back to scale 1 at
            // the base height.
            Match match = pattern.Match(noteCharacter);
            if (match.Success)
            {
                // The value is parsed with the invariant culture, so "1.5" reads the same on
                // every locale.
                scale = float.Parse(match.Groups["Scale"].ToString(), CultureInfo.InvariantCulture);
                this.transform.DOScale(scale, 0);

                this.transform.localPosition = new Vector3(this.transform.localPosition.x, _basePosY + 50);

            }
            else
            {
                this.transform.DOScale(1, 0);
                this.transform.localPosition = new Vector3(this.transform.localPosition.x, _basePosY);            
            }
        }

        Debug.Log("立ち絵アニメーション" + animation);
        // The fade branches call GetComponent for the CanvasGroup without a null check, so they
        // need one on this object. The default branch works without it.
        if (animation == 1) {
            // フェードイン
            this.GetComponent<CanvasGroup>().alpha = 0;
            // isFading is only cleared here, when the tween completes. While a caller keeps it
            // set, Update pauses blinking.
            this.GetComponent<CanvasGroup>().DOFade(1, duration).OnComplete(() => { isFading = false; });
        } else if (animation == 2) {
            // フェードアウト
            this.GetComponent<CanvasGroup>().alpha = 1;
            this.GetComponent<CanvasGroup>().DOFade(0, duration).OnComplete(() => { isFading = false; });
        } else {
            CanvasGroup canvasGroup = this.GetComponent<CanvasGroup>();
            if( canvasGroup != null ){
                canvasGroup.alpha = 1;
            }
        }
    }

    /// <summary>
    /// 瞬きのセット
    /// </summary>
    /// <param name="blinkState">瞬きの状態</param>
    /// <param name="blinkNumbers">瞬きの配列</param>
    /// <param name="isLoop">ループの判定</param>
    public void SetBlink(int blinkState, IList<int> blinkNumbers, bool isLoop)
    {
        this._blinkState = blinkState;
        // Resetting the index makes the next Update step start from the first kept frame.
        _blinkCurrentIndex = 0;
        _blinkNumbers.Clear();
        // Frames whose eye sprite is missing from the atlas are dropped, so the stored list can be
        // shorter than the input or empty. For example, 1, 2, 5, 8, 2 with no eye08 becomes 1, 2,
        // 5, 2. This reads _targetAtlas and _characterID, so it needs an earlier SetCharacter call
        // that found an atlas.
        for (int i = 0; i <= blinkNumbers.Count - 1; i++)
        {
            if (_targetAtlas.GetSprite(GetEyePath(_characterID, blinkNumbers[i])) != null)
            {
                _blinkNumbers.Add(blinkNumbers[i]);
            }
        }
        this._isLoop = isLoop;
        // Once the run ends and the pause passes, Update uses these to replay from frame 0 (loop)
        // or to swap in the loop pattern (not loop).
        this._isBlinkAnimation = true;
    }

    /// <summary>
    /// 瞬きのIDを取得
    /// </summary>
    /// <param name="characterID">キャラクターID</param>
    /// <param name="path">選択された瞬きパターン</param>
    /// <returns>キャラクターの瞬きID</returns>
    private int GetBlinkID(int characterID, string path)
    {
        string value = string.Empty;
        // IDs 101 to 108 and 111 to 118 map back to base numbers 1 to 8 for the cg_ and gacha01_
        // prefixes. For example, ID 103 with cg_chara03_eye05 strips cg_chara03_eye and parses 5.
        if (characterID >= 101 && characterID <= 108)
        {
            characterID -= 100;
            string match = string.Format("cg_chara{0:00}_eye", characterID);
            value = Regex.Replace(path, match, string.Empty);
        }
        else if (characterID >= 111 && characterID <= 118)
        {
            characterID -= 110;
            string match = string.Format("gacha01_chara{0:00}_eye", characterID);
            value = Regex.Replace(path, match, string.Empty);
        }
        else if (path.IndexOf("ex_") >= 0)
        {
            // The ex flag changes only for regular IDs, and the two ranges above leave it as it
            // was. GetEyePath reads it later, so it reflects the last eye part parsed.
            _eyeTypeExFlg = true;
            string match = string.Format("chara{0:00}ex_eye", characterID);
            value = Regex.Replace(path, match, string.Empty);
        }
        else
        {
            _eyeTypeExFlg = false;
            string match = string.Format("chara{0:00}_eye", characterID);
            value = Regex.Replace(path, match, string.Empty);
        }

        Debug.Log("GetBlinkID " + value + " path" + path);
        // int.Parse throws a FormatException when anything but a number remains, for instance when
        // the name lacks the expected prefix and the whole path is left.
        return int.Parse(value);
    }

    /// <summary>
    /// 瞬きのパスを取得
    /// </summary>
    /// <param name="characterID">キャラクターID</param>
    /// <param name="eyeNo">選択された瞬きパターン</param>
    /// <returns>キャラクターの瞬きパス</returns>
    private string GetEyePath(int characterID, int eyeNo)
    {
        string result = string.Empty;
        // This reverses GetBlinkID. ID 3 with eye 5 gives chara03_eye05, or chara03ex_eye05 with
        // the ex flag set, and ID 115 gives gacha01_chara05_eye05. The number is zero-padded to
        // two digits.
        if (characterID >= 101 && characterID <= 108)
        {
            characterID -= 100;
            string chara = string.Format("cg_chara{0:00}", characterID);
            result = string.Format(chara + "_eye{0:00}", eyeNo);
        }
        else if (characterID >= 111 && characterID <= 118)
        {
            characterID -= 110;
            string chara = string.Format("gacha01_chara{0:00}", characterID);
            result = string.Format(chara + "_eye{0:00}", eyeNo);
        }
        else if (_eyeTypeExFlg)
        {
            string chara = string.Format("chara{0:00}ex", characterID);
            result = string.Format(chara + "_eye{0:00}", eyeNo);
        }
        else
        {
            string chara = string.Format("chara{0:00}", characterID);
            result = string.Format(chara + "_eye{0:00}", eyeNo);
        }

        return result;
    }

    //! 瞬きアニメーションの表示順を更新
    private void Update()
    {
        // Nothing advances while blinking is off or a fade is flagged, so the step timer and the
        // pause resume where they stopped.
        if (!_isBlink || isFading) {
            return;
        }

        // 瞬きアニメーション
        timeleft -= Time.deltaTime;
        // The pause counts down only while it is positive. It ends just below zero, which is what
        // the checks further down wait for.
        if (_loopInterval >0)
        {
            _loopInterval -= Time.deltaTime;
        }
        if (timeleft <= 0.0)
        {
            // timeleft is reset rather than carried over, so at most one frame step happens per
            // Update, and low frame rates stretch the animation.
            timeleft = this._interval;
            if (_imgEye != null && _isBlinkAnimation)
            {
                if (_blinkCurrentIndex <= _blinkNumbers.Count - 1)
                {
                    string spriteName = GetEyePath(_characterID, (int)_blinkNumbers[_blinkCurrentIndex]);
                    Sprite sprite = _targetAtlas.GetSprite(spriteName);
                    if (sprite != null)
                    {
                        _imgEye.sprite = _targetAtlas.GetSprite(spriteName);
                        _imgEye.SetNativeSize();
                    }

                    // The casts unbox the ints held by the non-generic IList.
                    _currentEyeNo = (int)_blinkNumbers[_blinkCurrentIndex];
                    _blinkCurrentIndex ++;
                    if (_blinkCurrentIndex > _blinkNumbers.Count - 1)
                    {
                        // After the last frame, a pause from 2 to just under 5 seconds is drawn.
                        // Next(3) gives 0 to 2, then 2 is added, then a fraction from NextDouble.
                        // For example, 1 and 0.4 give 3.4 seconds. The 3-second value is
                        // overwritten at once.
                        _loopInterval = 3f;
                        var random = new System.Random();
                        var sampleRandom = random.NextDouble();
                        var sample = random.Next(3);
                        sample += 2;
                        _loopInterval = ( sample ) + (float)sampleRandom;
                    }
                }
                else if (_isLoop)
                {
                    // In loop mode the loop frames restart from index 0 once the pause has passed.
                    if (_loopInterval < 0)
                    {
                        _blinkCurrentIndex = 0;
                    }
                }
                else
                {
                    if (_loopInterval < 0)
                    {
                        // After the start run and its pause, the loop pattern for the current ID
                        // takes over. IDs with an empty loop array (5, 6, 7, 10, 13 and unlisted
                        // ones) stay on their last frame, and this check repeats each step.
                        int[] bp = GetBlinkPattern(_blinkID, (int)BlinkState.BlinkStateLoop);
                        if (bp.Length >= 1)
                        {
                            SetBlink(1, bp, true);
                        }
                    }
                }
            }
        }
    }
}
