/// <summary>
/// Steps of GameManager.GetSingleTutorial; 2..7 keep the player on Home (HomeScene).
/// </summary>
public enum SingleTutorialState
{
    START_TIME = 2,
    END_COMMENT = 7
}
