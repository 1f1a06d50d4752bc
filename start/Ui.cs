using System;
using System.Collections;
using System.Reflection;
using Cube;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Small builders for the objects a scene or prefab would hold.</summary>
public static class Ui
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>A GameObject under parent (with a RectTransform when parent is UI) holding comps.</summary>
    public static GameObject Go(string name, Transform parent, params Type[] comps) =>
        Make(parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name), parent, comps);

    /// <summary>A UI object (RectTransform) under parent holding comps.</summary>
    public static GameObject Rect(string name, Transform parent, params Type[] comps) => Make(new GameObject(name, typeof(RectTransform)), parent, comps);

    /// <summary>A UI root: RectTransform, Canvas, CanvasRenderer, UIController and comps.</summary>
    public static GameObject Panel(string name, Transform parent, params Type[] comps) =>
        Make(Rect(name, parent, typeof(Canvas), typeof(CanvasRenderer), typeof(UIController)), null, comps);

    static GameObject Make(GameObject go, Transform parent, Type[] comps)
    {
        if (parent) go.transform.SetParent(parent, false);
        foreach (var t in comps) Add(go, t);
        return go;
    }

    /// <summary>Adds a component (unless there) with its null serialized UnityEvents, curves and lists made, as Unity's serializer does.</summary>
    public static Component Add(GameObject go, Type t)
    {
        var c = go.GetComponent(t) ?? go.AddComponent(t);
        for (var ty = c.GetType(); ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
            foreach (var f in ty.GetFields(All))
                if (f.GetValue(c) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    && (f.FieldType.Name.StartsWith("UnityEvent") || f.FieldType == typeof(AnimationCurve)
                        || f.FieldType == typeof(string) || f.FieldType.IsGenericType && typeof(IList).IsAssignableFrom(f.FieldType))
                    && !f.FieldType.IsAbstract)
                    f.SetValue(c, f.FieldType == typeof(string) ? "" : Activator.CreateInstance(f.FieldType));
        return c;
    }

    public static T Add<T>(GameObject go) where T : Component => (T)Add(go, typeof(T));

    public static TextMeshProUGUI Text(Transform parent, string name, string text)
    {
        var t = Add<TextMeshProUGUI>(Rect(name, parent));
        t.text = text;
        return t;
    }

    /// <summary>A Button with an Image and a child "Label" text; comps go on the button object.</summary>
    public static Button Button(Transform parent, string name, string label, params Type[] comps)
    {
        var go = Rect(name, parent, typeof(Image), typeof(Button));
        Text(go.transform, "Label", label);
        foreach (var t in comps) Add(go, t);
        return go.GetComponent<Button>();
    }

    public static Toggle Toggle(Transform parent, string name, string label, ToggleGroup group = null)
    {
        var go = Rect(name, parent, typeof(Image), typeof(Toggle));
        Text(go.transform, "Label", label);
        var t = go.GetComponent<Toggle>();
        t.group = group;
        return t;
    }

    public static Slider Slider(Transform parent, string name)
    {
        var s = Add<Slider>(Rect(name, parent));
        s.minValue = 0; s.maxValue = 1;
        return s;
    }

    /// <summary>Sets a (private, serialized) field by name, looking in base classes too.</summary>
    public static T Set<T>(T target, string field, object value)
    {
        for (var ty = target.GetType(); ty != null; ty = ty.BaseType)
        {
            var f = ty.GetField(field, All | BindingFlags.Static);
            if (f != null) { f.SetValue(target, value); return target; }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static object Get(object target, string field)
    {
        for (var ty = target.GetType(); ty != null; ty = ty.BaseType)
        {
            var f = ty.GetField(field, All | BindingFlags.Static);
            if (f != null) return f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>Adds a listener to the UnityEvent held in a (private) field.</summary>
    public static void On(object target, string field, UnityAction action) => ((UnityEvent)Get(target, field)).AddListener(action);
}
