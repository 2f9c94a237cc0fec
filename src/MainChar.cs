using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using DragonBones;

public delegate void MainCharEvent(MainChar mainChar);


[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class MainChar : MonoBehaviour
{

	

	private double totalHealth;
	private double origionalHealth;
	
	
	[SerializeField]
	public GameInit gameInit;
	
	
	[SerializeField]
	private const float power = 1f;

	[SerializeField]
	private string name;

	[SerializeField]
	private UnityEngine.Transform hand;
	
	[SerializeField]
	private string description;
	
	[SerializeField]
	private string current_weapon;
	
	[SerializeField]
	private string primary_weapon_1;
	
	[SerializeField]
	private string primary_weapon_2;
	
	[SerializeField]
	private string secondary_weapon_1;
	
	[SerializeField]
	private string secondary_weapon_2;
	
	[SerializeField]
	private string secondary_weapon_3;
	
	[SerializeField]
	private int enemyKilled = 0;
	
	[SerializeField]
	private int giveAwayWeapons = 0;

	[SerializeField]
	private int coinsEarned;
	public int CoinsEarned { get { return coinsEarned; } }

	[SerializeField]
	private int bonusEarned; // between Overall Multikills & Combined gifts
	public int BonusEarned { get { return bonusEarned; } }

	[SerializeField]
	private Weapon currentWeapon;
	
	public Bullet BulletRef;
	
	[SerializeField]
	private bool isPressed = false;
	
	[SerializeField]
	private bool isWeaponThrown = false;
	
	[SerializeField]
	private bool isAnimationPlaying = false;
	
	[SerializeField]
	private HudUI hudUI;

	[SerializeField]
	private NPCHudUI npchudUI;
	
	[SerializeField]
	private WeaponsUI weaponUi;
	
	[SerializeField]
	private SqliteDatabase database;
	
	public static event MainCharEvent Killed;
	public static event MainCharEvent Born;
	public static event MainCharEvent RoundOver;
	public static event MainCharEvent GameWin;
	public static event MainCharEvent GameLose;
	public static event MainCharEvent GamePotion;
	public static event MainCharEvent WeaponChanged;

	[SerializeField]
	private MultikillData multikillData;

	// also accessed by PauseUI
	public bool AdsUsed { get; set; } // ads used to revive
	public int AttemptCount { get; set; } // number of times revive ads used
	public int RoundCoins { get; private set; } // coins per round as in upper right corner

	private bool healthGiven = false;

	private UnityArmatureComponent _armatureComponent;
	
	[SerializeField]
	private DragonBones.Animation animator = null;

	private bool paused;

	private bool even;

	private Tutorial tutorial;

	
	public void Initialize() {
		database = new SqliteDatabase(GameData.DATABASE_NAME);
		
		string sql = "select * from Player";
		DataTable dataTable = database.ExecuteQuery(sql);
		List<DataRow> rows = dataTable.Rows;
		foreach (var row in rows) {
			Initialize(row["name"].ToString(),
			           row["description"].ToString(),
			           int.Parse(row["total_health"].ToString()),
			           row["current_weapon"].ToString(),
			           row["primary_weapon_1"],
			           row["primary_weapon_2"],
			           row["secondary_weapon_1"],
			           row["secondary_weapon_2"],
			           row["secondary_weapon_3"]);
		}

		_armatureComponent = GetComponent<UnityArmatureComponent>();
		if(_armatureComponent != null)
		{
			animator = _armatureComponent.armature.animation;
			
		}

		enemyKilled = 0;
		giveAwayWeapons = 0;
		
		hudUI = FindObjectOfType(typeof(HudUI)) as HudUI;
		npchudUI = FindObjectOfType(typeof(NPCHudUI)) as NPCHudUI;
		
		if (hudUI != null) {
			
			// reset quiver
			hudUI.ResetQuiver();
		}
		
		// update weapon section
		UpdateWeaponHUD();
		
		// change weapon ui
		OnWeponSwitchHandler(current_weapon);
		
		// starting health bar
		if (hudUI != null) {
			hudUI.StartHealthBar(origionalHealth);
		}
		
		// add some events
		AddEvents();
		
		// display ui
		DisplayHudUI(true);

		// reset static
		MainChar.signature = 0;

		multikillData = new MultikillData();

		// dispatch born event
		if (Born != null) {
			Born(this);
		}
		// play normal game
		SoundManager.Instance.PlayState(SoundManager.State.Normal);

		AttemptCount = 0;

		coinsEarned = 0;
		bonusEarned = 0;
		healthGiven = false;
		paused = cardFoundAnim = false;
		finalWave = false;
		RoundCoins = 0;

		// update ui immediatley
		if(hudUI != null) {
			// call function explicitly to reset
			hudUI.OnCoinsChangedHandler(RoundCoins);
		}

		// if tutorial then stop until tutorial completed;
		tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(1);
		if(tutorial != null)
			paused = true;
	}
	
	private void DisplayHudUI(bool show = false) {
		if(hudUI != null) {
			// set the values from main char
			hudUI.ChangeHealthUI(totalHealth);
			
			if(show)
				hudUI.Show();
			else
				hudUI.Hide();
			
		}

		if(npchudUI != null) {
			// only show if player's gf is available
			if(NPCManager.Instance.Available) {
				if(show)
					npchudUI.Show();
				else
					npchudUI.Hide();
			} else
				npchudUI.Hide();
		}
	}
	
	private void AddEvents() {
		
		EnemyCharacter.EnemyAttack += OnEnemyAttackHandler;
		EnemyCharacter.EnemyTutorial += OnEnemyTutorialHandler;
		
		WeaponsUI.WeaponSwitched += OnWeponSwitchHandler;
		EnemyCharacter.Enemykilled += OnEnemyCharacterKilledHandler;
		
		GiveAwayWeaponHolder.Added += OnGiveAwayWeaponAvailableHandler;
		GiveAwayWeaponHolder.Removed += OnGiveAwayWeaponRemovedHandler;
		GiveAwayWeapon.HealthChanged += OnHealthChangeHandler;
		GiveAwayWeapon.PotionChanged += OnPotionsChangeHandler;
		GiveAwayWeapon.CoinsRecieved += OnCoinsRecievedHandler;
		CoinPouchHandler.CoinChanged += OnCoinsRecievedHandler;
		GiveAwayWeapon.NPCFound += OnNPCRecievedHandler;
		
		MultikillData.Multikill += OnMultikillHandler;
		
		HudUI.GAME_PAUSED += OnGamePausedHandler;
		CardFoundHandler.GAME_PAUSED += CardFoundHandler_GAME_PAUSED;
		PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;

		PauseUI.REPLAY += OnGameRaplayHandler;
		PauseUI.SHOW_MAIN_MENU += OnShowMainMenuHandler;

		EnemyManager.FinalWave += OnFinalWaveGenerated;
		
		if (_armatureComponent != null)
		{
			_armatureComponent.AddEventListener("loopComplete", AnimationEventHandler);
		}
	}

	void OnGameRaplayHandler() {
		// cleanup
		CleanUp();
		
		// restart round
		if(gameInit != null)
			gameInit.StartRound();
	}

	void OnShowMainMenuHandler() {
		// cleanup
		CleanUp();
	}

	private bool finalWave;
	void OnFinalWaveGenerated(bool generated) {
		// maintain flag
		finalWave = true;
	}

	private bool cardFoundAnim;
	void CardFoundHandler_GAME_PAUSED (bool c_paused)
	{
		cardFoundAnim = c_paused;

		if (animator != null) {
			animator.timeScale= c_paused ? 0 : 1;
		}
	}
	
	
	private void OnGamePausedHandler(){
		
		isPressed = false;
		
		paused = true;
		
		if (animator != null) {
			animator.timeScale = 0f;
		}
	}
	
	private void OnGameUnPausedHandler(){
		paused = false;
		isWeaponThrown = false;
		if (animator != null) {
			animator.timeScale = 1f;
		}
	}
	
	private void OnMultikillHandler(MultikillData data) {
		// show multkill actually 
		int change = GameData.Instance.Multikill;

		// create the reqward slot
		GameObject slot = Instantiate(TapObjectPool.Instance.multikillObject, data.Position, Quaternion.identity);
		slot.GetComponent<MultikillReleaseScript>().Initialize("Multikill_Text");

		change = RootUI.cleared ? change/GameData.Instance.ReplayCoinsDevider : change;

		// update round coins
		RoundCoins += change;

		CallBackScript callback = MessagePool.Instance.GetPooledObject();
		callback.transform.position = data.Position;
		callback.Tween(change.ToString ());

		// update multikill in bonus
		bonusEarned += change;

		if (GameData.Instance.IsVibrationOn) {
			#if UNITY_EDITOR
			#elif UNITY_ANDROID || UNITY_IPHONE
			Handheld.Vibrate();
			#endif
		}

		if(hudUI != null) {
			// call function explicitly to reset for screenshot
			hudUI.OnCoinsChangedHandler(RoundCoins);
		}
	}

	private void OnHealthChangeHandler(int change) {
		// update totalHealth
		totalHealth += change;

		// update UI
		if(hudUI != null) {
			hudUI.ChangeHealthUI(totalHealth);
		}
	}
	
	private void OnPotionsChangeHandler(int change) {
		// update in GameData
		GameData.Instance.Potions += change;
	}

	void OnNPCRecievedHandler(int change) {
		NPCManager.Instance.ParseData(1);

		// if available then show ui
		if(NPCManager.Instance.Available && npchudUI != null)
			npchudUI.Show();
	}
	
	private void OnCoinsRecievedHandler(int change) {
		// update coins
		RoundCoins += RootUI.cleared ? change/GameData.Instance.ReplayCoinsDevider : change;
		// update coins for end of game
		bonusEarned += RootUI.cleared ? change/GameData.Instance.ReplayCoinsDevider : change;

		if(hudUI != null) {
			// call function explicitly to reset for screenshot
			hudUI.OnCoinsChangedHandler(RoundCoins);
		}
	}
	
	private void OnGiveAwayWeaponAvailableHandler(Weapon weapon) {
		giveAwayWeapons += 1;
	}
	
	private void OnGiveAwayWeaponRemovedHandler(Weapon weapon) {
		giveAwayWeapons -= 1;
	}
	
	private void RemoveEvents() {
		
		EnemyCharacter.EnemyAttack -= OnEnemyAttackHandler;
		EnemyCharacter.EnemyTutorial -= OnEnemyTutorialHandler;

		WeaponsUI.WeaponSwitched -= OnWeponSwitchHandler;
		EnemyCharacter.Enemykilled -= OnEnemyCharacterKilledHandler;
		
		GiveAwayWeaponHolder.Added -= OnGiveAwayWeaponAvailableHandler;
		GiveAwayWeaponHolder.Removed -= OnGiveAwayWeaponRemovedHandler;
		GiveAwayWeapon.HealthChanged -= OnHealthChangeHandler;
		GiveAwayWeapon.PotionChanged -= OnPotionsChangeHandler;
		GiveAwayWeapon.CoinsRecieved -= OnCoinsRecievedHandler;
		CoinPouchHandler.CoinChanged -= OnCoinsRecievedHandler;
		GiveAwayWeapon.NPCFound -= OnNPCRecievedHandler;

		MultikillData.Multikill -= OnMultikillHandler;
		
		HudUI.GAME_PAUSED -= OnGamePausedHandler;
		CardFoundHandler.GAME_PAUSED -= CardFoundHandler_GAME_PAUSED;
		PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;

		PauseUI.REPLAY -= OnGameRaplayHandler;
		PauseUI.SHOW_MAIN_MENU -= OnShowMainMenuHandler;

		EnemyManager.FinalWave -= OnFinalWaveGenerated;

		if (_armatureComponent != null)
		{
			_armatureComponent.RemoveEventListener("loopComplete", AnimationEventHandler);
		}
		
		StopAllCoroutines();
	}

	
	private void OnEnemyCharacterKilledHandler(IEnemyCharacter enemy, Weapon weapon, Vector3 Position) {
		enemyKilled += 1;
		
		
		// check for multistrike 
		DetectMultiKill(weapon, Position);
		
		// update coins counts
		int killedCoins = RootUI.cleared ? enemy.Coins/GameData.Instance.ReplayCoinsDevider : enemy.Coins;
		coinsEarned += killedCoins;
		RoundCoins += killedCoins;

		// show earning over killed enemy
		CallBackScript callback = MessagePool.Instance.GetPooledObject();
		// parking at the enemy position
		callback.transform.position = Position;
		callback.Tween(killedCoins.ToString());
		
		// update ingdicator if all the enemies are killed
		// show retry ui
		if(enemyKilled >= EnemyManager.Instance.TotalEnemy) {
			ShowGameOverUI(true);
		}
		
		if(hudUI != null) {
			// call function explicitly to reset for screenshot
			hudUI.OnCoinsChangedHandler(RoundCoins);
		}
	}

	private void DetectMultiKill(Weapon weapon, Vector3 Position) {
		if(weapon != null) {
			switch (weapon.Name) {
			case "Shotgun":
			case "Kamikaze Bee":
			case "Moltov":
				multikillData.Add(weapon, Position);
				break;
			}
		}
	}
	
	
	private void OnWeponSwitchHandler(string weaponName){
		
		current_weapon = weaponName;
		
		// get weapon information
		currentWeapon = WeaponsManager.Instance.GetWeaponByName(current_weapon);
		
		// save weapon in db
		string sql = "UPDATE Player SET current_weapon = '"+(current_weapon ?? "").Replace("'", "''")+"'";
		database.ExecuteNonQuery(sql);
		
		// change weapon ui
		hudUI.OnWeaponsSwitchedHandler(current_weapon);
		
		
		// change transform
		ChooseCurrentCharTransformBasedOnWeapon();
		
		SFXManager.Instance.PlaySoundTap();
		
		// dispatch event
		if (WeaponChanged != null) {
			WeaponChanged(this);
		}
	}
	
	public void UpdateWeaponHUD() {
		weaponUi = FindObjectOfType(typeof(WeaponsUI)) as WeaponsUI;
		if (weaponUi != null) {
			weaponUi.UpdateWeapons(this);
		}
	}
	
	private void ChooseCurrentCharTransformBasedOnWeapon(){
		if(currentWeapon.HasQuiver && hudUI != null && hudUI.QuiverCounter < hudUI.MaxQuiver){
			
			if(current_weapon == "Mp5" || current_weapon == "M29" || current_weapon == "Handgun") {
				if(hudUI.QuiverCounter <= 0){
					animator.Play(current_weapon+"_Reload", -1);
					SFXManager.Instance.PlaySound(SFXManager.Instance.ShotgunReload, false, false);
				}
				else{
					animator.Play(current_weapon+"_Idle", -1);
				}
			}
			else{
				animator.Play(current_weapon+"_Reload", -1);
				SFXManager.Instance.PlaySound(SFXManager.Instance.ShotgunReload, false, false);
			}
		}
		else if(isPressed){
			animator.Play(current_weapon+"_Shoot", 1);
			ThrowBullet();
			
			isWeaponThrown = true;
		}
		else{
			animator.Play(current_weapon+"_Idle", -1);
		}
	}
	
	void Update() {
		if (paused) {
			return;
		}

		if (EventSystem.current.IsPointerOverGameObject ())
			return;

		if(Input.GetMouseButtonDown(0) && GUIUtility.hotControl == 0) {
			if(weaponUi.currentDrag != null) {
				isPressed = false;
				return;
			}
			
			// touch position 
			Vector3 touchPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			
			// raycast to find the hit obj
			RaycastHit2D hit = Physics2D.Raycast(touchPoint, Vector2.zero);
			
			// determine angle for allowed shot
			Vector2 vector = GetForceFrom(hand.transform.position, touchPoint);
			float angle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
			
			// retrive collider from hit
			Collider2D collider = hit.collider;
			if(collider != null ) {
				
				if(collider.tag.Equals("slots")) {
					isPressed = false;
					return;
				}
				
				if(collider.tag.Equals("giveaway")) {
					
					// reveal the card content
					collider.GetComponent<GiveAwayWeaponHolder>().Reveal();
					
					if(weaponUi != null) {
						weaponUi.UpdateWeapons(this);
					}
					
					isPressed = false;
					
					return;
				}

				if(collider.tag.Equals("CoinPouch")) {
					// reveal the pouch image
					collider.GetComponent<CoinPouchHandler>().Reveal();
				}
			}
			
			
			if(angle > 90f || angle < -90f){
				isPressed = false;
			}
			else if(!isWeaponThrown){

				if(currentWeapon.HasQuiver) {
					if(hudUI.QuiverCounter > 0) {
						isPressed = true;
						
						animator.Play(current_weapon+"_Shoot", 1);
						ThrowBullet();
						
						isWeaponThrown = true;
					}
				}
				else {
					isPressed = true;

					animator.Play(current_weapon+"_Shoot", 1);
					ThrowBullet();
					
					isWeaponThrown = true;
				}
			}
			
			isPressed = angle <= 90f && angle >= -90f;
			
		}
		
		if(Input.GetMouseButtonUp(0)) {
			isPressed = false;
		}
		
	}
	
	private void AnimationEventHandler(string type, EventObject eventObject)
   	{
		StartCoroutine(AnimationEventHandlerInternal(type, eventObject));
	}
	
	private IEnumerator AnimationEventHandlerInternal(string type, EventObject eventObject) {
		switch(type){
		case "loopComplete":
			Weapon weapon = WeaponsManager.Instance.GetWeaponByName(current_weapon);
			if(eventObject.animationState.name == current_weapon+"_Reload") {
				hudUI.QuiverFiller();
			}
			
			if(isPressed){
				if(weapon.HasQuiver && hudUI != null && hudUI.QuiverCounter <= 0){
					if(currentWeapon.Count > 0){
						animator.Play(current_weapon+"_Reload", -1);
						SFXManager.Instance.PlaySound(SFXManager.Instance.ShotgunReload, false, false);
					} else {
						OnWeponSwitchHandler("Shotgun");
					}
				}
				else{
					animator.Play(current_weapon+"_Shoot", 1);
					ThrowBullet();
				}
			}
			else{
				isWeaponThrown = false;
				if(weapon.HasQuiver && hudUI != null && hudUI.QuiverCounter < hudUI.MaxQuiver){
					
					if(current_weapon == "Mp5" || current_weapon == "M29" || current_weapon == "Handgun") {
						if(currentWeapon.Count <= 0)
							OnWeponSwitchHandler("Shotgun");
						else if(hudUI.QuiverCounter <= 0){
							animator.Play(current_weapon+"_Reload", -1);
							SFXManager.Instance.PlaySound(SFXManager.Instance.ShotgunReload, false, false);
						}
						else{
							animator.Play(current_weapon+"_Idle", -1);
						}
					}
					else{
						yield return new WaitForSeconds(0.15f);
						if(!isWeaponThrown){
							animator.Play(current_weapon+"_Reload", -1);
							SFXManager.Instance.PlaySound(SFXManager.Instance.ShotgunReload, false, false);
						}
					}
				}
				else{
					animator.Play(current_weapon+"_Idle", -1);
				}
			}
			break;
		}
		
		yield return new WaitForEndOfFrame();
	}
	
	
	private void ThrowBullet(){
		
		// touch position 
		Vector3 touchPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		// determine angle for allowed shot
		Vector3 vector = GetForceFrom(hand.transform.position, touchPoint);
		float angle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
		
		
		Collider2D[] colliders = Physics2D.OverlapCircleAll(touchPoint, 1f);
		if(colliders != null && colliders.Length > 0) {
			
			
			foreach(Collider2D collider in colliders) {
				
				IEnemyCharacter hitEnemy = collider.GetComponent<IEnemyCharacter>();
				if(hitEnemy != null) {
					hitEnemy.EnableForHit();
				}
			}
		}
		
		
		if(current_weapon.Equals("Shotgun") && hudUI.QuiverCounter > 0) {
			Bullet bullet = null;

			// increment signature for multikille
			signature++;

			// spread five shots 1.5 degrees apart
			for(int i=-2;i<=2;i++){
				float fireAngle = angle+(i*1.5f);
				bullet = CreateArrow(fireAngle);
				bullet.Throw(new Vector2(vector.x, vector.y), fireAngle, touchPoint.x+1f);
			}
			bullet.Weapon.Count -= 1;

			if(even) {
				SFXManager.Instance.PlaySound(SFXManager.Instance.Shotgun, false, false);
			} else {
				SFXManager.Instance.PlaySound(SFXManager.Instance.Shotgun2, false, false);
			}
            even = !even;
		
		} else if(current_weapon.Equals("Handgun") && hudUI.QuiverCounter > 0) {
			Bullet bullet = null;

			// create one arrow
			bullet = CreateArrow(angle);
			if(bullet.Weapon.Count > 0) {
				bullet.Throw(new Vector2(vector.x, vector.y), angle, touchPoint.x);
				bullet.Weapon.Count -= 1;

				SFXManager.Instance.PlaySound(SFXManager.Instance.Handgun, false, false);
			} else {
				Destroy(bullet.gameObject);
				OnWeponSwitchHandler("Shotgun");
			}
			
		} else if(current_weapon.Equals("M29")) {
			Bullet bullet = null;
			// make fire angle between -4 and 4
			float fireAngle = angle + UnityEngine.Random.Range(-4f, 4f);
			
			bullet = CreateArrow(fireAngle);
			if(bullet.Weapon.Count > 0) {
				bullet.Throw(new Vector2(vector.x, vector.y), fireAngle, touchPoint.x);
				bullet.Weapon.Count -= 1;
				SFXManager.Instance.PlaySound(SFXManager.Instance.M29, false, false);
			} else {
				Destroy(bullet.gameObject);
				OnWeponSwitchHandler("Shotgun");
			}
		} else if(current_weapon.Equals("Mp5")) {
			Bullet bullet = null;
			// make fire angle between -15 and 15
			for(int i=0;i<2;i++) {
				float fireAngle = angle + UnityEngine.Random.Range(-15f, 15f);
				
				bullet = CreateArrow(fireAngle);
				if(bullet.Weapon.Count > 0) {
					bullet.Throw(new Vector2(vector.x, vector.y), fireAngle, touchPoint.x);
					bullet.Weapon.Count -= 1;
					SFXManager.Instance.PlaySound(SFXManager.Instance.Mp5, false, false);
				} else {
					Destroy(bullet.gameObject);
					OnWeponSwitchHandler("Shotgun");
					break;
				}
			}
		}
	}
	

	
	private Bullet CreateArrow(float angle){
		Bullet bullet = Instantiate(BulletRef);
		bullet.Initialize(current_weapon);
		bullet.transform.SetParent(hand);
		bullet.transform.position = hand.transform.position;
		bullet.transform.eulerAngles = new Vector3(0f, 0f, angle);
		return bullet;
	}
	
	
	private void OnEnemyTutorialHandler(IEnemyCharacter enemy) {
		paused = false;
	}
	
	private void OnEnemyAttackHandler(IEnemyCharacter enemy) {
		totalHealth -= enemy.Damage;
		
		
		Node node = NodesManager.Instance.GetNodeById(RootUI.selectedLevel); 

		if (totalHealth < 30 && ! node.Cleared && node.PlayedCount > 0 && ! healthGiven) {
			WeaponsUI wUI = FindObjectOfType(typeof(WeaponsUI)) as WeaponsUI;
			wUI.GenerateGiveAwayWeaponHolder ("Health", node.HealthOnReplay, 0);
			healthGiven = true;
		}
		
		// update UI
		if(hudUI != null) {
			hudUI.ChangeHealthUI(totalHealth);
		}
		
		// check death
		if(totalHealth <= 0) {
			RemoveEvents();
			ShowGameOverUI (false);
		}
	}

	void ShowGameOverUI (bool levelCleared = false)
	{
		// dispatch round over event
		if (RoundOver != null) {
			RoundOver(this);
		}

		// disable pause button
		if(hudUI != null)
		{
			hudUI.ActivatePause(false);
		}
		// stop normal game music, for game over music
		SoundManager.Instance.PlayState(SoundManager.State.End);

		// display game over
		StartCoroutine("DisplayGameOverNow", levelCleared);
	}

	// handle player potion response 
	public void HandlePosionResponse(bool stayInGame = false) {

		Time.timeScale = 1;
		print (string.Format
		       (
			"MainChar->HandlePosionResponse:: stayInGame ? {0},final wave: {1}, killed: {2}, total : {3}, weapon {4}, count: {5}",
			stayInGame,
			finalWave,
			enemyKilled,
			EnemyManager.Instance.TotalEnemy,
			current_weapon,
			currentWeapon.Count)
		       );
		
		if(stayInGame){
			if(hudUI != null)
			{
				hudUI.ActivatePause(true);
				hudUI.ResetQuiver();
			}
			
			enemyKilled += EnemyManager.Instance.RemoveAllEnemy();
			
			NPCManager.Instance.RemoveAllNPC();
			
			if (weaponUi != null) {
				weaponUi.CleanUp ();
			}

			totalHealth = origionalHealth;
			hudUI.ChangeHealthUI(totalHealth);			
			hudUI.OnWeaponsSwitchedHandler(current_weapon);
			
			AddEvents();
			
			isWeaponThrown = false;
			
			if (Born != null) {
				Born(this);
			}
			
			if(npchudUI != null && NPCManager.Instance.Available)
				npchudUI.Show();
			
			print ("enemyKilled: "+enemyKilled+", total enemy : "+EnemyManager.Instance.TotalEnemy);

			// check whether the final wave was generated
			if(finalWave) {
				// play intense music
				SoundManager.Instance.PlayState(SoundManager.State.Intense);
				// play final wave
				EnemyManager.Instance.GenrateFinalWave();
			}
			else if(EnemyManager.Instance.LevelData.Count > 0 && enemyKilled < EnemyManager.Instance.TotalEnemy)  // check for next wave in list
				SoundManager.Instance.PlayState(SoundManager.State.Normal);
			else// game over
				ShowGameOverUI(true);
		
		}
		else{
			if(hudUI != null) {
				hudUI.ActivatePause(false);
			}
			CleanUp();
			
			SoundManager.Instance.PlayState(SoundManager.State.GameOver);
			// display finals
			DisplayHudUI(false);
			if (GameLose != null) {
				GameLose(this);
			}
		}
	}
	
	private IEnumerator DisplayGameOverNow(bool levelCleared = false) {
		
		isPressed = false;
		
		if(!levelCleared)
			giveAwayWeapons = 0;
		
		if (Killed != null) {
			Killed(this);
		}
		
		yield return new WaitForSeconds(3);
		
		while(true){
			if(levelCleared){
				if(giveAwayWeapons <= 0 && EnemyManager.Instance.AllSpawned) {

					StopCoroutine("DisplayGameOverNow");
					
					CleanUp();
					
					SoundManager.Instance.PlayState(SoundManager.State.GameOver);
					if (GameWin != null) {
						GameWin(this);
					}
					
					DisplayHudUI(false);
				}
			}
			else{
				StopCoroutine("DisplayGameOverNow");

				if(GamePotion != null){
					Time.timeScale = 0;
					GamePotion(this);
				}

			}
			
			yield return new WaitForSeconds(1);
		}
		
	}
	
	private void CleanUp(){
		
		// remove all the events
		RemoveEvents();
		
		// remove all enemy
		EnemyManager.Instance.RemoveAllEnemy();
		
		// remove npc
		NPCManager.Instance.RemoveAllNPC();
		
		// remove all enemy ui
		if(hudUI != null) {
			hudUI.CleanEnemy();
		}
		
		// destroy front gate
		if(gameInit!= null)
			gameInit.Hide();
		
		
		// clean up the weapon section
		if (weaponUi != null) {
			weaponUi.CleanUp ();
		}
		
		
		// destoy main char
		if (this.gameObject != null) {
			Destroy (this.gameObject);
		}
	}

	// used in -> PauseUI
	public int EnemyKilled { 
		get {
			return enemyKilled;
		}
	}
	
	void OnDestroy() {
		enemyKilled = 0;
		giveAwayWeapons = 0;
		
		RemoveEvents();
	}
	
	[SerializeField]
	public static int signature = 0;
	
	public void Initialize(string _name, string description, int total_health, string current_weapon, object primary_weapon_1, object primary_weapon_2, object secondary_weapon_1, object secondary_weapon_2, object secondary_weapon_3) {
		
		name = _name;
		this.description = description;
		totalHealth = total_health;
		origionalHealth = total_health;
		this.current_weapon = current_weapon;
		this.primary_weapon_1 = (primary_weapon_1 == null)?null:primary_weapon_1.ToString();
		this.primary_weapon_2 = (primary_weapon_2 == null)?null:primary_weapon_2.ToString();
		this.secondary_weapon_1 = (secondary_weapon_1 == null)?null:secondary_weapon_1.ToString();
		this.secondary_weapon_2 = (secondary_weapon_2 == null)?null:secondary_weapon_2.ToString();
		this.secondary_weapon_3 = (secondary_weapon_3 == null)?null:secondary_weapon_3.ToString();
		
		
		
	}
	
	
	
	public Weapon GetSelectedWeaponByID(int id){
		
		Weapon weapon = null;
		
		switch(id){
		case 1:
			weapon = WeaponsManager.Instance.GetWeaponByName(primary_weapon_1);
			break;
		case 2:
			weapon = WeaponsManager.Instance.GetWeaponByName(primary_weapon_2);
			break;
		}
		
		return weapon;
	}
	
	private Vector2 GetForceFrom(Vector3 fromPos, Vector3 toPos) {
		return (new Vector2(toPos.x, toPos.y) - new Vector2(fromPos.x, fromPos.y))*power;
	}

	public string[] SelectedWeapons(){
		string[] selectedWeapons = new string[7];
		
		selectedWeapons[0] = primary_weapon_1;
		selectedWeapons[1] = primary_weapon_2;
		selectedWeapons[2] = secondary_weapon_1;
		selectedWeapons[3] = secondary_weapon_2;
		selectedWeapons[4] = secondary_weapon_3;
		
		return selectedWeapons;
	}
	
	public string[] SelectedPrimaryWeapons(){
		string[] selectedWeapons = new string[7];
		
		selectedWeapons[0] = primary_weapon_1;
		selectedWeapons[1] = primary_weapon_2;
		
		return selectedWeapons;
	}
	
	public string[] SelectedSecondaryWeapons(){
		string[] selectedWeapons = new string[3];
		
		selectedWeapons[0] = secondary_weapon_1;
		selectedWeapons[1] = secondary_weapon_2;
		selectedWeapons[2] = secondary_weapon_3;
		
		return selectedWeapons;
	}
	
	public void SetWeapons(bool primary, int id, string weaponName){
		
		if(primary){
			switch(id){
			case 1:
				primary_weapon_1 = weaponName;
				break;
			case 2:
				primary_weapon_2 = weaponName;
				break;
			}
		}
		else{
			switch(id){
			case 1:
				secondary_weapon_1 = weaponName;
				break;
			case 2:
				secondary_weapon_2 = weaponName;
				break;
			case 3:
				secondary_weapon_3 = weaponName;
				break;
			}
		}
		
	}
	
	public string Name {get{ return name; }}
	public string Description {get{ return description;} }
	public double TotalHealth {get{ return totalHealth;} }
	public Weapon CurrentWeapon {get{ return currentWeapon;} }
}
