/*
 * Loads the CommonDialog prefab, runs Init with key and param on the loaded prefab's own
 * component, activates it and returns that loaded object.
 */
using UnityEngine;


public class CommonDialogCreator
{
    // GameOverの下にダイアログが生成されるように制御するのは他のクラスに任せる
    public static GameObject CreateDialog(string key,int param = 0) {
        GameObject prefab = (GameObject)Resources.Load("Prefabs/CommonDialog");
        CommonDialog dlg = prefab.GetComponent<CommonDialog>();
        dlg.Init(key, param);
        dlg.gameObject.SetActive(true);

        return prefab;
    }
}
