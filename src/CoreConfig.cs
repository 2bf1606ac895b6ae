/// <summary>
/// Game-wide direction and ramp switches, read through the shared static CoreConfig.Instance.
/// </summary>
public enum GameDirection
{
	Forward,
	Backward,
	Static
}

public enum GameRamps
{
	Enable,
	Disable
}

public class CoreConfig
{
	public static CoreConfig Instance = new CoreConfig();

	public GameDirection gameDirection;
	public GameRamps gameRamps;
}
