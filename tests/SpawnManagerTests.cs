/*
 * Drives spawning end to end through the EventManager raisers and Engine.Frame, then checks which
 * pooled objects are active, where they sit, and the event log the static constructor records.
 * That log, GameplayData and CoreConfig.Instance are static and shared, so the tests run one at a
 * time and the constructor resets them before each test. In the forward direction a spawn lands
 * 150 past the player's z. A new spawn needs 20 of road past the last one. After an entry spawns,
 * its NextSpawnPos is the player's z plus its gap (60 + 50 = 110 in the priority test).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the scene as the start does, drives it through EventManager and Engine.Frame,
/// and leaves no object active.
/// </summary>
public sealed class SpawnManagerTests : IDisposable
{
	/// <summary>
	/// Each entry is an event name plus its lane x, position or type, so whole sequences can be
	/// compared in one assert.
	/// </summary>
	static List<string> raised = new List<string>();

	/// <summary>
	/// Runs once per run, so these handlers stay hooked across tests; that is why each test clears
	/// raised instead of resubscribing.
	/// </summary>
	static SpawnManagerTests()
	{
		// Lane.Pos is the lane x, so "SpawnOpponent -3" means MiddleLeft.
		EventManager.SpawnOpponent += (sender, e) => raised.Add("SpawnOpponent " + e.Lane.Pos);
		EventManager.SpawnItem += (sender, e) => raised.Add("SpawnItem");
		EventManager.SpawnCheckpoint += (sender, e) => raised.Add("SpawnCheckpoint " + e.Pos);
		// The instance id lets a test check that the event carries the Boss component of the
		// pooled boss object.
		EventManager.SpawnBoss += (sender, e) => raised.Add("SpawnBoss " + e.Lane.Pos + " " + e.Boss.GetInstanceID());
		EventManager.SpawnReductive += (sender, e) => raised.Add("SpawnReductive " + e.Lane.Pos);
		EventManager.ReleaseObj += (sender, e) => raised.Add("ReleaseObj " + e.Obj.Type);
		EventManager.EndRace += (sender, e) => raised.Add("EndRace");
	}

	/// <summary>
	/// The scene's managers object; Dispose deactivates it.
	/// </summary>
	GameObject managers;
	/// <summary>
	/// The same list PoolManager searches, so a test sees every pooled object of every type.
	/// </summary>
	List<PoolObj> pool;

	public SpawnManagerTests()
	{
		raised.Clear();

		// Zeroes every flag and checkpoint value a previous test may have left set, since
		// GameplayData outlives each test.
		GameplayData.Playing = false;
		GameplayData.Pause = false;
		GameplayData.TutorialActive = false;
		GameplayData.IsTurboEnabled = false;
		GameplayData.IsTurboEnding = false;
		GameplayData.SpeedIniTraffic = 0;
		GameplayData.CheckpointIni = 0;
		GameplayData.CheckpointEnd = 0;

		// The tutorial test shows that Forward places traffic closer ahead than Backward.
		CoreConfig.Instance.gameDirection = GameDirection.Forward;
		CoreConfig.Instance.gameRamps = GameRamps.Enable;

		// A checkpoint within 3 s of the last one ends the race, and SpawnManager counts from a
		// time of 0, so the clock is moved past that first.
		Engine.Frame(3);
	}

	/// <summary>
	/// Deactivating calls OnDisable on each behaviour, so handlers such as PoolManager's unhook and
	/// only the next test's scene answers events; Engine.Frame also drops coroutines owned by
	/// inactive objects.
	/// </summary>
	public void Dispose()
	{
		this.managers.SetActive(false);
		GameplayData.Player.gameObject.SetActive(false);
	}

	/// <summary>
	/// objsPerType objects of every type go into the pool; tests pass a null patternList when no
	/// entry lays coins.
	/// </summary>
	void build(int objsPerType, List<SpawnPattern> patternList, params SpawnObj[] spawnList)
	{
		this.managers = Program.BuildScene(spawnList.ToList(), patternList, objsPerType);
		this.pool = this.managers.GetComponent<PoolManager>().pool;
	}

	static SpawnObj entry(PoolObjType type, int priority, float dist)
	{
		// With minDist equal to maxDist, Random.Range returns min + r × 0, so the gap is exactly
		// dist and the positions asserted are exact.
		return new SpawnObj { type = type, Priority = priority, minDist = dist, maxDist = dist };
	}

	static SpawnPatternElement element(float pos, Lane lane)
	{
		// pos is the z offset from the spawn point; lane gives the x.
		return new SpawnPatternElement { pos = pos, lane = lane };
	}

	static void moveTo(float z)
	{
		GameplayData.Player.transform.position = new Vector3(0, 0, z);
	}

	/// <summary>
	/// Spawning is checked on every second FixedUpdate, so two frames make one check.
	/// </summary>
	static void frames(int count, float deltaTime = 0.02f)
	{
		// The default step is 0.02 s, so frames(2) advances Time.time by 0.04.
		for(int i=0; i < count; i++)
		{
			Engine.Frame(deltaTime);
		}
	}

	List<PoolObj> active(PoolObjType type)
	{
		// An active object has spawned and not been released, since a released object turns
		// inactive and free again.
		return this.pool.Where(p => p.Type == type && p.Obj.activeSelf).ToList();
	}

	/// <summary>
	/// "x z" of each active object of the type, in pool order.
	/// </summary>
	string[] at(PoolObjType type)
	{
		// The lane x comes first, so Split(' ')[0] yields the random lane that a test must reuse
		// in its expectations.
		return this.active(type).Select(p => p.Obj.transform.position.x + " " + p.Obj.transform.position.z).ToArray();
	}

	/// <summary>
	/// Outside the tutorial the race start turns back on the spawning PrepareBoss stopped; in the
	/// tutorial it stays off. Reset sets checkpoint.NextSpawnPos to 0 + 1000 at once, but
	/// CheckpointIni (the player's z of 5) and CheckpointEnd (1000 + 160) appear only after one
	/// frame.
	/// </summary>
	[Theory]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void StartRaceResetsTheEntriesAndSetsTheCheckpointDistanceOneFrameLater(bool tutorialActive, bool spawnsAgain)
	{
		SpawnObj checkpoint = entry(PoolObjType.Checkpoint, 9, 1000);
		this.build(3, null, checkpoint, entry(PoolObjType.Opponent, 1, 40));
		GameplayData.TutorialActive = tutorialActive;
		EventManager.OnPrepareBoss();
		moveTo(5);

		EventManager.OnStartRace();

		Assert.Equal(1000, checkpoint.NextSpawnPos);
		Assert.Equal(0, GameplayData.CheckpointEnd);
		Engine.Frame(0.02f);
		Assert.Equal(5, GameplayData.CheckpointIni);
		Assert.Equal(1160, GameplayData.CheckpointEnd);

		// Outside the tutorial the race start turns spawning back on.
		moveTo(50);
		// The opponent, due at 40, shows up only if spawning is on again.
		Engine.Frame(0.02f);
		Assert.Equal(spawnsAgain, this.active(PoolObjType.Opponent).Count == 1);
	}

	/// <summary>
	/// One object per type. The reductive and the turbo share priority 2, above the opponent's 1.
	/// </summary>
	[Fact]
	public void TrafficSpawnsTheHighestPriorityDueEntry20PastTheLastSpawn()
	{
		SpawnObj reductive = entry(PoolObjType.Reductive, 2, 50);
		this.build(1, null, entry(PoolObjType.Opponent, 1, 50), reductive, entry(PoolObjType.Turbo, 2, 50));
		EventManager.OnStartRace();

		// All three are due; the reductive wins the tie with the turbo by coming first.
		moveTo(60);
		// With the player at 60 the spawn lands at 210; its x is random, so the test reads it
		// back.
		frames(2);
		string x = this.at(PoolObjType.Reductive)[0].Split(' ')[0];
		Assert.Equal(new[] { x + " 210" }, this.at(PoolObjType.Reductive));
		Assert.Equal(new[] { "SpawnReductive " + x }, raised);

		// 79 is 19 past 60, under the 20 needed, so nothing spawns.
		moveTo(79);
		frames(2);
		Assert.Single(raised);

		// At 81, 21 past 60, the turbo spawns and raises SpawnItem; at 102, 21 past 81, the
		// opponent follows.
		moveTo(81);
		frames(2);
		moveTo(102);
		frames(2);
		Assert.Equal(new[] { "SpawnItem", "SpawnOpponent " + this.at(PoolObjType.Opponent)[0].Split(' ')[0] }, raised.Skip(1));

		// No free reductive is left: nothing spawns and its timer stays.
		moveTo(160);
		// The turbo has also been due since 131 (81 + 50) and the opponent since 152, but their
		// single pooled objects are still active too.
		frames(2);
		Assert.Equal(3, raised.Count);
		Assert.Equal(110, reductive.NextSpawnPos);
	}

	/// <summary>
	/// Traffic speed 250 moves the last spawn 250 × 0.02 = 5 per frame.
	/// </summary>
	[Fact]
	public void TheLastSpawnDriftsAtTheTrafficSpeedBetweenChecks()
	{
		this.build(3, null, entry(PoolObjType.Opponent, 1, 10));
		GameplayData.SpeedIniTraffic = 250;
		EventManager.OnStartRace();
		moveTo(11);
		// The opponent, due at 10, spawns at 11 + 150 = 161.
		frames(2);

		// A check spans two steps of 0.02 s, so the opponent spawned at 161 has moved to 171: a
		// spawn at 188 would be only 17 behind it.
		moveTo(38);
		frames(2);
		Assert.Single(this.active(PoolObjType.Opponent));

		// The spawn would land at 202, and the opponent has drifted to 181: a gap of 21, enough
		// for the second opponent.
		moveTo(52);
		frames(2);
		Assert.Equal(2, this.active(PoolObjType.Opponent).Count);
	}

	/// <summary>
	/// The first pattern has 0 per cent, so the test can expect the second, 100 per cent pattern
	/// every time.
	/// </summary>
	[Fact]
	public void ACoinEntryLaysThePatternChosenByCumulativeOdds()
	{
		List<SpawnPattern> patterns = new List<SpawnPattern>
		{
			new SpawnPattern { oddsPerCent = 0, elements = new List<SpawnPatternElement> { element(0, Lane.Right) } },
			new SpawnPattern { oddsPerCent = 100, elements = new List<SpawnPatternElement> { element(0, Lane.Left), element(5, Lane.Middle) } }
		};
		this.build(3, patterns, entry(PoolObjType.Coin, 1, 10));
		EventManager.OnStartRace();

		moveTo(20);
		frames(2);

		// Spawn z 170 = 20 + 150; the elements add 0 and 5, in lanes Left (-6) and Middle (0).
		Assert.Equal(new[] { "-6 170", "0 175" }, this.at(PoolObjType.Coin));
		// One SpawnItem is raised per coin laid.
		Assert.Equal(new[] { "SpawnItem", "SpawnItem" }, raised);
	}

	[Theory]
	[InlineData(GameRamps.Enable)]
	[InlineData(GameRamps.Disable)]
	public void ARampComesWithThreeCoinsInItsLaneOnlyWithRampsEnabled(GameRamps ramps)
	{
		// ignore = true keeps the RampCoin entry from spawning on its own; its pool objects supply
		// the ramp's coins.
		this.build(3, null, entry(PoolObjType.Ramp, 1, 10), new SpawnObj { type = PoolObjType.RampCoin, ignore = true });
		CoreConfig.Instance.gameRamps = ramps;
		EventManager.OnStartRace();

		moveTo(20);
		frames(2);

		string[] ramp = this.at(PoolObjType.Ramp);
		// With ramps disabled there is no ramp to read an x from, and both lists must be empty.
		string x = (ramps == GameRamps.Enable ? ramp[0].Split(' ')[0] : "");
		Assert.Equal(ramps == GameRamps.Enable ? new[] { x + " 170" } : new string[0], ramp);
		// The coins sit 9, 6 and 3 before the ramp at 170, in the ramp's lane.
		Assert.Equal(ramps == GameRamps.Enable ? new[] { x + " 161", x + " 164", x + " 167" } : new string[0], this.at(PoolObjType.RampCoin));
	}

	/// <summary>
	/// The checkpoint (priority 9) and the opponent are both due at 100.
	/// </summary>
	[Fact]
	public void CheckpointsSpawnInTheMiddleLaneAndCrossingOneShrinksTheGaps()
	{
		SpawnObj checkpoint = entry(PoolObjType.Checkpoint, 9, 100);
		SpawnObj opponent = new SpawnObj { type = PoolObjType.Opponent, Priority = 1, minDist = 100, maxDist = 100, distDecrement = 30, minDistLimit = 50 };
		this.build(3, null, checkpoint, opponent);
		EventManager.OnStartRace();

		moveTo(101);
		frames(2);
		// 101 + 150, in the middle lane whatever the random lanes.
		Assert.Equal(new[] { "SpawnCheckpoint 251" }, raised);
		Assert.Equal(new[] { "0 251" }, this.at(PoolObjType.Checkpoint));

		// Two crossings: the opponent's gap goes from 100 to 70, then stops at its limit of 50.
		EventManager.OnCheckpointCrossing();
		EventManager.OnCheckpointCrossing();
		// The crossing records the player's z, 101, as the start; the end is
		// checkpoint.NextSpawnPos, 201 (101 + 100), plus 160.
		Assert.Equal(101, GameplayData.CheckpointIni);
		Assert.Equal(201 + 160, GameplayData.CheckpointEnd);
		moveTo(130);
		frames(2);
		// The spawn at 280 is 29 past the checkpoint at 251; the timer becomes 130 + 50 with the
		// gap shrunk to 50.
		Assert.Equal(180, opponent.NextSpawnPos);

		// The next checkpoint comes within 3 s of the last one: the race ends instead.
		moveTo(202);
		// The checkpoint is due at 201, but only six 0.02 s frames, 0.12 s, have passed since the
		// last one.
		frames(2);
		Assert.Single(raised, "SpawnCheckpoint 251");
		Assert.Contains("EndRace", raised);
		Assert.False(GameplayData.Playing);
	}

	/// <summary>
	/// While turbo is on, opponents come 8 apart, whatever the opponent entry's gap of 1000.
	/// </summary>
	[Fact]
	public void InActiveTurboOpponentsComeEvery8AndOtherTimersArePushed()
	{
		SpawnObj turbo = entry(PoolObjType.Turbo, 5, 10);
		this.build(3, null, entry(PoolObjType.Opponent, 1, 1000), turbo);
		EventManager.OnStartRace();
		moveTo(15);
		// The turbo, due at 10, spawns here; its next spawn is due at 25.
		frames(2);

		// The turbo pickup already spawned is released.
		GameplayData.IsTurboEnabled = true;
		frames(2);
		// The release follows the SpawnItem of the turbo's spawn.
		Assert.Equal(new[] { "SpawnItem", "ReleaseObj Turbo" }, raised);

		// 24 is 9 past 15 and 35 is 11 past 24, both over 8, so each check spawns an opponent.
		moveTo(24);
		frames(2);
		moveTo(35);
		frames(2);
		Assert.Equal(new[] { "SpawnOpponent", "SpawnOpponent" }, raised.Skip(2).Select(r => r.Split(' ')[0]));
		// The turbo timer, due at 25, moved one gap of 10 to 35 without spawning a turbo.
		Assert.Equal(35, turbo.NextSpawnPos);
		Assert.Empty(this.active(PoolObjType.Turbo));
	}

	/// <summary>
	/// Five per type leaves room for the Turbo tutorial step's three turbos (150, 158, 166) and its
	/// wall of five opponents at 230, laid with the player still at z 0.
	/// </summary>
	[Fact]
	public void ObjectsBehindThePlayerAndTakenOnesAreReleased()
	{
		List<SpawnPattern> patterns = new List<SpawnPattern>
		{
			new SpawnPattern { oddsPerCent = 100, elements = new List<SpawnPatternElement> { element(0, Lane.Left), element(3, Lane.Right) } }
		};
		this.build(5, patterns, entry(PoolObjType.Coin, 1, 100), entry(PoolObjType.Turbo, 0, 1000), entry(PoolObjType.Opponent, 0, 1000));
		EventManager.OnStartRace();
		EventManager.OnStartTutorialStep(Tutorial.TutorialStep.Turbo);
		moveTo(101);
		// The coin entry, due at 100, lays Left at 251 and Right at 254.
		frames(2);
		List<PoolObj> coins = this.active(PoolObjType.Coin);
		List<PoolObj> turbos = this.active(PoolObjType.Turbo);
		raised.Clear();

		EventManager.OnTakeCoin(coins[0].Obj);
		EventManager.OnTakeCoin(coins[1].Obj);
		EventManager.OnTakeTurbo(turbos[0].Obj);
		EventManager.OnDestroyTurbo(turbos[1].Obj);
		// Taken and destroyed objects are released on this frame, the turbos before the coins, and
		// parked at z -1000.
		Engine.Frame(0.02f);

		Assert.Equal(new[] { "ReleaseObj Turbo", "ReleaseObj Turbo", "ReleaseObj Coin", "ReleaseObj Coin" }, raised);
		Assert.All(coins.Concat(turbos.Take(2)), p => Assert.Equal(-1000, p.Obj.transform.position.z));
		Assert.Empty(this.active(PoolObjType.Coin));
		// Only the untouched third turbo stays.
		Assert.Equal(new[] { turbos[2] }, this.active(PoolObjType.Turbo));

		// The last turbo, at 166, is 26 behind the player.
		moveTo(192);
		Engine.Frame(0.02f);
		Assert.Equal("ReleaseObj Turbo", raised.Last());
		Assert.Empty(this.active(PoolObjType.Turbo));
		// The wall at 230 is still ahead of 192, so all five opponents stay.
		Assert.Equal(5, this.active(PoolObjType.Opponent).Count);
	}

	[Fact]
	public void EndRaceReleasesEverythingAndSpawningStops()
	{
		// Opponents spawn at 11 and at 32, 21 past, so two are active before the end.
		this.build(3, null, entry(PoolObjType.Opponent, 1, 10));
		EventManager.OnStartRace();
		moveTo(11);
		frames(2);
		moveTo(32);
		frames(2);
		raised.Clear();

		EventManager.OnEndRace();
		moveTo(100);
		// The opponent is due again at 42, but nothing spawns after the end.
		frames(2);

		// The test's own handler logs EndRace first, being hooked before the scene's, then the two
		// releases follow.
		Assert.Equal(new[] { "EndRace", "ReleaseObj Opponent", "ReleaseObj Opponent" }, raised);
		Assert.Empty(this.active(PoolObjType.Opponent));
	}

	[Fact]
	public void RaceDeadStopsSpawningAndSaveMeResumesItKeepingTheCheckpoint()
	{
		this.build(3, null, entry(PoolObjType.Checkpoint, 9, 60), entry(PoolObjType.Opponent, 1, 30));
		EventManager.OnStartRace();
		moveTo(31);
		frames(2);
		// The checkpoint, due at 60, spawns at 212, 31 past the opponent at 181.
		moveTo(62);
		frames(2);
		raised.Clear();

		EventManager.OnRaceDead();
		moveTo(100);
		// The opponent is due at 61, yet a dead race spawns nothing.
		frames(2);
		Assert.Empty(raised);

		EventManager.OnSaveMe();
		// SaveMe releases the traffic at once but keeps the checkpoint where it was.
		Assert.Equal(new[] { "ReleaseObj Opponent" }, raised);
		Assert.Equal(new[] { "0 212" }, this.at(PoolObjType.Checkpoint));

		frames(2);
		// Spawning resumes on the next check, with the opponent long due.
		Assert.StartsWith("SpawnOpponent", raised.Last());
	}

	/// <summary>
	/// ahead and wall are the distances past the player for the Start step's traffic and the Turbo
	/// step's wall; Backward puts both further out.
	/// </summary>
	[Theory]
	[InlineData(GameDirection.Forward, 150, 230)]
	[InlineData(GameDirection.Backward, 175, 330)]
	public void EachTutorialStepPlacesItsTrafficAndTheTurboStepResumesSpawning(GameDirection direction, float ahead, float wall)
	{
		SpawnObj opponent = entry(PoolObjType.Opponent, 1, 40);
		SpawnObj checkpoint = entry(PoolObjType.Checkpoint, 9, 500);
		this.build(8, null, opponent, entry(PoolObjType.Turbo, 1, 1000), checkpoint);
		CoreConfig.Instance.gameDirection = direction;
		GameplayData.TutorialActive = true;
		EventManager.OnStartRace();

		moveTo(10);
		EventManager.OnStartTutorialStep(Tutorial.TutorialStep.Start);
		// The Start step puts three opponents in Middle, MiddleRight and Right.
		Assert.Equal(new[] { "0 " + (10 + ahead), "3 " + (10 + ahead), "6 " + (10 + ahead) }, this.at(PoolObjType.Opponent));

		moveTo(20);
		EventManager.OnStartTutorialStep(Tutorial.TutorialStep.Turbo);
		// The turbos sit 150, 158 and 166 past 20 in the middle lane in both directions.
		Assert.Equal(new[] { "0 170", "0 178", "0 186" }, this.at(PoolObjType.Turbo));
		// Skip(3) drops the Start step's opponents, which are still active; the rest form a wall
		// across all five lanes.
		Assert.Equal(new[] { "-6", "-3", "0", "3", "6" }, this.at(PoolObjType.Opponent).Skip(3).Select(p => p.Replace(" " + (20 + wall), "")));
		// The Turbo step restarts the timers from z 20: 20 + 40 and 20 + 1000.
		Assert.Equal(60, opponent.NextSpawnPos);
		Assert.Equal(1020, checkpoint.NextSpawnPos);

		EventManager.OnEndTutorial();
		// The player's z becomes the start; the end is 1020 + 160.
		Assert.Equal(20, GameplayData.CheckpointIni);
		Assert.Equal(1180, GameplayData.CheckpointEnd);
	}

	/// <summary>
	/// Because of ignore, only BeginBoss spawns the boss; bossBehaviour lets the slow opponent
	/// spawn during the fight.
	/// </summary>
	[Fact]
	public void TheBossFightSpawnsTheBossThenOnlyBossEntriesAndEndsAfterItsRaceTime()
	{
		SpawnObj slow = new SpawnObj { type = PoolObjType.Opponent_Slow, Priority = 1, minDist = 10, maxDist = 10, bossBehaviour = true };
		this.build(3, null, new SpawnObj { type = PoolObjType.Boss, ignore = true, bossBehaviour = true }, entry(PoolObjType.Opponent, 2, 10), slow);
		EventManager.OnStartRace();
		EventManager.OnPrepareBoss();
		moveTo(20);
		frames(2);
		// Both traffic entries are due at 10, but PrepareBoss has stopped spawning.
		Assert.Empty(raised);

		EventManager.OnBeginBoss();
		PoolObj boss = this.active(PoolObjType.Boss)[0];
		Assert.Equal(new[] { "SpawnBoss 0 " + boss.Obj.GetComponent<Boss>().GetInstanceID() }, raised);
		// The boss spawns in the middle lane, 150 ahead of 20.
		Assert.Equal(new[] { "0 170" }, this.at(PoolObjType.Boss));
		// Four 0.5 s frames make 2 s with nothing more spawned.
		frames(4, 0.5f);
		Assert.Single(raised);
		frames(4, 0.5f);
		// In the next 2 s the slow opponent spawns and the priority-2 opponent does not.
		Assert.Single(this.active(PoolObjType.Opponent_Slow));
		Assert.Empty(this.active(PoolObjType.Opponent));

		// A pause does not count towards the ending.
		EventManager.OnEndBoss(1.5f);
		GameplayData.Pause = true;
		frames(4, 1);
		GameplayData.Pause = false;
		frames(1, 1);
		// The 4 paused seconds are ignored, and one unpaused second is still under 1.5.
		Assert.Equal(2, raised.Count);
		frames(1, 1);
		// The second unpaused second passes 1.5: the boss, then the slow opponent, are released.
		Assert.Equal(new[] { "ReleaseObj Boss", "ReleaseObj Opponent_Slow" }, raised.Skip(2));
	}

	[Fact]
	public void AnExplodedOpponentIsReleasedOnceASecondLater()
	{
		this.build(3, null, entry(PoolObjType.Opponent, 1, 1000));
		// The SlipStream1 step places an opponent without any race start.
		EventManager.OnStartTutorialStep(Tutorial.TutorialStep.SlipStream1);
		PoolObj opponent = this.active(PoolObjType.Opponent)[0];
		raised.Clear();

		EventManager.OnOpponentExplosion(opponent.Obj.transform);
		// A second explosion of the same opponent adds no second release.
		EventManager.OnOpponentExplosion(opponent.Obj.transform);
		// 40 × 0.02 = 0.8 s, under the one second.
		frames(40);
		Assert.True(opponent.Obj.activeSelf);
		// 1.2 s in all, so the opponent has been released once.
		frames(20);

		Assert.Equal(new[] { "ReleaseObj Opponent" }, raised);
		Assert.False(opponent.Obj.activeSelf);
	}

	[Fact]
	public void InitializeSpawnReplacesTheListAndTheCheckpointsItChecks()
	{
		this.build(3, null, entry(PoolObjType.Opponent, 1, 5));
		// The opponent entry passed to build is dropped by this new list.
		EventManager.OnInitializeSpawn(new List<SpawnObj> { entry(PoolObjType.Checkpoint, 9, 10), entry(PoolObjType.Reductive, 1, 5) });
		EventManager.OnStartRace();
		moveTo(6);
		// The reductive, due at 5, spawns at 156.
		frames(2);

		// A due checkpoint spawns even 5 past the last spawn.
		moveTo(11);
		frames(2);

		// No opponent appears, so the old list is no longer checked.
		Assert.Equal(new[] { "SpawnReductive " + this.at(PoolObjType.Reductive)[0].Split(' ')[0], "SpawnCheckpoint 161" }, raised);
	}
}
