/*
 * Singleton that reacts to LevelLoader events. On load it stores the level, places and resets the
 * player cube and its camera rig, caches the robot platform blocks, starts game music and raises a
 * UnityEvent; on unload it hides the cube camera and raises another. It also exposes static
 * helpers for querying the current level, pausing, entering and leaving terminals, showing or
 * hiding robot platforms and finishing a level. These statics go through Instance, so Awake must
 * have run, and the level queries and robot block methods also need a level loaded.
 */
namespace Cube
{
using System.Collections.Generic;
using UnityEngine;
using CodeBlocks;
using UnityEngine.Events;

public class GameController: MonoBehaviour
{
	// static
	public static GameController Instance;

	internal CodeInterfacePanel currentCodeInterfacePanel;

	[HideInInspector] public PlayerCube Player;

	public Level _currentLevel;
	private List<Block> _robotBlocks;

	private bool _editing;
	public bool Editing {
		get
		{
			return _editing;
		}
		set
		{
			_editing = value;
			// Analytics is notified on every assignment, even when the value does not change.
			AnalyticsController.Instance.TriggerEditorAnalytics(_editing);
		}
	}

	public bool IsPaused { get; private set; }

	public bool _robotCameraFollowRotation;

	public bool IsInTerminal;

	public Camera menuCamera;
	public GameObject CubeCam;

	public bool UnlockAllLevels;
	public bool UnlockAllLevelsInEditor;

	[SerializeField] private Canvas mainCanvas;
	public Canvas MainCanvas => mainCanvas;

	[Header("Code Block Interface Settings")]
	public float Indent_Width = 30f;
	public bool allowFastAdd = true, 
				allowFastRemove = false, 
				Placement_Auto_Scroll_To_New_Indent = true;

	internal bool LastLevelFinished;

	[SerializeField] internal ScreenFade _screenFade;
	[SerializeField] private UnityEvent _levelLoadedEvent;
	[SerializeField] private UnityEvent _levelUnloadedEvent;

	private void Awake()
	{
		Instance = this;
	}

	// static
	public static bool IsInGame()
	{
		// Returns false before Awake has set Instance as well as while editing.
		if (Instance == null || Instance.Editing)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	// monobehaviour
	private void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps a disabled controller from
		// handling level events.
		LevelLoader.LevelLoaded += OnLevelLoaded;
		LevelLoader.LevelReady += OnLevelReady;
		LevelLoader.LevelUnloaded += OnLevelUnloaded;
	}

	// monobehaviour
	private void OnDisable()
	{
		LevelLoader.LevelLoaded -= OnLevelLoaded;
		LevelLoader.LevelReady -= OnLevelReady;
		LevelLoader.LevelUnloaded -= OnLevelUnloaded;
	}

	// -----------------------
	// methods to load new level
	// -----------------------

	// stores the loaded level, puts the player cube onto the spawn position and stores the robot blocks
	private void OnLevelLoaded(Level levelLoaded)
	{
		_currentLevel = levelLoaded;
		// The player is placed before the robot blocks are cached and before the loaded event is
		// raised, so its listeners see the player at spawn.
		SpawnPlayerCube();

		StoreRobotBlocks();

		ProgressControl.Instance.LevelFailed(_currentLevel.LevelName);
		AudioController.PlayMusic(AudioClipList.GetMusicClip(MusicEnum.Game));
		SpawnDependencies.Instance.levelHUDScript.SetLevelText(levelLoaded);

		_levelLoadedEvent.Invoke();
	}

	private void OnLevelReady(Level level)
	{
		// Uses the level stored by OnLevelLoaded, not the level passed to this handler.
		TutorialControl.Instance.SetTutorial(_currentLevel, Trigger.LevelStart);
	}

	// deactivates the cube camera and raises the level unloaded event
	private void OnLevelUnloaded(Level level)
	{
		// Unity's object check skips an unassigned or destroyed camera object.
		if (CubeCam)
		{
			CubeCam.SetActive(false);
		}
		_levelUnloadedEvent.Invoke();
	}
			
	// -----------------------
	// Pausing game
	// -----------------------

	// unpause, show HUD and controls
	internal static void UnPause(bool showFullControls = true)
	{
		Instance.IsPaused = false;
		// With showFullControls false, the HUD and hints stay hidden and the controls are shown
		// with that same flag.
		if (showFullControls)
		{
			Instance.StartCoroutine(UI_MainMenuController.ShowHUD());	
			Instance.StartCoroutine(UI_MainMenuController.ShowHints());
		}
		InControlSingletonManager.ShowControls(showFullControls);
	}

	// pause, hide controls
	public static void Pause()
	{
		InControlSingletonManager.HideControls();
		Instance.IsPaused = true;
	}


	private void StoreRobotBlocks()
	{
		// Cached once per load so HideBotBlocks and ShowBotBlocks iterate a fixed list; until a
		// level loads the list is null.
		_robotBlocks = _currentLevel.GetBlocksOfType(new List<BlockTypes> { BlockTypes.RobotPlatform,
																			BlockTypes.RedRobotPlatform,
																			BlockTypes.GreenRobotPlatform,
																			BlockTypes.BlueRobotPlatform });
	}

	private void SpawnPlayerCube()
	{
		Transform spawnSurfaceTransform = _currentLevel.SpawnSurface.WorldObject.transform;
		// The cube spawns one unit out from the spawn surface along its forward. LookRotation
		// makes the cube's forward the surface's up and its up the surface's forward. Example: a
		// surface at (2,0,3) with forward (0,1,0) spawns the cube at (2,1,3), standing upright on
		// it.
		Vector3 spawnPosition = spawnSurfaceTransform.position + spawnSurfaceTransform.forward;
		Quaternion spawnRotation = Quaternion.LookRotation(spawnSurfaceTransform.up, spawnSurfaceTransform.forward);

		GameObject playerCube = SpawnDependencies.Player;
		playerCube.SetActive(true);
		playerCube.transform.position = spawnPosition;
		playerCube.transform.rotation = spawnRotation;
		// The movement component's grid position and rotation are set right after the transform so
		// both agree with the spawn pose.
		playerCube.GetComponent<PlayerCube>().Reset();

		CubeMovement playerCubeMovement = playerCube.GetComponent<CubeMovement>();
		playerCubeMovement.currentPosition = new Grid3(spawnPosition);
		playerCubeMovement.SetRotation(spawnRotation);
		AudioController.PlaySFX(AudioClipList.GetSFXClip(SFXEnum.CubeEnterTriggered));

		// The rig left the player's hierarchy when first enabled, and the last unload switched it off.
		playerCubeMovement._cameraContainerTransform.gameObject.SetActive(true);
		CameraFollowTransform followTransform = playerCubeMovement._cameraContainerTransform.GetComponent<CameraFollowTransform>();
		followTransform.SetTarget(playerCube.transform);
		followTransform.SetRotation(spawnRotation, 0);
		followTransform.ResetPositionToTarget();
	}

	// -----------------------
	// access level methods
	// -----------------------
	public static Grid3 PositionInDirection(Grid3 currentPosition, Grid3 direction, Grid3 downDirection)
	{
		return Instance._currentLevel.GetPositionInDirection(currentPosition, direction, downDirection);
	}

	public static Block GetBlockAtPosition(Grid3 position)
	{
		return Instance._currentLevel.GetBlockAtPosition(position);
	}

	public static List<Surface> GetSurfacesBorderingPosition(Grid3 position)
	{
		return Instance._currentLevel.GetSurfacesBorderingPosition(position);
	}

	public static void ActivateTerminal()
	{
		AudioController.PlaySFX(AudioClipList.GetSFXClip(SFXEnum.TerminalTriggered));
		Instance.StartCoroutine(UI_MainMenuController.HideHUD());
		TutorialControl.Instance.HideHints();
		InControlSingletonManager.HideControls();
		Instance.IsInTerminal = true;
	}

	public static void DeactivateTerminal()
	{
		Instance.StartCoroutine(UI_MainMenuController.ShowHUD());
		TutorialControl.Instance.ShowHints();
		InControlSingletonManager.ShowControls(true);
		Instance.IsInTerminal = false;
	}

	// -----------------------
	// Finish the level
	// -----------------------

	public static void EndLevel()
	{
		// set the level as passed
		ProgressControl.Instance.LevelPassed(Instance._currentLevel.LevelName);
		// Hub and level numbers come from the level name. The level is the hub's last when its
		// number equals the count of level buttons in that hub: level 5 in a hub of 5 buttons
		// opens the hub finished panel, level 3 opens the normal one.
		int currentHub = Level.GetHubNumForLevelID(Instance._currentLevel.LevelName);
		int currentLevelNumber = Level.GetLevelNumForLevelID(Instance._currentLevel.LevelName);
		int hubLevels = UI_LevelSelectMenu.Instance._hubPanelsMap[currentHub].levelButtonsMap.Count;

		UI_LevelFinishedPanel finishPanelToOpen;
		if(currentLevelNumber == hubLevels)
		{
			finishPanelToOpen = SpawnDependencies.HubFinishPanel.GetComponent<UI_LevelFinishedPanel>();
		}
		else
		{
			finishPanelToOpen = SpawnDependencies.LevelFinishPanel.GetComponent<UI_LevelFinishedPanel>();
		}
		finishPanelToOpen.levelName = Instance._currentLevel.LevelName;

		// fire off end level screen
		if (finishPanelToOpen is UI_HubFinishedPanel)
		{
			Instance.StartCoroutine(UI_MainMenuController.OpenHubFinished());
		}
		else
		{
			Instance.StartCoroutine(UI_MainMenuController.OpenLevelFinished());
		}
		InControlSingletonManager.HideControls();
	}

	// -----------------------
	// extra methods to hide the robot assembly machines
	// -----------------------
	public static void HideBotBlocks()
	{
		// Each robot platform plays its unspawn and is marked inactive.
		foreach (Block robotBlock in Instance._robotBlocks)
		{
			robotBlock.BlockObjectScript.UnSpawn();
			robotBlock.IsActive = false;
		}
	}

	// -----------------------
	// method to show bot blocks after everything is done loaded
	// -----------------------
	public static void ShowBotBlocks()
	{
		foreach (Block robotBlock in Instance._robotBlocks)
		{
			robotBlock.BlockObjectScript.Spawn();
			robotBlock.IsActive = true;
		}
	}

	// -----------------------
	// method to toggle the players pause state
	// -----------------------
	internal static void TogglePauseMenu()
	{
		if (Instance.IsPaused)
		{
			// Return closes the pause menu as its Continue button does; other menus stay open.
			if (SpawnDependencies.PauseMenuPanel.CanvasComponent.enabled)
				SpawnDependencies.PauseMenuPanel.GetComponent<UI_PauseMenu>().ContinuePressed();
		}
		else
		{
			Instance.StartCoroutine(UI_MainMenuController.OpenPause());
		}
	}
}
}
