/// <summary>
/// Held by GroupTalk's unused field; no data is kept in it.
/// </summary>
public class GroupTalkData
{
}
