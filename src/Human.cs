using UnityEngine;

/// <summary>
/// A survivor on the night's battlefield. In Defend it shoots the most dangerous zombie in bursts
/// and reloads after each clip; in Prepare it can be dragged to another free node. It dies once, at
/// zero hit points, and Oma throws the molotovs.
/// </summary>
public class Human : MonoBehaviour {
	public string survivorName;
	
	private Weapon weapon;
	private Vitals vitals;
	private BillboardAnimationManager animationManager;
	private Biped biped;
	private bool isDead = false;
	private bool isDragging = false;
	private Vector3 preDragPosition;
	private int shotsLeftInBurst;
	private int burstsLeftInClip;
	private float nextShotTime = -1f;
	
	public string SurvivorName {
		get { return survivorName; }
		set { survivorName = value; }
	}
	
	public Weapon Weapon {
		get { return weapon; }
		set { weapon = value; }
	}
	
	public void Start() {
		vitals = (Vitals)GetComponent(typeof(Vitals));
		animationManager = (BillboardAnimationManager)GetComponent(typeof(BillboardAnimationManager));
		biped = (Biped)GetComponent(typeof(Biped));
		if (weapon != null) {
			animationManager.WeaponCategory = weapon.category;
			shotsLeftInBurst = weapon.numShotsPerBurst;
			burstsLeftInClip = weapon.numBurstsPerClip;
		}
		animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Standing;
		
		DefenseModeGlobals.Instance.RegisterHuman(gameObject);
	}
	
	public void Update() {
		if (isDead) {
			return;
		}
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare) {
			if (isDragging) {
				Drag();
			}
		}
		else if (Globals.Instance.CurrentGameMode == Globals.GameMode.Defend && weapon != null && Time.time >= nextShotTime) {
			Zombie target = DefenseModeGlobals.Instance.FindMostDangerousZombie();
			if (target == null) {
				animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Standing;
			}
			else {
				Shoot(target);
			}
		}
	}
	
	/// <summary>
	/// One shot, then the wait before the next: the burst period inside a burst, the normal period
	/// between bursts, and the reload time (scaled by the survivor's reload skill) after the last
	/// burst of a clip.
	/// </summary>
	private void Shoot(Zombie target) {
		biped.Facing = target.transform.position - transform.position;
		animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Shooting;
		bool isFirstShotOfBurst = shotsLeftInBurst == weapon.numShotsPerBurst;
		if (isFirstShotOfBurst) {
			audio.PlayOneShot(weapon.fireBurstAudioClip != null ? weapon.fireBurstAudioClip : Globals.Instance.GetAudioClip(weapon.audioClipName));
		}
		if (Random.value < HitChance(isFirstShotOfBurst)) {
			target.TakeDamage((int)weapon.shotDamage);
		}
		
		shotsLeftInBurst--;
		if (shotsLeftInBurst > 0) {
			nextShotTime = Time.time + weapon.burstShotTimePeriod;
		}
		else {
			shotsLeftInBurst = weapon.numShotsPerBurst;
			burstsLeftInClip--;
			if (burstsLeftInClip > 0) {
				nextShotTime = Time.time + weapon.normalShotPeriod;
			}
			else {
				burstsLeftInClip = weapon.numBurstsPerClip;
				nextShotTime = Time.time + weapon.reloadTime * vitals.reloadSkillCoefficient;
				audio.PlayOneShot(weapon.reloadAudioClip);
			}
		}
	}
	
	/// <summary>
	/// The weapon's accuracy, less the survivor's miss chance, less the burst spread for every shot
	/// after the first of a burst, scaled by mojo (50 is neutral, 100 doubles it).
	/// </summary>
	private float HitChance(bool isFirstShotOfBurst) {
		float chance = weapon.accuracy - vitals.shotAccuracy;
		if (!isFirstShotOfBurst) {
			chance -= weapon.burstShotSpread;
		}
		return chance * Mojo / 50f;
	}
	
	private int Mojo {
		get {
			if (survivorName == "Token") {
				return Globals.Instance.TokenMojo;
			}
			else if (survivorName == "Candi") {
				return Globals.Instance.CandiMojo;
			}
			else if (survivorName == "Oma") {
				return Globals.Instance.OmaMojo;
			}
			else if (survivorName == "Zed") {
				return Globals.Instance.ZedMojo;
			}
			return 50;
		}
	}
	
	public void TakeDamage(int damage) {
		if (isDead) {
			return;
		}
		vitals.hitPoints -= damage;
		if (vitals.hitPoints <= 0) {
			isDead = true;
			animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Dying;
			Globals.Instance.HandleHumanKilled(this);
			DefenseModeGlobals.Instance.UnregisterHuman(gameObject);
		}
	}
	
	/// <summary>
	/// The molotov starts just above the thrower and flies towards the point.
	/// </summary>
	public void ThrowMolotov(Vector3 point) {
		biped.Facing = point - transform.position;
		GameObject molotovGO = (GameObject)Instantiate(DefenseModeGlobals.Instance.molotovPrefab, transform.position + new Vector3(0, 1f, 0), Quaternion.identity);
		Molotov molotov = (Molotov)molotovGO.GetComponent(typeof(Molotov));
		molotov.SetTargetPoint(point);
	}
	
	public void OnMouseDown() {
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare && !DefenseModeGlobals.Instance.PrepareGUI.IsDragging) {
			isDragging = true;
			preDragPosition = transform.position;
			DefenseModeGlobals.Instance.PrepareGUI.BeginHumanPlacement(this);
		}
	}
	
	/// <summary>
	/// While the button is held the survivor follows the ground under the mouse, snapped to the
	/// node grid. On release it stays only on a free node, else it goes back where it was.
	/// </summary>
	private void Drag() {
		if (Input.GetMouseButton(0)) {
			RaycastHit hit = new RaycastHit();
			if (Physics.Raycast(Camera.mainCamera.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0)), out hit, Mathf.Infinity, DefenseModeGlobals.LayerMaskGround)) {
				transform.position = new Vector3(DefenseModeGlobals.Instance.RoundToNode(hit.point.x), preDragPosition.y, DefenseModeGlobals.Instance.RoundToNode(hit.point.z));
			}
		}
		else {
			isDragging = false;
			if (!IsFreeNode(transform.position)) {
				transform.position = preDragPosition;
			}
			DefenseModeGlobals.Instance.PrepareGUI.EndHumanPlacement();
			DefenseModeGlobals.Instance.EndSurvivorPlacement();
		}
	}
	
	private bool IsFreeNode(Vector3 position) {
		if (!DefenseModeGlobals.Instance.IsValidNodePos(position) ||
				Physics.CheckCapsule(new Vector3(position.x, 0, position.z), new Vector3(position.x, 20, position.z), 0.25f, DefenseModeGlobals.LayerMaskObstacle | DefenseModeGlobals.LayerMaskVoid)) {
			return false;
		}
		foreach (GameObject other in DefenseModeGlobals.Instance.Humans) {
			Vector3 offset = other.transform.position - position;
			offset.y = 0;
			if (other != gameObject && offset.sqrMagnitude < 0.25f) {
				return false;
			}
		}
		return true;
	}
}
