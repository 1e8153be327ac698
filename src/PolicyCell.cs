/*
 * Wires two buttons that each open a policy dialog under the active scene's canvas. The dialog
 * text is read as a string from CallerelManager game data under a fixed key, and each dialog has a
 * fixed title. The canvas is looked up once in Start and shared by both listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class PolicyCell : MonoBehaviour 
{
    [SerializeField] private Button _btnLaw;
    [SerializeField] private Button _btnPolicy;

    void Start()
    {
        Canvas canvas = Common.GetActiveSceneCanvas();

        _btnLaw.onClick.AddListener(() =>
        {
            var value = (string)CallerelManager.Instance._game["payment_services_act"];
            PolicyDialogCreator.CreateDialog(value, "資金決済法に基づく表示", canvas.transform);
        });

        _btnPolicy.onClick.AddListener(() =>
        {
            var value = (string)CallerelManager.Instance._game["act_of_specified_cm_trans"];
            PolicyDialogCreator.CreateDialog(value, "特定商取引法に基づく表示", canvas.transform);
        });
    }

    void Update () 
    {	
	}
}
