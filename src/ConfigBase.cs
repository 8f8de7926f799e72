/// <summary>
/// Global config singleton holding only a rate provider name.
/// </summary>
public class ConfigBase {
	public static ConfigBase instance = new ConfigBase();
	public string rateProvider = "GooglePlay";
}
