/*
 * Builds each menu and in-level UI panel as a detached root in code, filling the serialized fields
 * and listeners a scene would otherwise hold. Shared helpers make localized texts and buttons
 * (phrase, click sound, optional listener or extra components), give a panel its own camera view,
 * and hook actions to a panel's UIController shown and hidden events. Each public method combines
 * these into one panel and returns its root for Scene to mark as a prefab. The level-finished and
 * hub-finished panels share one generic builder and differ only in what a callback adds.
 * ToggleWithScriptableValue links a mute toggle and its bool asset in both directions.
 */
using System;
using System.Collections.Generic;
using BraneZa.Scriptables;
using Cube;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>The UI panels SpawnDependencies spawns (all but the gameplay ones), as prefab roots.</summary>
public static class MenuPrefabs
{
    /// <summary>Wires the panel's UIController shown and hidden events, as a scene would.</summary>
    static void Wire(GameObject panel, UnityAction[] shown, params UnityAction[] hidden)
    {
        // Every caller passes a root made by Ui.Panel and reads its UIController here, so the
        // panel must already hold one.
        var c = panel.GetComponent<UIController>();
        // Actions are added in array order, so a shown array such as { Reset, OpenMenu } registers
        // the reset before the open.
        foreach (var a in shown) Ui.On(c, "_onShown", a);
        // hidden is params, so panels with nothing to run on hide (the finished panels) pass none
        // and this loop adds nothing.
        foreach (var a in hidden) Ui.On(c, "_onHidden", a);
    }

    // Listeners in prefabs are method groups on their components (closures would not follow Instantiate); these
    // extensions stand in for the calls with an argument a scene's UnityEvents hold.
    static void English(this UI_SetLanguage s) => s.SetLanguage("English");
    static void Maori(this UI_SetLanguage s) => s.SetLanguage("Maori");

    /// <summary>A text that follows the current language through its phrase.</summary>
    static TextMeshProUGUI Text(Transform parent, string name, string phrase)
    {
        // The literal starts empty; the LeanLocalizedTextMeshPro added next fills it from the
        // phrase, so the shown string follows the selected language.
        var t = Ui.Text(parent, name, "");
        Ui.Set(Ui.Add<LeanLocalizedTextMeshPro>(t.gameObject), "phraseName", phrase);
        return t;
    }

    /// <summary>The sound a menu button plays as it is released; a clip is an asset, shared.</summary>
    static readonly AudioClip Click = AudioClip.Create("ButtonClick", 1, 1, 44100, false);

    /// <summary>A button with a localized label and click sound, calling onClick (if any) and holding comps.</summary>
    static Button Button(Transform parent, string name, string phrase, UnityAction onClick, params Type[] comps)
    {
        // The label starts empty and comps become components of the button itself, which is how
        // Helper attaches its ButtonHelper subclass.
        var b = Ui.Button(parent, name, "", comps);
        // The sound comes from its own pointer-up component, not from onClick, so buttons with no
        // listener still play it.
        Ui.Add<UI_PlaySFXOnPointerUp>(b.gameObject).SFXToPlay = Click;
        Ui.Set(Ui.Add<LeanLocalizedTextMeshPro>(b.GetComponentInChildren<TextMeshProUGUI>().gameObject), "phraseName", phrase);
        // With a null onClick the button acts only through its extra components, or through a
        // listener the caller adds afterwards, as the Rate and Website buttons do.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>A button whose ButtonHelper subclass T acts on press.</summary>
    static Button Helper<T>(Transform parent, string name, string phrase) where T : ButtonHelper => Button(parent, name, phrase, null, typeof(T));

    /// <summary>The menu camera's view for this menu.</summary>
    static void View(GameObject panel, UI_CameraChangeMenu menu, Vector3 cameraAt)
    {
        // The view is a child of the panel, so cameraAt is local to the panel and moves with it
        // when the panel is instantiated.
        var view = Ui.Go("CameraView", panel.transform).transform;
        view.localPosition = cameraAt;
        // The menu's camera moves to this transform over half a second; each menu gets a different
        // offset (zero, 0,0,10, 10,0,0, -10,0,0, 0,10,0), so no two views coincide.
        Ui.Set(menu, "_cameraSetTransform", view);
        Ui.Set(menu, "_cameraTransitionSeconds", 0.5f);
    }

    public static GameObject StartMenu(ScriptableValueString language)
    {
        // The root carries the language setter, the language button effects and the camera menu
        // together.
        var p = Ui.Panel("StartMenu", null, typeof(UI_SetLanguage), typeof(UI_LanguageButtonEffects), typeof(UI_CameraChangeMenu));
        var t = p.transform;
        var menu = p.GetComponent<UI_CameraChangeMenu>();
        View(p, menu, Vector3.zero);
        // Opening and closing follow the panel's UIController; the other camera menus below are
        // wired the same way.
        Wire(p, new UnityAction[] { menu.OpenMenu }, menu.CloseMenu);
        // Each navigation button holds only its ButtonHelper subclass, which acts on press.
        Helper<UI_LevelSelectOpenButton>(t, "Play", "Menu_Play");
        Helper<UI_OptionsMenuOpenButton>(t, "Options", "Menu_Options");
        Helper<UI_CreditsMenuOpenButton>(t, "Credits", "Menu_Credits");
        var set = p.GetComponent<UI_SetLanguage>();
        // The setter and the button effects receive the same language asset, so both work on one
        // shared value.
        Ui.Set(set, "selectedLanguage", language);
        var fx = p.GetComponent<UI_LanguageButtonEffects>();
        // The effects component also receives both language buttons; each button's listener calls
        // the setter through the English or Maori extension.
        Ui.Set(fx, "EnglishLanguageButton", Button(t, "English", "Menu_English", set.English));
        Ui.Set(fx, "MaoriLanguageButton", Button(t, "Maori", "Menu_Maori", set.Maori));
        Ui.Set(fx, "currentLanguage", language);
        // StoreLinker exists only once Button has added it, so its method is registered
        // afterwards.
        var rate = Button(t, "Rate", "Menu_Rate", null, typeof(StoreLinker));
        rate.onClick.AddListener(rate.GetComponent<StoreLinker>().OpenStoreLink);
        var site = Button(t, "Website", "Menu_Website", null, typeof(OpenURL));
        site.GetComponent<OpenURL>().URL = "https://example.org/";
        site.onClick.AddListener(site.GetComponent<OpenURL>().OpenLink);
        // The version component sits on the panel root and is handed the Version text to write
        // into.
        Ui.Set(Ui.Add<UI_DisplayVersionNumber>(p), "text", Ui.Text(t, "Version", ""));
        return p;
    }

    /// <summary>A hub panel with its three level button styles (locked until unlocked).</summary>
    static UI_Panel_Hub Hub(string name, Transform parent)
    {
        // With a null parent the hub is a detached root usable as a template; with a parent it is
        // a live child.
        var hub = Ui.Add<UI_Panel_Hub>(Ui.Rect(name, parent));
        hub.hubNumberText = Ui.Text(hub.transform, "HubNumber", "");
        // Given an empty phrase name at build time.
        hub.hubLabelText = Text(hub.transform, "HubLabel", "");
        hub.buttonArea = Ui.Go("Buttons", hub.transform).transform;
        GameObject LevelButton(string n)
        {
            // Each level button style is its own detached root, marked as a prefab like the other
            // templates.
            var b = Ui.Button(null, n, "", typeof(UI_LevelSelectMenuButton));
            // Every style starts non-interactable, matching the locked state until a level is
            // unlocked.
            b.interactable = false;
            EngineHost.MarkPrefab(b.gameObject);
            return b.gameObject;
        }
        // Top, middle and bottom styles are built identically here; they differ only in name.
        hub.levelButtonTopPrefab = LevelButton("LevelButtonTop");
        hub.levelButtonMiddlePrefab = LevelButton("LevelButtonMiddle");
        hub.levelButtonBottomPrefab = LevelButton("LevelButtonBottom");
        return hub;
    }

    public static GameObject LevelSelect()
    {
        // LevelUnlocking sits on the same root as the menu.
        var p = Ui.Panel("LevelSelect", null, typeof(LevelUnlocking), typeof(UI_LevelSelectMenu));
        var menu = p.GetComponent<UI_LevelSelectMenu>();
        Text(p.transform, "Title", "Menu_LevelSelect");
        var content = Ui.Go("Hubs", p.transform);
        // Hub instances are placed under the Hubs object.
        Ui.Set(menu, "_levelButtonParentObj", content);
        // The hub template is built detached and marked as a prefab, while the user-levels hub is
        // built straight under Hubs as a live child.
        var hubPrefab = Hub("Hub", null).gameObject;
        EngineHost.MarkPrefab(hubPrefab);
        Ui.Set(menu, "_panelHubPrefab", hubPrefab);
        Ui.Set(menu, "userLevelsHubPanel", Hub("UserLevels", content.transform));
        View(p, menu, new Vector3(0, 0, 10));
        Wire(p, new UnityAction[] { menu.OpenMenu }, menu.CloseMenu);
        Helper<UI_StartMenuOpenButton>(p.transform, "Back", "Menu_Back");
        return p;
    }

    public static GameObject Options(ScriptableValueFloat sfx, ScriptableValueBool sfxMute, ScriptableValueFloat music, ScriptableValueBool musicMute)
    {
        var p = Ui.Panel("Options", null, typeof(UI_OptionsMenu));
        var menu = p.GetComponent<UI_OptionsMenu>();
        Text(p.transform, "Title", "Menu_Options");
        // Builds one row for a volume and its mute, bound to the shared assets passed in, so any
        // other component holding those assets sees the same values.
        void Volume(string name, string phrase, ScriptableValueFloat value, ScriptableValueBool mute)
        {
            var row = Ui.Go(name, p.transform);
            Text(row.transform, "Label", phrase);
            var s = Ui.Slider(row.transform, name + "Volume");
            // The slider is bound to its float asset through the value and slider fields.
            var sv = Ui.Add<SliderWithScriptableValue>(s.gameObject);
            Ui.Set(sv, "value", value);
            Ui.Set(sv, "slider", s);
            // the slider's value-changed event sets the value (setting the slider from the value again changes nothing, so it stops there)
            UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(s.onValueChanged, sv.UpdateValue);
            // The min and max buttons move the slider through this setter; the slider's persistent
            // listener then writes the asset.
            var setter = Ui.Add<UI_SliderValueSetter>(s.gameObject);
            setter.SliderUI = s;
            Ui.Button(row.transform, name + "Min", "-").onClick.AddListener(setter.ChangeSliderToMinValue);
            Ui.Button(row.transform, name + "Max", "+").onClick.AddListener(setter.ChangeSliderToMaxValue);
            // The toggle's own label is empty; its text child gets the Menu_Mute phrase instead.
            var m = Ui.Toggle(row.transform, name + "Mute", "");
            Ui.Set(Ui.Add<LeanLocalizedTextMeshPro>(m.GetComponentInChildren<TextMeshProUGUI>().gameObject), "phraseName", "Menu_Mute");
            var mt = Ui.Add<ToggleWithScriptableValue>(m.gameObject);
            mt.value = mute;
            mt.toggle = m;
            // The toggle writes the bool asset on change, and ToggleWithScriptableValue.OnEnable
            // does the reverse each time the panel is enabled.
            m.onValueChanged.AddListener(mt.UpdateValue);
        }
        // Sound and Music rows give objects such as SoundVolume, SoundMin, SoundMax and SoundMute.
        Volume("Sound", "Menu_Sound", sfx, sfxMute);
        Volume("Music", "Menu_Music", music, musicMute);
        View(p, menu, new Vector3(10, 0, 0));
        Wire(p, new UnityAction[] { menu.OpenMenu }, menu.CloseMenu);
        Helper<UI_StartMenuOpenButton>(p.transform, "Back", "Menu_Back");
        return p;
    }

    public static GameObject Credits()
    {
        var p = Ui.Panel("Credits", null, typeof(UI_CameraChangeMenu));
        var menu = p.GetComponent<UI_CameraChangeMenu>();
        Text(p.transform, "Title", "Menu_Credits");
        View(p, menu, new Vector3(-10, 0, 0));
        Wire(p, new UnityAction[] { menu.OpenMenu }, menu.CloseMenu);
        Helper<UI_StartMenuOpenButton>(p.transform, "Back", "Menu_Back");
        return p;
    }

    public static GameObject Survey()
    {
        var p = Ui.Panel("Survey", null, typeof(UI_SurveyHandler));
        var s = p.GetComponent<UI_SurveyHandler>();
        Text(p.transform, "Title", "Survey_Title");
        // Makes one question: a toggle group whose Animator gets a half-second Buzz state, that
        // animator appended to the handler list named by field, and one toggle per answer calling
        // its own handler method.
        ToggleGroup Group(string name, string field, params (string name, UnityAction<bool> on)[] answers)
        {
            var g = Ui.Go(name, p.transform, typeof(ToggleGroup), typeof(Animator));
            g.GetComponent<Animator>().DefineState("Buzz", 0.5f);
            // Phrases are "Survey_" plus the group name and "Survey_" plus the answer name, so
            // Gender and IsMaori both use Survey_Decline for their Decline answer.
            Text(g.transform, "Question", "Survey_" + name);
            ((List<Animator>)Ui.Get(s, field)).Add(g.GetComponent<Animator>());
            var group = g.GetComponent<ToggleGroup>();
            foreach (var a in answers)
            {
                // Passing the group makes the answers of one question a single exclusive set.
                var t = Ui.Toggle(g.transform, name + a.name, "", group);
                Ui.Set(Ui.Add<LeanLocalizedTextMeshPro>(t.GetComponentInChildren<TextMeshProUGUI>().gameObject), "phraseName", "Survey_" + a.name);
                t.onValueChanged.AddListener(a.on);
            }
            return group;
        }
        // Three questions with three, four and three answers; each group is also stored on the
        // handler.
        s.ageToggleGroup = Group("Age", "_ageAnimatiors", ("ZeroToThirteen", s.OnAgeToggleChangeButtonOne),
            ("FourteenToNineteen", s.OnAgeToggleChangeButtonTwo), ("TwentyPlus", s.OnAgeToggleChangeButtonThree));
        s.genderToggleGroup = Group("Gender", "_genderAnimatiors", ("Male", s.OnGenderToggleChangeButtonOne),
            ("Female", s.OnGenderToggleChangeButtonTwo), ("Other", s.OnGenderToggleChangeButtonThree), ("Decline", s.OnGenderToggleChangeButtonFour));
        s.isMaoriToggleGroup = Group("IsMaori", "_isMaoriAnimatiors", ("Yes", s.OnIsMaoriToggleChangeButtonOne),
            ("No", s.OnIsMaoriToggleChangeButtonTwo), ("Decline", s.OnIsMaoriToggleChangeButtonThree));
        // Submit and Skip call the handler directly.
        Button(p.transform, "Submit", "Survey_Submit", s.Submit);
        Button(p.transform, "Skip", "Survey_Skip", s.Skip);
        return p;
    }

    public static GameObject Loading() => Ui.Rect("Loading", null);

    public static GameObject Hud()
    {
        // The CanvasGroup sits on the HUD root alongside UI_LevelHUD.
        var p = Ui.Panel("HUD", null, typeof(CanvasGroup), typeof(UI_LevelHUD));
        var hud = p.GetComponent<UI_LevelHUD>();
        hud.levelNameText = Ui.Text(p.transform, "LevelName", "");
        var remaining = Ui.Go("CodeBlocksRemaining", p.transform);
        Ui.Set(hud, "remainingCodeBlocksPanel", remaining);
        Text(remaining.transform, "Label", "Hud_Remaining");
        // The blocks icon carries an Animator driven through AnimationHelper, with the count text
        // as its child.
        var icon = Ui.Go("BlocksRemaining", remaining.transform, typeof(Image), typeof(Animator), typeof(AnimationHelper));
        hud.blocksRemainingAnimationHelper = icon.GetComponent<AnimationHelper>();
        hud.blocksRemainingText = Ui.Text(icon.transform, "Count", "");
        return p;
    }

    /// <summary>
    /// isZooming is the BoolVariable read from the player prefab in Scene.Build, so this button and
    /// the player share one flag.
    /// </summary>
    public static GameObject GameplayButtons(BoolVariable isZooming)
    {
        var p = Ui.Panel("GameplayButtons", null);
        var zoom = Ui.Button(p.transform, "Zoom", "Zoom", typeof(UI_InControlCanvasZoomActionHandler)).GetComponent<UI_InControlCanvasZoomActionHandler>();
        // The zoom handler is tied to InControl's Action3 button target.
        zoom.buttonTarget = InControl.TouchControl.ButtonTarget.Action3;
        zoom.IsZooming = isZooming;
        // The label "Zoom" is a literal, not a localized phrase.
        zoom.GetComponent<Button>().onClick.AddListener(zoom.ZoomButtonClicked);
        return p;
    }

    public static GameObject Transition() => Ui.Panel("Transition", null);

    /// <summary>Level (or, with T = UI_HubFinishedPanel, hub) finished: progress icons, and buttons shown after a delay.</summary>
    static GameObject Finished<T>(string name, string phrase, Action<T, Transform> more) where T : UI_LevelFinishedPanel
    {
        // T is the panel type; the callback adds its content before the shared Restart and
        // LevelSelect buttons, so its buttons come first in Buttons.
        var p = Ui.Panel(name, null, typeof(T));
        var panel = p.GetComponent<T>();
        Text(p.transform, "Title", phrase);
        var progress = Ui.Add<PanelProgress>(Ui.Go("Progress", p.transform));
        Ui.Set(progress, "panel", panel);
        // Nine progress icons, Icon1 to Icon9, each with an Animator, appended to progressIconList
        // in order.
        for (int i = 1; i <= 9; i++)
        {
            var icon = Ui.Go("Icon" + i, progress.transform, typeof(Image), typeof(Animator));
            ((List<PanelProgress.ProgressIcon>)Ui.Get(progress, "progressIconList")).Add(Ui.Set(Ui.Set(new PanelProgress.ProgressIcon(), "obj", icon), "animator", icon.GetComponent<Animator>()));
        }
        // The buttons get their own sub-panel whose canvas starts disabled; the panel receives
        // that UIController and a one-second buttonDelay.
        var buttons = Ui.Panel("Buttons", p.transform);
        buttons.GetComponent<Canvas>().enabled = false;
        Ui.Set(panel, "progressPanel", progress);
        Ui.Set(panel, "buttonsUIController", buttons.GetComponent<UIController>());
        Ui.Set(panel, "buttonDelay", 1f);
        more(panel, buttons.transform);
        Button(buttons.transform, "Restart", "Menu_Restart", panel.RestartLevel);
        Button(buttons.transform, "LevelSelect", "Menu_LevelSelect", panel.OpenLevelSelect);
        // Only shown actions: panel Reset, OpenMenu, then progress Reset and ShowProgress,
        // registered in that order.
        Wire(p, new UnityAction[] { panel.Reset, panel.OpenMenu, progress.Reset, progress.ShowProgress });
        return p;
    }

    public static GameObject LevelFinished() => Finished<UI_LevelFinishedPanel>("LevelFinished", "Menu_LevelComplete",
        (panel, buttons) => Button(buttons, "Next", "Menu_Next", panel.GoToNextLevel));

    /// <summary>
    /// hubs sets how many end texts exist; with 4 they are Hub1 to Hub4 with phrases HubEnd_1 to
    /// HubEnd_4, collected into endHubTextObjList.
    /// </summary>
    public static GameObject HubFinished(int hubs) => Finished<UI_HubFinishedPanel>("HubFinished", "Menu_HubComplete", (panel, buttons) =>
    {
        var endText = Ui.Go("HubEnd", panel.transform);
        Ui.Set(panel, "endHubTextObj", endText);
        for (int h = 1; h <= hubs; h++) ((List<GameObject>)Ui.Get(panel, "endHubTextObjList")).Add(Text(endText.transform, "Hub" + h, "HubEnd_" + h).gameObject);
        // NextHub calls GoToNextLevel, as the level panel's Next does.
        Ui.Set(panel, "nextHubButton", Button(buttons, "NextHub", "Menu_NextHub", panel.GoToNextLevel));
        var rate = Button(buttons, "Rate", "Menu_Rate", null, typeof(StoreLinker));
        rate.onClick.AddListener(rate.GetComponent<StoreLinker>().OpenStoreLink);
        Ui.Set(panel, "rateButton", rate);
    });

    public static GameObject Pause()
    {
        var p = Ui.Panel("Pause", null, typeof(UI_PauseMenu));
        var menu = p.GetComponent<UI_PauseMenu>();
        Text(p.transform, "Title", "Menu_Paused");
        Ui.Set(menu, "_continueButton", Button(p.transform, "Continue", "Menu_Continue", menu.ContinuePressed));
        Ui.Set(menu, "_restartButton", Button(p.transform, "Restart", "Menu_Restart", menu.RestartPressed));
        Ui.Set(menu, "_levelSelectButton", Button(p.transform, "LevelSelect", "Menu_LevelSelect", menu.LevelSelectPressed));
        View(p, menu, new Vector3(0, 10, 0));
        // On show, Reset is registered before OpenMenu.
        Wire(p, new UnityAction[] { menu.Reset, menu.OpenMenu }, menu.CloseMenu);
        return p;
    }
}

/// <summary>Stands in for a mute toggle's inspector wiring: the toggle sets its asset, and shows the asset's (saved) value when enabled.</summary>
public class ToggleWithScriptableValue : MonoBehaviour
{
    public ScriptableValueBool value;
    public Toggle toggle;

    /// <summary>
    /// Assigning the asset to isOn uses its conversion to bool; if this changes the toggle, its
    /// listener writes that same value back to the asset.
    /// </summary>
    void OnEnable() => toggle.isOn = value;

    public void UpdateValue(bool on) => value.Value = on;
}
