// Small helpers the player uses to build scenes in code, as Unity's scene loader and Inspector would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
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
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    /// <summary>Same, placed at a world position.</summary>
    public static GameObject Obj(string name, Transform parent, Vector3 position, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.position = position;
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

    /// <summary>Same as Root, at a world position.</summary>
    public static GameObject Root(string name, Vector3 position, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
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

    /// <summary>
    /// Sets a field (any access, searched through the base classes) or a property by name; returns target.
    /// A List&lt;T&gt; or T[] member also accepts any IEnumerable of fitting items.
    /// </summary>
    public static T Set<T>(T target, string member, object value)
    {
        if (target == null)
            throw new ArgumentNullException(nameof(target), "SceneKit.Set(" + member + "): target is null");
        Type type = target.GetType();
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
            BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, flags);
            if (f != null)
            {
                f.SetValue(f.IsStatic ? null : (object)target, Convert(value, f.FieldType, type, member));
                return target;
            }
            PropertyInfo p = t.GetProperty(member, flags);
            if (p != null && p.CanWrite)
            {
                p.SetValue(target, Convert(value, p.PropertyType, type, member));
                return target;
            }
        }
        throw new MissingMemberException("SceneKit.Set: " + type.Name + " has no field or settable property '" + member + "'");
    }

    /// <summary>Reads a field (any access, searched through the base classes) or property by name.</summary>
    public static T Get<T>(object target, string member)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
            BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, flags);
            if (f != null)
                return (T)f.GetValue(f.IsStatic ? null : target);
            PropertyInfo p = t.GetProperty(member, flags);
            if (p != null && p.CanRead)
                return (T)p.GetValue(target);
        }
        throw new MissingMemberException("SceneKit.Get: " + target.GetType().Name + " has no field or property '" + member + "'");
    }

    static object Convert(object value, Type to, Type owner, string member)
    {
        if (value == null || to.IsInstanceOfType(value))
            return value;
        if (value is IEnumerable items && !(value is string))
        {
            if (to.IsArray)
            {
                List<object> l = new List<object>();
                foreach (object o in items) l.Add(o);
                Array a = Array.CreateInstance(to.GetElementType(), l.Count);
                for (int i = 0; i < l.Count; i++) a.SetValue(Convert(l[i], to.GetElementType(), owner, member), i);
                return a;
            }
            if (to.IsGenericType && to.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(to);
                Type e = to.GetGenericArguments()[0];
                foreach (object o in items) list.Add(Convert(o, e, owner, member));
                return list;
            }
        }
        // a GameObject given where one of its components is wanted, or a component where its GameObject is wanted
        if (value is GameObject go && typeof(Component).IsAssignableFrom(to))
        {
            Component c = go.GetComponent(to);
            if (c != null) return c;
        }
        if (value is Component comp && to == typeof(GameObject))
            return comp.gameObject;
        if (value is Component comp2 && to == typeof(Transform))
            return comp2.transform;
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(to) && !to.IsEnum)
            return System.Convert.ChangeType(value, to);
        throw new InvalidCastException("SceneKit.Set: " + owner.Name + "." + member + " is " + to.Name +
            ", value is " + value.GetType().Name);
    }

    /// <summary>A UI child: an object with a RectTransform and the given components.</summary>
    public static GameObject UI(string name, Transform parent, params Type[] components)
    {
        GameObject go = Obj(name, parent);
        if (go.GetComponent<RectTransform>() == null)
            go.AddComponent<RectTransform>();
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

    /// <summary>A child with an Image and a Button; onClick (if given) is wired as the Inspector would.</summary>
    public static Button Button(string name, Transform parent, UnityAction onClick = null)
    {
        GameObject go = UI(name, parent, typeof(Image), typeof(Button));
        Button button = go.GetComponent<Button>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A child with an Image and a Toggle; onChanged (if given) is wired as the Inspector would.</summary>
    public static Toggle Toggle(string name, Transform parent, UnityAction<bool> onChanged = null)
    {
        GameObject go = UI(name, parent, typeof(Image), typeof(Toggle));
        Toggle toggle = go.GetComponent<Toggle>();
        if (onChanged != null)
            toggle.onValueChanged.AddListener(onChanged);
        return toggle;
    }

    /// <summary>A child with an Image (RectTransform included).</summary>
    public static Image Image(string name, Transform parent)
    {
        return UI(name, parent, typeof(Image)).GetComponent<Image>();
    }
}

