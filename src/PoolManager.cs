using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands SpawnManager the pooled objects and their lanes. An object is free while it is
/// inactive, so a released object is free again.
/// </summary>
public sealed class PoolManager : MonoBehaviour
{
	public List<PoolObj> pool;

	Lane[] lanes = { Lane.Left, Lane.MiddleLeft, Lane.Middle, Lane.MiddleRight, Lane.Right };

	void OnEnable()
	{
		EventManager.AskForFreeObj += this.askForFreeObjHandler;
		EventManager.SpawnFreeObj += this.spawnFreeObjHandler;
	}

	void OnDisable()
	{
		EventManager.AskForFreeObj -= this.askForFreeObjHandler;
		EventManager.SpawnFreeObj -= this.spawnFreeObjHandler;
	}

	void askForFreeObjHandler(object sender, AskForFreeObjEventArgs e)
	{
		for(int i=0; i < this.pool.Count && e.Obj == null; i++)
		{
			if(this.pool[i].Type == e.Type && !this.pool[i].Obj.activeSelf)
			{
				e.Obj = this.pool[i];
			}
		}
	}

	void spawnFreeObjHandler(object sender, SpawnFreeObjEventArgs e)
	{
		e.LaneIni = this.lanes[UnityEngine.Random.Range(0, this.lanes.Length)];
	}
}
