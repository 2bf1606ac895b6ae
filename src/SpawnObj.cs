/// <summary>
/// One entry of the spawn list. Its next spawn comes a random gap after the last one; the gap
/// range starts at minDist..maxDist and shrinks with each checkpoint down to minDistLimit.
/// </summary>
[System.Serializable]
public class SpawnObj
{
	public PoolObjType type;
	public int Priority;
	public bool ignore;
	public bool bossBehaviour;

	public float minDist;
	public float maxDist;
	public float distDecrement;
	public float minDistLimit;

	float currentMinDist;
	float currentMaxDist;

	public float NextSpawnPos { get; private set; }

	/// <summary>
	/// A race starts at z 0, so the first spawn comes one gap after it.
	/// </summary>
	public void Reset()
	{
		this.currentMinDist = this.minDist;
		this.currentMaxDist = this.maxDist;

		this.UpdateNextSpawn(0);
	}

	public void UpdateDist()
	{
		this.currentMinDist = System.Math.Max(this.currentMinDist - this.distDecrement, this.minDistLimit);
		this.currentMaxDist = System.Math.Max(this.currentMaxDist - this.distDecrement, this.minDistLimit);
	}

	public void UpdateNextSpawn(float pos)
	{
		this.NextSpawnPos = pos + UnityEngine.Random.Range(this.currentMinDist, this.currentMaxDist);
	}

	/// <summary>
	/// Pushes the timer forward by one gap from the current NextSpawnPos.
	/// </summary>
	public void UpdateNextSpawn()
	{
		this.UpdateNextSpawn(this.NextSpawnPos);
	}

	public void InitAfterIgnore(float pos)
	{
		this.UpdateNextSpawn(pos);
	}
}
