/*
 * Coin layouts chosen by cumulative per-cent odds; each element offsets z in its lane.
 */
using System.Collections.Generic;

[System.Serializable]
public class SpawnPattern
{
	public float oddsPerCent;
	public List<SpawnPatternElement> elements;
}

[System.Serializable]
public class SpawnPatternElement
{
	public float pos;
	public Lane lane;
}
