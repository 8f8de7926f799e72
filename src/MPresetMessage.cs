/// <summary>
/// Network message carrying one preset chat string, written and read as a single string.
/// </summary>
public class MPresetMessage
{
	public string msg;

	public void Send(GGNetwork net) {
		net.BeginMessage(GGNetworkTypeMappings.SEND_PRESET_MESSAGE);
		net.Write(msg);
		net.EndMessage();
	}

	public void Deserialize(GGNetwork net) {
		msg = net.ReadString();
	}
}
