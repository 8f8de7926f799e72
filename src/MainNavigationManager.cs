/// <summary>
/// Static navigation parameters with one flag for a multiplayer push.
/// </summary>
public class MainNavigationManager
{
	public class Parameters
	{
		public bool multiplayerPush;
	}

	public static Parameters InitParameters = new Parameters();
}
