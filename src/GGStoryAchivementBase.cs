/// <summary>
/// Named achievement with progress; ReportGameFinished is an empty hook subclasses may override.
/// </summary>
public class GGStoryAchivementBase
{
	public class GameFinishedParams
	{
		public CMatchParameters.CMatchParams initParameters;
		public bool isPlayerWinner;
		public int coinsWon;
	}

	public string name;
	public float progress;

	public virtual void ReportGameFinished(GameFinishedParams p) {
	}
}
