/*
 * Single scene-wide controller that shows and hides UI panels by enabling their canvases and
 * waiting for their show or hide animations to call back. Static wrappers reach the one Instance
 * set in Awake, so Awake must run before any of them is used. Title screen menus unload the
 * current level, restart menu music and close the previous menu before showing. In-game menus
 * instead start hiding hints, gameplay buttons and the HUD, then open on top. It also tracks
 * whether a level is loaded through LevelLoader events, subscribed only while enabled.
 */
using System.Collections;
using UnityEngine;

namespace Cube
{
    public class UI_MainMenuController : MonoBehaviour
    {
        #region Private Vars
        /// <summary>
        /// Each flag is set true before a Show or Hide call and cleared by that call's callback,
        /// while the waiting coroutine polls it every frame. One flag serves every panel, so
        /// overlapping hide routines all stop waiting at the first hide callback.
        /// </summary>
        bool isPlayingHideAnimation = false;
        bool isPlayingShowAnimation = false;
        #endregion
        #region Accessors/Modifiers
        /// <summary>
        /// Holds the panel last opened through OpenMenu, which CloseCurrentMenu hides. Closing does
        /// not clear it.
        /// </summary>
        private UIController CurrentMenu { get; set; }

        public bool IsLevelLoaded { get; private set; }
        #endregion
        #region Instance
        /// <summary>
        /// Assigned in Awake, and every static menu and interface function dereferences it.
        /// </summary>
        public static UI_MainMenuController Instance;
        #endregion
        #region Unity Functions
        void Awake()
        {
            Instance = this;
        }
        void Start()
        {
            PlayMenuMusic();
        }
        void OnEnable()
        {
            // Subscribed here and removed in OnDisable, so the static events stop calling this
            // controller while it is disabled or destroyed.
            LevelLoader.LevelLoaded += OnLevelLoaded;
            LevelLoader.LevelUnloaded += OnLevelUnloaded;
        }
        void OnDisable()
        {
            LevelLoader.LevelLoaded -= OnLevelLoaded;
            LevelLoader.LevelUnloaded -= OnLevelUnloaded;
        }
        #endregion

        #region Event Handling
        void OnLevelLoaded(Level level)
        {
            IsLevelLoaded = true;
        }
        void OnLevelUnloaded(Level level)
        {
            IsLevelLoaded = false;
            SpawnDependencies.UnloadInterface();
        }
        #endregion
        #region Helper Functions
        void PlayMenuMusic()
        {
            AudioController.PlayMusic(AudioClipList.GetMusicClip(MusicEnum.Menu), true, false);
        }
        #endregion
        #region Menu Functions
        public static void OpenFirstMenu()
        {
            Instance.StartCoroutine( OpenStartMenu());
        }
        /// <summary>
        /// These static functions return an unstarted iterator, so nothing happens until a caller
        /// passes it to StartCoroutine or yields it.
        /// </summary>
        public static IEnumerator OpenStartMenu()
        {
            return Instance.OpenTitleScreenMenu(SpawnDependencies.StartMenuPanel);
        }
        public static IEnumerator OpenLevelSelect()
        {
            return Instance.OpenTitleScreenMenu(SpawnDependencies.LevelSelectPanel);
        }
        public static IEnumerator OpenOptions()
        {
            return Instance.OpenTitleScreenMenu(SpawnDependencies.OptionsPanel);
        }
        public static IEnumerator OpenCredits()
        {
            return Instance.OpenTitleScreenMenu(SpawnDependencies.CreditsPanel);
        }
        /// <summary>
        /// In-game menus open without unloading the level or waiting for CurrentMenu to close
        /// first.
        /// </summary>
        public static IEnumerator OpenPause()
        {
            return Instance.OpenInGameMenu(SpawnDependencies.PauseMenuPanel);
        }
        public static IEnumerator OpenLevelFinished()
        {
            return Instance.OpenInGameMenu(SpawnDependencies.LevelFinishPanel);
        }
        internal static IEnumerator OpenHubFinished()
        {
            return Instance.OpenInGameMenu(SpawnDependencies.HubFinishPanel);
        }
        public static IEnumerator OpenTutorialMenu(UIController tutorialMenu)
        {
            return Instance.OpenInGameMenu(tutorialMenu);
        }
        public static IEnumerator OpenSurvey()
        {
            return Instance.OpenTitleScreenMenu(SpawnDependencies.SurveyPanel);
        }
        #endregion
        #region Interface Functions
        public static IEnumerator ShowHUD()
        {
            return Instance.ShowUIObjectRoutine(SpawnDependencies.LevelHUDPanel);
        }
        public static IEnumerator HideHUD()
        {
            return Instance.HideUIObjectRoutine(SpawnDependencies.LevelHUDPanel);
        }
        public static IEnumerator ShowGamePlayButtons()
        {
            return Instance.ShowUIObjectRoutine(SpawnDependencies.GameplayButtons);
        }
        public static IEnumerator HideGamePlayButtons()
        {
            return Instance.HideUIObjectRoutine(SpawnDependencies.GameplayButtons);
        }
        public static IEnumerator ShowHints()
        {
            return Instance.ShowUIObjectRoutine(SpawnDependencies.HintsPanel);
        }
        public static IEnumerator HideHints()
        {
            return Instance.HideUIObjectRoutine(SpawnDependencies.HintsPanel);
        }

        public static IEnumerator ShowTransition()
        {
            return Instance.ShowUIObjectRoutine(SpawnDependencies.TransitionPanel);
        }

        public static IEnumerator HideTransition()
        {
            return Instance.HideUIObjectRoutine(SpawnDependencies.TransitionPanel);
        }
        #endregion

        #region Coroutine Functions
        IEnumerator OpenInGameMenu(UIController menuToOpen)
        {
            //Hide stuff
            StartCoroutine(HideHints());
            // These hides run as separate coroutines and are not awaited, so the menu's show
            // animation can play while they are still hiding.
            StartCoroutine(HideGamePlayButtons());
            StartCoroutine(HideHUD());

            // Yielding the iterator runs OpenMenu as a nested step of this coroutine.
            yield return OpenMenu(menuToOpen, false, false);
        }
        IEnumerator OpenTitleScreenMenu(UIController menuToOpen)
        {
            yield return OpenMenu(menuToOpen, true, true);
        }
        IEnumerator OpenMenu(UIController menuToOpen, bool returnToTitleMenus, bool waitForCurrentMenuToClose)
        {
            // The game is paused before anything is shown, and nothing in this class unpauses it.
            GameController.Pause();

            if (returnToTitleMenus)
            {
                // Unloading first means opening a title menu from gameplay leaves no level under
                // it.
                LevelLoader.UnloadCurrentLevel();
                AudioController.PlayMusic(AudioClipList.GetMusicClip(MusicEnum.Menu), true, false);
            }

            // The previous menu is only awaited when asked. In-game menus skip this, leaving
            // CurrentMenu's canvas as it was.
            if(CurrentMenu != null && waitForCurrentMenuToClose)
            {
                yield return StartCoroutine(CloseCurrentMenu());
            }

            yield return StartCoroutine(ShowUIObjectRoutine(menuToOpen));
            // Recorded only after the show animation finishes, so a CloseCurrentMenu call during
            // the show still targets the previous menu.
            CurrentMenu = menuToOpen;
        }
        IEnumerator ShowUIObjectRoutine(UIController menu)
        {
            // An already enabled canvas returns at once, so no Show call is made and the flag is
            // left untouched.
            if (menu == null || menu.CanvasComponent.enabled) //for object already on, do nothing
                yield break;

            // The canvas is enabled before Show, so the show animation is visible from its first
            // frame.
            menu.CanvasComponent.enabled = true;

            isPlayingShowAnimation = true;
            menu.Show(ResetIsPlayingShowAnimation);

            // Show must invoke the callback, or this coroutine never finishes.
            while (isPlayingShowAnimation)
                yield return null;
        }
        IEnumerator HideUIObjectRoutine(UIController menu)
        {
            // A null menu, such as CurrentMenu before any menu has opened, or an already hidden
            // canvas, is skipped.
            if (menu == null || !menu.CanvasComponent.enabled) //then if already off, dont to the hide code
                yield break;

            isPlayingHideAnimation = true;
            menu.Hide(ResetIsPlayingHideAnimation);

            while (isPlayingHideAnimation)
                yield return null;

            // The canvas is disabled only after the hide animation reports done, so the animation
            // stays visible throughout.
            menu.CanvasComponent.enabled = false;
        }
        /// <summary>
        /// It is static so that UI_Menu.CloseRoutine can wait on it.
        /// </summary>
        public static IEnumerator CloseCurrentMenu()
        {
            yield return Instance.HideUIObjectRoutine(Instance.CurrentMenu);
        }
        #endregion
        #region Animation Trigger Events
        /// <summary>
        /// Passed to UIController.Show as the completion callback.
        /// </summary>
        void ResetIsPlayingShowAnimation()
        {
            isPlayingShowAnimation = false;
        }
        void ResetIsPlayingHideAnimation()
        {
            isPlayingHideAnimation = false;
        }
        #endregion
    }
}
