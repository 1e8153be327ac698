using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a grant that had not completed was sent again. There is no dialog class of its own:
/// it is the CommonDialog of key "CallerelReRequestComplete" (infos/CommonDialog), whose texts
/// take {0} the point name, {1} the count before and {2} the count after.
/// </summary>
public class CallerelReRequestCompleteDialogCreator
{
    public static GameObject CreateDialog(string pointKey, int before, int after)
    {
        GameObject uiFab = CommonDialogCreator.CreateDialog("CallerelReRequestComplete");
        string pointName = pointKey == CallerelManager.POINT_KEY_1 ? "ダイヤ" : "チケット";
        foreach (Text txt in uiFab.GetComponentsInChildren<Text>(true))
        {
            if (!string.IsNullOrEmpty(txt.text))
            {
                txt.text = string.Format(txt.text, pointName, before, after);
            }
        }
        return uiFab;
    }
}
