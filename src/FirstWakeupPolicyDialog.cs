/*
 * Shows a first-launch policy prompt with two panels: a main panel with Yes and No buttons, and a
 * full-text policy panel. The open and close buttons swap between the two panels by switching
 * their GameObjects on and off. Start wires the button sounds, the panel swapping, and
 * self-destruction after the shared exit effect. setText fills in the texts and adds the caller's
 * Yes and No callbacks as extra listeners, so each press runs both sets of listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstWakeupPolicyDialog : MonoBehaviour
{
    [SerializeField] private DialogEffectCommon dialogEffect;
    [SerializeField] private Text _txtTitle;
    [SerializeField] private Text _txtPolicy;
    [SerializeField] private Button _btnYes;
    [SerializeField] private Button _btnNo;
    [SerializeField] private Button _btnPolicyClose;
    [SerializeField] private Button _btnPolicyOpen;
    [SerializeField] private RectTransform rtPolicyDialog;
    [SerializeField] private RectTransform rtThisDialog;


    /// <summary>
    /// Start runs after the creator has already called setText on the new instance. The listeners
    /// added here therefore come after the caller's, and on each Yes or No press the caller's
    /// listener runs first.
    /// </summary>
    void Start()
    {
        _btnPolicyClose.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            this.rtPolicyDialog.gameObject.SetActive( false );
            this.rtThisDialog.gameObject.SetActive( true );

        });

        _btnPolicyOpen.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            this.rtPolicyDialog.gameObject.SetActive( true );
            this.rtThisDialog.gameObject.SetActive( false );

        });

        _btnYes.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            dialogEffect.endAnimation(() => {
                Destroy(gameObject);
            });
        });

        _btnNo.onClick.AddListener(() => {


            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            dialogEffect.endAnimation(() => {
                Destroy(gameObject);
            });
        });
    }

    void Update () {
        
    }

    /// <summary>
    /// Each call adds another pair of listeners rather than replacing them. yesAction and noAction
    /// are invoked without a null check, so both must be supplied.
    /// </summary>
    public void setText( string strPolicyText, string strTitleText, System.Action yesAction, System.Action noAction ) {
        _txtPolicy.text = strPolicyText;    
        _txtTitle.text = strTitleText;    

        _btnYes.onClick.AddListener(() => {
            dialogEffect.endAnimation(() => {
                yesAction();
            });
        });

        _btnNo.onClick.AddListener(() => {
            dialogEffect.endAnimation(() => {
                noAction();
            });
        });


    }
}
