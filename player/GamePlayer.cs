// The player's drive: boots the game like the device would and runs the text commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

/// <summary>
/// Plays Unity's part for the game: sets up the application (data folder, seed, collision matrix,
/// store products), builds the splash scene, builds the game scene when "loading" is asked for, and
/// executes one command a line (click, tap, drag, wait, show, quit).
/// </summary>
public static class GamePlayer
{
    /// <summary>Store product ids, as the plugin's settings list them (the InAppPurchase table's ids).</summary>
    static readonly string[][] Products =
    {
        new[] { "com.mibenix.ragemo.small_coins_pack_1000", "2500 Coins" },
        new[] { "com.mibenix.ragemo.medium_coins_5000", "7500 Coins" },
        new[] { "com.mibenix.ragemo.large.coins.pack", "25000 Coins" },
        new[] { "com.mibenix.ragemo.small.milk.pack", "10 Potions" },
        new[] { "com.mibenix.ragemo.large.medium.pack", "25 Potions" },
        new[] { "com.mibenix.ragemo.large.milk.pack", "100 Potions" },
    };

    public static void Boot(string dataFolder = null)
    {
        Host.Reset();

        if (string.IsNullOrEmpty(dataFolder))
            dataFolder = Path.Combine(Path.GetTempPath(), "game-player-data");
        dataFolder = Path.GetFullPath(dataFolder);
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = dataFolder;
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Application.version = "1.0";
        UnityEngine.Random.InitState(1);

        RoundScene.SetCollisionMatrix();

        BillingProduct[] products = new BillingProduct[Products.Length];
        for (int i = 0; i < Products.Length; i++)
            products[i] = new BillingProduct(Products[i][0], Products[i][1]);
        NPSettings.Billing.Products = products;

        Host.SceneLoadRequested -= OnSceneLoadRequested;
        Host.SceneLoadRequested += OnSceneLoadRequested;
        // The one scene the game loads by name that this player builds; others are not in the build.
        Host.BuildScenes = new[] { "loading" };

        SplashScene.Build();
    }

    static void OnSceneLoadRequested(string name)
    {
        if (name == "loading")
            GameScene.Build();
    }

    /// <summary>Runs one command line; prints its result; returns false on "quit".</summary>
    public static bool Execute(string line)
    {
        line = line.Trim();
        int space = line.IndexOf(' ');
        string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
        string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        try
        {
            switch (command)
            {
                case "quit":
                    return false;
                case "wait":
                    {
                        if (!TryFloats(rest, 1, out float[] w))
                        {
                            Console.Out.WriteLine("usage: wait SECONDS");
                            break;
                        }
                        Host.Run(w[0]);
                        break;
                    }
                case "click":
                    Click(rest);
                    break;
                case "tap":
                    {
                        if (!TryFloats(rest, 2, out float[] p))
                        {
                            Console.Out.WriteLine("usage: tap X Y");
                            break;
                        }
                        Vector3 s = ToScreen(p[0], p[1]);
                        Press(s, s, 0);
                        break;
                    }
                case "drag":
                    {
                        if (!TryFloats(rest, 4, out float[] p))
                        {
                            Console.Out.WriteLine("usage: drag X1 Y1 X2 Y2");
                            break;
                        }
                        Press(ToScreen(p[0], p[1]), ToScreen(p[2], p[3]), 10);
                        break;
                    }
                case "show":
                    Show();
                    break;
                default:
                    Console.Out.WriteLine("unknown command: " + line);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.Out.WriteLine("exception in '" + line + "': " + e);
        }
        return true;
    }

    /// <summary>A press at a, moved to b over that many frames, released at b: one frame each step.</summary>
    static void Press(Vector3 a, Vector3 b, int steps)
    {
        Host.MouseDown(a);
        Host.Frame();
        for (int i = 1; i <= steps; i++)
        {
            Host.MouseMove(Vector3.Lerp(a, b, i / (float)steps));
            Host.Frame();
        }
        Host.MouseUp(b);
        Host.Frame();
    }

    static Vector3 ToScreen(float x, float y)
    {
        return new Vector3(x * 100f + 960f, y * 100f + 540f, 0f);
    }

    static bool TryFloats(string text, int count, out float[] values)
    {
        values = new float[count];
        string[] parts = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != count)
            return false;
        for (int i = 0; i < count; i++)
            if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                return false;
        return true;
    }

    static void Click(string path)
    {
        if (path.Length == 0)
        {
            Console.Out.WriteLine("usage: click PATH");
            return;
        }
        GameObject go = FindByPath(path);
        if (go == null)
        {
            Console.Out.WriteLine("no such object: " + path);
            return;
        }
        Selectable target = (Selectable)go.GetComponent<Button>() ?? go.GetComponent<Toggle>();
        // A weapon slot names its count label and its icon alike (WeaponsUI): the clickable namesake wins.
        if (target == null && go.transform.parent != null)
            foreach (Transform sibling in go.transform.parent)
                if (sibling.name == go.name && target == null)
                    target = (Selectable)sibling.GetComponent<Button>() ?? sibling.GetComponent<Toggle>();
        if (target == null)
        {
            Console.Out.WriteLine("not a button or toggle: " + path);
            return;
        }
        // The click's listeners run at once; one frame then runs, during which the pointer is over the UI.
        if (!Host.Click(target))
            Console.Out.WriteLine("not clickable: " + path);
        else
            Host.Frame();
    }

    /// <summary>
    /// Finds an object by hierarchy path from a scene root ("RootUI/MainMenu/Start"), active or not.
    /// When several roots share the first name, an active match wins.
    /// </summary>
    public static GameObject FindByPath(string path)
    {
        string[] parts = path.Split(new[] { '/' }, 2);
        GameObject found = null;
        foreach (GameObject root in Roots())
        {
            if (root.name != parts[0])
                continue;
            Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
            if (t == null)
                continue;
            if (t.gameObject.activeInHierarchy)
                return t.gameObject;
            if (found == null)
                found = t.gameObject;
        }
        return found;
    }

    static List<GameObject> Roots()
    {
        List<GameObject> roots = new List<GameObject>();
        foreach (GameObject go in Host.AllObjects)
            if (go != null && go.transform.parent == null)
                roots.Add(go);
        return roots;
    }

    /// <summary>
    /// Prints each active Text (path and value), each active Button and Toggle (path and state) and each
    /// active object with a collider (name, tag, position), walking the hierarchy from the roots.
    /// </summary>
    public static void Show()
    {
        StringBuilder sb = new StringBuilder();
        List<string> colliders = new List<string>();
        foreach (GameObject root in Roots())
            if (root.activeInHierarchy)
                Walk(root.transform, root.name, sb, colliders);
        foreach (string c in colliders)
            sb.AppendLine(c);
        if (sb.Length == 0)
            sb.AppendLine("(nothing to show)");
        Console.Out.Write(sb.ToString());
    }

    static void Walk(Transform t, string path, StringBuilder sb, List<string> colliders)
    {
        GameObject go = t.gameObject;
        // Popups hide panels and buttons by scaling them to 0 (they stay active): marked, not skipped.
        string scaled = t.lossyScale.x == 0f || t.lossyScale.y == 0f ? " (scaled to 0)" : "";
        Text text = go.GetComponent<Text>();
        if (text != null && text.enabled)
            sb.AppendLine("text   " + path + " = \"" + text.text + "\"" + scaled);
        // The floating texts over the field (the coins of a kill) are TextMeshes.
        TextMesh mesh = go.GetComponent<TextMesh>();
        if (mesh != null)
            sb.AppendLine("text   " + path + " = \"" + mesh.text + "\"");
        Button button = go.GetComponent<Button>();
        if (button != null && button.enabled)
            sb.AppendLine("button " + path + (button.interactable ? "" : " (not interactable)") + scaled);
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null && toggle.enabled)
            sb.AppendLine("toggle " + path + (toggle.isOn ? " [on]" : " [off]") + (toggle.interactable ? "" : " (not interactable)") + scaled);
        Collider2D coll = go.GetComponent<Collider2D>();
        if (coll != null && coll.enabled)
        {
            Vector3 p = t.position;
            colliders.Add("body   " + go.name + " tag=" + go.tag + " at (" +
                p.x.ToString("0.00", CultureInfo.InvariantCulture) + ", " +
                p.y.ToString("0.00", CultureInfo.InvariantCulture) + ")");
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf)
                Walk(child, path + "/" + child.name, sb, colliders);
        }
    }
}
