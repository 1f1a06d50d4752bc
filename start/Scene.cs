/*
 * Builds the game's scene in code and returns its root objects in the order Session wakes them.
 * Settings assets are created once and handed to audio, persistence, localization and menus, so
 * all of them share one value per setting. The hacking-interface scene returns early with only the
 * code panels and a terminal surface; any other name builds the main scene. Every UI and gameplay
 * prefab is built, marked and assigned into SpawnDependencies by reflection, taking either the
 * GameObject or a component according to the field's type.
 */
using System;
using System.Collections.Generic;
using BraneZa.Scriptables;
using Cube;
using Cube.PlayerProfile;
using Lean.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>The objects the game's scene holds, built in code; Build returns its roots in a wake order that works.</summary>
public static class Scene
{
    /// <summary>
    /// Build compares its name only with HackingInterface; Main is the default Session passes.
    /// </summary>
    public const string Main = "Scene_Main", HackingInterface = "Scene_HackingInterface";

    /// <summary>A settings asset: one instance per setting, shared by every component that names it.</summary>
    static G Value<G, T>(string name, T value) where G : ScriptableValue<T>
    {
        var g = ScriptableObject.CreateInstance<G>();
        g.name = name;
        g.Value = value;
        return g;
    }

    public static List<GameObject> Build(string name)
    {
        var roots = new List<GameObject>();
        // Objects made through Root join roots in creation order; the canvas is made detached and
        // added by hand where it belongs in that order.
        GameObject Root(string n, params Type[] comps)
        {
            var g = Ui.Go(n, null, comps);
            roots.Add(g);
            return g;
        }
        // Defaults: both volumes 1, both mutes off, language English, and no level passed (empty
        // text).
        var sfx = Value<ScriptableValueFloat, float>("SfxVolume", 1f);
        var music = Value<ScriptableValueFloat, float>("MusicVolume", 1f);
        var sfxMute = Value<ScriptableValueBool, bool>("SfxMute", false);
        var musicMute = Value<ScriptableValueBool, bool>("MusicMute", false);
        var language = Value<ScriptableValueString, string>("Language", "English");
        var highest = Value<ScriptableValueString, string>("HighestLevelPassed", "");

        var audio = Root("Audio", typeof(AudioController), typeof(AudioClipList));
        var ac = audio.GetComponent<AudioController>();
        // Eight sound-effect sources play at once.
        Ui.Set(ac, "_sfxSourceCount", 8);
        // one music source: a new track takes it over (PlayMusic never stops the one before)
        Ui.Set(ac, "_musicSourceCount", 1);
        Ui.Set(ac, "sfxValue", sfx); Ui.Set(ac, "sfxMute", sfxMute);
        Ui.Set(ac, "musicValue", music); Ui.Set(ac, "musicMute", musicMute);
        var clips = audio.GetComponent<AudioClipList>();
        // One placeholder clip per enum name, in the order Enum.GetNames returns them, so list
        // positions follow the enums' value order.
        foreach (var m in Enum.GetNames(typeof(MusicEnum))) ((List<AudioClip>)Ui.Get(clips, "_musicList")).Add(AudioClip.Create(m, 1, 1, 44100, false));
        foreach (var s in Enum.GetNames(typeof(SFXEnum))) ((List<AudioClip>)Ui.Get(clips, "_sfxList")).Add(AudioClip.Create(s, 1, 1, 44100, false));

        Root("Main Camera", typeof(Camera)).tag = "MainCamera";
        Root("EventSystem", typeof(EventSystem));
        // Built before the branch because both scenes place panels under it.
        var canvas = Ui.Rect("Canvas", null, typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
        if (name == HackingInterface)
        {
            // the code interface alone, with a terminal that loads itself into it (editing, so not in game)
            Ui.Set(Root("GameController", typeof(GameController)).GetComponent<GameController>(), "_editing", true);
            // worldPositionStays false keeps the panels' layout values relative to the canvas.
            GameplayPrefabs.TutorialsPanel().transform.SetParent(canvas.transform, false);
            GameplayPrefabs.CodeBlockInterface().transform.SetParent(canvas.transform, false);
            roots.Add(canvas);
            // The block list is marked as a prefab and not added to roots; only its surface prefab
            // list is read.
            var blocks = GameplayPrefabs.BlockList();
            EngineHost.MarkPrefab(blocks);
            var surfaces = (List<GameObject>)Ui.Get(blocks.GetComponent<BlockList>(), "_surfacePrefabs");
            // The list index is the Terminal value minus one; a clone of that surface is the last
            // root.
            roots.Add(UnityEngine.Object.Instantiate(surfaces[(int)GarviZo.SurfaceTypes.Terminal - 1]));
            return roots;
        }

        // Adds one persistence root per setting, keyed by a new string asset whose value is the
        // setting's name, so the SfxVolume asset gets a SfxVolumeKey asset holding "SfxVolume".
        void Persist<P>(ScriptableObject value)
        {
            var p = Root("Persist " + value.name, typeof(P)).GetComponent(typeof(P));
            Ui.Set(p, "value", value);
            Ui.Set(p, "playerPrefsKey", Value<ScriptableValueString, string>(value.name + "Key", value.name));
        }
        Persist<PersistScriptableValueFloat>(sfx);
        Persist<PersistScriptableValueFloat>(music);
        Persist<PersistScriptableValueBool>(sfxMute);
        Persist<PersistScriptableValueBool>(musicMute);
        Persist<PersistScriptableValueString>(language);
        Persist<PersistScriptableValueString>(highest);

        var gc = Root("GameController", typeof(GameController)).GetComponent<GameController>();
        var game = Root("Game", typeof(AnalyticsController), typeof(CommandQueue), typeof(GameTimer), typeof(ProgressControl), typeof(LocalizationManager));
        // The game timer ticks four times a second.
        Ui.Set(game.GetComponent<GameTimer>(), "_ticksPerSecond", 4f);
        Ui.Set(game.GetComponent<ProgressControl>(), "highestLevelPassed", highest);
        Ui.Set(game.GetComponent<LocalizationManager>(), "_localisation", Ui.Add<LeanLocalization>(game));
        Ui.Set(game.GetComponent<LocalizationManager>(), "_selectedLanguage", language);

        // The menu camera is a child of its own rig root, and the game controller holds it.
        gc.menuCamera = Ui.Go("MenuCamera", Root("MenuCameraRig").transform, typeof(Camera)).GetComponent<Camera>();
        Root("MenuController", typeof(UI_MainMenuController));
        // Adding the canvas here places it after the menu controller in the wake order.
        roots.Add(canvas);
        Ui.Set(gc, "mainCanvas", canvas.GetComponent<Canvas>());
        Ui.Set(gc, "_screenFade", Ui.Go("ScreenFade", canvas.transform, typeof(CanvasGroup), typeof(ScreenFade)).GetComponent<ScreenFade>());
        var fps = Ui.Panel("FPS", canvas.transform, typeof(Debug_FPSDisplay)).GetComponent<Debug_FPSDisplay>();
        Ui.Set(fps, "_fps_text", Ui.Text(fps.transform, "Fps", ""));
        Ui.Set(fps, "_ms_text", Ui.Text(fps.transform, "Ms", ""));
        Ui.Set(fps, "_fps_buffer_size", 10);

        // every prefab: built while loading, marked as an asset, set into SpawnDependencies
        var sd = Ui.Add<SpawnDependencies>(canvas);
        // Finds the private field by name to learn its type: a GameObject field gets the root, any
        // other type gets that component from the root.
        void Prefab(string field, GameObject root)
        {
            EngineHost.MarkPrefab(root);
            var t = typeof(SpawnDependencies).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType;
            Ui.Set(sd, field, t == typeof(GameObject) ? root : root.GetComponent(t));
        }
        var player = GameplayPrefabs.Player();
        // The player prefab is stored inactive.
        player.SetActive(false);
        Prefab("_playerPrefab", player);
        Prefab("_blockListPrefab", GameplayPrefabs.BlockList());
        Prefab("_codeBlockInterfacePanelPrefab", GameplayPrefabs.CodeBlockInterface());
        Prefab("_collectablesWarningPanelPrefab", GameplayPrefabs.CollectablesWarningPanel());
        Prefab("_tutorialsPanelPrefab", GameplayPrefabs.TutorialsPanel());
        Prefab("_startMenuPanelPrefab", MenuPrefabs.StartMenu(language));
        Prefab("_levelSelectPanelPrefab", MenuPrefabs.LevelSelect());
        Prefab("_optionsPanelPrefab", MenuPrefabs.Options(sfx, sfxMute, music, musicMute));
        Prefab("_creditsPanelPrefab", MenuPrefabs.Credits());
        Prefab("_surveyPanelPrefab", MenuPrefabs.Survey());
        Prefab("_loadingPanelPrefab", MenuPrefabs.Loading());
        Prefab("_levelHUDPanelPrefab", MenuPrefabs.Hud());
        // The flag comes from the player prefab's CubeMovement, so the buttons prefab and the
        // player share one BoolVariable.
        Prefab("_gameplayButtonsPrefab", MenuPrefabs.GameplayButtons((BoolVariable)Ui.Get(player.GetComponent<CubeMovement>(), "IsZooming")));
        Prefab("_transitionPanelPrefab", MenuPrefabs.Transition());
        Prefab("_levelFinishPanelPrefab", MenuPrefabs.LevelFinished());
        // Four hubs, so the hub-finished panel gets four end texts.
        Prefab("_hubFinishPanelPrefab", MenuPrefabs.HubFinished(4));
        Prefab("_pauseMenuPanelPrefab", MenuPrefabs.Pause());

        // InControl is the last root, with its own camera as a child.
        var inControl = Root("InControl", typeof(InControlSingletonManager)).GetComponent<InControlSingletonManager>();
        Ui.Set(inControl, "_inControlCamera", Ui.Go("InControlCamera", inControl.transform, typeof(Camera)).GetComponent<Camera>());
        return roots;
    }
}
