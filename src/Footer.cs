/*
 * Drives the bottom navigation bar. Each direct child is a Button whose click first passes
 * tutorial gates and then loads a scene, and each child also has an imgHighlight marker; btn1 and
 * btn4 also carry an imgBatch badge. Awake subscribes one UniRx click stream per child and keeps
 * the handles in disposables in child order, which RemoveListenerExceptHome later disposes by
 * index. Highlights are set from a scene name in Init and from the active Unity scene in OnEnable.
 * Badges come from GameManager state, the part-time one through a stream subscribed in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using System;
using UniRx;

public class Footer : MonoBehaviour
{
    public int intParam;

    public CanvasGroup canvasGroup;

    /// <summary>
    /// Set once in Awake: shown only when Common reports the WakeAppSpecialSale time sale as
    /// buyable.
    /// </summary>
    [SerializeField]
    Image _imgTimeSale;
    /// <summary>
    /// Holds one click subscription per direct child, stored at that child's sibling index, so
    /// index 2 is the third button in hierarchy order.
    /// </summary>
    private IDisposable[] disposables;
    [SerializeField]
    Text _txtNowTime;

    private void Awake()
    {
        Debug.Log("Footer Awake");
        _txtNowTime.gameObject.SetActive(false);
        _imgTimeSale.gameObject.SetActive(Common.getCanTimeSaleBuy("WakeAppSpecialSale"));
        print(transform.childCount);
        // Unity searches the object itself before its children, so this returns the footer's own
        // Transform, and the foreach below walks only its direct children.
        var footerTransform = transform.GetComponentInChildren<Transform>();
        disposables = new IDisposable[footerTransform.childCount];
        int i = 0;
        foreach (Transform tf in footerTransform)
        {
            var btn = tf.GetComponent<Button>();
            // i advances in child order, and every child must carry a Button, because the stream
            // is taken from btn's onClick.
            disposables[i++] =
            btn.OnClickAsObservable()
            .Subscribe(_ =>
           {
               // While GameManager reports a scene change in progress, clicks are dropped
               // entirely, with no sound; SetSceneActive below raises this flag while it runs.
               if (GameManager.Instance._isSceneChanging)
               {
                   return;
               }
               Debug.Log(btn.name);
               AudioManager.Instance.PlaySE("sounds/ses/button00");
               // 0 ゲーム起動前
               // 1 ゲーム起動後、スプラッシュ表示中
               // 2 ホームシーンが表示された
               var sceneGroup = MultiSceneManager.Instance.GetActiveSceneGroup();
               // The branches are checked in order, so the two tutorial gates win over navigation.
               // With the group tutorial exactly at END, every button but btn1 opens
               // PartTimeTutorialPrompt instead of moving, and btn1 falls through to its own
               // branch below.
               if (GameManager.Instance.GetFinishedGroupTutorial() == (int)GroupTutorialState.END
                 && !btn.name.Equals("btn1"))
               {
                   //　アルバイトチュートリアル終了済みならbtn1以外は移動しない
                   var panel = CommonDialogCreator.CreateDialog("PartTimeTutorialPrompt", (int)SortLayer.MIDDLE_FRONT);
                   // The dialog prefab is parented under the canvas returned by
                   // Common.GetActiveSceneCanvas; the footer itself stays where it is.
                   Instantiate(panel, Common.GetActiveSceneCanvas().transform);
               }
               else if (GameManager.Instance.GetSingleTutorial() >= (int)SingleTutorialState.START_TIME
                 && GameManager.Instance.GetSingleTutorial() <= (int)SingleTutorialState.END_COMMENT
                 && !btn.name.Equals("btn3"))
               {
                   // While the single tutorial is between START_TIME and END_COMMENT inclusive,
                   // only btn3 may navigate; any other button shows TutorialSingleForceAlert.
                   var panel = CommonDialogCreator.CreateDialog("TutorialSingleForceAlert", (int)SortLayer.MIDDLE_FRONT);
                   Instantiate(panel, Common.GetActiveSceneCanvas().transform);
               }
               else if (btn.name.Equals("btn3"))
               {
                   // Pressing the button of the scene already active does nothing, and each
                   // navigation branch below opens with the same check.
                   if (MultiSceneManager.Instance._activeScene.Equals("HomeScene")) return;
                   // sceneGroup 1 is the splash state, so the move goes through SceneMove.
                   // Otherwise the game BGM is requested first and EmptySceneLoad is used.
                   if (sceneGroup == 1)
                   {
                       // スプラッシュシーンから画面遷移
                       if (!MultiSceneManager.Instance._activeScene.Equals("HomeScene"))
                       {
                           MultiSceneManager.Instance.SceneMove("HomeScene", 0);
                       }
                   }
                   else
                   {
                       AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
                       MultiSceneManager.Instance.EmptySceneLoad("HomeScene", 2, 1);
                   }
               }
               else if (btn.name.Equals("btn5"))
               {
                   if (MultiSceneManager.Instance._activeScene.Equals("ShopScene")) return;
                   if (sceneGroup == 1)
                   {
                       // スプラッシュシーンから画面遷移
                       if (!MultiSceneManager.Instance._activeScene.Equals("ShopScene"))
                       {
                           MultiSceneManager.Instance.SceneMove("ShopScene", 0);
                       }
                   }
                   else
                   {
                       AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
                       MultiSceneManager.Instance.EmptySceneLoad("ShopScene", 1, 1);
                   }
               }
               else if (btn.name.Equals("btn2"))
               {
                   if (MultiSceneManager.Instance._activeScene.Equals("TalkListScene")) return;
                   if (sceneGroup == 1)
                   {
                       // スプラッシュシーンから画面遷移
                       if (!MultiSceneManager.Instance._activeScene.Equals("TalkListScene"))
                       {
                           MultiSceneManager.Instance.SceneMove("TalkListScene", 0);
                       }
                   }
                   else
                   {
                       AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
                       MultiSceneManager.Instance.EmptySceneLoad("TalkListScene", 1, 1);
                   }
               }
               else if (btn.name.Equals("btn4"))
               {
                   if (MultiSceneManager.Instance._activeScene.Equals("AlbumStoryScene")) return;
                   // Unlike the other buttons, btn4 takes the SceneMove path when sceneGroup is 2,
                   // the home-shown state, and uses EmptySceneLoad otherwise, including from the
                   // splash.
                   if (sceneGroup == 2)
                   {
                       // ホームシーンから画面遷移
                       MultiSceneManager.Instance.SceneMove("AlbumStoryScene", 1);
                   }
                   else
                   {
                       AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
                       MultiSceneManager.Instance.EmptySceneLoad("AlbumStoryScene", 1, 2);
                   }
               }
               else if (btn.name.Equals("btn1"))
               {
                   if (MultiSceneManager.Instance._activeScene.Equals("PartTimeScene")) return;
                   // The part-time scene opens only once the group tutorial has reached END;
                   // before that, a PartTimeNotOpen dialog is shown. This path makes no BGM call,
                   // unlike the other EmptySceneLoad branches.
                   if (GameManager.Instance.GetFinishedGroupTutorial() >= (int)GroupTutorialState.END)
                   {
                       if (!MultiSceneManager.Instance._activeScene.Equals("PartTimeScene"))
                       {
                           MultiSceneManager.Instance.EmptySceneLoad("PartTimeScene", 1, 3);
                       }
                   }
                   else
                   {
                       Debug.Log("バイトにはいけませーん");
                       var panel = CommonDialogCreator.CreateDialog("PartTimeNotOpen", (int)SortLayer.MIDDLE_FRONT);
                       Instantiate(panel, Common.GetActiveSceneCanvas().transform);
                   }
               }

           });
        }
    }

    /// <summary>
    /// Clears every highlight, then lights the one button mapped to sceneName: HomeScene to btn3,
    /// both album scenes to btn4, ShopScene and DaiyaScene to btn5, TalkListScene to btn2,
    /// PartTimeScene to btn1. Any other name leaves all unlit; for example, Init("DaiyaScene")
    /// lights only btn5.
    /// </summary>
    public void Init(string sceneName)
    {
        // Every direct child must have a Button with an imgHighlight child, or the
        // Find/GetComponent chain hits a null reference.
        foreach (Transform tf in GetComponentInChildren<Transform>())
        {
            var btn = tf.GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(false);
        }

        if (sceneName.Equals("HomeScene"))
        {
            var btn = transform.Find("btn3").GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(true);
        }
        else if (sceneName.Equals("AlbumStoryScene") || sceneName.Equals("AlbumStillScene"))
        {
            var btn = transform.Find("btn4").GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(true);
        }
        else if (sceneName.Equals("ShopScene") || sceneName.Equals("DaiyaScene"))
        {
            var btn = transform.Find("btn5").GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(true);
        }
        else if (sceneName.Equals("TalkListScene"))
        {
            var btn = transform.Find("btn2").GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(true);
        }
        else if (sceneName.Equals("PartTimeScene"))
        {
            var btn = transform.Find("btn1").GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(true);
        }
    }

    void Start()
    {
        // The check runs once, at Start; if the part-time group tutorial ends later, this instance
        // makes no subscription. TakeUntilDestroy ends the subscription when this GameObject is
        // destroyed.
        if (GameManager.Instance.IsPartTimeGroupTutorialEnd())
        {
            GameManager.Instance.useOKFreeFever.TakeUntilDestroy(gameObject).Subscribe(value =>
            {
                SetVisibleBatchPartTime(value);
            });
        }
    }
    /// <summary>
    /// Shows the root objects of the loaded scene named sceneName and hides the roots of every
    /// other loaded scene, with _isSceneChanging raised meanwhile. A name that matches no loaded
    /// scene hides every root object.
    /// </summary>
    void SetSceneActive(string sceneName)
    {
        GameManager.Instance._isSceneChanging = true;
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {

            Scene scene = SceneManager.GetSceneAt(i);
            foreach (var g in scene.GetRootGameObjects())
            {
                if (!scene.name.Equals(sceneName))
                {
                    g.SetActive(false);
                }
                else
                {
                    g.SetActive(true);
                }
            }
        }
        GameManager.Instance._isSceneChanging = false;
    }

    /// <summary>
    /// Reactivating the footer runs OnEnable again, which registers the notification once more and
    /// recomputes the highlight and the album badge.
    /// </summary>
    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    /// <summary>
    /// Runs on every activation: it registers for ScenarioDialogFinishScenario, then applies the
    /// same scene-to-button highlight mapping as Init, using the active Unity scene's name, and
    /// refreshes the album badge.
    /// </summary>
    void OnEnable()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "ScenarioDialogFinishScenario");
        var sceneName = SceneManager.GetActiveScene().name;
        foreach (Transform tf in GetComponentInChildren<Transform>())
        {
            var btn = tf.GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(false);
        }

        if (sceneName.Equals("HomeScene"))
        {
            var btn = transform.Find("btn3").GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(true);
        }
        else if (sceneName.Equals("AlbumStoryScene") || sceneName.Equals("AlbumStillScene"))
        {
            var btn = transform.Find("btn4").GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(true);
        }
        else if (sceneName.Equals("ShopScene") || sceneName.Equals("DaiyaScene"))
        {
            var btn = transform.Find("btn5").GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(true);
        }
        else if (sceneName.Equals("TalkListScene"))
        {
            var btn = transform.Find("btn2").GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(true);
        }
        else if (sceneName.Equals("PartTimeScene"))
        {
            var btn = transform.Find("btn1").GetComponent<Button>();
            var img = btn.transform.Find("imgHighlight").GetComponent<Image>();
            img.gameObject.SetActive(true);
        }
        SetVisibleBatch();

    }
    /// <summary>
    /// Its name matches the key registered in OnEnable; it only recomputes the album badge, so
    /// btn4's imgBatch follows album state after a scenario dialog ends.
    /// </summary>
    void ScenarioDialogFinishScenario()
    {
        SetVisibleBatch();
    }
    
    /// <summary>
    /// Nothing is cached here, so each call reflects the current GameManager album-story badge
    /// state on btn4.
    /// </summary>
    private void SetVisibleBatch()
    {
        // SaveDataのALBUMSTORYBATCH
        bool value = GameManager.Instance.IsShowAlbumStoryBatch();
        var imgBatch = transform.Find("btn4").transform.Find("imgBatch").GetComponent<Image>();
        imgBatch.gameObject.SetActive(value);
    }

    /// <summary>
    /// Called from the useOKFreeFever stream in Start; it is public, so btn1's badge can also be
    /// set from outside.
    /// </summary>
    public void SetVisibleBatchPartTime(bool batch)
    {
        var imgBatch = transform.Find("btn1").transform.Find("imgBatch").GetComponent<Image>();
        imgBatch.gameObject.SetActive(batch);
    }
    /// <summary>
    /// Loads ScenarioScene in the default single mode, which replaces the loaded scenes. On
    /// completion it finds the ScenarioScene component and hands it a fixed Parameter: group
    /// chara05, scenario 2, and a CharacterID value.
    /// </summary>
    void test()
    {
        SceneManager.LoadSceneAsync("ScenarioScene").AsObservable().Subscribe(_ =>
       {
           var scene = FindObjectOfType<ScenarioScene>();
           scene.Param = new ScenarioScene.Parameter
           {
               scenarioGroupKey = "chara05",
               scenarioNo = 2,
               CharacterID = (int)CharacterID.HAYATE
           };
       });
    }
    /// <summary>
    /// Disposes every click subscription except index 2, the third child; those buttons stop
    /// navigating, while the one at index 2 keeps working. It relies on disposables having been
    /// filled in Awake.
    /// </summary>
    public void RemoveListenerExceptHome()
    {
        for (int i = 0; i < disposables.Length; i++)
        {
            // home以外
            if (i != 2)
            {
                disposables[i].Dispose();
            }
        }
    }

}
