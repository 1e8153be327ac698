/*
 * Loads the related-sites dialog prefab from Resources, makes a copy under the active scene's
 * canvas, activates the copy and returns it.
 */
using UnityEngine;

public class RelatedSitesDialogCreator
{
    public static GameObject CreateDialog()
    {
        GameObject dialog = (GameObject)Resources.Load("Prefabs/MyPageScene/RelatedSitesDialog");
        GameObject obj = Object.Instantiate(dialog, Common.GetActiveSceneCanvas().transform);
        obj.gameObject.SetActive(true);
        return obj;
    }
}
