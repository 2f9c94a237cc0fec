using BitStrap;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the helper templates (Beaver, Pig, Chicken: the NPCCharacter children of this object,
/// kept inactive), binds the Npc table rows onto them, keeps track of which helpers are unlocked,
/// and spawns copies beside the hero into the "npcs" container.
/// </summary>
public class NPCManager : Singleton<NPCManager>
{
    /// <summary>
    /// Container of the spawned helpers.
    /// </summary>
    [SerializeField]
    private Transform npcs;

    [SerializeField]
    private List<NPCCharacter> npcCharacterList;

    /// <summary>
    /// A spawned helper appears this far to the right of the hero, on this ground line (the middle
    /// enemy lane, so its collider reaches all three lanes).
    /// </summary>
    [SerializeField]
    private float spawnOffsetX = 1.5f;
    [SerializeField]
    private float spawnY = -1.35f;

    private List<NPCCharacter> allNpcCharacters = new List<NPCCharacter>();
    private List<string> unlockedNpcList = new List<string>();
    private bool parsed;

    protected NPCManager() { }

    private void Awake()
    {
        CollectTemplates();
    }

    /// <summary>
    /// The template list is filled from the children only when it is empty; the templates are
    /// deactivated and serve as originals for Instantiate.
    /// </summary>
    private void CollectTemplates()
    {
        if (npcCharacterList == null)
        {
            npcCharacterList = new List<NPCCharacter>();
        }
        if (npcCharacterList.Count == 0)
        {
            foreach (Transform character in this.transform)
            {
                NPCCharacter npc = character.GetComponent<NPCCharacter>();
                if (npc != null)
                {
                    npcCharacterList.Add(npc);
                }
            }
        }
        foreach (NPCCharacter npc in npcCharacterList)
        {
            if (npc != null && npc.gameObject.activeSelf)
            {
                npc.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reads every Npc row onto the template of the same name and rebuilds AllNpcCharacters (in
    /// row order) and UnlockedNpcList. Rows whose name matches no template are skipped. Every level
    /// has the same helpers, so the level is not read.
    /// </summary>
    public void ParseData(int levelId)
    {
        SqliteDatabase sqlDB = new SqliteDatabase(GameData.DATABASE_NAME);
        DataTable dt = sqlDB.ExecuteQuery("select * from Npc");

        List<NPCCharacter> all = new List<NPCCharacter>();
        List<string> unlocked = new List<string>();
        foreach (DataRow row in dt.Rows)
        {
            string name = row["name"].ToString();
            NPCCharacter npc = GetTemplate(name);
            if (npc == null)
            {
                Debug.Log("NPCManager: no template for " + name);
                continue;
            }
            npc.Initialize(Convert.ToInt32(row["id"]),
                name,
                Convert.ToInt32(row["level"]),
                Convert.ToInt32(row["buy_cost"]),
                Convert.ToInt32(row["cost"]),
                Convert.ToDouble(row["health"]),
                Convert.ToDouble(row["damage"]),
                Convert.ToDouble(row["speed"]),
                Convert.ToDouble(row["interval"]),
                row["subTitle"].ToString(),
                row["description"].ToString());
            all.Add(npc);
            // The data holds 'True'/'False'; UnlockNPC and the equipment panel write lower-case
            // 'true'. Convert.ToBoolean takes either.
            if (Convert.ToBoolean(row["unlocked"].ToString()))
            {
                unlocked.Add(name);
            }
        }
        allNpcCharacters = all;
        unlockedNpcList = unlocked;
        parsed = true;
    }

    private void EnsureParsed()
    {
        if (!parsed)
        {
            ParseData(1);
        }
    }

    public List<NPCCharacter> AllNpcCharacters
    {
        get
        {
            EnsureParsed();
            return allNpcCharacters;
        }
    }

    /// <summary>
    /// Names of the unlocked helpers.
    /// </summary>
    public List<string> UnlockedNpcList
    {
        get
        {
            EnsureParsed();
            return unlockedNpcList;
        }
    }

    /// <summary>
    /// True when at least one helper is unlocked, so the NPC card bar has something to show.
    /// </summary>
    public bool Available
    {
        get
        {
            return UnlockedNpcList.Count > 0;
        }
    }

    public bool isUnlocked(string name)
    {
        return UnlockedNpcList.Contains(name);
    }

    /// <summary>
    /// Returns the template of that name (it carries the stats), or null.
    /// </summary>
    public NPCCharacter GetNpcCharacterByName(string name)
    {
        EnsureParsed();
        return GetTemplate(name);
    }

    private NPCCharacter GetTemplate(string name)
    {
        foreach (NPCCharacter npc in npcCharacterList)
        {
            if (npc != null && npc.name.Equals(name))
            {
                return npc;
            }
        }
        return null;
    }

    /// <summary>
    /// Saves the helper as unlocked, re-reads the table and plays its card-found animation, which
    /// CardFoundHandler skips for a shop purchase. Mirrors WeaponsManager.UnlockWeapons: a helper
    /// that is already unlocked is left alone.
    /// </summary>
    public void UnlockNPC(string name, bool fromShop = false)
    {
        NPCCharacter npc = GetNpcCharacterByName(name);
        if (npc == null || isUnlocked(name))
        {
            return;
        }
        SqliteDatabase database = new SqliteDatabase(GameData.DATABASE_NAME);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("@id", npc.Id);
        database.ExecuteNonQuery("UPDATE Npc SET unlocked = 'true' where id = @id", parameters);
        ParseData(1);
        Singleton<CardFoundHandler>.Instance.ShowAnimation(name, fromShop);
    }

    /// <summary>
    /// Spawns a copy of the named helper beside the hero, under the npcs container, and creates it.
    /// </summary>
    public void Generate(string name)
    {
        NPCCharacter template = GetNpcCharacterByName(name);
        if (template == null)
        {
            Debug.Log("NPCManager: cannot generate " + name);
            return;
        }
        NPCCharacter npc = Instantiate(template);
        npc.gameObject.name = template.name;
        npc.transform.SetParent(npcs, true);
        npc.transform.position = GetSpawnPosition();
        npc.Create();
    }

    /// <summary>
    /// Destroys every spawned helper (at the end of the frame).
    /// </summary>
    public void RemoveAllNPC()
    {
        foreach (Transform child in npcs)
        {
            Destroy(child.gameObject);
        }
    }

    private Vector3 GetSpawnPosition()
    {
        // The hero stands at about x -5.4 (EnemyCharacter walks towards it).
        float heroX = -5.4f;
        MainChar mainChar = FindObjectOfType(typeof(MainChar)) as MainChar;
        if (mainChar != null)
        {
            heroX = mainChar.transform.position.x;
        }
        return new Vector3(heroX + spawnOffsetX, spawnY, 0f);
    }
}
