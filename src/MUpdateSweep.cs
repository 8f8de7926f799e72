/// <summary>
/// Network message carrying whether the thrown stone should be swept now.
/// </summary>
public class MUpdateSweep
{
	public bool shouldSweep;

	public void Send(GGNetwork net) {
		net.BeginMessage(GGNetworkTypeMappings.SWEEP_UPDATE);
		net.Write(shouldSweep);
		net.EndMessage();
	}

	public void Deserialize(GGNetwork net) {
		shouldSweep = net.ReadBool();
	}
}
