/// <summary>
/// The state of the race, shared by the whole game.
/// </summary>
public static class GameplayData
{
	public static Player Player;

	public static bool Playing;
	public static bool Pause;
	public static bool TutorialActive;
	public static bool IsTurboEnabled;
	public static bool IsTurboEnding;

	public static float RaceTime;
	public static float CheckpointIni;
	public static float CheckpointEnd;
	public static float SpeedIniTraffic;
}
