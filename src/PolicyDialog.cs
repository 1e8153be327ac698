/*
 * Displays a title and policy text supplied through setText. The close button runs the shared
 * dialog exit effect with a callback that destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class PolicyDialog : MonoBehaviour
{
    [SerializeField] private DialogEffectCommon dialogEffect;
    [SerializeField] private Text _txtTitle;
    [SerializeField] private Text _txtPolicy;
    [SerializeField] private Button _btnClose;

    void Start()
    {
        _btnClose.onClick.AddListener(() => {
            dialogEffect.endAnimation(() => {
                Destroy(gameObject);
            });
        });
    }

    void Update () {
        
    }

    /// <summary>
    /// Only assigns the two texts, so it can be called before Start without depending on the
    /// listener setup.
    /// </summary>
    public void setText( string strPolicyText, string strTitleText) {
        _txtPolicy.text = strPolicyText;    
        _txtTitle.text = strTitleText;    

 

    }
}
