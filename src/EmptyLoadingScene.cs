/*
 * Loading screen that loads a group of scenes through MultiSceneManager and then moves to a target
 * scene. Start records the starting count of scenes still to load as loadSceneMax. Each Update
 * turns the remaining count into a progress bar and percentage, and swaps two character images
 * every 0.75 seconds. OnEnableChanged picks the scene list for a group number and starts the load.
 * When the load completes, it records the group, shows 99%, and after 0.1 seconds calls SceneMove,
 * shows 100% and runs follow-up GameManager and CallerelManager calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// シーングループ読み込み中の進捗を表示するローディングシーン
/// </summary>
public class EmptyLoadingScene : MonoBehaviour
{
    [SerializeField] private Image _imgCharacter1;
    [SerializeField] private Image _imgCharacter2;
    [SerializeField] private Text _txtPercentage;
    [SerializeField] private Slider _sliderProgress;
    private SpriteAtlas _spriteAtlas;
    /// <summary>
    /// The timer starts at 0, so the first Update swaps the images at once.
    /// </summary>
    private float timeleft;
    /// <summary>
    /// Holds 1 or 2 to mark which character image is faded in.
    /// </summary>
    int typeChara = 1;

    public int loadSceneMax;

    void Awake()
    {
        _spriteAtlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/commons");
    }

    void Start()
    {
        // The count is read once here as the denominator. The division in Update is a float
        // division, so a zero yields NaN or infinity rather than an exception.
        loadSceneMax = MultiSceneManager.Instance._loadSceneCount;
    }

    public void OnEnableChanged(string sceneKey, int param, int sceneGroup)
    {
        Debug.Log("OnEnableChanged    EmptyLoadingSceneeeeee");
        //ディレクトリの振り分け
        IList loadSceneList;
        // Group numbers 1, 2, 101 and 102 select their matching lists. Any other value, including
        // 0 and negative numbers, falls through to SceneGroup3.
        if (sceneGroup == 1)
        {
            loadSceneList = MultiSceneManager.Instance.SceneGroup1;
        }
        else if (sceneGroup == 2)
        {
            loadSceneList = MultiSceneManager.Instance.SceneGroup2;
        }
        else if (sceneGroup == 101)
        {
            loadSceneList = MultiSceneManager.Instance.SceneGroup101;
        }
        else if (sceneGroup == 102)
        {
            loadSceneList = MultiSceneManager.Instance.SceneGroup102;
        }
        else
        {
            loadSceneList = MultiSceneManager.Instance.SceneGroup3;
        }

        // For a group below 1, the chosen list is not used, and sceneKey is loaded directly with
        // SceneManager.LoadScene.
        if (sceneGroup >= 1)
        {
            MultiSceneManager.Instance.SceneLoad(loadSceneList, "EmptyLoadingScene", () =>
            {
                var currentScene = SceneManager.GetActiveScene();
                //シーンロードより先に書かないと、Destroyの処理と被ってしまう
                MultiSceneManager.Instance.currentSceneGroup = loadSceneList;
                // If the text has been destroyed by the time the load completes, the UI updates
                // and the delayed move are skipped. The group has already been recorded on the
                // line above.
                if (_txtPercentage == null) return;
                _txtPercentage.text = "99%";
                _sliderProgress.value = 0.99f;
                //0.1秒後にScene切り替え
                Debug.Log("EmptyLoadingSceneで" + sceneGroup + "を読み込んだ後" + sceneKey + "に移動");
                // The 0.1 second delay comes after the 99% display and before SceneMove.
                Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
                {
                    Debug.LogWarning("マルチシーン、エンプティか scenemoveのparam" + param + " シーンキー" + sceneKey);
                    MultiSceneManager.Instance.SceneMove(sceneKey, param);
                    //ここでUnloadするのはNG

                    _txtPercentage.text = "100%";
                    _sliderProgress.value = 1.0f;
                    GameManager.Instance.NotificationAdd();
                    CallerelManager.Instance.GetUserKey();

                    // チュートリアルが終わっているかチェック
                    if (GameManager.Instance.IsPartTimeTutorialEnd() && GameManager.Instance.IsPartTimeGroupTutorialEnd())
                        GameManager.Instance.postCheckEnabled = true;
                });
            });
        }
        else
        {
            Debug.LogError("ロードシーン");
            SceneManager.LoadScene(sceneKey);
        }
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Every 0.75 seconds typeChara flips between 1 and 2, and the two images crossfade over
        // 0.15 seconds to match.
        if (timeleft <= 0.0)
        {
            timeleft = 0.75f;
            if (typeChara == 1)
            {
                typeChara = 2;
            }
            else
            {
                typeChara = 1;
            }
            if (typeChara == 2)
            {
                _imgCharacter1.DOFade(0.0f, 0.15f);
                _imgCharacter2.DOFade(1.0f, 0.15f);
            }
            else
            {
                _imgCharacter1.DOFade(1.0f, 0.15f);
                _imgCharacter2.DOFade(0.0f, 0.15f);
            }
        }

        // Progress is 1 minus remaining over max. For example, with loadSceneMax 4 and 1 scene
        // left, 1/4 = 0.25, so the slider shows 0.75 and the text shows "75%".
        float percentage = (float)(MultiSceneManager.Instance._loadSceneCount) / (float)loadSceneMax;
        percentage = 1.0f - percentage;

        _sliderProgress.value = percentage;
        // The "#" custom format prints nothing for zero, so an exact zero is handled separately to
        // show "0%".
        if ((percentage * 100) == 0)
        {
            _txtPercentage.text = "0%";
        }
        else
        {
            _txtPercentage.text = string.Format("{0:#}%", (percentage * 100));
        }

    }
}
