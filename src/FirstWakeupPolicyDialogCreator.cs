/*
 * Loads the policy prompt prefab from Resources and instantiates it under the active scene canvas.
 * It passes the texts and callbacks to the new dialog component through setText and returns the
 * new instance.
 */
using UnityEngine;

public class FirstWakeupPolicyDialogCreator : MonoBehaviour
{
    public static GameObject CreateDialog( string strPolicyText, string strTitleText, System.Action yesAction, System.Action noAction )
    {
        var prefab = Resources.Load("Prefabs/Common/FirstWakeupPolicyDialog") as GameObject;

        GameObject dialog = Instantiate<GameObject>(prefab, Common.GetActiveSceneCanvas().transform);
        
        var dialogComp = dialog.GetComponent<FirstWakeupPolicyDialog>();
        dialogComp.setText( strPolicyText, strTitleText,yesAction, noAction );

        return dialog;
    }
}
