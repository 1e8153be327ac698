/// <summary>
/// ダイアリーのトーク情報 (sent through MessageBroker from DiaryTalkListParts to PartTimeScene).
/// kareIds are 1-based child indices; 8 or more means all.
/// </summary>
public class talkInfo
{
    public bool isGroupTalk;
    public int diaryId;
    public int talkValue;
    public string talkTitle;
    public string talkGroupKey;
    public int talkNum;
    public int[] kareIds;
}
