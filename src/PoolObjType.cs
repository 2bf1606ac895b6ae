/// <summary>
/// Kinds of pooled objects; PoolManager matches free objects by this type.
/// </summary>
public enum PoolObjType
{
	Opponent,
	Opponent_Slow,
	Turbo,
	Coin,
	Ramp,
	RampCoin,
	Checkpoint,
	Boss,
	Reductive
}
