using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Screen for handing weapons to the living survivors; one instance at a time is reachable through
/// Instance, cleared when disabled.
/// </summary>
public class ArmSurvivorsGUI : MonoBehaviour
{
	private ArrayList armableSurvivors = new ArrayList();
	
	public GUITexture[] listItemGUITextures;
	
	private int scrollIndex;
	private Weapon[] weapons;
	private Weapon[] weaponsVisualOrder = new Weapon[3];
	
	private Rect rectScrollUp;
	private Rect rectScrollDown;
	private Rect rectDone;
	
	private bool isScrollEnabled = false;
	public string defaultWeaponName = "";
	
	public GUIText item1QtyText;
	public GUIText item2QtyText;
	public GUIText item3QtyText;
	
	public AudioSource armSoundSource;
	
	private bool isOver = false;
	
	GUITexture backImage;
	Color normalBackImageColor;
	Color darkBackImageColor;
	
	public GameObject[] armableSurvivorObjects;
		
	public Camera survivorsCamera;
	
	GUITexture[] mojoLevels = new GUITexture[4];
	GUITexture[] mojoBkgs = new GUITexture[4];
	GUIText[] mojoLabels = new GUIText[4];
	
	public GameObject candi;
	public GameObject token;
	public GameObject zed;
	public GameObject oma;
	
	private static ArmSurvivorsGUI instance;
	
	public static ArmSurvivorsGUI Instance
	{
		get { return instance; }
	}
	
	public void Awake()
	{
		instance = this;
	}
	
	public void OnDisable()
	{
		instance = null;
	}
	
	/// <summary>
	/// The last weapon in Globals.Instance.Weapons whose name starts with ".22" wins; with none
	/// found the survivor is set to null, which also returns any weapon they held.
	/// </summary>
	private void AssignDefaultWeapon(ArmableSurvivor survivor)
	{
		Weapon defaultWeapon = null;
		foreach(Weapon weapon in Globals.Instance.Weapons)
		{
			if(weapon.weaponName.StartsWith(".22"))
			{
				defaultWeapon = weapon;
			}
		}
		
		if(defaultWeapon == null)
		{
			Debug.LogError("Failed to find default weapon");
		}
		
		survivor.Weapon = defaultWeapon;
	}
	
	// Use this for initialization
	public void Start()
	{
		// Above 900 pixels wide the three inventory panels grow to 180 by 180, centred on their
		// anchor.
		if(Screen.width > 900)
		{
			// Large icons
			GameObject current = GameObject.Find("/Item1Panel");
			current.guiTexture.pixelInset = new Rect(-90, -90, 180, 180);
	
			current = GameObject.Find("/Item2Panel");
			current.guiTexture.pixelInset = new Rect(-90, -90, 180, 180);
	
			current = GameObject.Find("/Item3Panel");
			current.guiTexture.pixelInset = new Rect(-90, -90, 180, 180);
		}
		
		// Places Candi and Oma at fixed fractions of the screen, then forces z to 1 so both sit at
		// the same depth.
		Vector3 displacedLocation = survivorsCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.82f, Screen.height*0.68f, survivorsCamera.nearClipPlane));
		displacedLocation.z = 1;
		candi.transform.position = displacedLocation;

		displacedLocation = survivorsCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.82f, Screen.height*0.27f, survivorsCamera.nearClipPlane));
		displacedLocation.z = 1;
		oma.transform.position = displacedLocation;

		// Track backimage so I can dim it when showing full-screen graphics via help system
		GameObject backImageObj = GameObject.Find("/BackImage");
		backImage = (GUITexture)backImageObj.GetComponent(typeof(GUITexture));
		normalBackImageColor = backImage.color;
		// Dim colour is a third of each channel with full alpha, used while help is shown.
		darkBackImageColor = new Color(normalBackImageColor.r/3, normalBackImageColor.g/3, normalBackImageColor.b/3, 1);
	
		// Create the collection of armable survivors
		foreach(GameObject current in armableSurvivorObjects)
		{
			// On Apple laptop hi-res display, make characters bigger
			if(Screen.width > 900)
			{
				current.transform.localScale = new Vector3(2, 2, 1);
			}
	
			ArmableSurvivor armableSurvivor = (ArmableSurvivor)current.GetComponent(typeof(ArmableSurvivor));
			
			// Determine if this survivor is actually alive in the game
			if(Globals.Instance.IsAlive(armableSurvivor.survivorName))
			{
				// Only living survivors go into armableSurvivors, so lookups, hit tests and the
				// Done step skip dead ones.
				armableSurvivors.Add(armableSurvivor);
				
				if(armableSurvivor.Weapon == null)
				{
					AssignDefaultWeapon(armableSurvivor);
				}
			}
			else
			{
				// Turn this guy off so you can't see them at all, and therefore drag a weapon onto them
				// The globals object will still track their weapon and other info as they would in the
				// inventory.
				current.active = false;
			}
		}
	
		// Must run after default weapons are assigned, because assigning takes one from
		// NumInInventory and may empty a weapon from the list.
		BuildWeaponList();
		
		// Hit rectangles are in mouse coordinates after scaling by the Globals mouse factors, with
		// y measured from the bottom.
		rectScrollUp = new Rect();
		rectScrollUp.xMin = 32;
		rectScrollUp.yMin = 256;
		rectScrollUp.xMax = 158;
		rectScrollUp.yMax = 283;
	
		rectScrollDown = new Rect();
		rectScrollDown.xMin = 32;
		rectScrollDown.yMin = 6;
		rectScrollDown.xMax = 158;
		rectScrollDown.yMax = 35;
	
		rectDone = new Rect();
		rectDone.xMin = 373;
		rectDone.yMin = 280;
		rectDone.xMax = 472;
		rectDone.yMax = 314;
		
		// Show any equipped survivors from the last level
		foreach(EquippedSurvivor survivor in Globals.Instance.EquippedSurvivors)
		{
			// Each reassignment goes through the Weapon setter, returning the default weapon to
			// the inventory before taking the new one.
			Assign(survivor.SurvivorName, survivor.Weapon);
		}
		
		HandleMojoChanged();
	}
		
	public bool ScrollEnabled
	{
		get { return isScrollEnabled; }
		set { isScrollEnabled = value; }
	}
	
	private ArmableSurvivor FindSurvivor(string survivorName)
	{
		ArmableSurvivor foundSurvivor = null;
		foreach(ArmableSurvivor survivor in armableSurvivors)
		{
			if(survivor.survivorName == survivorName)
			{
				foundSurvivor = survivor;
				break;
			}
		}
		
		return foundSurvivor;
	}

	/// <summary>
	/// Does nothing when the weapon has none left, the survivor is not alive here, or the weapon is
	/// a found item.
	/// </summary>
	private void Assign(string survivorName, Weapon weapon)
	{
		// Only equip the weapon, if there is at least one available in the inventory
		if(weapon.NumInInventory > 0)
		{
			// Locate the survivor 
			ArmableSurvivor survivor = FindSurvivor(survivorName);
			
			if(survivor != null && ! weapon.isFoundItem)
			{
				survivor.Weapon = weapon;
				
				// This will update the list of weapons 
				HandleWeaponAssignmentChanged();
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the visible list from Globals, dropping weapons with zero left; scrolling is needed
	/// only with more than three, since three panels show at once.
	/// </summary>
	private void BuildWeaponList()
	{
		// Copy the list of weapons into a new array
		ArrayList listCopy = new ArrayList();
		foreach(Weapon weapon in Globals.Instance.Weapons)
		{
			listCopy.Add(weapon);
		}
	
		// Cull weapons that are completely assigned to survivors
		ArrayList weaponsToRemove = new ArrayList();
		foreach(Weapon weaponCheck in listCopy)
		{
			if(weaponCheck.NumInInventory == 0)
			{
				weaponsToRemove.Add(weaponCheck);
			}
		}
		
		foreach(Weapon weaponToRemove in weaponsToRemove)
		{
			listCopy.Remove(weaponToRemove);
		}
		
		weapons = new Weapon[listCopy.Count];
		int i = 0;
		foreach(Weapon weapon in listCopy)
		{
			weapons[i++] = weapon;
		}
		
		ScrollEnabled = weapons.Length > 3;

		UpdateScroll();
	}
	
	// Returns the survivor closest to the given screen point which is within radius
	// Or null if none are within radius
	public ArmableSurvivor GetSurvivorNearScreenPoint(Vector3 screenPoint, float radius)
	{
		screenPoint.z = 0;
		ArmableSurvivor closestSurvivor = null;
		// Starting above radius means any survivor passing the radius test replaces it; a tie
		// keeps the earlier survivor.
		float minDistance = radius+1;
		
		foreach(ArmableSurvivor survivor in armableSurvivors)
		{
			Vector3 survivorScreenPos = survivorsCamera.WorldToScreenPoint(survivor.transform.position);
			survivorScreenPos.z = 0;
			Vector3 offsetVector = screenPoint - survivorScreenPos;
			float magnitude = offsetVector.magnitude;
			if(magnitude < radius && magnitude < minDistance)
			{
				minDistance = magnitude;
				closestSurvivor = survivor;
			}
		}
		
		return closestSurvivor;
	}
	
	// Call this to update the visual indicator of how well the survivors will shoot
	public void HandleMojoChanged()
	{
		// Looked up once, on the first call, then reused.
		if(mojoLevels[0] == null)
		{
			mojoLevels[0] = GameObject.Find("/Survivor1MojoLevel").guiTexture;
			mojoLevels[1] = GameObject.Find("/Survivor2MojoLevel").guiTexture;
			mojoLevels[2] = GameObject.Find("/Survivor3MojoLevel").guiTexture;
			mojoLevels[3] = GameObject.Find("/Survivor4MojoLevel").guiTexture;
			
			mojoBkgs[0] = GameObject.Find("/Survivor1MojoBkg").guiTexture;
			mojoBkgs[1] = GameObject.Find("/Survivor2MojoBkg").guiTexture;
			mojoBkgs[2] = GameObject.Find("/Survivor3MojoBkg").guiTexture;
			mojoBkgs[3] = GameObject.Find("/Survivor4MojoBkg").guiTexture;
			
			mojoLabels[0] = GameObject.Find("/Survivor1Accuracy").guiText;
			mojoLabels[1] = GameObject.Find("/Survivor2Accuracy").guiText;
			mojoLabels[2] = GameObject.Find("/Survivor3Accuracy").guiText;
			mojoLabels[3] = GameObject.Find("/Survivor4Accuracy").guiText;
		}
		
		// Slot order is Token, Candi, Oma, Zed; armableSurvivorObjects must be set up in the same
		// order. Mojo is treated as 0 to 100.
		if(armableSurvivorObjects[0].active)
		{
			UpdateVisualMojoLevel(mojoLevels[0], Globals.Instance.TokenMojo/100.0f);
		}
		else
		{
			// Hides label, background and bar together for a dead survivor.
			mojoLabels[0].enabled = mojoBkgs[0].enabled = mojoLevels[0].enabled = false;
		}
		
		if(armableSurvivorObjects[1].active)
		{
			UpdateVisualMojoLevel(mojoLevels[1], Globals.Instance.CandiMojo/100.0f);
		}
		else
		{
			mojoLabels[1].enabled = mojoBkgs[1].enabled = mojoLevels[1].enabled = false;
		}
		
		if(armableSurvivorObjects[2].active)
		{
			UpdateVisualMojoLevel(mojoLevels[2], Globals.Instance.OmaMojo/100.0f);
		}
		else
		{
			mojoLabels[2].enabled = mojoBkgs[2].enabled = mojoLevels[2].enabled = false;
		}
		
		if(armableSurvivorObjects[3].active)
		{
			UpdateVisualMojoLevel(mojoLevels[3], Globals.Instance.ZedMojo/100.0f);
		}
		else
		{
			mojoLabels[3].enabled = mojoBkgs[3].enabled = mojoLevels[3].enabled = false;
		}
	}
	
	// Resize the level image (per survivor) based on their mojo level
	private void UpdateVisualMojoLevel(GUITexture levelTexture, float level)
	{
		Rect location = levelTexture.pixelInset;
		// Bar height is mojo fraction times 74 pixels; mojo 50 gives 37.
		location.height = level*74;
		levelTexture.pixelInset = location;
	}
	
	// Update is called once per frame
	public void Update()
	{
		// If the help system is active, dim the bg so it's clear the back button is the only
		// gui element that's active
		if(Globals.Instance.IsHelpVisible)
		{
			backImage.color = darkBackImageColor;
		}
		else
		{
			backImage.color = normalBackImageColor;
			// Clicks are ignored entirely while help is visible.
			if(Input.GetMouseButtonDown(0))
			{
				Vector3 mousePos = new Vector3(Input.mousePosition.x * Globals.Instance.MouseWidthFactor, Input.mousePosition.y * Globals.Instance.MouseHeightFactor, Input.mousePosition.z);

				if(mousePos.x >= rectScrollUp.xMin && mousePos.y >= rectScrollUp.yMin && mousePos.x <= rectScrollUp.xMax && mousePos.y <= rectScrollUp.yMax)
				{
					// scroll up
					if(--scrollIndex < 0)
					{
						scrollIndex = 0;
					}
					
					UpdateScroll();
				}
				else if(mousePos.x >= rectScrollDown.xMin && mousePos.y >= rectScrollDown.yMin && mousePos.x <= rectScrollDown.xMax && mousePos.y <= rectScrollDown.yMax)
				{
					// scroll down
					if(++scrollIndex > weapons.Length - 3)
					{
						// Clamps so the last window shows the final three weapons; with three or
						// fewer the index stays 0.
						scrollIndex = weapons.Length - 3;
						if(scrollIndex < 0)
						{
							scrollIndex = 0;
						}
					}
					
					UpdateScroll();
				}
	
				if(mousePos.x >= rectDone.xMin && mousePos.y >= rectDone.yMin && mousePos.x <= rectDone.xMax && mousePos.y <= rectDone.yMax)
				{
					// Save off the state of each survivor or pass that state to globals
					foreach(ArmableSurvivor survivor in armableSurvivors)
					{
						EquippedSurvivor equipped = new EquippedSurvivor();
						equipped.SurvivorName = survivor.survivorName;
						// A survivor left unarmed gets the weapon named by defaultWeaponName
						// before being saved.
						if(survivor.Weapon == null)
						{
							survivor.Weapon = Globals.Instance.GetWeapon(defaultWeaponName);
						}
						
						equipped.Weapon = survivor.Weapon;
						
						// However many we have remaining in the inventory gets taken by the player
						Globals.Instance.RegisterEquippedSurvivor(equipped);
					}
	
					// Reached only after every living survivor is registered.
					Globals.Instance.EndCurrentGameMode();
				}
			}
		}
	}
	
	// Call this when the survivor that's being dragged has changed weapon assignments
	public void HandleWeaponAssignmentChanged()
	{
		armSoundSource.PlayOneShot(armSoundSource.clip);
		BuildWeaponList();
	}
	
	public void RemoveFoundItem(Weapon theFoundItem)
	{
		// Remove it from the inventory now that the survivor has picked it up
		theFoundItem.NumInInventory = 0;

		BuildWeaponList();
	}
	
	public Weapon GetWeaponByVisibleIndex(int index)
	{
		// Index 0 to 2 matches the three panels; an empty panel gives null.
		return weaponsVisualOrder[index];
	}
	
	private void UpdateScroll()
	{
		// Each panel shows the weapon at scrollIndex plus its position and is hidden past the end;
		// the quantity text shows only for counts above one.
		if(weapons.Length > scrollIndex)
		{
			listItemGUITextures[0].enabled = true;
			listItemGUITextures[0].texture = weapons[scrollIndex].panelTexture;
			weaponsVisualOrder[0] = weapons[scrollIndex];
			
			if(weapons[scrollIndex].NumInInventory > 1)
			{
				item1QtyText.text = "X " + weapons[scrollIndex].NumInInventory;
				item1QtyText.enabled = true;
			}
			else
			{
				item1QtyText.enabled = false;
			}
		}
		else
		{
			listItemGUITextures[0].enabled = false;
			weaponsVisualOrder[0] = null;
			item1QtyText.enabled = false;
		}
		
		if(weapons.Length > scrollIndex+1)
		{
			listItemGUITextures[1].enabled = true;
			listItemGUITextures[1].texture = weapons[scrollIndex+1].panelTexture;
			weaponsVisualOrder[1] = weapons[scrollIndex+1];
			
			if(weapons[scrollIndex+1].NumInInventory > 1)
			{
				item2QtyText.text = "X " + weapons[scrollIndex+1].NumInInventory;
				item2QtyText.enabled = true;
			}
			else
			{
				item2QtyText.enabled = false;
			}
		}
		else
		{
			listItemGUITextures[1].enabled = false;
			weaponsVisualOrder[1] = null;
			item2QtyText.enabled = false;
		}
		
		if(weapons.Length > scrollIndex+2)
		{
			listItemGUITextures[2].enabled = true;
			listItemGUITextures[2].texture = weapons[scrollIndex+2].panelTexture;
			weaponsVisualOrder[2] = weapons[scrollIndex+2];
			
			if(weapons[scrollIndex+2].NumInInventory > 1)
			{
				item3QtyText.text = "X " + weapons[scrollIndex+2].NumInInventory;
				item3QtyText.enabled = true;
			}
			else
			{
				item3QtyText.enabled = false;
			}
		}
		else
		{
			listItemGUITextures[2].enabled = false;
			weaponsVisualOrder[2] = null;
			item3QtyText.enabled = false;
		}
	}
}
