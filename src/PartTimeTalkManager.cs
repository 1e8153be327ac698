/*
 * Holds the part-time scene's talk data, parsed from JSON resources in Awake, along with anchor
 * transforms for walking characters on and off screen. It hands out random reaction nodes per
 * character, forwards balloon calls to one SingleTalkBalloon, builds Kare tweens between the
 * anchors, and instantiates Kare prefabs under root2d. Callers reach it through the static
 * Instance.
 */
using SimpleJSON;
using UnityEngine;
using UniRx;
using DG.Tweening;

public class PartTimeTalkManager : MonoBehaviour
{
    public Transform diaryPosi;
    public Transform startL;
    public Transform startR;
    public Transform endL;
    public Transform endR;
    public Transform near;
    public Transform centerL;
    public Transform centerR;

    [SerializeField]
    private Transform root2d;

    [SerializeField]
    private JSONNode singleCommingData;

    [SerializeField]
    private JSONNode singleAppealData;

    [SerializeField]
    private JSONNode singleTapData;

    [SerializeField]
    private JSONNode singleReturnData;

    [SerializeField]
    private JSONNode faceData;

    [SerializeField]
    private SingleTalkBalloon singleTalkBalloon;

    private static PartTimeTalkManager mInstance;

    private void Awake()
    {
        // The most recent Awake wins as the shared instance.
        mInstance = this;

        var textAsset = Resources.Load<TextAsset>("infos/PartTimeSingleComming");
        singleCommingData = JSON.Parse(textAsset.text);
        textAsset = Resources.Load<TextAsset>("infos/PartTimeSingleAppeal");
        singleAppealData = JSON.Parse(textAsset.text);
        textAsset = Resources.Load<TextAsset>("infos/PartTimeSingleTap");
        singleTapData = JSON.Parse(textAsset.text);
        textAsset = Resources.Load<TextAsset>("infos/PartTimeSingleReturn");
        singleReturnData = JSON.Parse(textAsset.text);
        textAsset = Resources.Load<TextAsset>("infos/mojimoji/Characters");
        faceData = JSON.Parse(textAsset.text);
    }

    public static PartTimeTalkManager Instance
    {
        get
        {
            // AddComponent runs Awake at once, so a created instance also loads the JSON data.
            if (mInstance == null)
            {
                var self = new GameObject("TalkManager");
                mInstance = self.AddComponent<PartTimeTalkManager>();
            }

            return mInstance;
        }
    }

    public JSONNode GetRandomCommingReact(int kareId)
    {
        // Reactions are grouped under "chara" plus the id, e.g. "chara3", and keyed by index
        // strings; Range excludes Count, so with 4 entries the key is "0" to "3".
        var reactList = singleCommingData["chara" + kareId];
        return reactList[Random.Range(0, reactList.Count).ToString()];
    }

    public JSONNode GetRandomAppealReact(int kareId)
    {
        var reactList = singleAppealData["chara" + kareId];
        return reactList[Random.Range(0, reactList.Count).ToString()];
    }

    public JSONNode GetRandomTapReact(int kareId)
    {
        var reactList = singleTapData["chara" + kareId];
        return reactList[Random.Range(0, reactList.Count).ToString()];
    }

    public JSONNode GetRandomReturnReact(int kareId)
    {
        var reactList = singleReturnData["chara" + kareId];
        return reactList[Random.Range(0, reactList.Count).ToString()];
    }

    public void ShowSingleBalloon(string text, float fadeDelay)
    {
        // Null or empty text shows nothing and leaves the balloon as it is.
        if (string.IsNullOrEmpty(text))
            return;

        singleTalkBalloon.Show(text, fadeDelay);
    }

    public void HideSingleBalloon()
    {
        singleTalkBalloon.Hide();
    }

    public void ChangeBalloonLayer(bool value)
    {
        singleTalkBalloon.OverrideSorting(value);
    }

    public Vector3 GetGroupTalkEffectPosition()
    {
        // Midpoint between the two centre anchors.
        return (centerL.position + centerR.position) / 2;
    }

    public Tween ScreenIn(int posiId, Kare kare)
    {
        // posiId 0 uses the right-hand start and end anchors; every other value uses the left.
        if (posiId == 0)
        {
            return kare.ScreenInOut(startR.position.x, endR.position.x);
        }

        return kare.ScreenInOut(startL.position.x, endL.position.x);
    }

    public Tween ScreenOut(int posiId, Kare kare)
    {
        // Same anchors as ScreenIn in reverse order, walking from the end point back to the start.
        if (posiId == 0)
        {
            return kare.ScreenInOut(endR.position.x, startR.position.x);
        }

        return kare.ScreenInOut(endL.position.x, startL.position.x);
    }

    /// <summary>
    /// Walks from the left end anchor to the left centre anchor.
    /// </summary>
    public Tween NearL(Kare kare) => kare.Move(endL.position.x, centerL.position.x);

    public Tween NearR(Kare kare) => kare.Move(endR.position.x, centerR.position.x);

    public Kare CreateKare(int id)
    {
        // The id follows a literal 0, so id 3 loads prefab "03" and id 10 would give "010".
        var resource = Resources.Load<Kare>("Prefabs/PartTime/Kare/0" + id);
        return Instantiate(resource, root2d);
    }

    public JSONNode GetFaceData(int id, int faceId = 1)
    {
        // Faces sit under character_pattern keyed by "20" plus the id, e.g. "203" for id 3, then
        // by faceId, which defaults to 1.
        return faceData["character_pattern"]["20" + id][faceId.ToString()];
    }
}
