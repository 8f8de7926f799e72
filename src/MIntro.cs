/// <summary>
/// Protocol version gates: chain disconnects from version 2, send checks from version 3.
/// </summary>
public class MIntro
{
	public static bool CanDoChainDisconnects(int version) {
		return version >= 2;
	}

	public static bool ShouldCheckIfCanSendMessagesOnDisconnects(int version) {
		return version >= 3;
	}
}
