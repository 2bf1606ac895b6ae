using UnityEngine;

/// <summary>
/// Keeps GameplayData.Playing and the race time: RaceTime runs while playing and not paused.
/// </summary>
public sealed class RaceManager : MonoBehaviour
{
	void OnEnable()
	{
		EventManager.StartRace += this.startRaceHandler;
		EventManager.EndRace += this.endRaceHandler;
	}

	void OnDisable()
	{
		EventManager.StartRace -= this.startRaceHandler;
		EventManager.EndRace -= this.endRaceHandler;
	}

	void startRaceHandler(object sender, StartRaceEventArgs e)
	{
		GameplayData.RaceTime = 0;
		GameplayData.Playing = true;
	}

	void endRaceHandler(object sender, System.EventArgs e)
	{
		GameplayData.Playing = false;
	}

	void Update()
	{
		if(GameplayData.Playing && !GameplayData.Pause)
		{
			GameplayData.RaceTime += Time.deltaTime;
		}
	}
}
