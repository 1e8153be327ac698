/*
 * Loads the player bubble prefab from Resources, runs Init on its component and returns that
 * prefab object. Unlike the character creator, it neither fades nor changes active state.
 */
using UnityEngine;
using SimpleJSON;

/// <summary>
/// 会話パーツクリエーター
/// </summary>
public class PanelLimeYouPartsCreator
{

  /// <summary>
  /// 会話パーツ作成
  /// </summary>
  public static GameObject CreateParts(int CharacterID,string Text,int targetBlockNo, int targetChoiceNo, int targetProgNo, JSONNode info)
  {
    // 作成
    GameObject panelLimeYouParts = (GameObject) Resources.Load("Prefabs/TalkScene/PanelLimeYouParts_fix");

    PanelLimeYouParts panelLimeYouPartsInstance = panelLimeYouParts.GetComponent<PanelLimeYouParts>();
    panelLimeYouPartsInstance.Init(CharacterID,Text,targetBlockNo,targetChoiceNo,targetProgNo,info);

    return panelLimeYouParts;
  }
}
