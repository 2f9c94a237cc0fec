/*
 * Shows ammo slots for the weapon whose name matches this GameObject's name. InitializeData
 * derives the slot count and starting fill from weapon data, Initialize shows that many child
 * slots, and UpdateQuivers plays "active" on filled slots and "enactive" on the rest.
 * OnWeaponThrow empties one slot and QuiverFiller refills slots, both clamped to the slot count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuiverManager : MonoBehaviour
{
    [SerializeField]
    private RectTransform quiver;

    Weapon weapon;
    [SerializeField]
    private int maxQuiver;

    [SerializeField]
    private int quiverCounter;

    [SerializeField]
    List<Animator> quivers;

	bool reseted = false;

    private void Awake()
    {
        // Subscribed in Awake so an unlock while this object exists rebuilds the slots; OnDestroy
        // removes the subscription.
        Weapon.WeaponUnlocked += OnWeaponUnlockedHandler;
    }

    private void OnWeaponUnlockedHandler(Weapon weapon)
    {
        // name is the GameObject's name, the same one InitializeData uses for the weapon lookup.
        if (weapon.Name.Equals(name))
        {
            InitializeData();
        }
    }

    public void InitializeData()
    {
        string name = transform.name;
        weapon = WeaponsManager.Instance.GetWeaponByName(name);
        int level = 0;
        int count = 0;
        if (weapon != null)
        {
            if (weapon.ExtraData.ContainsKey("secondary_weapon") && weapon.ExtraData["secondary_weapon"] != null)
            {
                Dictionary<string, object> dictionary = (Dictionary<string, object>)weapon.ExtraData["secondary_weapon"];
                if (dictionary.ContainsKey("current_level"))
                {
                    level = System.Convert.ToInt32(dictionary["current_level"]);
                    if (dictionary.ContainsKey("data"))
                    {
                        Dictionary<string, object> extra = (Dictionary<string, object>)dictionary["data"];
                        if ((extra != null) && extra.ContainsKey(level.ToString()))
                        {
                            count = System.Convert.ToInt32(extra[level.ToString()]);
                        }

                    }
                }
            }

            // The slot count is the base capacity plus the bonus for the secondary weapon's
            // current level. For example, MaxQuiver 3 with data {"2": 1} at level 2 gives 4 slots,
            // and with weapon.Count 2 only 2 start filled.
            maxQuiver = weapon.MaxQuiver + count;
            quiverCounter = maxQuiver;
            if (quiverCounter > weapon.Count)
                quiverCounter = weapon.Count;
            
        }
        Initialize();
        UpdateQuivers();
    }
    
    private void Initialize()
    {
        int _count = 0;
        quivers = new List<Animator>();
        foreach (Transform child in transform)
        {
            // Only the first maxQuiver children, in hierarchy order, become slots; later children
            // are hidden and left out of the list.
            if (_count < maxQuiver)
            {
                quivers.Add(child.GetComponent<Animator>());
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }
            _count++;
        }
    }

    public void UpdateQuivers()
    {
        for (int i = 0; i < quivers.Count; i++)
        {
            if (quivers[i] != null)
            {
                if (i < quiverCounter)
                {
                    quivers[i].Play("active");
                }
                else
                {
                    quivers[i].Play("enactive");
                }
            }
        }
    }


    public void OnWeaponThrow()
    {
        quiverCounter -= 1;
        if (quiverCounter < 0)
            quiverCounter = 0;
        UpdateQuivers();
    }

    public void QuiverFiller()
    {
		if (gameObject.activeSelf) {
			// These three weapons refill by a whole slot count, capped by weapon.Count; any other
			// weapon regains one slot per call.
			if (name.Equals("Mp5") || name.Equals ("M29") || name.Equals ("Handgun")) {
				quiverCounter += maxQuiver;
				if (quiverCounter > weapon.Count)
					quiverCounter = weapon.Count;
			} else
				quiverCounter++;
			
			// The final cap keeps the fill within the visible slots.
			if (quiverCounter > maxQuiver)
				quiverCounter = maxQuiver;
			UpdateQuivers ();
		}
    }

    public int MaxQuiver
    {
        get { return maxQuiver; }
    }

    public int QuiverCounter
    {
        get { return quiverCounter; }
    }

    private void OnDestroy()
    {
        Weapon.WeaponUnlocked -= OnWeaponUnlockedHandler;
    }
}
