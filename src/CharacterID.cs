/// <summary>
/// キャラクターID (only the one used by name; "chara05").
/// </summary>
public enum CharacterID
{
    HAYATE = 5
}
