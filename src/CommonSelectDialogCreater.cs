/*
 * Builds a select dialog under the active scene canvas and applies optional button actions and
 * labels looked up by fixed dictionary keys. It then sets the message, title and button layout.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class CommonSelectDialogCreater
{
    // GameOverの下にダイアログが生成されるように制御するのは他のクラスに任せる
    public static GameObject CreateDialog(Dictionary<string, System.Action> dicActions, Dictionary<string, string> dicTexts, bool dialogType)
    {

        GameObject prefab = (GameObject)Resources.Load("Prefabs/Common/CommonSelectDialog");
        GameObject go = MonoBehaviour.Instantiate(prefab, Common.GetActiveSceneCanvas().transform);
        go.gameObject.SetActive(true);
        CommonSelectDialog comDlg = go.GetComponent<CommonSelectDialog>();
        //ボタンの処理をセットする
        if (dicActions.ContainsKey("YesAction"))
        {
            // These setters run before the new dialog's Start, so its default close listeners are
            // skipped for any button given an action.
            comDlg.setYesAction(dicActions["YesAction"]);
        }
        if (dicActions.ContainsKey("NoAction"))
        {
            comDlg.setNoAction(dicActions["NoAction"]);
        }
        if (dicActions.ContainsKey("CloseSingleAction"))
        {
            comDlg.setCloseSingleAction(dicActions["CloseSingleAction"]);
        }
        //ボタンの文字の処理をセット
        if (dicTexts.ContainsKey("YesButtonText"))
        {
            comDlg.setYesButtonText(dicTexts["YesButtonText"]);
        }
        if (dicTexts.ContainsKey("NoButtonText"))
        {
            comDlg.setNoButtonText(dicTexts["NoButtonText"]);
        }
        if (dicTexts.ContainsKey("CloseSingleButtonText"))
        {
            comDlg.setCloseSingleButtonText(dicTexts["CloseSingleButtonText"]);
        }
        // Message and Title are required keys, and the indexer throws KeyNotFoundException if
        // either is missing. All the other entries are optional.
        comDlg.setText(dicTexts["Message"], dicTexts["Title"]);
        comDlg.setDialogType(dialogType);


        return (go);
    }
}
