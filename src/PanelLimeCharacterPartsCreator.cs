/*
 * Loads the character bubble prefab from Resources, runs Init on its component and returns that
 * prefab object. The object is either left inactive behind a white fade or activated at once.
 */
using UnityEngine;
using SimpleJSON;
using static GameManager;

/// <summary>
/// 会話パーツクリエーター
/// </summary>
public class PanelLimeCharacterPartsCreator : MonoBehaviour
{

  /// <summary>
  /// 会話パーツ作成
  /// </summary>
  public static GameObject CreateParts(int CharacterID,int groupID,int targetBlockNo, int targetChoiceNo, int targetProgNo, JSONNode info, bool animationFlg = false)
  {
    // 作成
    GameObject panelLimeCharacterParts = (GameObject) Resources.Load("Prefabs/TalkScene/PanelLimeCharacterParts_fix");

    // Init runs on the component of the loaded prefab asset. The returned GameObject is that
    // prefab, not a scene instance.
    PanelLimeCharacterParts panelLimeCharacterPartsInstance = panelLimeCharacterParts.GetComponent<PanelLimeCharacterParts>();
    // animationFlg becomes Init's isWriting, which requests the typing animation.
    panelLimeCharacterPartsInstance.Init(CharacterID,groupID,targetBlockNo,targetChoiceNo,targetProgNo,info,animationFlg);

    // An entry with FadeWhite gets a delayed fade dialog under the scene canvas and leaves the
    // part inactive. The callback name matches PanelLimeCharacterParts.PanelLimeTalkFadeFinish,
    // which activates the part again.
    if(info["FadeWhite"] != null)
    {
      GameObject fadeDialog = FadeDialogCreator.CreateDelayDialog(string.Empty,"PanelLimeTalkFadeFinish",1, 1, 0.7f, 0.7f, 1);
      Instantiate(fadeDialog, Common.GetActiveSceneCanvas().transform);
      panelLimeCharacterParts.SetActive(false);

    }
    else
    {
      panelLimeCharacterParts.SetActive(true);
    }

    return panelLimeCharacterParts;
  }

  /// <summary>
  /// 大量のメッセージを一気に表示するときは演出効果を省く
  /// </summary>
  public static GameObject CreateBulkParts(int CharacterID,int groupID,int targetBlockNo, int targetChoiceNo, int targetProgNo, JSONNode info, bool animationFlg = false)
  {
    // 作成
    GameObject panelLimeCharacterParts = (GameObject) Resources.Load("Prefabs/TalkScene/PanelLimeCharacterParts_fix");

    PanelLimeCharacterParts panelLimeCharacterPartsInstance = panelLimeCharacterParts.GetComponent<PanelLimeCharacterParts>();
    panelLimeCharacterPartsInstance.Init(CharacterID,groupID,targetBlockNo,targetChoiceNo,targetProgNo,info,animationFlg);

    // Unlike CreateParts, this ignores FadeWhite and always activates the part.
    panelLimeCharacterParts.SetActive(true);

    return panelLimeCharacterParts;
  }
}
