/*
 * Instantiates the game's UI panels and gameplay objects in Awake and publishes them through
 * static fields and the Instance singleton so other code can reach them. UI panels are parented
 * under this object and start hidden, with disabled canvases or inactive game objects; the player
 * is spawned inactive at scene root. Each terminal gets its own code block interface panel from
 * SpawnNewCodeBlockInterfaceObject, recorded in a map that UnloadInterface tears down.
 */
namespace Cube
{
using System.Collections.Generic;
using UnityEngine;

public class SpawnDependencies: MonoBehaviour
{
	public static SpawnDependencies Instance;

	[Header("UI Prefabs - Code Blocks")]
	[SerializeField] private GameObject _codeBlockInterfacePanelPrefab;
	[HideInInspector] public GameObject CodeBlockInterfacePanel;
	[SerializeField] private GameObject _collectablesWarningPanelPrefab;
	[HideInInspector] public GameObject CollectablesWarningPanel;

	[Header("UI Prefabs - Main Menu")]
	[SerializeField] private UIController _startMenuPanelPrefab;
	public static UIController StartMenuPanel;
	[SerializeField] private UIController _levelSelectPanelPrefab;
	public static UIController LevelSelectPanel;
	[SerializeField] private UIController _optionsPanelPrefab;
	public static UIController OptionsPanel;
	[SerializeField] private UIController _creditsPanelPrefab;
	public static UIController CreditsPanel;
	[SerializeField] private UIController _surveyPanelPrefab;
	public static UIController SurveyPanel;
	[SerializeField] private GameObject _loadingPanelPrefab;
	public static GameObject LoadingPanel;

	[Header("UI Prefabs - In Game")]
	[SerializeField] private UIController _levelHUDPanelPrefab;
	public static UIController LevelHUDPanel;
	[SerializeField] private UIController _gameplayButtonsPrefab;
	public static UIController GameplayButtons;
	internal UI_LevelHUD levelHUDScript;
	[SerializeField] private GameObject _tutorialsPanelPrefab;
	public static GameObject TutorialsPanel;
	public static UIController HintsPanel;
	[SerializeField] private UIController _transitionPanelPrefab;
	public static UIController TransitionPanel;

	[Header("Level/Hub Finished Popups")]
	[SerializeField] private UIController _levelFinishPanelPrefab;
	public static UIController LevelFinishPanel;
	[SerializeField] private UIController _hubFinishPanelPrefab;
	public static UIController HubFinishPanel;

	[Header("Pause Menu")]
	[SerializeField] private UIController _pauseMenuPanelPrefab;
	public static UIController PauseMenuPanel;

	[Header("Gameplay Prefabs")]
	[SerializeField] private GameObject _playerPrefab;
	public static GameObject Player;
	[SerializeField] private GameObject _blockListPrefab;
	[HideInInspector] public Dictionary<Terminal, GameObject> CodeBlockInterfacePanelMap = new Dictionary<Terminal, GameObject>();

	private void Awake()
	{
		// Instance is set first because the static spawn wrappers call through it.
		Instance = this;
		SpawnUIDependencies();
		SpawnGamePlayDependencies();
	}

	// --------------------
	// UI
	// --------------------
	private static void SpawnUIDependencies()
	{
		Instance._SpawnUIDependencies();
	}

	private void _SpawnUIDependencies()
	{
		// Panels are instantiated in this order as children of this object, so later ones sit
		// after earlier ones in the sibling list.
		StartMenuPanel = SpawnUIObject(_startMenuPanelPrefab, transform);
		LevelSelectPanel = SpawnUIObject(_levelSelectPanelPrefab, transform);
		OptionsPanel = SpawnUIObject(_optionsPanelPrefab, transform);
		CreditsPanel = SpawnUIObject(_creditsPanelPrefab, transform);

		CodeBlockInterfacePanel = SpawnObject(_codeBlockInterfacePanelPrefab, transform);

		// Zero offsets make the warning panel's rect match its anchors.
		CollectablesWarningPanel = SpawnObject(_collectablesWarningPanelPrefab, transform);
		((RectTransform)CollectablesWarningPanel.transform).offsetMin = default;
		((RectTransform)CollectablesWarningPanel.transform).offsetMax = default;

		LevelHUDPanel = SpawnUIObject(_levelHUDPanelPrefab, transform);
		levelHUDScript = LevelHUDPanel.GetComponent<UI_LevelHUD>();

		LevelFinishPanel = SpawnUIObject(_levelFinishPanelPrefab, transform);
		HubFinishPanel = SpawnUIObject(_hubFinishPanelPrefab, transform);
		LoadingPanel = SpawnObject(_loadingPanelPrefab, transform);
		SurveyPanel = SpawnUIObject(_surveyPanelPrefab, transform);

		// The tutorials panel is the only SpawnObject result left active, and HintsPanel is read
		// from its TutorialControl right after spawning.
		TutorialsPanel = SpawnObject(_tutorialsPanelPrefab, transform, true);
		HintsPanel = TutorialsPanel.GetComponent<TutorialControl>()._PanelHintsUIC;

		PauseMenuPanel = SpawnUIObject(_pauseMenuPanelPrefab, transform);
		GameplayButtons = SpawnUIObject(_gameplayButtonsPrefab, transform);
		TransitionPanel = SpawnUIObject(_transitionPanelPrefab, transform, true);
	}

	internal GameObject SpawnNewCodeBlockInterfaceObject(Terminal terminal)
	{
		// spawn a new prefab in place of the current panel
		int siblingIndex = -1;
		// Unity's object check gives false for a destroyed panel; the index then stays -1 and the
		// new panel keeps the last sibling slot.
		if (CodeBlockInterfacePanel)
		{
			siblingIndex = CodeBlockInterfacePanel.transform.GetSiblingIndex();
		}
		// The previous panel is not destroyed; the reference is replaced and the old panel stays
		// in the map under its own terminal.
		CodeBlockInterfacePanel = SpawnObject(_codeBlockInterfacePanelPrefab, transform);
		if(siblingIndex >= 0)
		{
			CodeBlockInterfacePanel.transform.SetSiblingIndex(siblingIndex);
		}

		// put it in the map
		CodeBlockInterfacePanelMap.Add(terminal, CodeBlockInterfacePanel);
		CodeBlockInterfacePanel.SetActive(true);
		return CodeBlockInterfacePanel;
	}

	private UIController SpawnUIObject(UIController prefab, Transform parent, bool active = false)
	{
		UIController spawnedObject = Instantiate(prefab, parent);
		// UIController panels stay active and are hidden by disabling their canvas, unlike
		// SpawnObject, which deactivates the game object.
		spawnedObject.CanvasComponent.enabled = false;
		return spawnedObject;
	}

	private GameObject SpawnObject(GameObject objectPrefab, Transform parent, bool active = false)
	{
		GameObject spawnedObject;
		spawnedObject = Instantiate(objectPrefab, parent);
		spawnedObject.SetActive(active);
		return spawnedObject;
	}

	// --------------------
	// Gameplay
	// --------------------
	public static void SpawnGamePlayDependencies()
	{
		Instance._SpawnGamePlayDependencies();
	}

	private void _SpawnGamePlayDependencies()
	{
		// The block list instance is created at scene root and no reference to it is kept.
		Instantiate(_blockListPrefab);
		// A null parent puts the player at scene root; it stays inactive until
		// GameController.SpawnPlayerCube activates it.
		Player = SpawnObject(_playerPrefab, null);
	}

	// --------------------
	// Unloading
	// --------------------
	internal static void UnloadInterface()
	{
		// deactivate the terminal of each open block panel and destroy all panel objects
		foreach (var terminalPanel in Instance.CodeBlockInterfacePanelMap)
		{
			// check if is active, and deactivate if needed
			if (terminalPanel.Value.activeInHierarchy)
			{
				// Only terminals whose panel is currently shown are deactivated before their panel
				// is destroyed.
				terminalPanel.Key.DeactivateTerminal(false, true);
			}
			Destroy(terminalPanel.Value);
		}
		// The panel created in _SpawnUIDependencies is never added to the map, so the current
		// panel is destroyed separately.
		Destroy(Instance.CodeBlockInterfacePanel.gameObject);
		Instance.CodeBlockInterfacePanelMap.Clear();
	}

}
}
