/*
 * Holds the tutorial step names that StartTutorialStep events carry.
 */
using UnityEngine;

public sealed class Tutorial : MonoBehaviour
{
	public enum TutorialStep
	{
		Start,
		Right,
		SlipStream1,
		SlipStream2,
		Turbo
	}
}
