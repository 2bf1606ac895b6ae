/*
 * A static event hub: gameplay code calls an OnX raiser, and every subscribed handler runs
 * synchronously, in subscription order, before the call returns. Most raisers only notify.
 * OnAskForFreeObj and OnSpawnFreeObj are queries instead: they build one args object, let the
 * handlers write answers into it, and hand it back, so the caller must handle a null return when
 * nothing listens. Subscribers such as PoolManager and RaceManager hook in OnEnable and unhook in
 * OnDisable, so only enabled behaviours answer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's events. Each OnX raiser raises its event with a null sender when it has subscribers.
/// </summary>
public static class EventManager
{
	/// <summary>
	/// RaceManager's handler zeroes GameplayData.RaceTime and sets Playing when this is raised.
	/// </summary>
	public static event EventHandler<StartRaceEventArgs> StartRace;

	public static void OnStartRace()
	{
		if(StartRace != null)
		{
			StartRace(null, new StartRaceEventArgs());
		}
	}

	public static event EventHandler EndRace;

	public static void OnEndRace()
	{
		if(EndRace != null)
		{
			EndRace(null, EventArgs.Empty);
		}
	}

	public static event EventHandler CheckpointCrossing;

	public static void OnCheckpointCrossing()
	{
		if(CheckpointCrossing != null)
		{
			CheckpointCrossing(null, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Shares TakeTurboEventArgs with TakeTurbo, so a handler reads the same TurboObj field from
	/// either event.
	/// </summary>
	public static event EventHandler<TakeTurboEventArgs> DestroyTurbo;

	public static void OnDestroyTurbo(GameObject turboObj)
	{
		if(DestroyTurbo != null)
		{
			DestroyTurbo(null, new TakeTurboEventArgs { TurboObj = turboObj });
		}
	}

	public static event EventHandler<TakeTurboEventArgs> TakeTurbo;

	public static void OnTakeTurbo(GameObject turboObj)
	{
		if(TakeTurbo != null)
		{
			TakeTurbo(null, new TakeTurboEventArgs { TurboObj = turboObj });
		}
	}

	public static event EventHandler<TakeCoinEventArgs> TakeCoin;

	public static void OnTakeCoin(GameObject coinObj)
	{
		if(TakeCoin != null)
		{
			TakeCoin(null, new TakeCoinEventArgs { CoinObj = coinObj });
		}
	}

	public static event EventHandler<RaceDeadEventArgs> RaceDead;

	public static void OnRaceDead()
	{
		if(RaceDead != null)
		{
			RaceDead(null, new RaceDeadEventArgs());
		}
	}

	public static event EventHandler SaveMe;

	public static void OnSaveMe()
	{
		if(SaveMe != null)
		{
			SaveMe(null, EventArgs.Empty);
		}
	}

	public static event EventHandler<StartTutorialStepEventArgs> StartTutorialStep;

	public static void OnStartTutorialStep(Tutorial.TutorialStep step)
	{
		if(StartTutorialStep != null)
		{
			StartTutorialStep(null, new StartTutorialStepEventArgs { Step = step });
		}
	}

	public static event EventHandler EndTutorial;

	public static void OnEndTutorial()
	{
		if(EndTutorial != null)
		{
			EndTutorial(null, EventArgs.Empty);
		}
	}

	public static event EventHandler<OpponentExplosionEventArgs> OpponentExplosion;

	public static void OnOpponentExplosion(Transform myTransform)
	{
		if(OpponentExplosion != null)
		{
			OpponentExplosion(null, new OpponentExplosionEventArgs { MyTransform = myTransform });
		}
	}

	/// <summary>
	/// The args hold the caller's list itself, so the handlers and the caller see the same SpawnObj
	/// instances.
	/// </summary>
	public static event EventHandler<InitializeSpawnEventArgs> InitializeSpawn;

	public static void OnInitializeSpawn(List<SpawnObj> spawnList)
	{
		if(InitializeSpawn != null)
		{
			InitializeSpawn(null, new InitializeSpawnEventArgs { SpawnList = spawnList });
		}
	}

	public static event EventHandler PrepareBoss;

	public static void OnPrepareBoss()
	{
		if(PrepareBoss != null)
		{
			PrepareBoss(null, EventArgs.Empty);
		}
	}

	public static event EventHandler BeginBoss;

	public static void OnBeginBoss()
	{
		if(BeginBoss != null)
		{
			BeginBoss(null, EventArgs.Empty);
		}
	}

	public static event EventHandler<EndBossEventArgs> EndBoss;

	public static void OnEndBoss(float endingDuration)
	{
		if(EndBoss != null)
		{
			// The duration is passed on unchanged; the tests treat it as seconds of unpaused play
			// before the boss objects are released.
			EndBoss(null, new EndBossEventArgs { EndingDuration = endingDuration });
		}
	}

	public static event EventHandler<SpawnOpponentEventArgs> SpawnOpponent;

	public static void OnSpawnOpponent(Lane lane)
	{
		if(SpawnOpponent != null)
		{
			SpawnOpponent(null, new SpawnOpponentEventArgs { Lane = lane });
		}
	}

	public static event EventHandler SpawnItem;

	public static void OnSpawnItem()
	{
		if(SpawnItem != null)
		{
			SpawnItem(null, EventArgs.Empty);
		}
	}

	public static event EventHandler<SpawnCheckpointEventArgs> SpawnCheckpoint;

	public static void OnSpawnCheckpoint(float pos)
	{
		if(SpawnCheckpoint != null)
		{
			SpawnCheckpoint(null, new SpawnCheckpointEventArgs { Pos = pos });
		}
	}

	public static event EventHandler<SpawnBossEventArgs> SpawnBoss;

	/// <summary>
	/// Carries the Boss component, so listeners get the exact pooled boss and not only its lane.
	/// </summary>
	public static void OnSpawnBoss(Lane lane, Boss boss)
	{
		if(SpawnBoss != null)
		{
			SpawnBoss(null, new SpawnBossEventArgs { Lane = lane, Boss = boss });
		}
	}

	public static event EventHandler<SpawnReductiveEventArgs> SpawnReductive;

	public static void OnSpawnReductive(PoolObj obj, Lane lane)
	{
		if(SpawnReductive != null)
		{
			SpawnReductive(null, new SpawnReductiveEventArgs { Obj = obj, Lane = lane });
		}
	}

	public static event EventHandler<ReleaseObjEventArgs> ReleaseObj;

	public static void OnReleaseObj(PoolObj obj)
	{
		if(ReleaseObj != null)
		{
			ReleaseObj(null, new ReleaseObjEventArgs { Obj = obj });
		}
	}

	public static event EventHandler<AskForFreeObjEventArgs> AskForFreeObj;

	/// <summary>
	/// Returns the args once the handlers have filled in Obj, or null when nothing listens.
	/// </summary>
	public static AskForFreeObjEventArgs OnAskForFreeObj(PoolObjType type)
	{
		// Stays null when nothing subscribes, so the caller must treat a null return and a null
		// Obj alike: no free object.
		AskForFreeObjEventArgs ev = null;

		if(AskForFreeObj != null)
		{
			// Obj starts null, and PoolManager scans only while it is still null, so with several
			// pools the first free match wins. For example, with the only pooled Reductive still
			// active, Obj comes back null.
			ev = new AskForFreeObjEventArgs { Type = type };
			AskForFreeObj(null, ev);
		}

		return ev;
	}

	public static event EventHandler<SpawnFreeObjEventArgs> SpawnFreeObj;

	/// <summary>
	/// Returns the args once the handlers have filled in LaneIni, or null when nothing listens.
	/// </summary>
	public static SpawnFreeObjEventArgs OnSpawnFreeObj(PoolObj obj)
	{
		// Follows the same rule: null comes back when nothing listens.
		SpawnFreeObjEventArgs ev = null;

		if(SpawnFreeObj != null)
		{
			ev = new SpawnFreeObjEventArgs { Obj = obj };
			// PoolManager overwrites LaneIni with a random one of its five lanes, so with several
			// subscribers the last handler's lane stands.
			SpawnFreeObj(null, ev);
		}

		return ev;
	}
}
