/*
 * Shows a level's formatted name and how many collectables remain in it, and hides the
 * remaining-count panel when a loaded level belongs to hub 1. SetLevelText stores the level and
 * builds its collectable list before the count is read. RefreshNumOfCollectablesRemaining reads
 * currentLevel, so SetLevelText has to run before it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Cube
{
    [RequireComponent(typeof(CanvasGroup))]
    public class UI_LevelHUD : MonoBehaviour
    {
        public TextMeshProUGUI levelNameText;
        public Level currentLevel;
        [SerializeField] private GameObject remainingCodeBlocksPanel;
        public TextMeshProUGUI blocksRemainingText;
        public AnimationHelper blocksRemainingAnimationHelper;
        internal CanvasGroup canvasGroup;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private void OnEnable()
        {
            // Subscribed only while the HUD is enabled, so a disabled HUD does not toggle its
            // panel on level loads.
            LevelLoader.LevelLoaded += OnLevelLoaded;
        }

        private void OnDisable()
        {
            LevelLoader.LevelLoaded -= OnLevelLoaded;
        }

        internal void SetLevelText(Level level)
        {
            currentLevel = level;
            levelNameText.text = Level.GetFormattedLevelName(level.LevelName);
            currentLevel.SetCollectableList();
            RefreshNumOfCollectablesRemaining();
        }

        internal void RefreshNumOfCollectablesRemaining()
        {
            var remainingBlocks = currentLevel.GetRemainingCollectables();
            blocksRemainingText.text = "" + remainingBlocks;
        }

        private void OnLevelLoaded(Level level)
        {
            var hubNumber = LevelNameHelper.GetHubNumber(level.LevelName);
            remainingCodeBlocksPanel.SetActive(hubNumber != 1);
        }
    }
}
