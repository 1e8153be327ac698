/*
 * Loads the policy dialog prefab, instantiates it under the given parent, sets its policy and
 * title texts, and returns the new instance rather than the prefab.
 */
using UnityEngine;

public class PolicyDialogCreator : MonoBehaviour
{
    public static GameObject CreateDialog( string strPolicyText, string strTitleText, Transform parent)
    {
        var prefab = Resources.Load("Prefabs/Common/PolicyDialog") as GameObject;

        GameObject dialog = Instantiate<GameObject>(prefab, parent);
        
        var dialogComp = dialog.GetComponent<PolicyDialog>();
        dialogComp.setText( strPolicyText, strTitleText);

        return dialog;
    }
}
