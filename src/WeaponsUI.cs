/*
 * Builds the in-round weapon bar from the player's selected weapons, keeps each slot's button
 * state and count label in step with weapon counts, and turns pointer input into weapon switches
 * and thrown secondary weapons. Static events from Weapon, MainChar, GiveAwayWeapon and
 * CallBackScript drive it. A count change refreshes one slot, an unlock assigns the weapon to a
 * free slot and rebuilds the bar, and round start and end gate input. UpdateWeapons fills the slot
 * lists and labels that later lookups match by weapon name. Each frame CheckState handles press,
 * drag and release, and a dragged secondary weapon released away from a slot goes to PerformAction
 * to be spawned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BitStrap;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Handlers receive the name of the weapon to switch to.
/// </summary>
public delegate void WeaponsUIEvent(string weaponName);
public class WeaponsUI : MonoBehaviour
{

        [SerializeField]
        private UnityEngine.Transform base_1;
        [SerializeField]
        private UnityEngine.Transform base_2;
        [SerializeField]
        private UnityEngine.Transform secondary_base_1;
        [SerializeField]
        private UnityEngine.Transform secondary_base_2;
        [SerializeField]
        private UnityEngine.Transform secondary_base_3;
        [SerializeField]
        private MainChar mainChar;
        [SerializeField]
        private HudUI hudUI;
        /// <summary>
        /// Icon prefabs searched by name when slots are built; a prefab's name must equal the
        /// weapon name for it to be found.
        /// </summary>
        public  List<UnityEngine.Transform> weaponIcons;
        /// <summary>
        /// Name of the icon under the pointer at mouse-down, kept until mouse-up to check that a
        /// tap lands on the same slot; it is null between presses.
        /// </summary>
        [SerializeField]
        private string selectionStartWith;

        [SerializeField]
        private GiveAwayWeaponHolder giveAwayWeaponHolder;

        [SerializeField]
        private CoinPouchHandler coinPouchHolder;
        /// <summary>
        /// Copy of a secondary icon that follows the pointer during a drag; it is destroyed on
        /// release.
        /// </summary>
        [SerializeField]
        public UnityEngine.Transform currentDrag { get; private set; }
        [SerializeField]
        private bool isMouseDown;

        /// <summary>
        /// Icon instances now in the primary slots, each named after its weapon. Their count also
        /// decides which slot number an unlocked weapon gets. Rebuilt by Init.
        /// </summary>
        [SerializeField]
        private List<UnityEngine.Transform> primaryBases;
        /// <summary>
        /// Same as primaryBases, for up to three secondary slots.
        /// </summary>
        [SerializeField]
        private List<UnityEngine.Transform> secondaryBases;
        /// <summary>
        /// Spawnable prefabs that PerformAction picks by matching their name to the dragged weapon
        /// name.
        /// </summary>
        [SerializeField]
        public GameObject[] secondaryWeapons;
        [SerializeField]
        public List<GiveAwayWeapon> giveAwayWeapons;//prefabs
        /// <summary>
        /// Parent of spawned weapons, so CleanUp can destroy them together.
        /// </summary>
        [SerializeField]
        private UnityEngine.Transform weaponsContainer;
        [SerializeField]
        private UnityEngine.Transform giveAwayContainers;

        [SerializeField]
        private Text primary_base_1_text;
        [SerializeField]
        private Text primary_base_2_text;
        [SerializeField]
        private Text secondary_base_1_text;
        [SerializeField]
        private Text secondary_base_2_text;
        [SerializeField]
        private Text secondary_base_3_text;
        /// <summary>
        /// Labels renamed to the weapon they show, so UpdateCount can find a label by weapon name;
        /// refilled on each UpdateWeapons.
        /// </summary>
        [SerializeField]
        private List<Text> countList;
        public static event WeaponsUIEvent WeaponSwitched;

        /// <summary>
        /// Set by MainChar.Born and cleared by RoundOver; CheckState ignores all input while it is
        /// false.
        /// </summary>
        private bool isRoundRunning;

        /// <summary>
        /// Result of the last tutorial 2 lookup from a collected drop; null when that tutorial is
        /// finished.
        /// </summary>
        private Tutorial tutorial;
        /// <summary>
        /// Subscribes to static events, which outlive this object; OnDestroy removes the same
        /// handlers.
        /// </summary>
        private void Awake ()
        {
                CallBackScript.CallBack += CallBackScriptCallHandler;
                Weapon.CountChanged += OnWeaponCountChangedHandler;
                Weapon.WeaponUnlocked += OnWeaponUnlockedHandler;
                MainChar.WeaponChanged += MainCharWeaponChanged;
                MainChar.RoundOver += OnRoundOverHandler;
                MainChar.Born += OnRoundStartHandler;
                GiveAwayWeapon.Collect += OnGiveAwayWeaponCollect;
                tutorial = null;
        }

        /// <summary>
        /// Only the seven weapon names fly to a slot; other drops are ignored here. When no slot
        /// has that name, slotPosition stays zero and the drop shrinks away in place instead of moving.
        /// </summary>
        private void OnGiveAwayWeaponCollect(string dropName, UnityEngine.Transform giveAway)
        {    
             if (dropName=="Shotgun" || dropName == "Handgun" || dropName == "Mp5" || dropName == "M29" || dropName == "Moltov" || dropName=="Kamikaze Bee" || dropName=="Penguin")
                   {

                       Vector2 slotPosition = Vector2.zero;


			   // The four primary names are looked up among the primary slot icons and the three
			   // others among the secondary ones; the Display methods name those icons after their
			   // weapons.
			   if (dropName=="Shotgun" || dropName == "Mp5" || dropName == "M29" || dropName== "Handgun") {
                                foreach (UnityEngine.Transform t in primaryBases) {
					if (t.name.Equals (dropName)) {
						slotPosition = t.position; 
                                                break;
					}
				  }
			   } else {
			         foreach (UnityEngine.Transform t in secondaryBases) {
                                         if (t.name.Equals (dropName)) {
						slotPosition = t.position; 
                                                break;
					  }
			   	   }
			  }

                       // slotPosition holds a slot transform's position but is treated as a screen point
                       // here, so the target depends on how the slot canvas maps to the screen.
                       Vector2 convertedPos = UnityEngine.Camera.main.ScreenToWorldPoint(slotPosition);
                        
                       if(dropName=="Moltov" || dropName=="Kamikaze Bee" || dropName =="Penguin")
                       {
                         // Tutorial 2 is shown for a collected secondary drop only while that
                         // tutorial is unfinished. It gets its own copy of the drop because the
                         // original is destroyed when its tween ends. The copy sits half a unit
                         // right of and one unit below the converted point: for example, (2, 3)
                         // becomes (2.5, 2, -1).
                         tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(2);
                         if(tutorial!=null)
                         {
                           Vector3 tutorialPosition = new Vector3(convertedPos.x+0.5f,convertedPos.y-1.0f,-1.0f);
                           GameObject dropCopy = Instantiate(giveAway.gameObject);
                           TutorialHandler.Instance.DisplayUI(2,tutorialPosition,dropCopy.transform);
                         }
                       }
                       if(slotPosition.Equals(Vector2.zero))
                       {
			       // Both paths destroy the drop once its 0.5 second tween completes.
			       giveAway.DOScale(Vector2.zero, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                                 Destroy(giveAway.gameObject);
                               });
                       }
                       else
                       {
                             giveAway.DOMove(convertedPos, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                                 Destroy(giveAway.gameObject);
                               });
                      }
                     
                    }
        }
        /// <summary>
        /// Only the OnWeaponIconClick message is handled. The switch event fires only when param
        /// differs from the current weapon's name and the event has handlers.
        /// </summary>
        private void CallBackScriptCallHandler(string Method, string param)
        {

                if (Method == "OnWeaponIconClick") {
                        if (!mainChar.CurrentWeapon.Name.Equals (param) && WeaponSwitched != null) {
                                    WeaponSwitched (param);
			 }
                }
    
        }
      
        private void OnTweenCompleteHandler(UnityEngine.Transform giveAway)
        {
                
        }
        /// <summary>
        /// Round state only gates CheckState; it does not touch the slots.
        /// </summary>
        private void OnRoundStartHandler(MainChar mainChar)
        {
                isRoundRunning = true;
        }

        private void OnRoundOverHandler(MainChar mainChars)
        {
                 isRoundRunning = false;
        }

       /// <summary>
       /// Only primary slots are marked. The slot whose icon is named after the current weapon
       /// plays IconSelected on its parent's Animator and gets a punch-scale; every other primary
       /// slot returns to IconBase.
       /// </summary>
       private void MainCharWeaponChanged (MainChar mainCharacter)
	{
		string name = mainCharacter.CurrentWeapon.Name;
		   foreach (UnityEngine.Transform w in primaryBases) {
                          if(w.name==name){
				w.parent.GetComponent<Animator>().Play("IconSelected");
				w.DOPunchScale(new Vector3(1.2f,1.2f,1.2f),0.25f,10,1f); 
			  }else {
				w.parent.GetComponent<Animator>().Play("IconBase");
			  }
		  }
	}

	/// <summary>
	/// Empties both slot lists and destroys the current icons. Unity destroys objects at the end of
	/// the frame, so the old icons still count as children until then.
	/// </summary>
	private void Init(){
		primaryBases = new List<UnityEngine.Transform> ();
                secondaryBases = new List<UnityEngine.Transform> ();
                CleanUpPrimaryWeapons ();
                CleanUpSecondaryWeapons ();
	}

	/// <summary>
	/// A new primary weapon goes into the next slot number when fewer than two slots are filled:
	/// for example, one filled primary slot gives slot 2. A secondary weapon needs fewer than three
	/// filled slots. The bar is rebuilt whether or not a slot was free.
	/// </summary>
	private void OnWeaponUnlockedHandler (Weapon weapon)
	{
		if (weapon.IsPrimary == true) {
                    if (primaryBases.Count < 2) {
                            mainChar.SetWeapons (true, primaryBases.Count + 1, weapon.Name);
                    }

           	} else if(secondaryBases.Count<3){
				mainChar.SetWeapons (false, secondaryBases.Count + 1, weapon.Name);
		}
		UpdateWeapons (mainChar);
	}
		
	/// <summary>
	/// A slot's button is enabled only while its weapon's count is at least 1, so a count of 0
	/// greys out that icon. The label is refreshed afterwards.
	/// </summary>
	private void OnWeaponCountChangedHandler (Weapon weapon){
		
		if(weapon == null){
			return;
		}
                foreach (UnityEngine.Transform w in secondaryBases) {
                       if(w.name.Equals(weapon.Name)){
		        w.GetComponent<Button>().interactable = (weapon.Count >= 1);
		       }
		 }

               foreach (UnityEngine.Transform w in primaryBases) {
                       if(w.name.Equals(weapon.Name)){
		        w.GetComponent<Button>().interactable = (weapon.Count >= 1);
		       }
		 }
		UpdateCount (weapon);
	}

	/// <summary>
	/// Destroys every child that has no Text component, so each base keeps its count label while
	/// the old icons go.
	/// </summary>
	private void CleanUpPrimaryWeapons(){
		foreach(UnityEngine.Transform child in base_1){
			if(child.GetComponent<Text>()==null){
			      Destroy(child.gameObject);
			} 
		} 
		foreach(UnityEngine.Transform child in base_2){
			if(child.GetComponent<Text>()==null){
			      Destroy(child.gameObject);
			} 
		} 
	}
	private void CleanUpSecondaryWeapons(){
                foreach(UnityEngine.Transform child in secondary_base_1){
			if(child.GetComponent<Text>()==null){
			      Destroy(child.gameObject);
			} 
		} 
               foreach(UnityEngine.Transform child in secondary_base_2){
			if(child.GetComponent<Text>()==null){
			      Destroy(child.gameObject);
			} 
		} 
               foreach(UnityEngine.Transform child in secondary_base_3){
			if(child.GetComponent<Text>()==null){
			      Destroy(child.gameObject);
			} 
		} 
	}
        /// <summary>
        /// Null until a MainChar has been assigned.
        /// </summary>
        public string[] allSelectedWeapons 
	{ 
		get 
		{
			if(mainChar!=null)
			{
                           return mainChar.SelectedWeapons();
			}
			return null;
		}
        }

      /// <summary>
      /// Creates one coin pouch from the prefab and initializes it at once.
      /// </summary>
      public void GenerateCoinPouchHolder()
      {
      Instantiate(coinPouchHolder).Initialize();
      }

       /// <summary>
       /// While tutorial 5 is unfinished, the holder goes to a fixed x of -1 with y between -0.5
       /// and -1; otherwise x is random from 0 to 5 and y from 0.5 to 1. The first prefab whose
       /// ToString equals the name is placed inside the holder, and both are initialized. If no
       /// prefab matches, the holder stays empty and uninitialized.
       /// </summary>
       public void GenerateGiveAwayWeaponHolder(string giveAwayWeaponName,int giveAwayWeaponCount = 1,int extraTime = 0)
       {
		GiveAwayWeaponHolder gWeaponHolder = Instantiate (giveAwayWeaponHolder);
			if(TutorialHandler.Instance.GetUnfinishedTutorialById(5)!=null){ 
                            gWeaponHolder.transform.position = new Vector3 (-1.0f,
                            UnityEngine.Random.Range (-0.5f, -1f), transform.position.z);
                        }else{
                            gWeaponHolder.transform.position = new Vector3 (UnityEngine.Random.Range (0f, 5f),
                            UnityEngine.Random.Range (0.5f, 1f), transform.position.z);
		     }
                if (giveAwayContainers != null) {
                        gWeaponHolder.transform.parent = giveAwayContainers;
                }
                foreach (GiveAwayWeapon g in giveAwayWeapons) {
                        if (g.ToString ().Equals (giveAwayWeaponName)) {
                                GiveAwayWeapon w = Instantiate (g, gWeaponHolder.transform, false);
                                w.name = giveAwayWeaponName;
                                w.Initialize (giveAwayWeaponName, giveAwayWeaponCount, gWeaponHolder, hudUI);
                                gWeaponHolder.Initialize(w,extraTime);
                                break;
                        }
                }
        }

	/// <summary>
	/// Rebuilds the whole bar. It stores the character, clears labels and slots, sorts the selected
	/// names into primary and secondary by the loaded weapon data, and fills the slots. It then
	/// replays a count change for each selected weapon so button states and labels match. Null
	/// names and names unknown to WeaponsManager are skipped.
	/// </summary>
	public void UpdateWeapons (MainChar mainChar)
	{
                this.mainChar = mainChar;
                countList=new List<Text>();
		Init ();
		string[] selectedWeapons = mainChar.SelectedWeapons ();
		List<string> primaryWeapons = new List<string> ();
		List<string> secondaryWeapons = new List<string> ();
		foreach (string s in selectedWeapons) {
			if (s != null) {
				if (!string.IsNullOrEmpty (s) || !s.Equals ("null")) {
					Weapon w = WeaponsManager.Instance.GetWeaponByName (s);
					if (w != null) {
						if (w.IsPrimary) {
							primaryWeapons.Add (s);
						} else {
							secondaryWeapons.Add (s);
						}
					}
				}
			}
		}
		
		DisplayPrimaryWeapons (primaryWeapons);
		DisplaySecondaryWeapons (secondaryWeapons);
		// Update Weapons count
		foreach(string s in selectedWeapons){
			if (s != null) {
			Weapon w = WeaponsManager.Instance.GetWeaponByName (s);
			if(w!=null){
				 	OnWeaponCountChangedHandler(w);
				}
			}
		}
	}

	/// <summary>
	/// Fills at most two primary slots in list order, ignoring further names. Each icon and its
	/// label are renamed to the weapon so later lookups by name find them. With only one weapon,
	/// base_2 is hidden.
	/// </summary>
	private void DisplayPrimaryWeapons(List<string> primaryWeapons){
		CleanUpPrimaryWeapons ();
		List<UnityEngine.Transform> iconPrefabs = new List<UnityEngine.Transform> ();
		foreach(String s in primaryWeapons){
			iconPrefabs.Add (GetWeaponIconPrefabByName (s));
		}
		UnityEngine.Transform newTransform = null;
		if (iconPrefabs.Count > 0) {
			base_1.gameObject.SetActive(true);
                      	newTransform = Instantiate (iconPrefabs [0], new Vector3 (base_1.position.x, base_1.position.y, base_1.position.z),
				Quaternion.identity, base_1);
			newTransform.name = primaryWeapons [0];
            if(primary_base_1_text!=null){
                 primary_base_1_text.name = newTransform.name;
                 countList.Add (primary_base_1_text);
            }
	    primaryBases.Add (newTransform);
		}
		if (iconPrefabs.Count > 1) {
                        base_2.gameObject.SetActive(true);
			newTransform = Instantiate (iconPrefabs [1], new Vector3 (base_2.position.x, base_2.position.y, base_2.position.z), 
				Quaternion.identity, base_2);
			newTransform.name = primaryWeapons [1];
                        if(primary_base_2_text!=null){
                           primary_base_2_text.name = newTransform.name;
                           countList.Add (primary_base_2_text);
                        }
		       primaryBases.Add (newTransform);
		}else{
                                base_2.gameObject.SetActive(false);
                     }
		//Update count of primary weapons
		foreach(string w in primaryWeapons){
			UpdateCount(WeaponsManager.Instance.GetWeaponByName(w));	
		}
		
	}

	/// <summary>
	/// Returns the first icon prefab named exactly like the weapon, or null.
	/// </summary>
	private UnityEngine.Transform GetWeaponIconPrefabByName(string weaponName){
		foreach(UnityEngine.Transform g in weaponIcons){
			if(g.name.Equals(weaponName)){
				return g;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Works like the primary version but with three slots, hiding each slot that has no weapon.
	/// For example, two secondary weapons leave secondary_base_3 inactive.
	/// </summary>
	private void DisplaySecondaryWeapons(List<string> secondaryWeapons){
		CleanUpSecondaryWeapons ();
		List<UnityEngine.Transform> iconPrefabs = new List<UnityEngine.Transform> ();
		foreach(String s in secondaryWeapons){
			iconPrefabs.Add (GetWeaponIconPrefabByName (s));
		}
		UnityEngine.Transform newTransform = null;
		if (iconPrefabs.Count > 0) {
                        secondary_base_1.gameObject.SetActive(true);
			newTransform = Instantiate (iconPrefabs [0], new Vector3 (secondary_base_1.position.x, 
				secondary_base_1.position.y, secondary_base_1.position.z),
				Quaternion.identity, secondary_base_1);
			newTransform.name = secondaryWeapons [0];
                        if(secondary_base_1_text!=null){
                        secondary_base_1_text.name = newTransform.name;
        		countList.Add (secondary_base_1_text);
                        }
		      secondaryBases.Add (newTransform);
		}else{
                   secondary_base_1.gameObject.SetActive(false);
                }
		if (iconPrefabs.Count > 1) {
                      secondary_base_2.gameObject.SetActive(true);
			newTransform = Instantiate (iconPrefabs [1], 
				new Vector3 (secondary_base_2.position.x, secondary_base_2.position.y, secondary_base_2.position.z), 
				Quaternion.identity, secondary_base_2);
			newTransform.name = secondaryWeapons [1];
                        if(secondary_base_2_text!=null){
           		secondary_base_2_text.name = newTransform.name;
			countList.Add (secondary_base_2_text);
                        }
			secondaryBases.Add (newTransform);
        }else{
                   secondary_base_2.gameObject.SetActive(false);
                }
		if (iconPrefabs.Count > 2) {
                     secondary_base_3.gameObject.SetActive(true);
			newTransform = Instantiate (iconPrefabs [2], 
				new Vector3 (secondary_base_3.position.x, secondary_base_3.position.y, secondary_base_3.position.z), 
				Quaternion.identity, secondary_base_3);
			newTransform.name = secondaryWeapons [2];
                        if(secondary_base_3_text!=null){
			secondary_base_3_text.name = newTransform.name;
			countList.Add (secondary_base_3_text);
                        }
			secondaryBases.Add (newTransform);
                    }
		else{
                    secondary_base_3.gameObject.SetActive(false);
                 }
                //Update count of secondary weapons
		foreach(string w in secondaryWeapons){
			Weapon weapon = WeaponsManager.Instance.GetWeaponByName(w);
 			if(weapon!=null){
				   UpdateCount(weapon);
			   }
		   }
	}
	

	void Update(){
		CheckState ();
	}

	/// <summary>
	/// Handles press, drag and release in that order each frame, so a press and a release in the
	/// same frame are both handled.
	/// </summary>
	void CheckState(){
		if (!isRoundRunning) {
			return;
		}
		if (Input.GetMouseButtonDown (0)) {
			// A ray with zero direction only hits the collider at the pointer's point.
			RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);
			if (hit.collider != null && hit.collider.tag.Equals ("slots")) {
				UnityEngine.Transform slot = hit.collider.transform;
				// Child 1 of a slot is read as its icon; slots with fewer children are ignored.
				if (slot.childCount > 1) {
					selectionStartWith = slot.GetChild (1).name;
					// Only secondary weapons start a drag, and only when the icon's sprite alpha
					// is at least 0.99. For a primary icon, the name recorded above is all that is
					// kept, for the tap check on release.
					if (selectionStartWith != "infinite" && selectionStartWith != "Text"
						&& WeaponsManager.Instance.GetWeaponByName (selectionStartWith).IsPrimary==false) {
                                        if (slot.GetChild(1).GetComponent<SpriteRenderer>().color.a >= 0.99f)
						{
							currentDrag = Instantiate (slot.GetChild (1), 
								new Vector3 (slot.position.x, slot.position.y, slot.position.z), Quaternion.identity);
							currentDrag.name = slot.GetChild (1).name;
							currentDrag.DOPunchScale(new Vector3(2f,2f,2f),0.25f,10,1f);
							isMouseDown = true;
						}
					}
				}
			}
		}
	
		if (isMouseDown && currentDrag != null) {
			Vector3 pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			// z is set to 0 so the drag copy sits on the gameplay plane rather than at the depth
			// ScreenToWorldPoint returns.
			pos.z = 0f;
			currentDrag.position = pos;
		}

		// Releasing on a slot whose icon matches the pressed one switches to that weapon if it is
		// primary and not already current. So a dragged secondary weapon released on any slot is
		// not fired, while releasing it elsewhere fires it at the drop point. In every case the
		// drag copy is destroyed and the pressed name is cleared.
		if (Input.GetMouseButtonUp (0)) {
			isMouseDown = false;
			RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);
			if (selectionStartWith != "infinite" && selectionStartWith != "Text" 
				&& hit.collider != null && hit.collider.tag.Equals ("slots")) {
				if (hit.collider.transform.childCount > 1) {
					string endWith = hit.collider.transform.GetChild (1).name;
					if (selectionStartWith != null &&  selectionStartWith.Equals (endWith)) {
						if (!mainChar.CurrentWeapon.Name.Equals (endWith) && WeaponsManager.Instance.GetWeaponByName (endWith).IsPrimary && WeaponSwitched != null) {
                                                     WeaponSwitched (endWith);
						}
					}
				}
			} else {
					if (currentDrag != null) {
						PerformAction(currentDrag.name,currentDrag.position);
					}
			}
			if (currentDrag != null) {
				Destroy (currentDrag.gameObject);
			}
			selectionStartWith = null;
		}
	}


	/// <summary>
	/// pos arrives already in world space from the drag. The weapon prefab is chosen by name
	/// from secondaryWeapons. The three known weapons use a fixed start height, for example
	/// Moltov starts at y 5 and 4 units left of the release x.
	/// </summary>
	public void PerformAction(string weaponName,Vector3 pos){
	     // Every spawned weapon is placed at z 0.
	     pos.z=0f;
	     GameObject wToBeFired = null;
	        for(int i = 0; i<secondaryWeapons.Length; i++){
			if(secondaryWeapons[i].name.Equals(weaponName)){
			    wToBeFired = secondaryWeapons[i];
			    break;
			}
		}

		 if (wToBeFired != null) {
			
				GameObject spawnedWeapon = Instantiate (wToBeFired);
	                        float yPos = 0f;
				float x = pos.x;
					// Penguin ignores the release point: x is fixed at -2 and y is random between
					// -1.0 and -1.25. A name found in secondaryWeapons but not listed here spawns
					// at the release x with y 0.
					switch (wToBeFired.name) {
					case "Penguin":
						x = -2.0f;
						yPos = UnityEngine.Random.Range (-1.0f, -1.25f);
					        // Each case initializes the spawned component with the prefab name and
					        // lowers its Count by one.
					        spawnedWeapon.GetComponent<Penguin> ().Initialize (wToBeFired.name);
						spawnedWeapon.GetComponent<Penguin>().Count-=1;
						break;
					case "Kamikaze Bee":
						yPos = 5f;
						x -= 4f;
					        spawnedWeapon.GetComponent<KamikazeBee> ().Initialize (wToBeFired.name);
						spawnedWeapon.GetComponent<KamikazeBee>().Count-=1;
						break;
					case "Moltov":
						yPos = 5f;
						x -= 4f;
						spawnedWeapon.GetComponent<Molotov> ().Initialize (wToBeFired.name);
						spawnedWeapon.GetComponent<Molotov>().Count-=1;
						break;
					default:
						break;
					}
					spawnedWeapon.transform.position = new Vector3 (x, yPos, pos.z);
					if (weaponsContainer != null) {
						spawnedWeapon.transform.parent = weaponsContainer;
					}
		
			}
	}

		/// <summary>
		/// Writes the count into every label named after the weapon; does nothing while countList
		/// is null or empty.
		/// </summary>
		private void UpdateCount(Weapon weapon){
			if(weapon!=null && countList!=null && countList.Count>0){
				foreach(Text label in countList){
				   if(label != null && label.name.Equals(weapon.Name)){
					   label.text = weapon.Count.ToString();
				   }
				}
			}
		}

		/// <summary>
		/// Removes spawned weapons, any drag copy and all give-away holders, leaving the slot icons
		/// in place.
		/// </summary>
		public void CleanUp(){
			if(weaponsContainer!=null){
				foreach(UnityEngine.Transform child in weaponsContainer){
					Destroy(child.gameObject);
				}
			}
			if(currentDrag!=null){
				Destroy(currentDrag.gameObject);
			}
			if(giveAwayContainers!=null){
				foreach(UnityEngine.Transform child in giveAwayContainers){
					Destroy(child.gameObject);
				 }
			}
		}

	/// <summary>
	/// Clears drag state and removes each handler added in Awake, so the static events no longer
	/// call into this destroyed object.
	/// </summary>
	void OnDestroy(){
	        currentDrag = null;
		isMouseDown = false;
		selectionStartWith = null;
		
		Weapon.CountChanged -= OnWeaponCountChangedHandler;
    		CallBackScript.CallBack -= CallBackScriptCallHandler;
    		Weapon.WeaponUnlocked -= OnWeaponUnlockedHandler;
    		MainChar.WeaponChanged -= MainCharWeaponChanged;
        	MainChar.RoundOver -= OnRoundOverHandler;
        	MainChar.Born -= OnRoundStartHandler;
                GiveAwayWeapon.Collect -= OnGiveAwayWeaponCollect;
   }


}
