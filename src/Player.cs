/*
 * Publishes itself as GameplayData.Player when enabled; NewLane starts at Middle.
 */
using UnityEngine;

public sealed class Player : MonoBehaviour
{
	public Lane NewLane = Lane.Middle;

	void OnEnable()
	{
		GameplayData.Player = this;
	}
}
