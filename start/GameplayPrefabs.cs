/*
 * Builds, in code, the gameplay objects the game spawns: the player cube with its camera rig, the
 * block list with a prefab per block and surface type, the code block interface with its library,
 * program and function editor, the collectables warning, and the tutorials. Each public builder
 * returns a new root and wires its components by field-name strings through Set and Ui.Set, which
 * the compiler cannot check against the real fields. Objects that components instantiate later go
 * through Prefab first. The code interface and the tutorials read one shared Executing asset, and
 * both builders reset it to false.
 */
using System;
using System.Collections.Generic;
using BraneZa.Scriptables;
using CodeBlocks;
using Cube;
using GarviZo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>The gameplay prefabs SpawnDependencies spawns (player, block list, code interface, warning, tutorials), as prefab roots.</summary>
public static class GameplayPrefabs
{
    /// <summary>The asset the code interface's runner sets and the tutorials' hints read; an asset outlives scenes, as in Unity.</summary>
    static readonly ScriptableValueBool Executing = Asset<ScriptableValueBool>("IsTerminalExecuting");

    /// <summary>
    /// Each call makes a separate in-memory instance, even for a repeated name, so objects share
    /// state only by holding the same returned reference.
    /// </summary>
    static T Asset<T>(string name) where T : ScriptableObject
    {
        // The name is set on the instance only after it has been created.
        var a = ScriptableObject.CreateInstance<T>();
        a.name = name;
        return a;
    }

    /// <summary>
    /// Gives each block, surface and symbol entry a Sprite of its own name, made from a null
    /// texture with default rect and pivot.
    /// </summary>
    static Sprite Art(string name)
    {
        var s = Sprite.Create(null, default, default);
        s.name = name;
        return s;
    }

    /// <summary>A prefab a field names: an asset of its own.</summary>
    static GameObject Prefab(GameObject root)
    {
        // Returns the same root it was given, so a builder call can be wrapped inline wherever a
        // field or list takes the prefab.
        EngineHost.MarkPrefab(root);
        return root;
    }

    /// <summary>
    /// Applies the name/value pairs one at a time, in the order they are written.
    /// </summary>
    static void Set(object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields) Ui.Set(target, field, value);
    }

    static void States(GameObject go, float length, params string[] names)
    {
        // Reuses an Animator already on the object and adds one only when none is there, so one
        // object can get states from more than one call.
        var animator = go.GetComponent<Animator>() ?? Ui.Add<Animator>(go);
        // Every state named in one call gets the same length.
        foreach (var n in names) animator.DefineState(n, length);
    }

    /// <summary>The rolling cube's transforms: it rolls itself, and moves relative to its camera view.</summary>
    static void SetUpRolling(CubeMovement m, Transform rig, Transform view, BoolVariable zooming)
    {
        // The mesh sits on an "Inner" child, so CubeMovement's innerObject and the cube's own
        // transform are two different objects.
        m.innerObject = Ui.Go("Inner", m.transform, typeof(MeshRenderer)).transform;
        // A roll takes 0.25 per space. For the player the view is the YRotation child; for a
        // movable cube it is its Heading child.
        Set(m, ("_moveTimePerSpace", 0.25f), ("_cubeTransform", m.transform), ("_cameraContainerTransform", rig),
            ("_cameraTransfrom", view), ("IsZooming", zooming));
    }

    /// <summary>
    /// Hierarchy: Player, then CameraContainer, then YRotation, then Camera. The tags set here are
    /// plain strings that other code can search for.
    /// </summary>
    public static GameObject Player()
    {
        // Every player component is added in this one call, so the GetComponent calls below always
        // find them.
        var p = Ui.Go("Player", null, typeof(Animator), typeof(AnimationHelper), typeof(InputControls), typeof(CubeMovement),
            typeof(PlayerCube), typeof(HandlePlayerAnimationEvents));
        p.tag = "Player";
        // the event reaches PlayerCube directly, so the relay's UnityEvent stays unwired (a second call would throw)
        p.GetComponent<Animator>().DefineState("EnterLevel", 1f, "EnterLevelAnimationFinished");
        // Exiting a level gets a longer state, 1.25, than the 1 second of the entry state.
        States(p, 1.25f, "ExitLevel");
        var rig = Ui.Go("CameraContainer", p.transform, typeof(CameraFollowTransform), typeof(CameraInputControls), typeof(CameraTransparencies));
        rig.tag = "CamContainer";
        var yaw = Ui.Go("YRotation", rig.transform);
        var cam = Ui.Go("Camera", yaw.transform, typeof(Camera));
        cam.tag = "MainCamera";
        // Placed 5 up and 6 behind the yaw pivot and tilted down 35 degrees, so the camera looks
        // down at the cube from above and behind.
        cam.transform.localPosition = new Vector3(0, 5, -6);
        cam.transform.localRotation = Quaternion.Euler(35, 0, 0);
        // One asset is passed to both CubeMovement and CameraFollowTransform, so both read the
        // same zooming flag.
        var zooming = Asset<BoolVariable>("IsZooming");
        SetUpRolling(p.GetComponent<CubeMovement>(), rig.transform, yaw.transform, zooming);
        var follow = rig.GetComponent<CameraFollowTransform>();
        // Both keys are at value 1, so the curve gives 1 everywhere from time 0 to time 1.
        follow.zoomCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        Set(follow, ("_maxMoveSpeed", 10f), ("_camContainerTransform", rig.transform), ("_yRotationTransform", yaw.transform),
            ("_camTransform", cam.transform), ("IsZooming", zooming), ("isZoomed", Asset<BoolVariable>("isZoomed")));
        // The LayerMask of -1 has every bit set, so it covers every layer.
        Set(rig.GetComponent<CameraTransparencies>(), ("cameraTransform", cam.transform), ("cameraFollow", follow),
            ("_transparencyMaterial", new Material(Shader.Find("Transparent")) { name = "Transparent" }), ("_layerMask", (LayerMask)(-1)));
        // The player is returned inactive; whoever spawns it must activate it.
        p.SetActive(false);
        return p;
    }

    // ---- block list ----

    public static GameObject BlockList()
    {
        var root = Ui.Go("BlockList", null, typeof(BlockList));
        var list = root.GetComponent<BlockList>();
        // The loop walks the enum values from CubePlatform to BlueRobotPlatform, so every type
        // between them must have a defined value. The three lists stay parallel: index i of the
        // names, prefabs and images all describe the same type.
        for (var t = BlockTypes.CubePlatform; t <= BlockTypes.BlueRobotPlatform; t++)
        {
            list.BlockNames.Add(t.ToString());
            list.BlockPrefabs.Add(Prefab(BlockPrefab(t)));
            list.BlockImages.Add(Art(t.ToString()));
        }
        // This loop fills the surface lists the same way, by value from Spawn to
        // CollectableFunction, keeping the same index in all three lists.
        for (var s = SurfaceTypes.Spawn; s <= SurfaceTypes.CollectableFunction; s++)
        {
            list.SurfaceNames.Add(s.ToString());
            list.SurfacePrefabs.Add(Prefab(SurfacePrefab(s)));
            list.surfaceImages.Add(Art(s.ToString()));
        }
        return root;
    }

    static GameObject BlockPrefab(BlockTypes t)
    {
        // Every block gets a MeshRenderer; a type that no case below names gets nothing more.
        var b = Ui.Go(t.ToString(), null, typeof(MeshRenderer));
        switch (t)
        {
            case BlockTypes.CubePlatform:
                Ui.Add<BoxCollider>(b);
                break;
            case BlockTypes.Bomb:
                // A trigger collider reports overlaps but does not physically block anything that
                // enters the bomb's cell.
                Ui.Add<BoxCollider>(b).isTrigger = true;
                Ui.Add<Bomb>(b);
                Ui.Add<BombMovement>(b);
                break;
            case BlockTypes.MovableCube:
                // The cube and its camera container both carry the "MovableCube" tag.
                b.tag = "MovableCube";
                // off until the robot pushes it (Robot.PushMovableCube enables the movement); never driven by the keys
                Ui.Add<InputControls>(b).enabled = false;
                var m = Ui.Add<CubeMovement>(b);
                m.enabled = false;
                // The movable cube needs its own container and Heading because SetUpRolling must
                // have transforms to roll relative to. Its IsZooming asset is a new one, separate
                // from the player's.
                var rig = Ui.Go("CameraContainer", b.transform, typeof(CameraFollowTransform));
                rig.tag = "MovableCube";
                SetUpRolling(m, rig.transform, Ui.Go("Heading", rig.transform).transform, Asset<BoolVariable>("IsZooming"));
                break;
            case BlockTypes.RobotPlatform:
            case BlockTypes.RedRobotPlatform:
            case BlockTypes.GreenRobotPlatform:
            case BlockTypes.BlueRobotPlatform:
                // All four robot platform types share the same 0.25 Spawn and UnSpawn states.
                States(b, 0.25f, "Spawn", "UnSpawn");
                Ui.Add<AnimationHelper>(b);
                Ui.Add<RobotPlatform>(b);
                // Each colour comes from the type: red, green or blue for the coloured platforms,
                // and white for the plain RobotPlatform.
                b.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"))
                {
                    name = t.ToString(),
                    color = t == BlockTypes.RedRobotPlatform ? Color.red : t == BlockTypes.GreenRobotPlatform ? Color.green
                        : t == BlockTypes.BlueRobotPlatform ? Color.blue : Color.white,
                };
                break;
        }
        return b;
    }

    static GameObject SurfacePrefab(SurfaceTypes t)
    {
        // Every surface gets an AnimationHelper, 0.25 Open and Close states and a "Mesh" child
        // before the switch adds anything specific.
        var s = Ui.Go(t.ToString(), null, typeof(AnimationHelper));
        States(s, 0.25f, "Open", "Close");
        Ui.Go("Mesh", s.transform, typeof(MeshRenderer));
        // Adds a child to the surface and sets whether it starts active.
        GameObject Child(string name, bool active)
        {
            var c = Ui.Go(name, s.transform);
            c.SetActive(active);
            return c;
        }
        switch (t)
        {
            case SurfaceTypes.Button:
                Ui.Add<ButtonSurface>(s).buttonMesh = Ui.Go("ButtonMesh", s.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
                break;
            case SurfaceTypes.Terminal:
                // Each Terminal surface built here gets its own robot prefab from a fresh
                // RobotPrefab call.
                Ui.Set(Ui.Add<Terminal>(s), "robotPrefab", RobotPrefab());
                break;
            case SurfaceTypes.CubeExit:
                Ui.Set(Ui.Add<CubeExit>(s), "particleObj", Child("Particles", false));
                break;
            default:
                // A surface type ordered before CollectableMoveForward that no case names keeps
                // only the common parts added above.
                if (t < SurfaceTypes.CollectableMoveForward) break;
                Ui.Add<BoxCollider>(s);
                var c = Ui.Add<Collectable>(s);
                // The type comes from the offset from CollectableMoveForward: that surface gives
                // value 0, the next one gives 1, and so on. SurfaceTypes and CollectibleTypes must
                // therefore list the collectables in the same order.
                c.CollectibleType = (CollectibleTypes)(t - SurfaceTypes.CollectableMoveForward);
                // The hologram starts visible and the particles start hidden.
                c.hologram = Child("Hologram", true);
                c.particleObj = Child("Particles", false);
                break;
        }
        return s;
    }

    /// <summary>The terminal's robot: child 0 is what the camera follows, the probe looks one move ahead.</summary>
    static GameObject RobotPrefab()
    {
        // The seven states share the length of one 0.25 step.
        var r = Ui.Go("Robot", null, typeof(Animator), typeof(Robot));
        r.tag = "Bot";
        States(r, 0.25f, "Spawn", "UnSpawn", "Move_Up", "Move_Down", "Move_Forward", "Turn_Left", "Turn_Right");
        // CameraTarget must be the first child added; moving any Ui.Go call below above it would
        // change which transform is child 0.
        Ui.Go("CameraTarget", r.transform);
        var robot = r.GetComponent<Robot>();
        robot.animator = r.GetComponent<Animator>();
        // nextMove is the RobotMovement on the Probe child, not on the robot itself.
        robot.nextMove = Ui.Add<RobotMovement>(Ui.Go("Probe", r.transform));
        var laser = Ui.Go("Laser", r.transform, typeof(LineRenderer), typeof(Laser));
        // The laser's line starts hidden.
        laser.GetComponent<LineRenderer>().enabled = false;
        robot.laser = laser.GetComponent<Laser>();
        Ui.Go("Body", r.transform, typeof(MeshRenderer));
        return Prefab(r);
    }

    // ---- code interface ----

    static GameObject DividerPrefab()
    {
        // The divider is 100 by 10; its placeholder image starts hidden.
        var d = Ui.Rect("Divider", null, typeof(Divider));
        ((RectTransform)d.transform).sizeDelta = new Vector2(100, 10);
        var divider = d.GetComponent<Divider>();
        divider.indentTransform = (RectTransform)Ui.Rect("Indent", d.transform, typeof(Image)).transform;
        divider.placeholderObject = Ui.Rect("Placeholder", d.transform, typeof(Image));
        divider.placeholderObject.SetActive(false);
        return Prefab(d);
    }

    /// <summary>A code block panel: its block image (shifted for indents) holds the label, symbol and stock count.</summary>
    static CodeBlockPanel CodePanel(string name, params Type[] comps)
    {
        var go = Ui.Rect(name, null, typeof(CanvasGroup), typeof(CodeBlockPanel));
        // The extra components are added before any lookup, so the callers' GetComponent calls
        // find them.
        foreach (var t in comps) Ui.Add(go, t);
        var p = go.GetComponent<CodeBlockPanel>();
        p.image = Ui.Add<Image>(Ui.Rect("Block", go.transform));
        // The label and count texts start empty.
        p.upperDisplayText = Ui.Text(p.image.transform, "Label", "");
        p.numOfBlocksText = Ui.Text(p.image.transform, "Count", "");
        Ui.Set(p, "symbolImage", Ui.Add<Image>(Ui.Rect("Symbol", p.image.transform)));
        return p;
    }

    /// <summary>A loop (tag "Loop"): counted (repeat N) with its dropdown, else with a ConditionsArea for its tile condition.</summary>
    static GameObject LoopPanel(string name, GameObject divider, bool counted)
    {
        // The If and While blocks are built with counted set to false and Repeat with it set to
        // true; all three carry a CodeBlockHolder so blocks can be nested inside them.
        var p = CodePanel(name, typeof(VerticalLayoutGroup), typeof(CodeBlockHolder), typeof(LoopCodeBlockSection));
        p.tag = "Loop";
        // the holder only needs the group's padding; laid out, it would undo the block's indent
        p.GetComponent<VerticalLayoutGroup>().enabled = false;
        // Holders that take blocks are all given the same divider prefab.
        Ui.Set(p.GetComponent<CodeBlockHolder>(), "newDividerPrefab", divider);
        var loop = p.loopSection = p.GetComponent<LoopCodeBlockSection>();
        // The panel and its loop section refer to each other through the two fields set on this
        // line and the next.
        loop.codeBlockPanel = p;
        Set(loop, ("tickSprite", Art("Tick")), ("crossSprite", Art("Cross")));
        loop.tickOrCrossImage = Ui.Add<Image>(Ui.Rect("TickOrCross", p.image.transform));
        // The tick or cross image starts hidden.
        loop.tickOrCrossImage.enabled = false;
        loop.indentHandleRect = (RectTransform)Ui.Rect("IndentHandle", p.image.transform, typeof(Image)).transform;
        if (counted)
        {
            // library copies are fixed; CodeBlockHolder.OnDrop makes a placed loop's count editable
            loop.iterationsDropDown = Ui.Add<TMP_Dropdown>(Ui.Rect("Iterations", p.image.transform));
            // Nine options are added in order, so option index i shows the text i+1; for example,
            // index 2 shows "3".
            for (int i = 1; i <= 9; i++) loop.iterationsDropDown.options.Add(new TMP_Dropdown.OptionData(i.ToString()));
            loop.iterationsDropDown.interactable = false;
            loop.iterationsPanel = Ui.Add<Image>(Ui.Rect("Iteration", p.image.transform));
            loop.iterationsPanelCurrentText = Ui.Text(loop.iterationsPanel.transform, "Current", "");
            loop.iterationsPanelTargetText = Ui.Text(loop.iterationsPanel.transform, "Target", "");
            // The current and target iteration texts sit on a panel that starts hidden.
            loop.iterationsPanel.gameObject.SetActive(false);
        }
        else loop.conditionsArea = Ui.Rect("ConditionsArea", p.image.transform).transform;
        return Prefab(p.gameObject);
    }

    /// <summary>A tile condition: a click on its block image cycles the colour once the loop is placed (OnDrop makes it a raycast target).</summary>
    static GameObject ConditionPanel()
    {
        var p = CodePanel("ConditionBlock", typeof(ConditionCodeBlockSection));
        var c = p.conditionSection = p.GetComponent<ConditionCodeBlockSection>();
        c.codeBlockPanel = p;
        // Until this is changed, clicks pass through the block image and cannot cycle the colour.
        p.image.raycastTarget = false;
        var symbols = new Image[3];
        // The symbols are created as Red, Green and Blue at indexes 0, 1 and 2, and
        // rgbSymbolImages keeps that order.
        for (int i = 0; i < 3; i++) symbols[i] = Ui.Add<Image>(Ui.Rect(new[] { "Red", "Green", "Blue" }[i] + "Symbol", p.image.transform));
        Set(c, ("image", p.image), ("rgbSymbolImages", symbols));
        return Prefab(p.gameObject);
    }

    /// <summary>A function slot: its name field, delete button and inactive program holder (tag "FunctionSequence").</summary>
    static GameObject FunctionPanel(GameObject divider)
    {
        var p = CodePanel("FunctionBlock", typeof(FunctionCodeBlockSection), typeof(GameplayEventRelay));
        var f = p.functionSection = p.GetComponent<FunctionCodeBlockSection>();
        var name = Ui.Add<InputField>(Ui.Rect("FunctionName", p.image.transform));
        Ui.Set(f, "inputField", name);
        var relay = p.GetComponent<GameplayEventRelay>();
        relay.then.AddListener(f.FunctionNameChanged);
        // The relay discards the field's text and calls FunctionNameChanged without arguments
        // whenever editing ends.
        name.onEndEdit.AddListener(relay.Fire);
        var delete = Ui.Button(p.image.transform, "DeleteFunction", "Delete");
        // The cross image is the delete button's own Image.
        delete.onClick.AddListener(f.DeleteFunction);
        f.crossImage = delete.GetComponent<Image>();
        var slot = Ui.Rect("Slot", p.transform, typeof(VerticalLayoutGroup), typeof(CodeBlockHolder));
        // This slot's tag is the same "FunctionSequence" that the FunctionEditor program area
        // gives its holder.
        slot.tag = "FunctionSequence";
        Ui.Set(f.slotHolder = slot.GetComponent<CodeBlockHolder>(), "newDividerPrefab", divider);
        // The function's program slot starts inactive.
        slot.SetActive(false);
        return Prefab(p.gameObject);
    }

    /// <summary>A program area: a scroll view whose content holds the program, and the run pointer.</summary>
    static CodeBlockSequencePanel SequencePanel(string name, Transform parent, string holderTag, GameObject divider, CodeInterfacePanel ui)
    {
        var s = Ui.Add<CodeBlockSequencePanel>(Ui.Rect(name, parent));
        var scroll = s.scrollRect = Ui.Add<ScrollRect>(Ui.Rect("Scroll", s.transform));
        scroll.viewport = (RectTransform)Ui.Rect("Viewport", scroll.transform).transform;
        // The viewport is tagged "PointerDetector", and the program holder inside it takes the tag
        // passed in.
        scroll.viewport.tag = "PointerDetector";
        scroll.content = (RectTransform)Ui.Rect("Content", scroll.viewport).transform;
        var holder = Ui.Rect("Program", scroll.content, typeof(VerticalLayoutGroup), typeof(CodeBlockHolder));
        holder.tag = holderTag;
        s.codeBlockHolder = holder.GetComponent<CodeBlockHolder>();
        // The holder and its panel refer to each other.
        s.codeBlockHolder.sequencePanel = s;
        Set(s.codeBlockHolder, ("newDividerPrefab", divider));
        Set(s, ("interfacePanel", ui));
        s.highlightPanel = Ui.Add<CodeBlockHighlightPanel>(Ui.Rect("Highlight", s.transform));
        s.highlightPanel.pointerImage = Ui.Add<Image>(Ui.Rect("Pointer", s.highlightPanel.transform));
        // The run pointer's highlight panel starts hidden.
        s.highlightPanel.gameObject.SetActive(false);
        return s;
    }

    public static GameObject CodeBlockInterface()
    {
        // Executing is static and lives as long as the class, so a value left over from an earlier
        // build is cleared here.
        Executing.Value = false;
        var root = Ui.Rect("CodeBlockInterface", null, typeof(CanvasGroup));
        // the UIController only lets the screen list this panel; the code never shows or hides it
        var go = Ui.Rect("CodeInterface", root.transform, typeof(Canvas), typeof(CanvasGroup), typeof(Animator), typeof(AnimationHelper),
            typeof(UIController), typeof(CodeInterfacePanel));
        // The Open state fires OpenAnimationFinished when it ends.
        go.GetComponent<Animator>().DefineState("Open", 0.25f, "OpenAnimationFinished");
        var ui = go.GetComponent<CodeInterfacePanel>();
        // One divider prefab serves the program, the function editor, every loop and every
        // function slot.
        var divider = DividerPrefab();

        var lib = Ui.Add<CodeBlockLibraryPanel>(Ui.Rect("Library", go.transform));
        // The type panel, the end-loop block and the command panel are made with no parent and
        // then handed over as prefabs.
        var typePanel = Ui.Rect("BlockType", null, typeof(HorizontalLayoutGroup), typeof(CodeBlockTypePanel));
        Ui.Set(typePanel.GetComponent<CodeBlockTypePanel>(), "layoutGroup", typePanel.GetComponent<HorizontalLayoutGroup>());
        var end = Ui.Rect("EndLoop", null, typeof(EndLoopPanel));
        end.tag = "EndLoop";
        var endImage = end.GetComponent<EndLoopPanel>().image = Ui.Add<Image>(Ui.Rect("Block", end.transform));
        Ui.Text(endImage.transform, "Label", "End");
        // The If and While prefabs come from separate LoopPanel calls, so they are distinct
        // objects even though they are built the same way.
        Set(lib, ("interfacePanel", ui),
            ("blockTypesArea", Ui.Rect("BlockTypes", lib.transform, typeof(VerticalLayoutGroup)).transform),
            ("functionArea", Ui.Rect("FunctionList", lib.transform, typeof(VerticalLayoutGroup)).transform),
            ("functionsUsedText", Ui.Text(lib.transform, "FunctionsUsed", "")),
            ("functionUsesTotalText", Ui.Text(lib.transform, "FunctionUses", "")),
            ("blockTypePanelPrefab", Prefab(typePanel)),
            ("codeBlockPanelPrefab", Prefab(CodePanel("CommandBlock").gameObject)),
            ("conditionCodeBlockPanelPrefab", ConditionPanel()),
            ("ifCodeBlockPanelPrefab", LoopPanel("IfBlock", divider, false)),
            ("whileLoopCodeBlockPanelPrefab", LoopPanel("WhileBlock", divider, false)),
            ("nTimesLoopCodeBlockPanelPrefab", LoopPanel("RepeatBlock", divider, true)),
            ("endLoopCodeBlockPanelPrefab", Prefab(end)),
            ("functionCodeBlockPanelPrefab", FunctionPanel(divider)),
            ("forwardSymbol", Art("Forward")), ("leftSymbol", Art("TurnLeft")), ("rightSymbol", Art("TurnRight")));

        // The main program's holder is tagged "BlockSequence".
        var sequence = SequencePanel("Sequence", go.transform, "BlockSequence", divider, ui);
        // The execute button carries an AnimationHelper, which is passed to the interface panel
        // below.
        sequence.executeButton = Ui.Button(sequence.transform, "Execute", "Execute", typeof(AnimationHelper));
        Ui.Set(sequence, "isTerminalExecuting", Executing);
        Ui.Button(sequence.transform, "FastForward", "Fast forward").onClick.AddListener(sequence.ToggleFastForward);
        var functions = SequencePanel("FunctionEditor", go.transform, "FunctionSequence", divider, ui);
        // beside the program, so that a drop aims at one of them
        functions.transform.localPosition = new Vector3(500, 0, 0);
        var toggle = Ui.Rect("Functions", go.transform, typeof(Image), typeof(Button));
        toggle.GetComponent<Button>().onClick.AddListener(ui.ToggleFunctionsPanel);
        Ui.Button(go.transform, "Exit", "Exit").onClick.AddListener(ui.ExitTerminalInterface);
        // Executing, the start and end of a loop, and both loop outcomes each wait 0.25.
        Set(ui, ("library", lib), ("sequence", sequence), ("functions", functions),
            ("functionsButtonText", Ui.Add<Text>(Ui.Rect("Arrow", toggle.transform))),
            ("executeButtonAnimationHelper", sequence.executeButton.GetComponent<AnimationHelper>()),
            ("executeWaitTime", 0.25f), ("startLoopSuccessWaitTime", 0.25f), ("startLoopFailureWaitTime", 0.25f), ("endLoopWaitTime", 0.25f));
        return root;
    }

    // ---- warning and tutorials ----

    public static GameObject CollectablesWarningPanel()
    {
        var p = Ui.Panel("CollectablesWarning", null, typeof(CollectableWarningPanel));
        var warning = p.GetComponent<CollectableWarningPanel>();
        // The panel's close button is wired to the warning's Close.
        Ui.Text(p.transform, "Text", "Collect every code block before using the terminal.");
        Ui.Set(warning, "imageArea", (RectTransform)Ui.Rect("ImageArea", p.transform).transform);
        Ui.Button(p.transform, "CloseWarning", "OK").onClick.AddListener(warning.Close);
        return p;
    }

    /// <summary>A hub 1 level 1 tutorial: one page per text, the first one darkened, and its Next button.</summary>
    static Tutorial TutorialPrefab(Transform parent, string name, Trigger trigger, params string[] pages)
    {
        var go = Ui.Panel(name, parent, typeof(Tutorial));
        var t = go.GetComponent<Tutorial>();
        t.Hub = HUBNumber.Hub1;
        t.Level = LevelNumber.Level1;
        t.Trigger = trigger;
        Ui.Set(t, "darkenScreenImage", Ui.Add<Image>(Ui.Rect("Darken", go.transform)));
        t.headerObj = Ui.Rect("Header", go.transform);
        Ui.Text(t.headerObj.transform, "Title", "Tutorial");
        t.PagesParent = Ui.Rect("Pages", go.transform).transform;
        // The list comes back through Ui.Get and is filled in place. Each page's name uses the
        // count before it is added, and only the first page is darkened. With three pages: Page1
        // true, Page2 false, Page3 false.
        var darken = (List<bool>)Ui.Get(t, "darkenPageList");
        foreach (var text in pages)
        {
            var page = Ui.Rect("Page" + (darken.Count + 1), t.PagesParent);
            Ui.Text(page.transform, "Text", text);
            // Every page starts inactive.
            page.SetActive(false);
            darken.Add(darken.Count == 0);
        }
        var next = Ui.Button(Ui.Rect("NextArea", go.transform).transform, "Next", "Next");
        next.onClick.AddListener(t.OpenNextPanel);
        // This lookup runs before the Done text is added to the button, so it cannot return that
        // text.
        t.TutorialNextButtonText = next.GetComponentInChildren<TextMeshProUGUI>();
        var done = Ui.Text(next.transform, "Done", "Done");
        // The Done text starts hidden.
        done.gameObject.SetActive(false);
        Set(t, ("TutorialNextButton", next), ("TutorialButtonText", done));
        return t;
    }

    static GameObject Replay(Transform parent, string name, UnityAction open)
    {
        // The replay button starts hidden.
        var b = Ui.Panel(name, parent, typeof(Image), typeof(Button));
        Ui.Text(b.transform, "Label", "Replay tutorial");
        b.GetComponent<Button>().onClick.AddListener(open);
        b.SetActive(false);
        return b;
    }

    public static GameObject TutorialsPanel()
    {
        // The same reset as in CodeBlockInterface, since either builder may run first.
        Executing.Value = false;
        var root = Ui.Rect("Tutorials", null, typeof(TutorialControl));
        var control = root.GetComponent<TutorialControl>();
        TutorialPrefab(root.transform, "TutorialStart", Trigger.LevelStart,
            "Roll the cube with W, A, S, D or the arrow keys.",
            "Turn the camera with Q and E, zoom with X and Z. Collect every code block, then roll onto the terminal.");
        var terminal = TutorialPrefab(root.transform, "TutorialTerminal", Trigger.Terminal,
            "This terminal drives a robot. Build its program from the blocks you collected.",
            "Drag a Forward block into the program.",
            "Press Execute to run the program and lead the robot to its exit.");
        // Pages are created in order, so child 1 is the second terminal page, the one asking for a
        // Forward block. Its checker requires a Command block whose name is MoveForwardCommand.
        var check = Ui.Add<TutorialConditionChecker>(terminal.PagesParent.GetChild(1).gameObject);
        Set(check, ("requiredCodeBlockType", CodeBlock.CodeBlockType.Command), ("optionalCodeBlockName", nameof(MoveForwardCommand)));
        var hints = Ui.Panel("Hints", root.transform);
        // The hints panel and the pointers canvas both start with their canvas off.
        hints.GetComponent<Canvas>().enabled = false;
        Ui.Text(hints.transform, "Text", "W A S D or arrows: roll. Q E: turn the camera. X Z: zoom. Return: pause.");
        var pointers = Ui.Rect("Pointers", root.transform, typeof(Canvas)).GetComponent<Canvas>();
        pointers.enabled = false;
        // The start-tutorial replay button sits inside the hints panel; the terminal-tutorial
        // replay button sits on the root.
        Set(control, ("_PanelHintsUIC", hints.GetComponent<UIController>()), ("pointersCanvas", pointers), ("isTerminalExecuting", Executing),
            ("_tutorialStartButton", Replay(hints.transform, "ReplayTutorial", control.OpenTutorialStart)),
            ("_tutorialTerminalButton", Replay(root.transform, "ReplayTerminalTutorial", control.OpenTutorialTerminal)));
        return root;
    }
}

/// <summary>Stands in for an inspector-wired listener: an event with an argument (an input field's end of edit) calling a method without one.</summary>
public class GameplayEventRelay : MonoBehaviour
{
    /// <summary>
    /// The listener takes no arguments, so it can be given methods that take no parameters.
    /// </summary>
    public UnityEvent then = new UnityEvent();

    /// <summary>
    /// The string is dropped; then gets no arguments.
    /// </summary>
    public void Fire(string value) => then.Invoke();
}
