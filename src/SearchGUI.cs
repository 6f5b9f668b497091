/*
 * Runs the daytime search screen. The player picks how many of twelve hours to spend searching,
 * with a slider or by dragging, and the remaining hours become sandbag setup time. Clicking SEARCH
 * in OnGUI only raises isDone. The next Update consumes that flag, rolls the finds in
 * ResolveSearch, and compares the bomb, cake and molotov counts captured in Start with the new
 * ones to build a paged list of results. A second click, now labelled DONE, raises isDone again,
 * and that Update starts the night.
 */
using UnityEngine;
using System;
using System.Collections;

public class SearchGUI : MonoBehaviour {
    public GUITexture moonImage;
    public GUITexture sunImage;
    public GUITexture backgroundMask;

    public Texture2D cakeTexture;
    public Texture2D bombTexture;
    public Texture2D molotovTexture;

    private GameObject helpButton;

    public GUIText searchHoursText;
    public GUIText setupHoursText;
    public GUIText searchResultsHeader;
    public GUIText searchResultText;
    public GUITexture searchResultImage;

    private Vector2 beginDragPos;
    
    /// <summary>
    /// Always kept within 1 to 12 by the HoursToSearch setter. wholeHoursToSearch holds its rounded
    /// value, which the labels and the sandbag count use.
    /// </summary>
    private float hoursToSearch = 1.0f;
    private int wholeHoursToSearch = 1;
    private Color moonColor = new Color(1, 1, 1, 1);
    private Color sunColor = new Color(1, 1, 1, 1);
    private Color maskColor = new Color(0.74f, 0.3f, 0.01f, 0.0f);

    private float beginHoursToSearch;

    private bool isShowingSearchResults = false;

    private ArrayList itemsFound;
    private bool isDone = false;

    // ------ search results state
    private int initialNumberOfBombs;
    private int initialNumberOfSpongecakes;
    private int initialNumberOfMolotovs;

    private int resultViewIndex;
    /// <summary>
    /// Holds the strings "Bombs", "Spongecakes" and "Molotovs" for each kind found, followed by
    /// Weapon objects. It stays null when nothing was found, and that keeps the result image and
    /// text hidden.
    /// </summary>
    private ArrayList viewItems;

    private int numBombsFound;
    private int numSpongecakesFound;
    private int numMolotovsFound;

    public void Start () {
        beginDragPos.x = -1;
        // Goes through the setter, so the hour labels, the sun and moon fades and the sandbag
        // count are all set here. The text and texture fields must therefore be assigned before
        // Start runs.
        HoursToSearch = 8.0f;
        isShowingSearchResults = false;

        if (Globals.Instance != null) {
            // Taken before any search, so Update can subtract them from the post-search totals to
            // get how many of each were found.
            initialNumberOfBombs = Globals.Instance.NumBombsToPlace;
            initialNumberOfSpongecakes = Globals.Instance.NumSpongecakesToPlace;
	        initialNumberOfMolotovs = Globals.Instance.NumMolotovsToThrow;
        }


        // Looked up by its root path; Update deactivates it when the results are shown.
        helpButton = GameObject.Find("/HelpButton");
    }

    float HoursToSearch {
        get {
            return this.hoursToSearch;
        }

        set {
            this.hoursToSearch = value;
            this.hoursToSearch = Mathf.Clamp(this.hoursToSearch, 1.0f, 12.0f);

            // Rounds to the nearest hour, so 7.6 becomes 8. Setup time is 12 minus this, so a
            // 12-hour search leaves no setup time.
            this.wholeHoursToSearch = Mathf.RoundToInt(this.hoursToSearch);
            int numSetupHours = 12 - this.wholeHoursToSearch;
            searchHoursText.text = "Search time: " + this.wholeHoursToSearch + (this.wholeHoursToSearch > 1 ? " hours" : " hour");
            if (numSetupHours == 0) {
                setupHoursText.text = "Setup defense time: none";
            } else {
                setupHoursText.text = "Setup defense time: " + numSetupHours + (numSetupHours > 1 ? " hours" : " hour");
            }

            // The value is cubed so that the night tint grows slowly at first. For example, 8
            // hours gives (7/12)^3 ≈ 0.198 for the moon, 0.802 for the sun and 0.089 for the mask.
            // 12 hours gives at most about 0.770.
            float alpha = (this.hoursToSearch - 1.0f) / 12.0f;
            alpha = alpha * alpha * alpha;

            this.moonColor.a = alpha;            
            this.sunColor.a = 1.0f - alpha;
            this.moonImage.color = this.moonColor;
            this.sunImage.color = this.sunColor;

            this.maskColor.a = alpha * 0.45f;
            this.backgroundMask.color = this.maskColor;

            // update the number of sandbags that will be available
            if (Globals.Instance != null) {
                // Each setup hour is worth four sandbags, so an 8-hour search leaves 4 hours and
                // 16 sandbags.
                Globals.Instance.NumSandbagsToPlace = (12 - this.wholeHoursToSearch) * 4;
            }
        }
    }

    public void Update () {
        // Cleared at once so that each button click is handled in exactly one Update.
        if (this.isDone) {
            this.isDone = false;

            if (! isShowingSearchResults) {
                this.isShowingSearchResults = true;

                // hide the rotating help button
                this.helpButton.active = false;

                // fade out the sun and moon
                this.moonColor.a = 0.0f;
                // Copies the now-transparent moon colour onto both images, which hides the sun as
                // well as the moon.
                this.sunImage.color = this.moonImage.color = this.moonColor;

                ResolveSearch();

                // These differences include only what ResolveSearch just added, because the
                // starting counts were captured in Start.
                numBombsFound = Globals.Instance.NumBombsToPlace - initialNumberOfBombs;
                numSpongecakesFound = Globals.Instance.NumSpongecakesToPlace - initialNumberOfSpongecakes;
	            numMolotovsFound = Globals.Instance.NumMolotovsToThrow - initialNumberOfMolotovs;

                // Reports an empty search only when no weapon was found and all three counts are
                // zero.
                if (itemsFound.Count == 0 && numBombsFound == 0 && numSpongecakesFound == 0 && numMolotovsFound == 0) {
                    // no items were found
                    searchResultsHeader.text = "You found no useful items in the day's search";
                } else {
                    // some items were found
                    searchResultsHeader.text = "You found:";
                    // Moves the header up near the top of the screen (viewport y 0.9) to make room
                    // for the result image, keeping its x and z.
                    searchResultsHeader.transform.position = new Vector3(searchResultsHeader.transform.position.x, 0.9f, searchResultsHeader.transform.position.z);
                    resultViewIndex = 0;

                    // set up the view items: bombs, spongecakes and molotovs found, then other items
                    viewItems = new ArrayList();

	                if (numBombsFound > 0) {
		                viewItems.Add("Bombs");
	                }
    	
                    if (numSpongecakesFound > 0) {
                        viewItems.Add("Spongecakes");
                    }

	                if (numMolotovsFound > 0) {
		                viewItems.Add("Molotovs");
	                }

                    foreach (Weapon weapon in itemsFound) {
                        viewItems.Add(weapon);
                    }
                }
            } else {
                // Reached on the click after the results are shown. The night is begun before the
                // current mode is ended.
                Globals.Instance.BeginNight();
                Globals.Instance.EndCurrentGameMode();
            }
        }

        if (Globals.Instance != null) {
            // Hides the hour labels while help is visible or once results are showing.
            this.searchHoursText.gameObject.active = this.setupHoursText.gameObject.active = ! Globals.Instance.IsHelpVisible && ! isShowingSearchResults;
        }

        if (! isShowingSearchResults) {
            this.searchResultsHeader.enabled = searchResultImage.enabled = searchResultText.enabled = false;

            if (Input.GetMouseButtonDown(0)) {
                // Records where the drag started and the hours at that moment. Later frames
                // measure from this start point, not from the previous frame.
                this.beginDragPos = Input.mousePosition;
                this.beginHoursToSearch = this.HoursToSearch;
            }

            if (Input.GetMouseButton(0)) {
                float dragOffset = Input.mousePosition.x - this.beginDragPos.x;

                // Dragging across the full screen width adds 18 hours. For example, starting at 8
                // and dragging a quarter of the width to the right gives 12.5, which the setter
                // clamps to 12.
                this.HoursToSearch = this.beginHoursToSearch + ((dragOffset / Screen.width) * 18.0f);
            }
        } else {
            if (viewItems != null) {
                // display the view item for the current result view index
                this.searchResultsHeader.enabled = searchResultImage.enabled = searchResultText.enabled = true;

                // make sure we're updating between bounds
                if (resultViewIndex < 0) {
                    resultViewIndex = 0;
                }

                if (resultViewIndex >= viewItems.Count) {
                    resultViewIndex = viewItems.Count - 1;
                }

                UpdateViewedItem(resultViewIndex);
            }
        }
    }

    public void UpdateViewedItem(int index) {
        // Reads by index, so the caller must pass an index inside viewItems, as Update does after
        // clamping it.
        object viewObject = viewItems[index];
        int textureSize = 64;
	
        if (viewObject is Weapon) {
            // weapon won
            searchResultText.text = ((Weapon) viewObject).weaponName;
            searchResultImage.texture = ((Weapon) viewObject).panelTexture;
            // Weapon panels are drawn at 128 pixels; bomb, cake and molotov icons keep the default
            // of 64.
            textureSize = 128;
        } else if ((viewObject is String) && (string)viewObject == "Bombs") {
            // bombs won
            if (numBombsFound == 1) {
                searchResultText.text = "A radio detonated bomb";                
            } else {
                searchResultText.text = numBombsFound + " radio detonated bombs";
            }

            searchResultImage.texture = bombTexture;
        } else if ((viewObject is String) && (string)viewObject == "Spongecakes") {
            // cakes won
            if (numSpongecakesFound == 1) {
                searchResultText.text = "A cream filled sponge cake";
            } else {
                searchResultText.text = numSpongecakesFound + " cream filled sponge cakes";
            }
            
            searchResultImage.texture = cakeTexture;
        } else if ((viewObject is String) && (string)viewObject == "Molotovs") {
            // molotovs won
            if (numMolotovsFound == 1) {
                searchResultText.text = "A molotov cocktail";
            } else {
                searchResultText.text = numMolotovsFound + " molotov cocktails";
            }
            
            searchResultImage.texture = molotovTexture;
        }
        

        // compensate for weird texture image being at 1,1 instead of 0,0
        searchResultImage.gameObject.transform.position = new Vector3(0, 0, 3);
        searchResultImage.gameObject.transform.localScale = Vector3.zero;
        // Centres the square on screen. For example, a weapon on a 1024×768 screen gets the inset
        // (448, 320, 128, 128). The zero scale leaves the inset alone to size the image.
        searchResultImage.pixelInset = new Rect(Screen.width / 2 - textureSize / 2, Screen.height / 2 - textureSize / 2, textureSize, textureSize);
    }

    public void OnGUI() {
        if (Globals.Instance != null)
        {
            GUI.skin = Globals.Instance.zombieDefenseSkin;
        }

        if ((Globals.Instance == null) || !Globals.Instance.IsHelpVisible) {
            
            if (! isShowingSearchResults) {
                // The slider covers the same 1 to 12 range as the setter. Its value is written
                // back through the setter on every GUI pass, which keeps the labels and sandbags
                // up to date.
                this.HoursToSearch = GUI.HorizontalSlider(new Rect(Screen.width * 0.5f - 200.0f, Screen.height * 0.312f, 400.0f, 50.0f), this.HoursToSearch, 1.0f, 12.0f);
            }
            // Sets only the flag; Update does the actual work. The label shows the current stage.
            if (GUI.Button(new Rect(Screen.width * 0.5f - 30.0f, Screen.height * 0.81f, 60.0f, 42.0f), (isShowingSearchResults ? "DONE" : "SEARCH"))) {
                isDone = true;
            }
            
            if (isShowingSearchResults) {
                // The back arrow appears only after the first item, and the forward arrow only
                // before the last. Together they keep the index within the list.
                if (resultViewIndex > 0) {
                    if (GUI.Button(new Rect(30.0f, Screen.height * 0.5f - 21, 60.0f, 42.0f), "<")) {
                        resultViewIndex--;
                    }
                }
                if (viewItems != null && resultViewIndex < viewItems.Count - 1) {
                    if (GUI.Button(new Rect(Screen.width - 60.0f, Screen.height * 0.5f - 21, 58.0f, 42.0f), ">")) {
                        resultViewIndex++;
                    }
                }
            }
        }
    }

    void ResolveSearch() {
        // Stash a backup of our current inventory of weapons
        Hashtable backedUpWeaponQuantities = new Hashtable();
        // Uses each Weapon object as the key, so the counts can be restored on every reshuffle
        // pass.
        foreach (Weapon weapon in Globals.Instance.Weapons) {
            backedUpWeaponQuantities[weapon] = weapon.NumInInventory;
        }

        bool isReshuffling = true; // intentionally loop at least once
        bool isAnotherFindable = false;
        while (isReshuffling) {
            // add weapons each day with chance provided for each weapon

            // Restore our inventory of weapons for the reshuffle since we want to add new
            // weapons and avoid issues with double adding weapons.
            foreach (Weapon weapon in Globals.Instance.Weapons) {
                // Restores the starting counts so that a repeated pass does not add to what an
                // earlier pass found.
                weapon.NumInInventory = (int)backedUpWeaponQuantities[weapon];
            }

            itemsFound = new ArrayList();
            foreach (Weapon weapon in Globals.Instance.Weapons) {
                if (Globals.Instance.NightsSurvived >= weapon.minFindDay) {
                    // Searching scales the per-day chance by hours/6. For example, 8 hours gives
                    // 1.333, so a weapon with a find chance of 0.3 is found with probability 0.4.
                    float ratio = this.hoursToSearch / 12.0f * 2.0f;
                    if (Globals.Instance.IsPaid == false && ratio < 0.166f) {
                        ratio = 0.166f;
                    }
                    float chance = weapon.findChancePerDay * ratio;
                    // Declared outside the loop, so it is never reset between passes. Once any
                    // weapon other than the Glock can be found, it stays true.
                    isAnotherFindable |= chance > 0 && weapon.NumInInventory < 4 && weapon.weaponName != "9mm Glock 17";

                    // A weapon is not found again once four are already in the inventory.
                    if (UnityEngine.Random.value <= chance && weapon.NumInInventory < 4) {
                        this.itemsFound.Add(weapon);
                        weapon.NumInInventory += 1;
                    }
                }

                // stop looking once four items have been found
                if (itemsFound.Count == 4) {
                    // Weapons later in Globals.Instance.Weapons are not rolled in a pass that has
                    // already found four.
                    break;
                }
            }

            // If the player is not paid and they haven't found anything, reshuffle.
            // A pass is drawn again only while something besides the Glock can still be found.
            if (isAnotherFindable && ! Globals.Instance.IsPaid && (itemsFound.Count == 0 ||
                 (itemsFound.Count == 1 && ((Weapon)itemsFound[0]).weaponName == "9mm Glock 17"))
                ) {
                // For an unpaid player, a search that finds nothing, or only the Glock, is rolled
                // again as long as some other weapon could be found.
                isReshuffling = true;
            } else {
                isReshuffling = false;
            }
        }



        // add remote bomb each day with a chance
        float bombChance = 0.35f;
        // Before night 8 the bomb chance is simply hours/12. For example, 8 hours gives 0.667,
        // while from night 8 on it gives 0.35 × 0.667 ≈ 0.233. At most one bomb is added per
        // search.
        if (Globals.Instance.NightsSurvived < 8) { // scaling up to 8 days
            bombChance = 1.0f;
        }

        if (UnityEngine.Random.value <= bombChance * (this.hoursToSearch / 12.0f)) {
            // found a remote bomb!
            Globals.Instance.NumBombsToPlace++;
        }

        // add spongecakes each day with a chance
        float cakeChance = 0.55f;
        // Not tied to the night count. For example, 12 hours gives 0.55 and 6 hours gives 0.275.
        if (UnityEngine.Random.value <= cakeChance * (this.hoursToSearch / 12.0f)) {
            // found a spongecake!
            Globals.Instance.NumSpongecakesToPlace++;
        }

	    float molotovChance = 0.35f;
	    if (Globals.Instance.NightsSurvived < 8) { // scaling up to 8 days
		    molotovChance = 1.0f;
    	}
	
	    // Uses the same scaling as the bomb roll: certain odds per hour before night 8, then 0.35.
	    if (UnityEngine.Random.value <= molotovChance * (this.hoursToSearch / 12.0f)) {
		    // found a molotov!
		    Globals.Instance.NumMolotovsToThrow++;
	    }

        // Saves after all the rolls, so the save includes the new inventory counts.
        Globals.Instance.SaveGame();
    }
}
