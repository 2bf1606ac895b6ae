using System.Collections.Generic;
using UnityEngine;

public class StartRaceEventArgs : System.EventArgs
{
}

public class RaceDeadEventArgs : System.EventArgs
{
}

public class InitializeSpawnEventArgs : System.EventArgs
{
	public List<SpawnObj> SpawnList;
}

public class EndBossEventArgs : System.EventArgs
{
	public float EndingDuration;
}

public class StartTutorialStepEventArgs : System.EventArgs
{
	public Tutorial.TutorialStep Step;
}

public class TakeTurboEventArgs : System.EventArgs
{
	public GameObject TurboObj;
}

public class TakeCoinEventArgs : System.EventArgs
{
	public GameObject CoinObj;
}

public class OpponentExplosionEventArgs : System.EventArgs
{
	public Transform MyTransform;
}

/// <summary>
/// Asks the pool for a free object of Type; the pool sets Obj, or leaves it null when it has none.
/// </summary>
public class AskForFreeObjEventArgs : System.EventArgs
{
	public PoolObjType Type;
	public PoolObj Obj;
}

/// <summary>
/// Tells the pool that Obj is spawning; the pool sets the lane it starts in.
/// </summary>
public class SpawnFreeObjEventArgs : System.EventArgs
{
	public PoolObj Obj;
	public Lane LaneIni;
}

public class SpawnOpponentEventArgs : System.EventArgs
{
	public Lane Lane;
}

public class SpawnCheckpointEventArgs : System.EventArgs
{
	public float Pos;
}

public class SpawnBossEventArgs : System.EventArgs
{
	public Lane Lane;
	public Boss Boss;
}

public class SpawnReductiveEventArgs : System.EventArgs
{
	public PoolObj Obj;
	public Lane Lane;
}

public class ReleaseObjEventArgs : System.EventArgs
{
	public PoolObj Obj;
}
