/*
 * Spawns and recycles the race's track objects: every second FixedUpdate, checkSpawn decides
 * whether anything may appear spawnDist ahead of the player, picks the highest-priority due
 * SpawnObj and places a pooled object for it through spawn. Update's checkRelease returns objects
 * to the pool once they fall behind the player or are flagged for release. Pool access and lane
 * choice go through EventManager requests, and every object spawned is tracked in spawnedObjs
 * until released. Race, tutorial, boss and death events switch modes by toggling ignoreSpawn and
 * bossBehaviour, or by calling spawn directly with fixed lanes and offsets. spawnList must be set
 * before OnEnable or InitializeSpawn builds checkpointList from it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse.Unity;

public sealed class SpawnManager : MonoBehaviour
{	
	/// <summary>
	/// Catalogue of spawnable kinds. getSpawnObj and getCheckpointEnd use the first entry of a
	/// type, and on equal priority checkSpawn picks the earlier entry.
	/// </summary>
	public List<SpawnObj> spawnList;	
	/// <summary>
	/// Coin layouts. getRandomPattern picks one by its oddsPerCent, and spawnPattern places every
	/// element of it.
	/// </summary>
	public List<SpawnPattern> patternList;
	
	/// <summary>
	/// Holds the Checkpoint entries of spawnList as the same instances, so their NextSpawnPos
	/// updates show here. It is rebuilt by initCheckpointList.
	/// </summary>
	List<SpawnObj> checkpointList;
	
	// for error detection
	float lastSpawnPos;
	/// <summary>
	/// While true, FixedUpdate skips checkSpawn. Direct spawn calls from tutorial and boss handlers
	/// still place objects.
	/// </summary>
	bool ignoreSpawn;
	/// <summary>
	/// While true, checkSpawn skips the canSpawn gap test and only considers entries whose own
	/// bossBehaviour flag is also true.
	/// </summary>
	bool bossBehaviour;

	/// <summary>
	/// Time.time of the last announced checkpoint. spawn treats another checkpoint within 3 seconds
	/// as the race end.
	/// </summary>
	float lastCheckpointTime;

	/// <summary>
	/// Alternates between 0 and 1 so that checkSpawn runs on every second FixedUpdate.
	/// </summary>
	int updateCount;

	
	
	#region lunch methods

	/// <summary>
	/// Subscribes first and then builds checkpointList. spawnList must already be non-null here, or
	/// reading its Count throws.
	/// </summary>
	void OnEnable()
	{
		this.addListeners();
		
		this.initializeSpawn();
	}
	
	void OnDisable()
	{
		// Every subscription made in addListeners is undone here, so a disabled manager neither
		// spawns scripted objects nor queues releases.
		this.removeListeners();
	}


	void initializeSpawn()
	{
		this.initCheckpointList();
	}
	
	void addListeners()
	{
		EventManager.StartRace += this.startRaceHandler;
		EventManager.EndRace += this.endRaceHandler;
		
		EventManager.CheckpointCrossing += this.checkpointCrossingHandler;
		
		// Both a destroyed turbo and a taken turbo go to the same handler, which queues the object
		// for release.
		EventManager.DestroyTurbo += this.takeTurboHandler;
		EventManager.TakeTurbo += this.takeTurboHandler;

		EventManager.TakeCoin += this.takeCoinHandler;

		EventManager.RaceDead += this.raceDeadHandler;

		EventManager.SaveMe += this.saveMeHandler;

		EventManager.StartTutorialStep += this.startTutorialStepHandler;
		EventManager.EndTutorial += this.endTutorialHandler;

		EventManager.OpponentExplosion += this.opponentExplosionHandler;

		EventManager.InitializeSpawn += this.initializeSpawnHandler;

		EventManager.BeginBoss += this.beginBossHandler;
		EventManager.PrepareBoss += this.prepareBossHandler;
		EventManager.EndBoss += this.endBossHandler;

	}
	
	void removeListeners()
	{
		EventManager.StartRace -= this.startRaceHandler;
		EventManager.EndRace -= this.endRaceHandler;
		
		EventManager.CheckpointCrossing -= this.checkpointCrossingHandler;
		
		EventManager.DestroyTurbo -= this.takeTurboHandler;
		EventManager.TakeTurbo -= this.takeTurboHandler;

		EventManager.TakeCoin -= this.takeCoinHandler;

		EventManager.RaceDead -= this.raceDeadHandler;

		EventManager.SaveMe -= this.saveMeHandler;

		EventManager.StartTutorialStep -= this.startTutorialStepHandler;
		EventManager.EndTutorial -= this.endTutorialHandler;

		EventManager.OpponentExplosion -= this.opponentExplosionHandler;

		EventManager.InitializeSpawn -= this.initializeSpawnHandler;

		EventManager.BeginBoss -= this.beginBossHandler;
		EventManager.PrepareBoss -= this.prepareBossHandler;
		EventManager.EndBoss -= this.endBossHandler;
	}	
	
	void initCheckpointList()
	{
		// Replaced rather than cleared, so no entries from an earlier spawnList remain in it.
		this.checkpointList = new List<SpawnObj>();
		
		for(int i=0; i < this.spawnList.Count; i++)
		{
			if(this.spawnList[i].type == PoolObjType.Checkpoint)
			{
				this.checkpointList.Add(this.spawnList[i]);
			}
		}
	}

	void initializeSpawnHandler(object sender, InitializeSpawnEventArgs e)
	{
		// Swaps in a new catalogue and rebuilds checkpointList. It does not reset the entries;
		// startRaceHandler does that.
		this.spawnList = e.SpawnList;

		this.initializeSpawn();
	}
	
	#endregion
	
	#region event handlers

	void startRaceHandler(object sender, StartRaceEventArgs e)
	{
		// Starts the minimum-gap reference at z 0 and resets every entry's schedule.
		this.lastSpawnPos = 0;
		this.resetSpawnList();

		// During the tutorial, ignoreSpawn and bossBehaviour keep their values, so the tutorial
		// steps stay in control of spawning.
		if(!GameplayData.TutorialActive)
		{
			this.ignoreSpawn = false;
			this.bossBehaviour = false;
		}

		// The checkpoint window is taken one frame later through initCheckpointDistance, not
		// inside the event.
		this.StartCoroutine(this.initCheckpointDistance());
	}
	
	void endRaceHandler(object sender, System.EventArgs e)
	{
		// Releases all tracked objects, checkpoints included.
		this.releaseAll();
	}

	void endTutorialHandler(object sender, System.EventArgs e)
	{
		// Restarts the checkpoint window from the player's current z once the scripted tutorial is
		// over.
		this.updateCheckpointDistance();
	}

	void prepareBossHandler(object sender, System.EventArgs e)
	{
		// Stops regular spawning until beginBossBehaviour turns it back on with boss-only entries.
		this.ignoreSpawn = true;
	}

	void beginBossHandler(object sender, System.EventArgs e)
	{
		// Places the boss spawnDist ahead in the middle lane. Regular spawning stays off for 3
		// seconds, until the delayed beginBossBehaviour.
		this.spawn(this.getSpawnObj(PoolObjType.Boss), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.Middle);
		
		// Invoke finds the method by its string name, so renaming beginBossBehaviour would
		// silently drop this call.
		Invoke("beginBossBehaviour", 3f);
	}

	void endBossHandler(object sender, EndBossEventArgs e)
	{
		this.StartCoroutine(this.endBossBehaviour(e.EndingDuration));
	}

	void beginBossBehaviour()
	{
		this.ignoreSpawn = false;
		this.bossBehaviour = true;
	}

	/// <summary>
	/// Keeps spawning off for endingDuration, measured in GameplayData.RaceTime rather than real
	/// time. It then restores normal mode and releases everything on the track.
	/// </summary>
	IEnumerator endBossBehaviour(float endingDuration)
	{
		this.ignoreSpawn = true;

		float tEnd = GameplayData.RaceTime;
		while(GameplayData.RaceTime - tEnd < endingDuration)
		{
			yield return 0;
		}

		this.ignoreSpawn = false;
		this.bossBehaviour = false;

		this.releaseAll();
	}

	/// <summary>
	/// Each step turns regular spawning off and places opponents at fixed lanes spawnDist ahead.
	/// Backward places them 25 units further. Every call passes lastSpawnPos by reference, so it
	/// ends at the last placed z.
	/// </summary>
	void startTutorialStepHandler(object sender, StartTutorialStepEventArgs e)
	{
		if(e.Step == Tutorial.TutorialStep.Start)
		{
			this.startIgnoreSpawn();

			// first race instructions:
			// control the car using the buttons
			
			if(CoreConfig.Instance.gameDirection == GameDirection.Forward)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.Middle);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.MiddleRight);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.Right);
			}
			else if(CoreConfig.Instance.gameDirection == GameDirection.Backward)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+25f, 0, ref this.lastSpawnPos, Lane.Middle);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+25f, 0, ref this.lastSpawnPos, Lane.MiddleRight);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+25f, 0, ref this.lastSpawnPos, Lane.Right);
			}
			else if(CoreConfig.Instance.gameDirection == GameDirection.Static)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.Middle);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.MiddleRight);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.Right);
			}
		}
		else if(e.Step == Tutorial.TutorialStep.Right)
		{
			this.startIgnoreSpawn();
			
			if(CoreConfig.Instance.gameDirection == GameDirection.Forward)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.MiddleLeft);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.Left);
			}
			else if(CoreConfig.Instance.gameDirection == GameDirection.Backward)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+25f, 0, ref this.lastSpawnPos, Lane.MiddleLeft);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+25f, 0, ref this.lastSpawnPos, Lane.Left);
			}
			else if(CoreConfig.Instance.gameDirection == GameDirection.Static)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.MiddleLeft);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.Left);
			}
		}
		else if(e.Step == Tutorial.TutorialStep.SlipStream1)
		{
			this.startIgnoreSpawn();
			
			if(CoreConfig.Instance.gameDirection == GameDirection.Forward)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.Middle);
			}
			else if(CoreConfig.Instance.gameDirection == GameDirection.Backward)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+25f, 0, ref this.lastSpawnPos, Lane.Middle);
			}
			else if(CoreConfig.Instance.gameDirection == GameDirection.Static)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.Middle);
			}
		}
		else if(e.Step == Tutorial.TutorialStep.SlipStream2)
		{
			this.startIgnoreSpawn();
			
			if(CoreConfig.Instance.gameDirection == GameDirection.Forward)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.MiddleLeft);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.MiddleRight);
			}
			else if(CoreConfig.Instance.gameDirection == GameDirection.Backward)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+25f, 0, ref this.lastSpawnPos, Lane.MiddleLeft);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+25f, 0, ref this.lastSpawnPos, Lane.MiddleRight);
			}
			else if(CoreConfig.Instance.gameDirection == GameDirection.Static)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.MiddleLeft);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, Lane.MiddleRight);
			}
		}
		else if(e.Step == Tutorial.TutorialStep.Turbo) // last step before the end
		{
			// Re-enables spawning and re-bases every entry on the player's z before the scripted
			// objects, so the spawns below still move lastSpawnPos forward.
			this.cancelIgnoreSpawn(true);
			
			// turbo
			this.spawn(this.getSpawnObj(PoolObjType.Turbo), GameplayData.Player.transform.position.z + this.spawnDist, 0, ref this.lastSpawnPos, GameplayData.Player.NewLane);
			// Three turbos in the player's target lane, 8 apart. For a player at z 1000 they land
			// at 1150, 1158 and 1166.
			this.spawn(this.getSpawnObj(PoolObjType.Turbo), GameplayData.Player.transform.position.z + this.spawnDist+8, 0, ref this.lastSpawnPos, GameplayData.Player.NewLane);
			this.spawn(this.getSpawnObj(PoolObjType.Turbo), GameplayData.Player.transform.position.z + this.spawnDist+16, 0, ref this.lastSpawnPos, GameplayData.Player.NewLane);
			
			if(CoreConfig.Instance.gameDirection == GameDirection.Forward)
			{
				// A five-lane wall 80 beyond spawnDist, at 1230 for a player at z 1000. Backward
				// uses 180, which gives 1330.
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+80, 0, ref this.lastSpawnPos, Lane.Left);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+80, 0, ref this.lastSpawnPos, Lane.MiddleLeft);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+80, 0, ref this.lastSpawnPos, Lane.Middle);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+80, 0, ref this.lastSpawnPos, Lane.MiddleRight);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+80, 0, ref this.lastSpawnPos, Lane.Right);
			}
			else if(CoreConfig.Instance.gameDirection == GameDirection.Backward)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+180, 0, ref this.lastSpawnPos, Lane.Left);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+180, 0, ref this.lastSpawnPos, Lane.MiddleLeft);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+180, 0, ref this.lastSpawnPos, Lane.Middle);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+180, 0, ref this.lastSpawnPos, Lane.MiddleRight);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist+180, 0, ref this.lastSpawnPos, Lane.Right);
			}
			else if(CoreConfig.Instance.gameDirection == GameDirection.Static)
			{
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist + 80, 0, ref this.lastSpawnPos, Lane.Left);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist + 80, 0, ref this.lastSpawnPos, Lane.MiddleLeft);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist + 80, 0, ref this.lastSpawnPos, Lane.Middle);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist + 80, 0, ref this.lastSpawnPos, Lane.MiddleRight);
				this.spawn(this.getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + this.spawnDist + 80, 0, ref this.lastSpawnPos, Lane.Right);
			}
		}
	}
	
	void checkpointCrossingHandler(object sender, System.EventArgs e)
	{
		// Difficulty is updated before the next window is measured, because getCheckpointEnd reads
		// the checkpoint entry's NextSpawnPos.
		this.updateDifficulty();
		
		this.updateCheckpointDistance();
	}
	
	void updateDifficulty()
	{
		for(int i=0; i < this.spawnList.Count; i++)
		{
			this.spawnList[i].UpdateDist();
		}
	}
	
	void takeTurboHandler(object sender, TakeTurboEventArgs e)
	{
		// Only queued here. checkRelease releases the object once it is still in spawnedObjs, and
		// removeReleasedObj drops it from this list.
		this.forceReleaseObjs.Add(e.TurboObj);
	}

	void takeCoinHandler(object sender, TakeCoinEventArgs e)
	{
		this.forceReleaseObjs.Add(e.CoinObj);
	}
	
	void startIgnoreSpawn()
	{
		this.ignoreSpawn = true;
	}
	
	/// <summary>
	/// With reset true, every entry is re-based on the player's z. With false, as on save-me,
	/// existing schedules are kept.
	/// </summary>
	void cancelIgnoreSpawn(bool reset)
	{
		this.ignoreSpawn = false;
		
		if(reset)
		{
			this.initAfterIgnore();
		}
	}
	
	/// <summary>
	/// Returns the first entry of the given type, or null if there is none. The scripted spawn
	/// calls read the returned entry's type, so spawnList needs an entry for each type they
	/// request.
	/// </summary>
	SpawnObj getSpawnObj(PoolObjType type)
	{
		for(int i=0; i < this.spawnList.Count; i++)
		{
			if(this.spawnList[i].type == type)
			{
				return this.spawnList[i];
			}
		}
		
		return null;
	}
	
	IEnumerator initCheckpointDistance()
	{
		// Yields one frame before reading the player's position.
		yield return 0;
		
		this.updateCheckpointDistance();
	}	
	
	/// <summary>
	/// Sets the start of the current checkpoint stretch to the player's z and its end from
	/// getCheckpointEnd.
	/// </summary>
	void updateCheckpointDistance()
	{
		GameplayData.CheckpointIni = GameplayData.Player.transform.position.z;
		
		GameplayData.CheckpointEnd = this.getCheckpointEnd();
	}
	
	float getCheckpointEnd()
	{
		for(int i=0; i < this.spawnList.Count; i++)
		{
			if(this.spawnList[i].type == PoolObjType.Checkpoint)
			{
				// With NextSpawnPos 2000, spawnDist 150 and offset 10, the end is 2160. With no
				// Checkpoint entry, the end is 0.
				return this.spawnList[i].NextSpawnPos + this.spawnDist + this.checkpointEndOffset;
			}
		}
		
		return 0;
	}
	
	void initAfterIgnore()
	{
		// Puts the gap reference at the player, so the first regular spawn needs spawnPos minus
		// the player's z, 150, to exceed the gap.
		this.lastSpawnPos = GameplayData.Player.transform.position.z;
		
		for(int i=0; i < this.spawnList.Count; i++)
		{
			this.spawnList[i].InitAfterIgnore(GameplayData.Player.transform.position.z);

			// In the tutorial the checkpoint's next spawn is advanced one extra time after
			// re-basing.
			if(this.spawnList[i].type == PoolObjType.Checkpoint && GameplayData.TutorialActive)
			{
				this.spawnList[i].UpdateNextSpawn();
			}
		}
	}
	
	#endregion
	
	#region spawn

	/// <summary>
	/// Distance ahead of the player where regular objects appear. It is also part of the checkpoint
	/// end and of the scripted offsets.
	/// </summary>
	float spawnDist = 150;

	/// <summary>
	/// Parking spot for released objects, far from the track.
	/// </summary>
	Vector3 defaultPos = new Vector3(-1000, -1000, -1000);

	/// <summary>
	/// Scratch list filled and emptied within a single checkSpawn call.
	/// </summary>
	List<SpawnObj> wantToSpawn = new List<SpawnObj>();
	/// <summary>
	/// Objects currently on the track. Each successful spawn adds one, and the release paths remove
	/// them.
	/// </summary>
	List<PoolObj> spawnedObjs = new List<PoolObj>();
	/// <summary>
	/// GameObjects collected by turbo and coin events, released on the next checkRelease pass.
	/// </summary>
	List<GameObject> forceReleaseObjs = new List<GameObject>();

	float checkpointEndOffset = 10; // el final del checkpoint es yo.z + 150(spawn forward) + checkpointEndOffset


	void FixedUpdate()
	{
		// Counts 0 then 1 and runs the check on the call after, so spawning runs at half the
		// fixed-step rate.
		if(this.updateCount < 1)
		{
			this.updateCount++;
		}
		else
		{
			this.updateCount = 0;

			// Playing, not paused, and not ignoring spawns are all required; the count still
			// advances otherwise.
			if(GameplayData.Playing && !GameplayData.Pause)
			{
				if(!this.ignoreSpawn)
				{
					this.checkSpawn();
				}
			}
		}
	}

	void checkSpawn()
	{
		// Spawns happen at this z. The player at 1000 gives 1150.
		float spawnPos = GameplayData.Player.transform.position.z + this.spawnDist;
		
		// lastSpawnPos drifts forward at the initial traffic speed, so the gap to spawnPos matches
		// how far the spawned traffic has moved since, not only the distance the player covered.
		// A check comes every second FixedUpdate, so it adds the drift of two steps.
		this.lastSpawnPos += GameplayData.SpeedIniTraffic * Time.deltaTime * 2;
		
		// Boss mode skips the gap and checkpoint test entirely.
		if(this.bossBehaviour ||
		    this.canSpawn(spawnPos))
		{
			for(int i=0; i < this.spawnList.Count; i++)
			{
				SpawnObj sp = this.spawnList[i];

				// An entry is due once the player passes its NextSpawnPos, if it is not ignored,
				// ramps are enabled for Ramp entries, and its boss flag matches the current mode.
				bool canSpawn = (GameplayData.Player.transform.position.z > sp.NextSpawnPos && !sp.ignore && 
				                 (sp.type != PoolObjType.Ramp || CoreConfig.Instance.gameRamps == GameRamps.Enable) &&
				                 (this.bossBehaviour == sp.bossBehaviour));

				// During an active turbo that is not ending, opponents are due whatever their
				// timers say.
				bool canSpawnOnTurbo = (GameplayData.IsTurboEnabled && !GameplayData.IsTurboEnding && sp.type == PoolObjType.Opponent);

				// While turbo is on, even while ending, due turbos, coins, slow opponents and
				// ramps only get their timer pushed and never join wantToSpawn.
				bool resetSpawnTimerOnTurbo = (GameplayData.IsTurboEnabled && 
				                               (sp.type == PoolObjType.Turbo || sp.type == PoolObjType.Coin || sp.type == PoolObjType.Opponent_Slow || sp.type == PoolObjType.Ramp));

				if(canSpawn || canSpawnOnTurbo) // wants to spawn
				{
					if(resetSpawnTimerOnTurbo)
					{
						sp.UpdateNextSpawn();
					}
					else
					{
						this.wantToSpawn.Add(sp);
					}
				}  
			}
			
			if(this.wantToSpawn.Count > 0)
			{
				SpawnObj chosen = null;
				int priority = -1;
				for(int j=0; j < this.wantToSpawn.Count; j++)
				{
					SpawnObj check = this.wantToSpawn[j];
					
					// Strictly greater wins, so among equal priorities the earliest in spawnList
					// is chosen.
					if(check.Priority > priority)
					{
						priority = check.Priority;
						chosen = check;
					}
				}
				
				// Checkpoints always go in the middle lane. Coins expand into a pattern, ramps
				// bring their coins, and other types use the lane the pool answers with.
				if(chosen.type == PoolObjType.Checkpoint)
				{
					this.spawn(chosen, spawnPos, 0, ref this.lastSpawnPos, Lane.Middle);
				}
				else if(chosen.type == PoolObjType.Coin)
				{
					this.spawnPattern(chosen, spawnPos);
				}
				else if(chosen.type == PoolObjType.Ramp)
				{
					this.spawnRamp(chosen, spawnPos);
				}
				else
				{
					this.spawn(chosen, spawnPos, 0, ref this.lastSpawnPos);
				}
				
				// Only one object spawns per check. The entries not chosen stay due and compete
				// again on the next check.
				this.wantToSpawn.Clear();
			}
		}
	}

	/// <summary>
	/// Walks the cumulative odds. With odds 50, 30, 20 and a dice of 65: 50 &gt;= 65 fails and the
	/// sum becomes 50, then 80 &gt;= 65 returns index 1. If the odds add up to less than the dice,
	/// the last index is returned; an empty list gives -1.
	/// </summary>
	int getRandomPattern()
	{
		float dice = UnityEngine.Random.Range(0f, 100f);
		
		float oddsUntil = 0;
		
		for(int i=0; i < this.patternList.Count; i++)
		{
			if(this.patternList[i].oddsPerCent + oddsUntil >= dice)
			{
				return i;
			}
			
			oddsUntil += this.patternList[i].oddsPerCent;
		}
		
		return this.patternList.Count - 1;
	}
	
	void spawnPattern(SpawnObj chosenOne, float spawnPos)
	{
		int patternChosen = this.getRandomPattern();
		
		// Each element shifts the z by its pos and forces its lane. lastSpawnPos ends at the last
		// element's z and then moves 10 further, which widens the gap after a pattern.
		for(int i=0; i < this.patternList[patternChosen].elements.Count; i++)
		{
			this.spawn(chosenOne, spawnPos + this.patternList[patternChosen].elements[i].pos, 0, ref this.lastSpawnPos, this.patternList[patternChosen].elements[i].lane);
		}
		
		this.lastSpawnPos += 10;
	}

	void spawnRamp(SpawnObj chosenOne, float spawnPos)
	{
		// The ramp's lane comes from the pool answer. If the ramp fails to spawn this is null, and
		// the coins then take the lanes the pool answers for them.
		Lane rampLane = this.spawn(chosenOne, spawnPos, 0, ref this.lastSpawnPos);

		// The coins use their own local reference, so they leave this.lastSpawnPos at the ramp's
		// z.
		float lastSpawn = 0;

		// Three ramp coins 9, 6 and 3 units before the ramp, in its lane.
		this.spawn(this.getSpawnObj(PoolObjType.RampCoin), spawnPos - 9, 0, ref lastSpawn, rampLane);
		this.spawn(this.getSpawnObj(PoolObjType.RampCoin), spawnPos - 6, 0, ref lastSpawn, rampLane);
		this.spawn(this.getSpawnObj(PoolObjType.RampCoin), spawnPos - 3, 0, ref lastSpawn, rampLane);
	}

	/// <summary>
	/// Returns the lane used, or null when the pool has no free object. In that case no position,
	/// timer or event changes.
	/// </summary>
	Lane spawn(SpawnObj spawnObj, float spawnPos, float spawnHeight, ref float lastSpawnPos, Lane forceSpawnLane = null)
	{
		PoolObj pobj = this.onAskForFreeObj(spawnObj.type);
		
		if(pobj != null)
		{
			// The lane request is sent even when a lane is forced, so its listeners run either
			// way. With no answer, the middle lane is used.
			Lane lane = this.onSpawnFreeObj(pobj);

			if(forceSpawnLane != null)
			{
				lane = forceSpawnLane;
			}
			
			// x comes from the lane, y from spawnHeight, and z is the spawn distance.
			pobj.Obj.transform.position = new Vector3(lane.Pos, spawnHeight, spawnPos);
			pobj.Obj.transform.rotation = Quaternion.identity;
			
			pobj.Obj.SetActive(true);

			// Opponents spawned during an active turbo keep their timer, which matches their
			// exemption in checkSpawn.
			bool canSpawnOnTurbo = (GameplayData.IsTurboEnabled && !GameplayData.IsTurboEnding && spawnObj.type == PoolObjType.Opponent);
			if(!canSpawnOnTurbo)
			{
				spawnObj.UpdateNextSpawn(GameplayData.Player.transform.position.z);
			}
			
			if(spawnObj.type == PoolObjType.Opponent || spawnObj.type == PoolObjType.Opponent_Slow)
			{
				EventManager.OnSpawnOpponent(lane);
			}
			else if(spawnObj.type == PoolObjType.Turbo || spawnObj.type == PoolObjType.Coin)
			{
				EventManager.OnSpawnItem();
			}
			else if(spawnObj.type == PoolObjType.Checkpoint)
			{
				// A checkpoint spawned after this branch is still placed, activated and tracked
				// like any other object.
				if(Time.time - this.lastCheckpointTime < 3f)
				{   // prevents a bug that shows 2 checkpoints instead of 1 when the last racer survive until the finish line.
					EventManager.OnEndRace();
				}
				else
				{
					this.lastCheckpointTime = Time.time;

					EventManager.OnSpawnCheckpoint(spawnPos);
				}
			}
			else if(spawnObj.type == PoolObjType.Boss)
			{
				Debug.Log("SPAWNEANDO BOSS");

				EventManager.OnSpawnBoss(lane, pobj.Obj.GetComponent<Boss>());
			}
			else if(spawnObj.type == PoolObjType.Reductive)
			{
				EventManager.OnSpawnReductive(pobj, lane);
			}
			
			this.spawnedObjs.Add(pobj);
			
			// Writes through the ref, which may be this.lastSpawnPos or a caller's local.
			lastSpawnPos = spawnPos;

			return lane;
		}
		
		return null;
	}

	PoolObj onAskForFreeObj(PoolObjType type)
	{
		AskForFreeObjEventArgs ev = EventManager.OnAskForFreeObj(type);
		
		// A null event result means no free object.
		return (ev != null ? ev.Obj : null);
	}
	
	Lane onSpawnFreeObj(PoolObj pobj)
	{
		SpawnFreeObjEventArgs ev = EventManager.OnSpawnFreeObj(pobj);
		
		return (ev != null ? ev.LaneIni : Lane.Middle);
	}

	/// <summary>
	/// Any checkpoint that is due allows a spawn whatever the gap. Otherwise, for spawnPos 1150 and
	/// lastSpawnPos 1135, the gap of 15 passes during turbo (over 8) but not normally (over 20).
	/// </summary>
	bool canSpawn(float spawnPos)
	{
		for(int i=0; i < this.checkpointList.Count; i++)
		{
			SpawnObj sp = this.checkpointList[i];

			if(GameplayData.Player.transform.position.z > sp.NextSpawnPos)
			{
				return true;
			}
		}

		if(GameplayData.IsTurboEnabled && !GameplayData.IsTurboEnding)
		{
			return (spawnPos - this.lastSpawnPos > 8); // for impossible to collision between objects spawned one in behind the other
		}
		
		return (spawnPos - this.lastSpawnPos > 20); // checkpoint priority
	}

	void resetSpawnList()
	{
		for(int i=0; i < this.spawnList.Count; i++)
		{
			this.spawnList[i].Reset();
		}
	}

	#endregion

	#region release

	/// <summary>
	/// Release checks run every frame, unlike spawning, while playing and not paused.
	/// </summary>
	void Update()
	{
		if(GameplayData.Playing && !GameplayData.Pause)
		{
			this.checkRelease();
		}
	}

	void checkRelease()
	{
		if(this.spawnedObjs.Count > 0)
		{
			for(int i=0; i < this.spawnedObjs.Count; i++)
			{
				PoolObj pobj = this.spawnedObjs[i];
				
				// An object counts as gone once it is more than 25 units behind the player's z.
				bool outOfCam = (GameplayData.Player.transform.position.z - pobj.Obj.transform.position.z > 25);
				bool forceRelease = (this.forceReleaseObjs.Contains(pobj.Obj));
				// While turbo is on, every turbo pickup on the track is released.
				bool turboRelease = (GameplayData.IsTurboEnabled && pobj.Type == PoolObjType.Turbo);

				if(outOfCam || forceRelease || turboRelease)
				{
					// Released before removal, so the pool event still sees a tracked object.
					this.release(pobj);
					this.removeReleasedObj(pobj);

					// The next object has moved into this index.
					i--;
				}
			}
		}
	}

	void release(PoolObj pobj)
	{
		// The pool is notified before the object is parked and deactivated.
		this.onRelease(pobj);
		
		pobj.Obj.transform.position = this.defaultPos;
		
		pobj.Obj.SetActive(false);
	}

	void removeReleasedObj(PoolObj pobj)
	{
		this.spawnedObjs.Remove(pobj);
		
		// Remove deletes only the first matching entry.
		if(this.forceReleaseObjs.Contains(pobj.Obj))
		{
			this.forceReleaseObjs.Remove(pobj.Obj);
		}
	}

	void onRelease(PoolObj pobj)
	{
		EventManager.OnReleaseObj(pobj);
	}

	void releaseAll()
	{
		// forceReleaseObjs is cleared only when something was being tracked.
		if(this.spawnedObjs.Count > 0)
		{
			for(int i=0; i < this.spawnedObjs.Count; i++)
			{
				this.release(this.spawnedObjs[i]);
			}
			
			this.spawnedObjs.Clear();

			this.forceReleaseObjs.Clear();
		}
	}

	void releaseSaveMe()
	{
		if(this.spawnedObjs.Count > 0)
		{
			// Collected first so that removing from spawnedObjs does not disturb the scan.
			// Checkpoints stay on the track.
			List<PoolObj> toRelease = new List<PoolObj>();

			for(int i=0; i < this.spawnedObjs.Count; i++)
			{
				if(this.spawnedObjs[i].Type != PoolObjType.Checkpoint)
				{
					toRelease.Add(this.spawnedObjs[i]);
				}
			}

			for(int j=0; j < toRelease.Count; j++)
			{
				this.release(toRelease[j]);
				
				this.removeReleasedObj(toRelease[j]);
			}
		}
	}

	void raceDeadHandler(object sender, RaceDeadEventArgs e)
	{
		// Stops regular spawning; objects already out stay until save-me or race end.
		this.startIgnoreSpawn();
	}

	void saveMeHandler(object sender, System.EventArgs e)
	{
		// Resumes without re-basing timers and clears everything but checkpoints from the track.
		this.cancelIgnoreSpawn(false);

		this.releaseSaveMe();
	}

	void opponentExplosionHandler(object sender, OpponentExplosionEventArgs e)
	{
		// The instance ID is captured now, because the object is looked up later by that ID.
		this.StartCoroutine(this.releaseExplodedOpponent(e.MyTransform.gameObject.GetInstanceID()));
	}

	IEnumerator releaseExplodedOpponent(int explodedGameObjectID)
	{
		// WaitForSeconds uses scaled time, so the delay stretches while the time scale is lowered.
		yield return new WaitForSeconds(1);
		yield return new WaitForEndOfFrame();

		int i = 0;
		bool found = false;

		// Stops at the first match. If the object was already released, for example out of camera,
		// nothing happens.
		while(i < this.spawnedObjs.Count && !found)
		{
			if(this.spawnedObjs[i].Obj.GetInstanceID() == explodedGameObjectID)
			{
				found = true;

				this.release(this.spawnedObjs[i]);
				
				this.removeReleasedObj(this.spawnedObjs[i]);
			}

			i++;
		}
	}
	
	#endregion
}
