/*
 * Dialog offering three choices: Normal, Gold and Black. setButtonAction wires each button to run
 * the action stored under its key, if there is one, and then close with the end animation and
 * destroy the dialog. setButtonActiveMode sets which buttons can be pressed, and the close button
 * only closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NanishiColorDialog : MonoBehaviour
{

    [SerializeField]
    private Button _btnClose;
    // 子供用
    [SerializeField]
    private Button _btnNormal;
    // コイン消費用
    [SerializeField]
    private Button _btnGold;
    // ステージ用
    [SerializeField]
    private Button _btnBlack;

    [SerializeField]
    private DialogEffectCommon dialogEffect;

    // Use this for initialization
    void Start()
    {
        this._btnClose.onClick.AddListener(() => {
            dialogEffect.endAnimation(() =>
            {
                Destroy(this.gameObject);
            });
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Listeners are added without clearing old ones, so calling this twice runs both sets.
    /// </summary>
    public void setButtonAction(Dictionary<string, System.Action> actions)
    {
        this._btnNormal.onClick.AddListener(() => {
            // A missing key skips the action but still closes the dialog; when present, the action
            // runs before the close animation starts.
            if (actions.ContainsKey("Normal"))
            {
                actions["Normal"]();
            }

            dialogEffect.endAnimation(() =>
            {
                Destroy(this.gameObject);
            });

        });
        this._btnGold.onClick.AddListener(() => {

            if (actions.ContainsKey("Gold"))
            {
                actions["Gold"]();
            }

            dialogEffect.endAnimation(() =>
            {
                Destroy(this.gameObject);
            });
        });
        this._btnBlack.onClick.AddListener(() => {
            if (actions.ContainsKey("Black"))
            {
                actions["Black"]();
            }

            dialogEffect.endAnimation(() =>
            {
                Destroy(this.gameObject);
            });

        });
    }

    public void setButtonActiveMode(Dictionary<string, bool> isActives)
    {
        // Keys absent from the dictionary leave that button's interactable state unchanged.
        if (isActives.ContainsKey("Black"))
        {
            this._btnBlack.interactable = isActives["Black"];
        }
        if (isActives.ContainsKey("Gold"))
        {
            this._btnGold.interactable = isActives["Gold"];

        }
        if (isActives.ContainsKey("Normal"))
        {
            this._btnNormal.interactable = isActives["Normal"];
        }
    }
}
