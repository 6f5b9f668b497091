/*
 * Runs the daytime planning screen. Each surviving character gets a slider of 0 to 12 search
 * hours, and the hours not spent searching become counts of sandbags, bombs, spongecakes and
 * molotovs. Pressing Done shows loading text and schedules the results for one second later.
 * Update then shows Results-tagged objects and hides Planning-tagged ones, runs ResolveSearch
 * once, and fades each found weapon in and out in turn. Pressing OK sets isDone, and Update then
 * credits the counts and hours to Globals once, starts the night and ends the current game mode.
 */
using UnityEngine;
using System.Collections;

public class DaylightGUI : MonoBehaviour {
	public GUIText numBombsText;
	public GUIText numSpongecakesText;
	public GUIText numSandbagsText;
	public GUIText numMolotovsText;
	public GUIText tobySearchHoursText;
	public GUIText zedSearchHoursText;
	public GUIText candiSearchHoursText;
	public GUIText omaSearchHoursText;
	public GUITexture searchResultImage;
	public GUIText searchResultText;
	public GUIText searchResultsHeader;
	
	public GUIText prepareText;
	public GUIText searchText;
	public GUIText searchingText;
	
	public GameObject candi;
	public GameObject oma;
	public GameObject zed;
	public GameObject toby;
	
	public GameObject bombIcon;
	public GameObject sandbagIcon;
	public GameObject molotovIcon;
	public GameObject spongecakeIcon;
	
	public GameObject[] foundItemImages;
	
	public GUIText loadingText;
	
	/// <summary>
	/// Defaults of 8 hours per slider; when Globals exists, Start replaces them with the hours
	/// saved from the previous day.
	/// </summary>
	private float tobySearchHours = 8;
	private float zedSearchHours = 8;
	private float candiSearchHours = 8;
	private float omaSearchHours = 8;
	
	private int numSandbagsToBuild;
	private int numBombsToBuild;
	private int numSpongecakesToBuild;
	private int numMolotovsToBuild;
	
	/// <summary>
	/// Filled in Start from the Results-tagged objects, which are hidden there and shown again when
	/// the results appear.
	/// </summary>
	private ArrayList resultsObjects = new ArrayList();
	
	private bool isDone = false;

	private bool isShowingResults = false;
	/// <summary>
	/// -1 means no results are scheduled; Update sets isShowingResults once Time.time reaches this
	/// value.
	/// </summary>
	private float showResultsTime = -1;
	
	/// <summary>
	/// Stays null until the results setup in Update has run, and that check makes the setup run
	/// only once.
	/// </summary>
	private ArrayList itemsFound;
	private int resultViewIndex;
	
	private bool hasCredited = false;
	
	private bool isTobyAlive = false;
	private bool isOmaAlive = false;
	private bool isZedAlive = false;
	private bool isCandiAlive = false;	
	
	private bool isPresentingResults = false;
	private bool isTransitioningToResults = false;
	
	/// <summary>
	/// One slot per entry in foundItemImages. Results index these arrays by found-item position,
	/// and ResolveSearch stops each pass at 4 items.
	/// </summary>
	private float[] foundItemTargetAlphas;
	private float[] foundItemCurrentAlphas;
	private float[] foundItemAlphaSpeeds;
	private float previousItemFadeInTime;
	
	private Rect doneButtonRect;
	
	// Use this for initialization
	void Start () {
		prepareText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.Prepare);
		searchText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.Search);
		searchingText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.Searching);
		
		// Screens wider than 600 px get a larger Done button. Both sizes leave a 10 px margin from
		// the right and bottom edges, for example 130 - 120 = 10.
		if (Screen.width > 600) {
			doneButtonRect = new Rect(Screen.width - 130, Screen.height - 80, 120, 70);
		}
		else {
			doneButtonRect = new Rect(Screen.width - 90, Screen.height - 50, 80, 40);
		}
		
		GameObject[] results = GameObject.FindGameObjectsWithTag("Results");
		foreach(GameObject o in results) {
			resultsObjects.Add(o);
			o.active = false;
		}
		
		// Without Globals, every character counts as alive.
		isTobyAlive = Globals.Instance == null ? true : Globals.Instance.IsAlive("Token");
		isOmaAlive = Globals.Instance == null ? true : Globals.Instance.IsAlive("Oma");
		isCandiAlive = Globals.Instance == null ? true : Globals.Instance.IsAlive("Candi");
		isZedAlive = Globals.Instance == null ? true : Globals.Instance.IsAlive("Zed");
		
		if (Screen.width > 900) {
			candi.transform.localScale = new Vector3(2,2,1);
			oma.transform.localScale = new Vector3(2,2,1);
			zed.transform.localScale = new Vector3(2,2,1);
			toby.transform.localScale = new Vector3(2,2,1);
		}
		
		
		bool active = isTobyAlive;
		// The chained assignment shows or hides a character's portrait, item icon, count text and
		// hours text together.
		numBombsText.gameObject.active = toby.active = bombIcon.active = tobySearchHoursText.gameObject.active = active;
		
		active = isZedAlive;
		numSandbagsText.gameObject.active = zed.active = sandbagIcon.active = zedSearchHoursText.gameObject.active = active;
		
		active = isCandiAlive;
		numSpongecakesText.gameObject.active = candi.active = spongecakeIcon.active = candiSearchHoursText.gameObject.active = active;
		
		active = isOmaAlive;
		numMolotovsText.gameObject.active = oma.active = molotovIcon.active = omaSearchHoursText.gameObject.active = active;
		
		
		if (Globals.Instance != null) {
			tobySearchHours = Globals.Instance.previousTobySearchHours;
			omaSearchHours = Globals.Instance.previousOmaSearchHours;
			zedSearchHours = Globals.Instance.previousZedSearchHours;
			candiSearchHours = Globals.Instance.previousCandiSearchHours;
		}
		
		// Found-item images start fully transparent and are faded in through the alpha arrays.
		Color blank = new Color(0.5f,0.5f,0.5f,0.0f);
		foreach (GameObject o in foundItemImages) {
			o.guiTexture.color = blank;
		}
		
		foundItemCurrentAlphas = new float[foundItemImages.Length];
		foundItemTargetAlphas = new float[foundItemImages.Length];
		foundItemAlphaSpeeds = new float[foundItemImages.Length];
		
		loadingText.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		if (isShowingResults && itemsFound == null) {
			
			previousItemFadeInTime = Time.time;
			
			foreach(GameObject o in resultsObjects) {
				o.active = true;
			}
			
			foreach(GameObject o in GameObject.FindGameObjectsWithTag("Planning")) {
				o.active = false;
			}
			
			ResolveSearch();
			
			for (int i = 0; i < itemsFound.Count; i++) {
				foundItemImages[i].guiTexture.texture = ((Weapon)itemsFound[i]).panelTexture;
			}
			
			// When IsGenuine is false, ResolveSearch leaves the list empty. Only a header message
			// is shown, and clearing both flags brings the OK button back at once.
			if (!Globals.Instance.IsGenuine) {
				searchResultsHeader.text = "No items found because this install\ndoes not appear to be purchased\nor because the Google Market\ncan't be reached";
				searchResultText.enabled = false;
				searchResultImage.enabled = false;
				isPresentingResults = isTransitioningToResults = false;
			}
			else if (itemsFound.Count == 0) {
				searchResultsHeader.text = Globals.Instance.localization.GetString(Localization.ResourceKey.FoundNothing);
				searchResultText.enabled = false;
				searchResultImage.enabled = false;
				isPresentingResults = isTransitioningToResults = false;
			}
			else {
				searchResultsHeader.text = Globals.Instance.localization.GetString(Localization.ResourceKey.YouFound);
				// Only the first thumbnail is raised here; later ones are raised as
				// resultViewIndex advances.
				foundItemTargetAlphas[0] = 1f;
			}
		}
		
		// hasCredited limits the hand-over to Globals to one time. Sandbags replace the stored
		// count, while the other three items are added to theirs.
		if (isDone && !hasCredited) {
			hasCredited = true;
			Globals.Instance.NumSandbagsToPlace = numSandbagsToBuild;
			Globals.Instance.NumMolotovsToThrow += numMolotovsToBuild;
			Globals.Instance.NumSpongecakesToPlace += numSpongecakesToBuild;
			Globals.Instance.NumBombsToPlace += numBombsToBuild;
			Globals.Instance.previousTobySearchHours = (int)tobySearchHours;
			Globals.Instance.previousOmaSearchHours = (int)omaSearchHours;
			Globals.Instance.previousZedSearchHours = (int)zedSearchHours;
			Globals.Instance.previousCandiSearchHours = (int)candiSearchHours;
			
			Globals.Instance.BeginNight();
			Globals.Instance.EndCurrentGameMode();
		}
		else if (itemsFound != null && itemsFound.Count > 0) {
			float alpha = 0f;
			// Each item gets a 4-second cycle: alpha rises from 0 to 1 over the first 2 s, falls
			// back over the next 2 s, and then the index moves on and the timer restarts. At 3 s,
			// alpha = 1 - (3 - 2) / 2 = 0.5.
			if (Time.time - previousItemFadeInTime <= 2f) {
				alpha = Mathf.Clamp((Time.time - previousItemFadeInTime) / 2f , 0, 1);
			} 
			else if (Time.time - previousItemFadeInTime <= 4f) {
				alpha = Mathf.Clamp(1f - (Time.time - previousItemFadeInTime - 2f) / 2f , 0, 1);
				
			}
			else if (resultViewIndex < itemsFound.Count - 1) {
				resultViewIndex++;
				foundItemTargetAlphas[resultViewIndex] = 1;
				previousItemFadeInTime = Time.time;
			}
			
			searchResultImage.color = new Color(0.5f,0.5f,0.5f,alpha);

			if (resultViewIndex < 0) {
				resultViewIndex = 0;
			}
			if (resultViewIndex >= itemsFound.Count) {
				resultViewIndex = itemsFound.Count - 1;
			}
			
			// Once the last item's cycle ends, the name text is hidden and isPresentingResults is
			// cleared, which lets OnGUI draw the OK button.
			if (resultViewIndex == itemsFound.Count - 1 && (Time.time - previousItemFadeInTime > 4f)) {
				searchResultText.enabled = false;
				isPresentingResults = false;
			}

			UpdateViewedItem(resultViewIndex);
			
			for (int i = 0; i < itemsFound.Count; i++) {
				if (foundItemTargetAlphas[i] != foundItemCurrentAlphas[i]) {
					// SmoothDamp with a smooth time of 1 s eases each thumbnail toward its target;
					// a slot is skipped once it exactly equals its target.
					foundItemCurrentAlphas[i] = Mathf.SmoothDamp(foundItemCurrentAlphas[i], foundItemTargetAlphas[i], ref foundItemAlphaSpeeds[i], 1);
					foundItemImages[i].guiTexture.color = new Color(0.5f,0.5f,0.5f,foundItemCurrentAlphas[i]);
				}
			}
		}
		
		loadingText.enabled = isTransitioningToResults;
		
		if (showResultsTime > 0 && (Time.time >= showResultsTime)) {
			isShowingResults = true;
		}
	}
	
	/// <summary>
	/// Shows the item's name and texture as a 128 × 128 pixel inset centred on the screen. With
	/// zero scale and position at the origin, the inset alone sets the on-screen rectangle. This
	/// also clears isTransitioningToResults, which hides the loading text.
	/// </summary>
	public void UpdateViewedItem(int index) {
		Weapon item = (Weapon)itemsFound[index];
		int size = 128;
		searchResultText.text = item.weaponName;
		searchResultImage.texture = item.panelTexture;
		searchResultImage.gameObject.transform.position = new Vector3(0,0,0.5f);
		searchResultImage.gameObject.transform.localScale = Vector3.zero;
		searchResultImage.pixelInset = new Rect(Screen.width/2 - size/2,Screen.height/2 - size/2,size,size);		
		isTransitioningToResults = false;
	}
	
	void OnGUI () {
		if (!Globals.Instance.IsMenuVisible) {
			GUI.skin = Globals.Instance.zombieDefenseSkin;
			
			if (Globals.Instance == null || !Globals.Instance.IsHelpVisible) {
				if (!isShowingResults) {
					if (!isTransitioningToResults) {
						if (isTobyAlive) {
							tobySearchHours = GUI.HorizontalSlider(new Rect(Screen.width*0.32f, Screen.height*0.18f, Screen.width*0.5f, Screen.height*0.15f), tobySearchHours, 0.0f, 12.0f);
						}
						else {
							tobySearchHours = 0;
						}
						if (isZedAlive) {
							zedSearchHours = GUI.HorizontalSlider(new Rect(Screen.width*0.32f, Screen.height*0.38f, Screen.width*0.5f, Screen.height*0.15f), zedSearchHours, 0.0f, 12.0f);
						}
						else {
							zedSearchHours = 0;
						}
						if (isCandiAlive) {
							candiSearchHours = GUI.HorizontalSlider(new Rect(Screen.width*0.32f, Screen.height*0.58f, Screen.width*0.5f, Screen.height*0.15f), candiSearchHours, 0.0f, 12.0f);
						}
						else {
							candiSearchHours = 0;
						}
						if (isOmaAlive) {
							omaSearchHours = GUI.HorizontalSlider(new Rect(Screen.width*0.32f, Screen.height*0.78f, Screen.width*0.5f, Screen.height*0.15f), omaSearchHours, 0.0f, 12.0f);
						}
						else {
							omaSearchHours = 0;
						}
											
						// The factor is 1 / Difficulty clamped to the range 1 to 2. For example,
						// Difficulty 0.5 gives 2 and Difficulty 2 gives 1. Only sandbags and
						// spongecakes are scaled by it.
						float difficulty = (Globals.Instance == null) ? 1 : Mathf.Clamp(1f / Globals.Instance.Difficulty, 1, 2);
						
						// Counts come from the unspent hours, truncated to whole numbers. For
						// example, 4.7 zed hours become 4, so (12 - 4) / 1.3 = 6.15, which gives 6
						// sandbags; 0 toby hours give 12 / 8 = 1.5, which gives 1 bomb.
						numSandbagsToBuild = isZedAlive ? (int)(((12 - (int)zedSearchHours) / 1.3f) * difficulty) : 0;
						numBombsToBuild = isTobyAlive ? (int)(((12 - (int)tobySearchHours) / 8f)) : 0; 
						numSpongecakesToBuild = isCandiAlive ? (int)(((12 - (int)candiSearchHours) / 6f) * difficulty) : 0;
						numMolotovsToBuild = isOmaAlive ? (int)(((12 - (int)omaSearchHours) / 6f)) : 0;
						
						UpdateHoursText(tobySearchHoursText, (int)tobySearchHours);
						UpdateHoursText(zedSearchHoursText, (int)zedSearchHours);
						UpdateHoursText(candiSearchHoursText, (int)candiSearchHours);
						UpdateHoursText(omaSearchHoursText, (int)omaSearchHours);
						
						UpdateNumToBuildText(numSandbagsText, numSandbagsToBuild);
						UpdateNumToBuildText(numBombsText, numBombsToBuild);
						UpdateNumToBuildText(numSpongecakesText, numSpongecakesToBuild);
						UpdateNumToBuildText(numMolotovsText, numMolotovsToBuild);
					}
				}
				
			
			
				if (!isTransitioningToResults && !isPresentingResults) {
					// The same button reads Done before the results and OK after them. The first
					// press schedules the results 1 s later; the second sets isDone.
					if (GUI.Button(doneButtonRect, isShowingResults ? Globals.Instance.localization.GetString(Localization.ResourceKey.OK) : Globals.Instance.localization.GetString(Localization.ResourceKey.Done))) {
						if (!isShowingResults) {
							isTransitioningToResults = true;
							showResultsTime = Time.time + 1f;
							isPresentingResults = true;
						}
						else {
							isDone = true;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A count of 11 is written with spaced digits; any other count is written as "x " followed by
	/// the number.
	/// </summary>
	private void UpdateNumToBuildText(GUIText text, int numToBuild) {
		if (numToBuild == 11) {
			text.text = "x 1 1";
		}
		else {
			text.text = "x " + numToBuild;
		}
	}
	
	/// <summary>
	/// 11 uses spaced digits, values above 1 take the plural unit, exactly 1 takes the singular,
	/// and anything lower shows the None string.
	/// </summary>
	private void UpdateHoursText(GUIText text, int numHours) {
		if (numHours == 11) {
			text.text = "1 1 " + Globals.Instance.localization.GetString(Localization.ResourceKey.Hours);
		}
		else if (numHours > 1) {
			text.text = string.Format("{0:d} {1}", numHours, Globals.Instance.localization.GetString(Localization.ResourceKey.Hours));
		}
		else if (numHours == 1) {
			text.text = string.Format("1 " + Globals.Instance.localization.GetString(Localization.ResourceKey.Hour));
		}
		else {
			text.text = string.Format(Globals.Instance.localization.GetString(Localization.ResourceKey.None));
		}
	}
	
	/// <summary>
	/// Only when IsGenuine is true, draws this day's found weapons into itemsFound and raises each
	/// weapon's NumInInventory. The game is saved in every case.
	/// </summary>
	private void ResolveSearch() {
		itemsFound = new ArrayList();
		if (Globals.Instance.IsGenuine) {
			// A weighted sum of the four sliders, quartered and clamped to 0 to 12. With every
			// slider at 8: 8 × (1.2 + 0.8 + 1.5 + 0.5) = 32, and 32 × 0.25 = 8.
			float totalSearchHours = (tobySearchHours * 1.2f) + (zedSearchHours * .8f) + (omaSearchHours * 1.5f) + (candiSearchHours * .5f);
			totalSearchHours *= .25f;
			totalSearchHours = Mathf.Clamp(totalSearchHours, 0f, 12f);
			
			// Inventory counts are saved here and restored at the start of each pass, so a pass
			// that is drawn again does not keep the increments of the pass it replaces.
			Hashtable temporaryWeaponInventory = new Hashtable();
			foreach (Weapon w in Globals.Instance.Weapons) {
				temporaryWeaponInventory[w] = w.NumInInventory;
			}
			bool loop = true;
			bool isAnotherFindable = false;
			while(loop) {
				foreach (Weapon w in Globals.Instance.Weapons) {
					w.NumInInventory = (int)temporaryWeaponInventory[w];
				}
				itemsFound.Clear();
			
				foreach (Weapon w in Globals.Instance.Weapons) {
					if (Globals.Instance.NightsSurvived >= w.minFindDay) {
						// Equals totalSearchHours / 6, from 0 to 2; for example, 8 gives 1.333.
						// Unpaid installs get a floor of 0.166. A weapon is found when
						// Random.value is at or below findChancePerDay times this value and fewer
						// than 4 are held.
						float effectiveSearchHours = totalSearchHours / 12 * 2;
						if (!Globals.Instance.IsPaid) {
							if (effectiveSearchHours < 0.166f) {
								effectiveSearchHours = 0.166f;
							}
						}
						
						float odds = w.findChancePerDay * effectiveSearchHours;
						// This flag is not reset between passes. It becomes true once any weapon
						// other than the excluded name has odds above zero and room in the
						// inventory.
						isAnotherFindable |= odds > 0 && w.NumInInventory < 4 && w.weaponName != "9mm Glock 17";
						
						if (UnityEngine.Random.value <= odds && w.NumInInventory < 4) {
							itemsFound.Add(w);
							w.NumInInventory++;
						}
					}
					
					// A pass stops at 4 items, and weapons later in the list are not considered in
					// that pass.
					if (itemsFound.Count == 4) {
						break;
					}
				}
				
				// Don't allow player to get through game with only Glock...throw in another weapon when requested.
				// A pass is drawn again only while something besides the Glock can still be found.
				loop = isAnotherFindable && totalSearchHours > 0 && !Globals.Instance.IsPaid && (itemsFound.Count == 0 || (itemsFound.Count == 1 && ((Weapon)itemsFound[0]).weaponName == "9mm Glock 17")); 	
			}
		}
		// Runs whether or not the search happened, so the inventory changes made above are saved.
		Globals.Instance.SaveGame();
	}
}
