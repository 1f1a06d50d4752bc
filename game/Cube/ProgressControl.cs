/*
 * Keeps the highest level passed in a scriptable string value. Start waits until the level select
 * menu is initialized and then unlocks levels up to the saved one. Passing a level unlocks up to
 * it and saves it only when it comes later than the saved one, comparing hub first and then level
 * number.
 */
namespace Cube
{
using UnityEngine;
using System.Collections;
using BraneZa.Scriptables;

public class ProgressControl : MonoBehaviour
{
	public static ProgressControl Instance;

	[SerializeField] private ScriptableValueString highestLevelPassed;

	private void Awake()
	{
		Instance = this;
	}

	// -----------------
	// Getting Progres
	// -----------------
	private void Start()
	{
		StartCoroutine(GetProgressRoutine());
	}

	private IEnumerator GetProgressRoutine()
	{
		while (!UI_LevelSelectMenu.IsInitialized)
		{
			// Yields one frame per loop until the level select menu is ready.
			yield return null;
		}

		LevelUnlocking.Instance.UnlockLevelsUpTo(highestLevelPassed);
	}

	// -----------------
	// Saving Progress
	// -----------------
	public void LevelPassed(string levelID)
	{
		LevelUnlocking.Instance.UnlockLevelsUpTo(levelID);
		SaveProgress(levelID);
	}

	public void LevelFailed(string levelID)
	{
	}

	// load update and save the highest level passed
	private void SaveProgress(string levelID)
	{
		int savedHub = Level.GetHubNumForLevelID(highestLevelPassed.Value);
		int savedLevel = Level.GetLevelNumForLevelID(highestLevelPassed.Value);
		int passedHub = Level.GetHubNumForLevelID(levelID);
		int passedLevel = Level.GetLevelNumForLevelID(levelID);

		// Example: saved hub 1 level 4; passing hub 1 level 2 keeps it, hub 1 level 5 or hub 2
		// level 1 replaces it.
		if(passedHub > savedHub || (passedHub == savedHub && passedLevel > savedLevel))
		{
			highestLevelPassed.Value = levelID;
		}
	}
}
}
