/// <summary>
/// Item ids as in ItemNo (TalkLimeScene).
/// </summary>
public enum ItemType
{
    hpLimitUp = (int)ItemNo.HPMaxUP
}
