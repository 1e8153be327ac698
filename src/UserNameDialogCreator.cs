/*
 * Instantiates the UserNameDialog prefab and returns the copy, configured either as the normal
 * dialog or as the first-launch variant. CreateDialog sets firstLaunch to 0, activates the copy
 * and then calls Init for opaque backdrop colors; CreateFirstLaunchDialog does the same with
 * firstLaunch 1 and FirstLaunchInit.
 */
using System.Xml.Schema;
using UnityEngine;
using UnityEngine.UI;


public class UserNameDialogCreator
{
    public static GameObject CreateDialog()
    {
        var uiFab = Resources.Load("Prefabs/UserNameDialog") as GameObject;
		var instance = UnityEngine.Object.Instantiate(uiFab);
        UserNameDialog dialog = instance.GetComponent<UserNameDialog>();

        dialog.firstLaunch = 0;
        dialog.gameObject.SetActive(true);
        // Init runs after activation and itself resets firstLaunch to 0 again.
        dialog.Init();
        return instance;
    }

    /// <summary>
    /// Sets firstLaunch before activation, so that OnEnable's startAnimation uses the first-launch
    /// target, and calls FirstLaunchInit after activation.
    /// </summary>
    public static GameObject CreateFirstLaunchDialog()
    {
		var uiFab = Resources.Load("Prefabs/UserNameDialog") as GameObject;
		var instance = UnityEngine.Object.Instantiate(uiFab);
		UserNameDialog dialog = instance.GetComponent<UserNameDialog>();

        dialog.firstLaunch = 1;
        dialog.gameObject.SetActive(true);
        dialog.FirstLaunchInit();
        return instance;
    }
}
