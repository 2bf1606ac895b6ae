using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The start: does Unity's part. It builds the scene as the editor would, starts a race, moves the
/// player forward each frame and prints each event that SpawnManager raises.
/// </summary>
public static class Program
{
	/// <summary>
	/// As in the editor, the managers' inspector fields are set on an inactive object, which is
	/// then activated. The pool holds objsPerType inactive objects of each type, and the boss
	/// object carries its Boss. Returns the managers' object.
	/// </summary>
	public static GameObject BuildScene(List<SpawnObj> spawnList, List<SpawnPattern> patternList, int objsPerType)
	{
		new GameObject("Player").AddComponent<Player>();

		GameObject managers = new GameObject("Managers");
		// While the object is inactive, AddComponent skips OnEnable, so no manager subscribes
		// before its inspector fields are assigned.
		managers.SetActive(false);

		PoolManager poolManager = managers.AddComponent<PoolManager>();
		poolManager.pool = new List<PoolObj>();

		foreach(PoolObjType type in System.Enum.GetValues(typeof(PoolObjType)))
		{
			for(int i=0; i < objsPerType; i++)
			{
				GameObject obj = new GameObject(type.ToString());
				// PoolManager treats an inactive object as free, so every pooled object starts out
				// available; inactive objects also get no Update calls from Engine.Frame.
				obj.SetActive(false);

				if(type == PoolObjType.Boss)
				{
					obj.AddComponent<Boss>();
				}

				poolManager.pool.Add(new PoolObj { Obj = obj, Type = type });
			}
		}

		managers.AddComponent<RaceManager>();

		SpawnManager spawnManager = managers.AddComponent<SpawnManager>();
		spawnManager.spawnList = spawnList;
		spawnManager.patternList = patternList;

		// Calls OnEnable on PoolManager, RaceManager and SpawnManager in the order they were
		// added.
		managers.SetActive(true);

		return managers;
	}

	static void Main()
	{
		CoreConfig.Instance.gameDirection = GameDirection.Forward;
		CoreConfig.Instance.gameRamps = GameRamps.Enable;
		GameplayData.SpeedIniTraffic = 10;

		List<SpawnObj> spawnList = new List<SpawnObj>
		{
			new SpawnObj { type = PoolObjType.Checkpoint, Priority = 9, minDist = 700, maxDist = 700, distDecrement = 100, minDistLimit = 400 },
			new SpawnObj { type = PoolObjType.Ramp, Priority = 5, minDist = 300, maxDist = 400, distDecrement = 20, minDistLimit = 200 },
			new SpawnObj { type = PoolObjType.Turbo, Priority = 4, minDist = 250, maxDist = 350, distDecrement = 20, minDistLimit = 150 },
			new SpawnObj { type = PoolObjType.Coin, Priority = 3, minDist = 120, maxDist = 200, distDecrement = 10, minDistLimit = 80 },
			new SpawnObj { type = PoolObjType.Reductive, Priority = 2, minDist = 200, maxDist = 300, distDecrement = 20, minDistLimit = 120 },
			new SpawnObj { type = PoolObjType.Opponent_Slow, Priority = 1, minDist = 80, maxDist = 120, distDecrement = 10, minDistLimit = 50 },
			new SpawnObj { type = PoolObjType.Opponent, Priority = 0, minDist = 30, maxDist = 60, distDecrement = 5, minDistLimit = 20 },
			new SpawnObj { type = PoolObjType.RampCoin, ignore = true },
			new SpawnObj { type = PoolObjType.Boss, ignore = true, bossBehaviour = true }
		};

		List<SpawnPattern> patternList = new List<SpawnPattern>
		{
			new SpawnPattern { oddsPerCent = 60, elements = new List<SpawnPatternElement>
			{
				new SpawnPatternElement { pos = 0, lane = Lane.Middle },
				new SpawnPatternElement { pos = 4, lane = Lane.Middle },
				new SpawnPatternElement { pos = 8, lane = Lane.Middle }
			} },
			new SpawnPattern { oddsPerCent = 40, elements = new List<SpawnPatternElement>
			{
				new SpawnPatternElement { pos = 0, lane = Lane.Left },
				new SpawnPatternElement { pos = 4, lane = Lane.Middle },
				new SpawnPatternElement { pos = 8, lane = Lane.Right }
			} }
		};

		BuildScene(spawnList, patternList, 8);

		Transform player = GameplayData.Player.transform;

		EventManager.SpawnOpponent += (sender, e) => print(player, "SpawnOpponent", player.position.z + 150, e.Lane.Pos);
		EventManager.SpawnItem += (sender, e) => print(player, "SpawnItem", player.position.z + 150, null);
		EventManager.SpawnCheckpoint += (sender, e) => print(player, "SpawnCheckpoint", e.Pos, Lane.Middle.Pos);
		EventManager.SpawnReductive += (sender, e) => print(player, "SpawnReductive", e.Obj.Obj.transform.position.z, e.Lane.Pos);
		EventManager.ReleaseObj += (sender, e) => print(player, "ReleaseObj " + e.Obj.Type, e.Obj.Obj.transform.position.z, e.Obj.Obj.transform.position.x);
		EventManager.EndRace += (sender, e) => print(player, "EndRace", player.position.z, null);

		// RaceManager's handler zeroes RaceTime and sets Playing; without it the loop below would
		// not run at all.
		EventManager.OnStartRace();

		// 60 frames a second at 40 units a second, for 40 seconds of race time.
		while(GameplayData.Playing && GameplayData.RaceTime < 40)
		{
			// x stays 0 and z grows by 40/60, about 0.667 units, per frame.
			player.position = new Vector3(0, 0, player.position.z + 40f / 60);

			// Each frame adds 1/60 to RaceTime through RaceManager.Update, so 40 seconds take
			// about 2400 frames and the player ends near z 1600.
			Engine.Frame(1f / 60);
		}
	}

	static void print(Transform player, string raised, float z, float? x)
	{
		// The x column shows a dash when no lane is given, as for SpawnItem and EndRace.
		System.Console.WriteLine("player z {0,7:F1}  {1,-24} z {2,7:F1}  lane x {3}", player.position.z, raised, z, x.HasValue ? x.ToString() : "-");
	}
}
