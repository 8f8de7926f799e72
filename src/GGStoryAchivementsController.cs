/// <summary>
/// Global singleton holding the active achievement, which may be null.
/// </summary>
public class GGStoryAchivementsController
{
	public static readonly GGStoryAchivementsController instance = new GGStoryAchivementsController();

	public GGStoryAchivementBase activeAchivement;
}
