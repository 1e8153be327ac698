/// <summary>
/// Steps of GameManager.GetFinishedGroupTutorial (only the one used by name).
/// </summary>
public enum GroupTutorialState
{
    END = 10
}
