/*
 * Sets up the reset dialog in its retry or start mode. Both methods load the same prefab from
 * Resources, activate it, pass the character and talk number to Init with ResetType.Reset or
 * ResetType.Start, and return the loaded object to the caller.
 */
using UnityEngine;

/// <summary>
/// SingleTalkPartResetDialogCreator.cs ProfileType : MonoBehaviour_static class
/// シングルモードのピース開放ダイアログの生成クラス
/// </summary>
public class SingleTalkPartResetDialogCreator
{
    // リトライ
    public static GameObject CreateResetDialog(int characterID,int resetNo)
    {
        GameObject obj = (GameObject)Resources.Load("Prefabs/TalkScene/SingleTalkPartResetDialog");
        SingleTalkPartResetDialog resetOptionDialog = obj.GetComponent<SingleTalkPartResetDialog>();

        resetOptionDialog.gameObject.SetActive(true);
        // Init must come before the dialog's Start, which reads these values.
        resetOptionDialog.Init(characterID, resetNo, (int)ResetType.Reset);

        return obj;
    }

    // 鍵開け
    public static GameObject CreateStartDialog(int characterID, int resetNo)
    {
        GameObject obj = (GameObject)Resources.Load("Prefabs/TalkScene/SingleTalkPartResetDialog");
        SingleTalkPartResetDialog resetOptionDialog = obj.GetComponent<SingleTalkPartResetDialog>();

        resetOptionDialog.gameObject.SetActive(true);
        resetOptionDialog.Init(characterID, resetNo, (int)ResetType.Start);

        return obj;
    }
}
