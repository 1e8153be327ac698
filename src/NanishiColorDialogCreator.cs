/*
 * Loads the dialog prefab, instantiates it under the given parent, wires its actions and then its
 * button states, and returns the new instance. Both dictionaries use the keys Normal, Gold and
 * Black.
 */
using System.Collections.Generic;
using UnityEngine;

public class NanishiColorDialogCreator : MonoBehaviour
{
    public static GameObject CreateDialog(Dictionary<string, System.Action> actions, Dictionary<string, bool> isActives, Transform parent)
    {
        GameObject dialogPrefab = (GameObject)Resources.Load("Prefabs/AlbumStoryScene/NanishiColorDialog");
        GameObject dialog = Instantiate(dialogPrefab, parent);
        NanishiColorDialog dialogScript = dialog.GetComponent<NanishiColorDialog>();
        dialogScript.setButtonAction(actions);
        dialogScript.setButtonActiveMode(isActives);

        return dialog;
    }
}
