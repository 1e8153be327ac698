/*
 * Runs a scripted tutorial dialogue from a JSON array loaded from Resources. Init fades the
 * dialogue canvas in, then each Next call reads the entry at progress, types its text and runs the
 * entry's startAction and endAction strings through Action. Some actions stop advancement by
 * clearing nextOk and hiding the next button. Tween or destroy/disable callbacks later restore it,
 * and some of those callbacks call Next themselves. When the entry at progress compares equal to
 * null, Finish fades out, kills every tween tagged with gameObject.name, invokes the completion
 * callback and destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SimpleJSON;
using UnityEngine.UI;
using UnityEngine.U2D;
using UnityEngine.Rendering;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// パートタイム：チュートリアル.
/// </summary>
public class PartTimeTutorial : MonoBehaviour
{
    /// <summary>
    /// Index of the next JSON entry to show. Next increments it right after starting that entry's
    /// talk tween, so callbacks that call Next later read the following entry.
    /// </summary>
    [SerializeField] private int progress;                  // 進行度
    /// <summary>
    /// Gate checked in Next after the end-of-script test. While false, a tap can still complete
    /// typing or finish the tutorial, but it cannot start a new entry.
    /// </summary>
    [SerializeField] private bool nextOk;                   // 次進むかどうかのフラグ
    /// <summary>
    /// Invoked once by Finish, after the fade-out and before the object is destroyed.
    /// </summary>
    private Action complete;                                // チュートリアル終わった時に呼ばれるコールバック

    [SerializeField] private PartTimeScene _scene;
    [SerializeField] private PartTimeTalkManager talkManager;

    //--- JSON ---------------------------------------------------------------------
    [SerializeField] private JSONNode _jsonNode;            // JSONのデータ
    /// <summary>
    /// The startAction and endAction callbacks read this field when they fire, not when they are
    /// registered, so it must still hold the same entry at that time.
    /// </summary>
    [SerializeField] private JSONNode _currentNode;         // 現在のデータ

    //--- 会話 ---------------------------------------------------------------------
    [SerializeField] private CanvasGroup _canvasGroup;      // 会話全体の親
    [SerializeField] private SpriteAtlas _atlasChara7;      // アトラス
    [SerializeField] private SpriteAtlas _atlasChara8;      // アトラス
    [SerializeField] private Transform _transCharaIcon7;     // アイコン
    [SerializeField] private Transform _transCharaIcon8;     // アイコン
    /// <summary>
    /// Filled in Init in hierarchy order under faceParts; ChangeFace writes sprites into these
    /// slots by index.
    /// </summary>
    [SerializeField] private Image[] _imgCharaFaceParts7;    // 顔のパーツ
    [SerializeField] private Image[] _imgCharaFaceParts8;    // 顔のパーツ
    /// <summary>
    /// The gray image of whichever character is not speaking is enabled by Talk.
    /// </summary>
    [SerializeField] private Image _imgGrayChara7;          // グレーアウトキャラ7
    [SerializeField] private Image _imgGrayChara8;          // グレーアウトキャラ8
    [SerializeField] private Text _txtSerif;                // セリフ
    [SerializeField] private Button _btnNext;               // 次へボタン

    /// <summary>
    /// One shared pointer reused by every finger action. Show actions start a looping tween on it,
    /// and hide actions kill that tween before deactivating it.
    /// </summary>
    [SerializeField] private Transform _transFinger;        // 指アイコン
    [SerializeField] private Image _imgFinger;        // 指アイコン
    [SerializeField] private Sprite _spFinger;        // 指アイコン
    [SerializeField] private Sprite _spArrow;        // 矢印アイコン
    [SerializeField] private Sprite _spTap;        // タップアイコン

    /// <summary>
    /// Created by comming_single_kare and used again by greeting_single_kare.
    /// </summary>
    [SerializeField] private Kare kare;

    /// <summary>
    /// 指定したシーンのチュートリアルの状況を復帰して処理を再開
    /// </summary>
    /// <param name="scene">PartTimeScene</param>
    /// <param name="comp">Action.</param>
    public void Init(PartTimeScene scene, Action comp)
    {
        gameObject.SetActive(true);
        _scene = scene;
        complete = comp;
        // Instantiate copies the text asset before parsing. Next indexes the root by integer, so
        // the file's root is expected to be an array.
        TextAsset tex = Instantiate(Resources.Load("infos/PartTimeTutorial")) as TextAsset;
        _jsonNode = JSON.Parse(tex.text);
        _atlasChara7 = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/MiniChara/chara01");
        _atlasChara8 = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/MiniChara/chara02");
        _transCharaIcon7.Find("hair").GetComponent<Image>().sprite = _atlasChara7.GetSprite("chara01_hair01");
        _transCharaIcon8.Find("hair").GetComponent<Image>().sprite = _atlasChara8.GetSprite("chara02_hair01");
        // GetComponentsInChildren returns these in hierarchy order, which fixes which JSON face
        // entry lands in which slot.
        _imgCharaFaceParts7 = _transCharaIcon7.Find("faceParts").GetComponentsInChildren<Image>();
        _imgCharaFaceParts8 = _transCharaIcon8.Find("faceParts").GetComponentsInChildren<Image>();
        _scene.header.menuGroup.gameObject.SetActive(false);
        // Stamp-table raycasts stay off for the whole tutorial; Finish turns them back on.
        _scene.stampTables.SetBlocksRaycasts(false);

        // キャンバス削除
        gameObject.OnDestroyAsObservable().Subscribe(_ =>
        {
            // Tweens and delayed calls tagged with this object's name are killed here, so none of
            // them can call Next after the tutorial is gone.
            DOTween.Kill(gameObject.name);
        });

        // The button listener is added only after the 1 s fade-in, so taps during the fade do
        // nothing. Next is then called once to show the first entry.
        _canvasGroup.alpha = 0;
        _canvasGroup.DOFade(1f, 1f)
        .OnComplete(() => {
            _btnNext.onClick.AddListener(() =>
            {
                Next();
                AudioManager.Instance.PlaySE("sounds/ses/button00");
            });
            Next();
        });
    }

    /// <summary>
    /// 次へ.
    /// </summary>
    private void Next()
    {
        // Tween途中なら完成まで飛ばす.
        if (DOTween.IsTweening("ShowSerif"))
        {
            // Killing with complete=true jumps the typing to its end, which fires its OnComplete
            // and therefore endAction. progress was already incremented, so a second tap advances
            // to the next entry.
            DOTween.Kill("ShowSerif", true);
            return;
        }

        // 今のセリフを読む
        _currentNode = _jsonNode[progress];
        // This check runs before the nextOk gate, so the script can finish even while advancing is
        // blocked.
        if (_currentNode == null)
        {
            Finish();
            return;
        }

        if (!nextOk)
        {
            return;
        }

        // charaId 0 yields a zero-delay call instead of typing, yet the start and end actions
        // still run through the same callbacks.
        Talk(_currentNode["charaId"].AsInt).OnStart(() =>
        {
            Action(_currentNode["startAction"]);
        })
        .OnComplete(() =>
        {
            Action(_currentNode["endAction"]);
        });
        progress++;
    }

    /// <summary>
    /// 会話.
    /// </summary>
    /// <returns>The talk.</returns>
    /// <param name="value">Value. カブ = 1, 7太郎 = 2</param>
    private Tween Talk(int value)
    {
        // 選択肢呼び出し中
        if (value == 0)
        {
            // Choice mode hides the dialogue and stops it blocking raycasts. A zero-delay call is
            // returned so the caller can still attach OnStart and OnComplete.
            return DOVirtual.DelayedCall(0, () => {
                _canvasGroup.alpha = 0f;
                _canvasGroup.blocksRaycasts = false;
            });
        }

        _canvasGroup.alpha = 1f;
        _canvasGroup.blocksRaycasts = true;

        // Value 1 uses the chara01 atlas and face set 1. Any other nonzero value uses chara02 and
        // face set 2, and grays out character 7.
        if (value == 1)
        {
            ChangeFace(PartTimeTalkManager.Instance.GetFaceData(1, _currentNode["face"].AsInt), _imgCharaFaceParts7, _atlasChara7);
            _imgGrayChara7.enabled = false;
            _imgGrayChara8.enabled = true;
        }
        else
        {
            ChangeFace(PartTimeTalkManager.Instance.GetFaceData(2, _currentNode["face"].AsInt), _imgCharaFaceParts8, _atlasChara8);
            _imgGrayChara7.enabled = true;
            _imgGrayChara8.enabled = false;
        }

        _txtSerif.text = String.Empty;
        string tmpText = _currentNode["text"];
        tmpText = Common.GetUserNameReplace(tmpText);

        // Duration is 0.07 s per character, measured after the name replacement. For example, 20
        // characters type linearly over 1.4 s. The "ShowSerif" id is what Next checks to complete
        // the typing.
        return _txtSerif.DOText(tmpText, tmpText.Length * 0.07f)
                        .SetEase(Ease.Linear)
                        .SetId("ShowSerif");
    }

    /// <summary>
    /// JSONに記載のアクション.
    /// </summary>
    /// <param name="value">Action</param>
    private void Action(string value)
    {
        // Entries without an action give null or empty here and do nothing.
        if (String.IsNullOrEmpty(value))
        {
            return;
        }

        switch (value)
        {
            case "show_mob":
                {
                    // Advancing, the next button and scene taps stay off until the mob's entry
                    // sequence completes.
                    nextOk = false;
                    _btnNext.gameObject.SetActive(false);
                    _scene.isTapOk = false;
                    Mob mob = Instantiate(_scene.mobManager.mob);
                    mob.gameObject.SetActive(true);
                    mob.GetComponent<SortingGroup>().sortingOrder = 35;
                    // Disabling the mob schedules Next 1.25 s later, tagged so it dies with the
                    // tutorial. It also turns taps off, stops the finger and destroys the mob.
                    // AddTo ends the subscription when the tutorial object is destroyed.
                    mob.OnDisableAsObservable().Subscribe(_ =>
                    {
                        DOVirtual.DelayedCall(1.25f, () =>
                        {
                            Next();
                        }).SetId(gameObject.name);

                        _scene.isTapOk = false;
                        _transFinger.DOKill(false);
                        _transFinger.gameObject.SetActive(false);
                        Destroy(mob.gameObject);
                    })
                             .AddTo(gameObject);

                    mob.Init(false);
                    mob.SetTimeScale(1f);
                    // モブがインする所
                    DOTween.Sequence().Append(mob.Move(new Vector2(3.5f, -1f), new Vector2(0, -1), 1.5f))
                         .OnComplete(() =>
                         {
                             nextOk = true;
                             _btnNext.gameObject.SetActive(true);
                         })
                         .SetId(gameObject.name);
                }
                break;
            case "show_finger_mob":
                {
                    _scene.isTapOk = true;
                    _transFinger.gameObject.SetActive(true);
                    // This is not relative and uses the default restart loop, so the finger slides
                    // to local x 100 over 2 s, snaps back and repeats until killed.
                    _transFinger.DOLocalMoveX(100, 2)
                        .SetLoops(-1);
                }
                break;
            case "show_finger_coin":
                {
                    // Lets the coin frame's canvas use its own sorting order while highlighted;
                    // hide_finger_coin turns this back off.
                    _scene.header.canvasCoinFrame.overrideSorting = true;
                    _imgFinger.sprite = _spArrow;
                    _imgFinger.SetNativeSize();
                    _transFinger.gameObject.SetActive(true);
                    _transFinger.Find("ImageOperation").gameObject.SetActive(false);
                    _transFinger.Find("ImageFinger").SetLocalEulerAnglesZ(0);
                    // Placed on the coin icon, shifted 8 left, then bobbed 20 down and back every
                    // 2 s, relative to that spot.
                    _transFinger.SetPositionXY(_scene.GetCoinIconTrans());
                    _transFinger.AddLocalPositionX(-8f);
                    _transFinger.DOLocalMoveY(-20f, 2)
                        .SetRelative()
                        .SetLoops(-1, LoopType.Yoyo);
                }
                break;
            case "hide_finger_coin":
                {
                    _transFinger.DOKill(false);
                    _transFinger.gameObject.SetActive(false);
                    _scene.header.canvasCoinFrame.overrideSorting = false;
                }
                break;
            case "show_finger_lv":
                {
                    // Sets no sprite, rotation or tween, so the finger keeps whatever sprite and
                    // angle the previous action left.
                    _scene.header.canvasLvFrame.overrideSorting = true;
                    _transFinger.gameObject.SetActive(true);
                    _transFinger.SetPositionXY(_scene.GetExpBarTrans());
                    _transFinger.AddLocalPositionX(-8f);
                }
                break;
            case "hide_finger_lv":
                {
                    _transFinger.DOKill(false);
                    _transFinger.gameObject.SetActive(false);
                    _scene.header.canvasLvFrame.overrideSorting = false;
                }
                break;

            //--- メイキャベ -------------------------------------------------------
            case "comming_single_kare":
                {
                    // Advancing stays off until the ScreenIn tween completes. The OnDestroy
                    // subscription calls Next when this kare is later destroyed by
                    // greeting_single_kare's tap handler.
                    nextOk = false;
                    _btnNext.gameObject.SetActive(false);
                    talkManager = PartTimeTalkManager.Instance;
                    talkManager.ChangeBalloonLayer(true);
                    kare = talkManager.CreateKare(3);
                    kare.GetComponent<SortingGroup>().sortingOrder = 35;
                    kare.OnDestroyAsObservable()
                        .Subscribe(_ =>
                        {
                            Next();
                        })
                        .AddTo(gameObject);
                    kare.Init(true, talkManager.GetFaceData(kare.id, 1));
                    kare.transform.SetPositionXY(talkManager.startR);
                    kare.Face(talkManager.GetFaceData(kare.id, 1));
                    AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_bell");
                    talkManager.ScreenIn(0, kare).OnComplete(() =>
                    {
                        nextOk = true;
                        _btnNext.gameObject.SetActive(true);
                        // The collider and default motion are enabled only after the entry tween
                        // completes.
                        kare.circleCollider2d.enabled = true;
                        kare.Animation(Const.MOTION_STATES.Default.ToString());
                    })
                    .SetEase(Ease.Linear);
                }
                break;
            case "greeting_single_kare":
                {
                    // Plays one reaction from a JSON object. It reads text, faceId and motionId
                    // (an index into MINI_CHARA_MOTION_STATES); blush only matters by being
                    // present.
                    Action<JSONNode, float, float> Reaction = (node, fadeDelay, faceWait) =>
                    {
                        AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_appeal");
                        talkManager.ShowSingleBalloon(node["text"], fadeDelay);
                        kare.Face(talkManager.GetFaceData(kare.id, node["faceId"].AsInt));
                        kare.FaceBlush(node["blush"] != null);
                        kare.Animation(Const.MINI_CHARA_MOTION_STATES[node["motionId"].AsInt], faceWait);
                    };
                    kare.GetComponent<SortingGroup>().sortingOrder = 1;
                    Reaction(_currentNode["comming"].AsObject, 1f, 2.5f);

                    // After 2 s the finger points down from 200 units above kare, rotated 180 and
                    // bobbing, with the tap icon at (-18, 90).
                    DOVirtual.DelayedCall(2f, () =>
                    {
                        _imgFinger.sprite = _spFinger;
                        _imgFinger.SetNativeSize();
                        _transFinger.gameObject.SetActive(true);
                        _transFinger.SetPositionXY(kare.transform);
                        _transFinger.AddLocalPositionY(200f);
                        _transFinger.Find("ImageFinger").SetLocalEulerAnglesZ(180);
                        _transFinger.DOLocalMoveY(-20f, 2)
                            .SetRelative()
                            .SetLoops(-1, LoopType.Yoyo);
                        Image imgOperation = _transFinger.Find("ImageOperation").GetComponent<Image>();
                        imgOperation.gameObject.SetActive(true);
                        imgOperation.transform.SetLocalPositionXY(-18f, 90f);
                        imgOperation.sprite = _spTap;
                        imgOperation.SetNativeSize();
                    })
                    .SetId(gameObject.name);
                    
                    DOVirtual.DelayedCall(2f, () =>
                    {
                        _scene.isTapOk = true;
                    })
                    .SetId(gameObject.name);

                    // タップイベント受け取り登録
                    MessageBroker.Default.Receive<TapInfo>().Where(tap => tap.charaId != 0).First().TakeUntilDestroy(gameObject).Subscribe( tap =>
                    {
                        if ( tap.charaId != 0 )
                        {
                            // Plays the return reaction, then fades kare out after a 1 s delay.
                            Reaction(_currentNode["return"].AsObject, 0f, 0f);
                            kare.FadeOut().SetDelay(1).OnComplete(() => {
                                // Destroying kare fires the OnDestroy subscription from
                                // comming_single_kare, which calls Next. The sequence below calls
                                // Next again when it ends.
                                Destroy(kare.gameObject);
                                talkManager.ChangeBalloonLayer(false);
                                StampTable table = _scene.stampTables.GetStampTable(1);
                                table.GetComponent<Canvas>().overrideSorting = true;
                                DOTween.Sequence()
                                .Append(_scene.stampTables.OpenBtnTween(false))
                                .Append(table.Show().OnStart(() => {
                                    // Table 1 is moved to table 0's resting position before
                                    // sliding in, so both tables slide from the same start.
                                    table.transform.localPosition = _scene.stampTables.GetStampTable(0).defPosi;
                                }))
                                .Append(table.GetStampTween(0).OnStart(() => {
                                _imgFinger.sprite = _spArrow;
                                _imgFinger.SetNativeSize();
                                _transFinger.gameObject.SetActive(true);
                                _transFinger.SetPositionXY(table.transform.Find("Stamps/Mark"));
                                _transFinger.Find("ImageFinger").SetLocalEulerAnglesZ(0);
                                _transFinger.Find("ImageOperation").gameObject.SetActive(false);
                                    _transFinger.DOLocalMoveY(-20f, 2)
                                        .SetRelative()
                                        .SetLoops(-1, LoopType.Yoyo);
                                }))
                                .OnComplete(() =>
                                {
                                    Next();
                                });
                            });
                            // The finger hides at once on the tap; the stamp step shows it again
                            // as an arrow.
                            _transFinger.DOKill(false);
                            _transFinger.gameObject.SetActive(false);
                        }
                    });
                }
                break;
            case "hide_finger_stamp":
                {
                    // Slides table 1 out, then reopens the button. Afterwards it re-enables
                    // advancing and returns the table to its own defPosi, undoing the move to
                    // table 0's position.
                    _transFinger.DOKill(false);
                    _transFinger.gameObject.SetActive(false);
                    StampTable table = _scene.stampTables.GetStampTable(1);
                    table.GetComponent<Canvas>().overrideSorting = false;
                    DOTween.Sequence()
                    .Append(table.Hide())
                    .Append(_scene.stampTables.OpenBtnTween(true))
                    .OnComplete(() =>
                    {
                        nextOk = true;
                        _btnNext.gameObject.SetActive(true);
                        table.ResetPosition();
                    });
                }
                break;
        }
    }

    /// <summary>
    /// 顔の切り替え
    /// </summary>
    /// <param name="node">顔のパーツの情報</param>
    /// <param name="faceParts">選択する顔のパーツイメージ</param>
    /// <param name="atlas">画像を格納しているatlas</param>
    private void ChangeFace(JSONNode node, Image[] faceParts, SpriteAtlas atlas)
    {
        // Entry 0 of the face node is skipped; entry i names the sprite for slot i-1. Every name
        // must be at least 4 characters long, and the node must have at most faceParts.Length + 1
        // entries.
        string tmpName;
        int i = 1;
        for (; i < node.Count; i++)
        {
            tmpName = node[i];
            // Drops the last four characters, assumed to be a file extension. For example,
            // "a_face01.png" becomes "a_face01".
            faceParts[i - 1].sprite = atlas.GetSprite(tmpName.Remove(tmpName.Length - 4, 4)); // 拡張子を外す
        }
        // Clears the parts after the last one filled.
        for (i--; i < faceParts.Length; i++)
        {
            // For a node with 4 entries, the first loop fills slots 0–2 and ends with i = 4. The
            // decrement makes i = 3, so slots 3 onward are cleared. An empty node clears every
            // slot.
            faceParts[i].sprite = null;
        }
    }

    /// <summary>
    /// 終了.
    /// </summary>
    private void Finish()
    {
        // Everything waits for the 0.5 s fade-out to finish.
        _canvasGroup.DOFade(0f, 0.5f).OnComplete(() => {
            _scene.stampTables.SetBlocksRaycasts(true);
            // Tagged tweens are killed before the callback and destroy, so pending delayed Next
            // calls cannot fire afterwards.
            DOTween.Kill(gameObject.name);
            complete();
            Destroy(gameObject);
        });
    }
}
