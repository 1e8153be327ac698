/*
 * Builds a test panel of buttons that open other dialogs under the active scene canvas. Start
 * wires the close button and, for each child of six container objects, parses the child's name as
 * an integer id and binds its click to the matching Show method. Enabling marks in GameManager
 * that a dialog is open and plays the slide-and-fade entry, while disabling clears that mark and
 * fades out.
 */
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using DG.Tweening;
using System;

public class TestCheckDialog : MonoBehaviour
{
    GameManager gameManager;

    [SerializeField]
    private GameObject bonus;
    [SerializeField]
    private GameObject profileGroups;
    [SerializeField]
    private GameObject resultGroups;
    [SerializeField]
    private GameObject profileSingles;
    [SerializeField]
    private GameObject resultSinglesNormal;
    [SerializeField]
    private GameObject resultSinglesHappy;

    [SerializeField]
    private Button _btnClose;

    [SerializeField]
    private RectTransform rtDialog;

    // Use this for initialization
    void Start()
    {
        _btnClose.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            this.gameObject.SetActive(false);
        });

       // Each child must be named by a plain integer and carry a Button, since int.Parse throws
       // FormatException on a name such as "Button (1)".
       foreach(Transform con in bonus.transform) {
          // Declared inside the loop, so each lambda captures its own id; a child named 7 opens
          // the login bonus for 7.
          int characterID = int.Parse(con.name);

          Button btn = con.GetComponent<Button>();
          btn.onClick.AddListener(() => ShowLoginBonus(characterID));
       }

       foreach(Transform con in profileGroups.transform) {
          int groupID = int.Parse(con.name);

          Button btn = con.GetComponent<Button>();
          btn.onClick.AddListener(() => ShowProfileGroup(groupID));
       }

       foreach(Transform con in resultGroups.transform) {
            int groupID = int.Parse(con.name);

            Button btn = con.GetComponent<Button>();
            btn.onClick.AddListener(() => ShowFriendEnd(groupID));
        }

       foreach(Transform con in profileSingles.transform) {
          int characterID = int.Parse(con.name);

          Button btn = con.GetComponent<Button>();
          btn.onClick.AddListener(() => ShowProfileSingle(characterID));
       }

       foreach(Transform con in resultSinglesNormal.transform) {
            int characterID = int.Parse(con.name);

            Button btn = con.GetComponent<Button>();
            btn.onClick.AddListener(() => ShowNormalEnd(characterID));
        }

        foreach(Transform con in resultSinglesHappy.transform) {
            int characterID = int.Parse(con.name);

            Button btn = con.GetComponent<Button>();
            btn.onClick.AddListener(() => ShowHappyEnd(characterID));
        }
    }

    private void ShowProfileGroup(int groupID)
    {
        GameObject profileGroup = ProfileGroupDialogCreator.CreateDialog(groupID);
        Instantiate(profileGroup, Common.GetActiveSceneCanvas().transform);
    }

    private void ShowProfileSingle(int characterID)
    {
        GameObject dialog = ProfileSingleDialogCreator.CreateDialog(characterID);
        Instantiate(dialog, Common.GetActiveSceneCanvas().transform);
    }

    private void ShowFriendEnd(int groupID)
    {
        // Every group button passes the same second argument, 4.
        GameObject dialog = ResultDialogCreator.CreateGroupDialog(groupID, 4);
        Instantiate(dialog, Common.GetActiveSceneCanvas().transform);
    }

    private void ShowNormalEnd(int characterID)
    {
        // The normal and happy ending methods differ only in which SingleLimeEnding value is cast
        // to int.
        GameObject dialog = ResultDialogCreator.CreateDialog(characterID, (int)SingleLimeEnding.NormalEnd);
        Instantiate(dialog, Common.GetActiveSceneCanvas().transform);
    }

    private void ShowHappyEnd(int characterID)
    {
        GameObject dialog = ResultDialogCreator.CreateDialog(characterID, (int)SingleLimeEnding.HappyEnd);
        Instantiate(dialog, Common.GetActiveSceneCanvas().transform);
    }

    private void ShowLoginBonus(int characterID)
    {
        GameObject loginBonus = ContinuousLoginBonusDialogCreator.CreateDialog(characterID);
        Instantiate(loginBonus, Common.GetActiveSceneCanvas().transform);
    }

    /// <summary>
    /// Places the dialog half the canvas height below centre, then eases it to y 0 over 0.25
    /// seconds with OutCirc while the CanvasGroup fades to 1.
    /// </summary>
    private void startAnimation()
    {
        float ratio = 0.28235295f;
        float duration = 0.25f;

        //Y座標初期化
        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2f);

        //上マスが出現するアニメーション
        rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);

        //背景をフェードしてくるアニメーション
        var cg = this.GetComponent<CanvasGroup>();
        cg.DOFade(1, 0.25f);
    }

    public void endAnimation(System.Action action = null)
    {
        CanvasGroup cg = this.GetComponent<CanvasGroup>();
        // The callback, when one is given, runs after the fade finishes; OnDisable passes none.
        cg.DOFade(0f, 0.25f).OnComplete(delegate {
            if (action != null)
            {
                action();
            }
        });
    }

    void OnEnable()
    {
        // Set before the animation, so the flag stays on for as long as the panel is enabled;
        // OnDisable clears it on any deactivation, including the close button.
        GameManager.Instance.setIsThereDialog(true);
        this.startAnimation();
    }

    void OnDisable()
    {
        GameManager.Instance.setIsThereDialog(false);
        this.endAnimation();
    }
}
