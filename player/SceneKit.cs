// Small helpers the player uses to build scenes in code, as Unity's scene loader and Inspector would.
using System;
using System.Collections.Generic;
using System.Reflection;
using DragonBones;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds scene objects in code: named GameObjects with components, Inspector fields set by reflection,
/// prefab templates kept under an inactive "Prefabs" root, and the list of scene roots that are
/// activated together once the whole scene is built (see GameScene.cs for the convention).
/// </summary>
public static class SceneKit
{
    static GameObject prefabs;
    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>Creates a GameObject, parents it (null: scene root) and adds the components.</summary>
    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        return Make(name, parent, null, components);
    }

    /// <summary>Same, placed at a world position.</summary>
    public static GameObject Obj(string name, Transform parent, Vector3 position, params Type[] components)
    {
        return Make(name, parent, position, components);
    }

    static GameObject Make(string name, Transform parent, Vector3? position, Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        if (position.HasValue)
            go.transform.position = position.Value;
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Creates a scene ROOT object, inactive (SetActive(false) before any component is added), and registers it:
    /// ActivateRoots() activates every registered root in registration order once the scene is built.
    /// </summary>
    public static GameObject Root(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        foreach (Type t in components)
            go.AddComponent(t);
        roots.Add(go);
        return go;
    }

    /// <summary>Activates the registered roots in registration order and clears the list.</summary>
    public static void ActivateRoots()
    {
        List<GameObject> list = new List<GameObject>(roots);
        roots.Clear();
        foreach (GameObject go in list)
            if (go != null)
                go.SetActive(true);
    }

    /// <summary>Forgets registered roots and the prefab root (called at the start of each scene build).</summary>
    public static void BeginScene()
    {
        roots.Clear();
        prefabs = null;
    }

    /// <summary>
    /// An INACTIVE root "Prefabs": templates are created as children of it (activeSelf true), so they are never
    /// active in the hierarchy while Instantiate(template) gives active clones at the scene root.
    /// </summary>
    public static Transform Prefabs
    {
        get
        {
            if (prefabs == null)
            {
                prefabs = new GameObject("Prefabs");
                prefabs.SetActive(false);
            }
            return prefabs.transform;
        }
    }

    /// <summary>A prefab template: Obj(name, Prefabs, components).</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        return Obj(name, Prefabs, components);
    }

    /// <summary>Sets a field (any access, searched through the base classes) by name, as the Inspector would.</summary>
    public static void Set(object target, string member, object value)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, flags);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new MissingMemberException("SceneKit.Set: " + target.GetType().Name + " has no field '" + member + "'");
    }

    /// <summary>A UI child: an object with a RectTransform and the given components.</summary>
    public static GameObject UI(string name, Transform parent, params Type[] components)
    {
        GameObject go = Obj(name, parent, typeof(RectTransform));
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    /// <summary>A child with a Text showing value.</summary>
    public static Text Text(string name, Transform parent, string value)
    {
        Text text = UI(name, parent, typeof(Text)).GetComponent<Text>();
        text.text = value;
        return text;
    }

    /// <summary>A child with a Button; onClick (if given) is wired as the Inspector would.</summary>
    public static Button Button(string name, Transform parent, UnityAction onClick = null)
    {
        Button button = UI(name, parent, typeof(Button)).GetComponent<Button>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A child with a Toggle; onChanged (if given) is wired as the Inspector would.</summary>
    public static Toggle Toggle(string name, Transform parent, UnityAction<bool> onChanged = null)
    {
        Toggle toggle = UI(name, parent, typeof(Toggle)).GetComponent<Toggle>();
        if (onChanged != null)
            toggle.onValueChanged.AddListener(onChanged);
        return toggle;
    }

    /// <summary>A child with an Image (RectTransform included).</summary>
    public static Image Image(string name, Transform parent)
    {
        return UI(name, parent, typeof(Image)).GetComponent<Image>();
    }

    /// <summary>A UI child carrying a DragonBones armature (blank art).</summary>
    public static UnityArmatureComponent Armature(string name, Transform parent)
    {
        return UI(name, parent, typeof(UnityArmatureComponent)).GetComponent<UnityArmatureComponent>();
    }

    /// <summary>A UI child with a Unity Animator.</summary>
    public static Animator Animator(string name, Transform parent)
    {
        return UI(name, parent, typeof(Animator)).GetComponent<Animator>();
    }

    /// <summary>A blank audio clip (no audio device): named, one second long.</summary>
    public static AudioClip Clip(string name)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        clip.length = 1f;
        return clip;
    }

    /// <summary>
    /// A popup (PopupBase): RectTransform, background Image and the popup component, with the Inspector's empty
    /// lists (an empty list stays empty; a null one would be filled from the children). A null parent makes it a
    /// scene root.
    /// </summary>
    public static T Popup<T>(string name, Transform parent) where T : PopupBase
    {
        GameObject go = parent == null
            ? Root(name, typeof(RectTransform), typeof(Image), typeof(T))
            : UI(name, parent, typeof(Image), typeof(T));
        T popup = go.GetComponent<T>();
        Set(popup, "buttons", new List<Button>());
        Set(popup, "toggles", new List<Toggle>());
        Set(popup, "extraHidingPool", new List<Transform>());
        return popup;
    }

    /// <summary>The popup's buttons list, as the Inspector held it.</summary>
    public static void Buttons(PopupBase popup, params Button[] buttons)
    {
        Set(popup, "buttons", new List<Button>(buttons));
    }
}

