/*
 * Holds the shared state of a defense battle as a singleton reached through Instance. Awake spawns
 * the equipped survivors and subscribes to game-mode changes, and Start loads the environment
 * scene and restores recorded bombs, sandbags, spongecakes and survivor positions. Humans,
 * zombies, obstacles, bombs, spongecakes and generators add and remove themselves through the
 * Register and Unregister methods, and the targeting and lookup methods read those lists. Each
 * Update drives the molotov counter, the blinking help button, the win check, camera shake and
 * click dispatch. HandleGameModeChanged toggles the preparation GUI and records and saves the
 * layout, while HandleAStarUpdated requests paths from every generator to every human and
 * HandlePathCalculated sets IsBlocked when one passes an obstacle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DefenseModeGlobals : MonoBehaviour
{
    /// <summary>
    /// Unity layer indices; the masks below shift 1 by each, e.g. LayerZombie 10 gives 1 &lt;&lt;
    /// 10 = 1024.
    /// </summary>
    public const int LayerGround = 8,
            LayerObstacle = 9,
            LayerZombie = 10,
            LayerHuman = 11,
            LayerVoid = 13,
            LayerBomb = 15,
            LayerSpongecake = 17;

    /// <summary>
    /// The combined mask is 1024 | 512 | 256 = 1792, so one raycast can hit zombies, obstacles and
    /// ground.
    /// </summary>
    public const int LayerMaskGround = (1 << LayerGround),
            LayerMaskZombie = (1 << LayerZombie),
            LayerMaskObstacle = (1 << LayerObstacle),
            LayerMaskBomb = (1 << LayerBomb),
            LayerMaskVoid = (1 << LayerVoid),
            LayerMaskHuman = (1 << LayerHuman),
            LayerMaskSpongecake = (1 << LayerSpongecake),
            LayerMaskZombieAndObstacleAndGround = (1 << LayerZombie) | 
                (1 << LayerObstacle) | (1 << LayerGround);

    /// <summary>
    /// Set in Awake and cleared in OnDisable, so Instance is null before Awake and after the
    /// component is disabled.
    /// </summary>
    private static DefenseModeGlobals instance;

    public GameObject validObstacleGUIPrefab, invalidObstacleGUIPrefab;
    public GameObject sandbagsObstaclePrefab;
    public GameObject bombPrefab, spongecakePrefab;
    public GameObject molotovPrefab;
    public GameObject loadingText;
    public GameObject helpButton;
    public GameObject molotovButton;
    public GameObject reticlePrefab;
    public GameObject molotovParticleEmitterPrefab;
    public GameObject molotovEffectEmitter;
    public GUIText numMolotovsText;
    public GameObject obstaclesRoot;

    /// <summary>
    /// GameObjects added by RegisterHuman; separate from instantiatedHumans, which Awake fills with
    /// the Human components it spawned and which FindHuman searches.
    /// </summary>
    private ArrayList humans = new ArrayList ();
    private ArrayList zombies = new ArrayList ();
    private ArrayList instantiatedHumans = new ArrayList ();
    private GameObject validObstacleGUIInstance, invalidObstacleGUIInstance;
    /// <summary>
    /// Cache for FindMostDangerousZombie; Update clears it each frame outside the win branch, so
    /// the first call in a frame searches again.
    /// </summary>
    private Zombie mostDangerousZombie = null;
    /// <summary>
    /// -1 means the loading text is not showing; otherwise it counts frames since ShowLoading.
    /// </summary>
    private int elapsedFramesSinceLoadingShown = -1;
    private bool isGuiActive = false;
    private ArrayList zombieGenerators = new ArrayList ();
    private Pathfinder pathfinder;
    bool isAStarDirty = false;
    private ArrayList obstacles = new ArrayList ();
    private ArrayList bombs = new ArrayList ();
    private ArrayList spongecakes = new ArrayList ();
    /// <summary>
    /// Spongecakes followed by humans; every register or unregister of a human or spongecake sets
    /// it to null so that FindRandomTarget rebuilds it.
    /// </summary>
    private ArrayList zombieTargets = new ArrayList ();
    /// <summary>
    /// Kept in a field so the same delegate can be removed from OnGameModeChanged when the game
    /// ends.
    /// </summary>
    private Globals.GameModeChangeHandler gameModeChangedHandler;
    private bool hasEndedGameMode = false;
    public bool isMolotovLit = false;
    /// <summary>
    /// ShakeCamera sets it to 1 and Update lowers it by 2 per second, so a shake lasts about half a
    /// second.
    /// </summary>
    private float shakeAmount = 0;
    private Vector3 originalCamPos;
    private ZombieGenerator zombieGenerator = null;
    /// <summary>
    /// -1 until the first throw, then the Time.time of the latest throw.
    /// </summary>
    private float previousMolotovThrownTime = -1;
    private Color origHelpButtonColor;
    /// <summary>
    /// True when a path check found an obstacle between a generator and a human; Update then makes
    /// the help button blink.
    /// </summary>
    private bool isBlocked = false;

    public void OnDisable () {
        instance = null;
    }

    public void Awake () {
        instance = this;

        loadingText.active = false;

        // The Pathfinder must sit on the same GameObject; path checks, node rounding and generator
        // registration all go through it.
        pathfinder = (Pathfinder) GetComponent (typeof (Pathfinder));

        gameModeChangedHandler = new Globals.GameModeChangeHandler (HandleGameModeChanged);
        Globals.Instance.OnGameModeChanged += gameModeChangedHandler;

        // Create all humans.
        Vector3
                startPos = new Vector3 (13f, 0.5f, 4.3f);
        // Survivors form a column: each next one is 1.5 further along z, and x drifts from the
        // previous one by a random amount within ±0.5. For example, the second survivor starts at
        // z 5.8 with x between 12.5 and 13.5. A survivor whose instantiation returns null is
        // skipped and does not advance the position.
        foreach (EquippedSurvivor survivor in Globals.Instance.EquippedSurvivors) {
            GameObject humanGO = Globals.Instance.InstantiateSurvivor (survivor.SurvivorName);
            if (humanGO != null) {
                Human human = (Human) humanGO.GetComponent (typeof (Human));
                human.Weapon = survivor.Weapon;
                human.SurvivorName = survivor.SurvivorName;
                humanGO.transform.position = startPos;

                startPos.x += (Random.value - 0.5f) * 1f;
                startPos.z += 1.5f;
                instantiatedHumans.Add (human);
            }
        }

        // Adjust for window size.
        if (Screen.width > 1000) {
            // A larger orthographic size shows more of the scene on screens wider than 1000 px.
            Camera.mainCamera.orthographicSize = 6;
        }

        previousMolotovThrownTime = -1;
    }

    public Human FindHuman (string survivorName) {
        // Find this human in the list, and position it.
        Human result = null;
        foreach (Human human in instantiatedHumans) {
            if (human.SurvivorName == survivorName) {
                result = human;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// True for the environments that have an extra "Accent" scene, which Start loads on wide
    /// screens.
    /// </summary>
    private bool LevelHasAccent {
        get {
            return Globals.Instance.SelectedEnvironmentName == "Alley" ||
            Globals.Instance.SelectedEnvironmentName == "Attic" ||
            Globals.Instance.SelectedEnvironmentName == "Basement" ||
            Globals.Instance.SelectedEnvironmentName == "Gym" ||
            Globals.Instance.SelectedEnvironmentName == "Intersection" ||
            Globals.Instance.SelectedEnvironmentName == "PostOffice" ||
            Globals.Instance.SelectedEnvironmentName == "PowerPlant" ||
            Globals.Instance.SelectedEnvironmentName == "RailYard" ||
                Globals.Instance.SelectedEnvironmentName == "Warehouse";
        }
    }

    public void Start () {
        isBlocked = false;
        // Cached so Update can scale it while blinking and restore it exactly.
        origHelpButtonColor = helpButton.guiTexture.color;

        // Additive loading keeps this scene's objects; Update waits for Application.isLoadingLevel
        // to clear before looking up the zombie generator.
        Application.LoadLevelAdditive (Globals.Instance.SelectedEnvironmentName);

        // The accent scene loads only on screens wider than 900 px and only for environments
        // listed in LevelHasAccent.
        if (Screen.width > 900 &&
                LevelHasAccent) {
            Application.LoadLevelAdditive (Globals.Instance.SelectedEnvironmentName + "Accent");
        }

        // Stored before any shake so the camera can return to this exact position when a shake
        // ends.
        originalCamPos = Camera.mainCamera.transform.position;

        hasEndedGameMode = false;

        // Create the valid and invalid GUIs.
        validObstacleGUIInstance = 
                (GameObject) Object.Instantiate (validObstacleGUIPrefab);
        validObstacleGUIInstance.active = false;
        invalidObstacleGUIInstance = 
                (GameObject) Object.Instantiate (invalidObstacleGUIPrefab);
        invalidObstacleGUIInstance.active = false;

        // Applies the current mode's GUI state directly at start instead of waiting for a change
        // event.
        HandleGameModeChanged (Globals.Instance.CurrentGameMode);

        // If defending, create objects recorded from base defense.
        PrepareStandModeGUI prepareGUI = (PrepareStandModeGUI) GetComponent (typeof (PrepareStandModeGUI));
        foreach (Globals.RecordedBomb bomb in Globals.Instance.GetRecordedBombs ()) {
            GameObject newBombGO = (GameObject) Object.Instantiate (bombPrefab);
            newBombGO.transform.position = bomb.position;
            Bomb newBomb = (Bomb) newBombGO.GetComponent (typeof (Bomb));
            newBomb.HasBeenDeducted = true;
            RegisterBomb (newBomb);
        }
        foreach (Globals.RecordedObstacle obstacle in Globals.Instance.GetRecordedObstacles ()) {
            // Sandbags are built through PrepareStandModeGUI.CreateObstacle rather than
            // Instantiate, and Orient is called before registration.
            GameObject newObstacleGO = prepareGUI.CreateObstacle (sandbagsObstaclePrefab, obstacle.position);
            Obstacle newObstacle = (Obstacle) newObstacleGO.GetComponent (typeof (Obstacle));
            newObstacle.HasBeenDeducted = true;
            newObstacle.Orient ();
            RegisterObstacle (newObstacle);
        }
        foreach (Globals.RecordedSpongecake spongecake in Globals.Instance.GetRecordedSpongecakes ()) {
            GameObject newSpongecakeGO = (GameObject) Object.Instantiate (spongecakePrefab);
            newSpongecakeGO.transform.position = spongecake.position;
            Spongecake newSpongecake = (Spongecake) newSpongecakeGO.GetComponent (typeof (Spongecake));
            newSpongecake.HasBeenDeducted = true;
            RegisterSpongecake (newSpongecake);
        }
        foreach (Globals.RecordedHuman recordedHuman in Globals.Instance.GetRecordedHumans ()) {
            // Find this human in the list, and position it.
            Human instantiatedHuman = FindHuman (recordedHuman.survivorName);
            // Matching is by SurvivorName with the first match winning; recorded names with no
            // spawned human are ignored.
            if (instantiatedHuman != null) {
                instantiatedHuman.transform.position = recordedHuman.position;
            }
        }
    }

    public void ShowLoading () {
        loadingText.active = true;
        // Update counts up from 0 and hides the text after 60 frames.
        elapsedFramesSinceLoadingShown = 0;
    }

    public float PreviousMolotovThrownTime {
        get {
            return previousMolotovThrownTime;
        }
    }

    public void Update () {
        // Update molotov GUI.
        bool isMolotovGUIVisible = Globals.Instance.IsAlive ("Oma") &&
                Globals.Instance.CurrentGameMode == Globals.GameMode.Defend &&
                Globals.Instance.NumMolotovsToThrow > 0 &&
                !isMolotovLit;
        // The counter and button show only in Defend mode while the survivor named "Oma" is alive,
        // molotovs remain and none is lit.
        numMolotovsText.enabled = isMolotovGUIVisible;
        molotovButton.active = isMolotovGUIVisible;
        if (numMolotovsText.enabled) {
            numMolotovsText.text = "x " + Globals.Instance.NumMolotovsToThrow;
        }

        // Blinking help button GUI.
        if (isBlocked) {
            // sin(t*8) lies in [-1,1] and maps to [0,1], then to [0.4,1]. Red is kept while green
            // and blue scale, and alpha becomes 1. For example, at intensity 0.4 a white button
            // becomes (1, 0.4, 0.4).
            float oscillatingGlowIntensity = (Mathf.Sin (Time.time * 8) + 1) / 2;
            oscillatingGlowIntensity = 0.4f + 0.6f * oscillatingGlowIntensity;
            helpButton.guiTexture.color = new Color (origHelpButtonColor.r,
                    origHelpButtonColor.g * oscillatingGlowIntensity,
                    origHelpButtonColor.b * oscillatingGlowIntensity);
        }
        else {
            helpButton.guiTexture.color = origHelpButtonColor;
        }

        if (elapsedFramesSinceLoadingShown >= 0) {
            // Pre-increment: the text stays for 60 Update calls after ShowLoading, then the
            // counter returns to -1.
            if (++elapsedFramesSinceLoadingShown >= 60) {
                loadingText.active = false;
                elapsedFramesSinceLoadingShown = -1;
            }
        }

        // Find unique zombie generator.
        if (zombieGenerator == null && !Application.isLoadingLevel) {
            // Looked up by name once the level has finished loading, then cached for the rest of
            // the scene.
            GameObject zombieGeneratorGO = GameObject.Find ("ZombieGenerator1");
            zombieGenerator = (ZombieGenerator) zombieGeneratorGO.GetComponent (
                    typeof (ZombieGenerator));
        }

        // Win condition: in Defend mode, once the generator reports IsFinished and no zombie is
        // registered. hasEndedGameMode makes EndCurrentGameMode run only once.
        if (Globals.Instance.CurrentGameMode == Globals.GameMode.Defend && 
                zombieGenerator != null &&
                zombieGenerator.IsFinished && zombies != null && 
                zombies.Count == 0) {
            // Win.
            if (!hasEndedGameMode) {
                Globals.Instance.EndCurrentGameMode ();
                hasEndedGameMode = true;
            }
        }
        else {
            // Not won. Clean input.

            // Shake
            if (shakeAmount > 0) {
                // Each axis is offset by (Random.value - 0.5) * 5 * shakeAmount, so up to ±2.5
                // units at full strength, shrinking as shakeAmount decays.
                Vector3 shakeCamPos = new Vector3 (
                        originalCamPos.x + (Random.value - 0.5f) * 5 * shakeAmount,
                        originalCamPos.y + (Random.value - 0.5f) * 5 * shakeAmount,
                        originalCamPos.z + (Random.value - 0.5f) * 5 * shakeAmount);
                Camera.mainCamera.transform.position = shakeCamPos;
                shakeAmount -= Time.deltaTime * 2;
                // On reaching zero the camera snaps back to the position stored in Start.
                if (shakeAmount <= 0) {
                    shakeAmount = 0;
                    Camera.mainCamera.transform.position = originalCamPos;
                }
            }

            mostDangerousZombie = null;

            if (Input.GetMouseButtonDown (0)) {
                RaycastHit hit = new RaycastHit ();
                // The mouse position divided by screen size gives a viewport ray, tested only
                // against human, obstacle and ground layers, so zombies are never picked.
                if (Physics.Raycast (
                        Camera.mainCamera.ViewportPointToRay (
                        new Vector3 (Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0)), 
                        out hit, Mathf.Infinity, 
                        DefenseModeGlobals.LayerMaskHuman | DefenseModeGlobals.LayerMaskObstacle |
                        DefenseModeGlobals.LayerMaskGround)) {
                    if (hit.collider != null) {
                        // Check to see if human was hit.
                        if (isMolotovLit) {
                            // While a molotov is lit, any hit, ground included, becomes Oma's
                            // throw target; the lit state ends and the throw time is recorded.
                            Human oma = FindHuman ("Oma");
                            oma.ThrowMolotov (hit.point);
                            isMolotovLit = false;
                            previousMolotovThrownTime = Time.time;
                        }
                        else {
                            Human human = hit.collider.gameObject.GetComponent (typeof (Human))
                                     as Human;
                            if (human != null) {
                                human.OnMouseDown ();
                            }
                            else {
                                // Check to see if obstacle node was hit.
                                NodeCollider nodeCollider = hit.collider.gameObject.GetComponent (
                                        typeof (NodeCollider)) as NodeCollider;
                                if (nodeCollider != null) {
                                    // A click on a NodeCollider is forwarded to the Obstacle it
                                    // belongs to.
                                    nodeCollider.Obstacle.OnMouseDown ();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public void LateUpdate () {
        // Cleared after each frame's Update calls, so a value set earlier lasts only until the
        // next LateUpdate.
        IsGuiActive = false;
    }

    public void RegisterObstacle (Obstacle obstacle) {
        // Duplicates are ignored; new obstacles are parented under obstaclesRoot, and
        // UnregisterObstacle detaches them again.
        if (!obstacles.Contains (obstacle)) {
            obstacles.Add (obstacle);
            obstacle.transform.parent = obstaclesRoot.transform;
        }
    }

    public void UnregisterObstacle (Obstacle obstacle) {
        obstacles.Remove (obstacle);
        obstacle.transform.parent = null;
    }

    public void RegisterBomb (Bomb bomb) {
        // Null bombs and duplicates are ignored.
        if (bomb != null) {
            if (!bombs.Contains (bomb)) {
                bombs.Add (bomb);
            }
        }
    }

    public void UnregisterBomb (Bomb bomb) {
        bombs.Remove (bomb);
    }

    public void RegisterSpongecake (Spongecake spongecake) {
        if (!spongecakes.Contains (spongecake)) {
            spongecakes.Add (spongecake);
            // Adding a spongecake invalidates the cached target list.
            zombieTargets = null;
        }
    }

    public void UnregisterSpongecake (Spongecake spongecake) {
        spongecakes.Remove (spongecake);
        zombieTargets = null;
    }

    public Pathfinder Pathfinder {
        get {
            return pathfinder;
        }
    }

    public void DirtyAStar () {
        pathfinder.DirtyNodes ();
    }

    public void HandleAStarUpdated () {
        // Reset first so the new path results decide afresh; a single blocked path is enough to
        // set it again.
        isBlocked = false;
        
        // Check status with each human and generator.
        foreach (GameObject human in humans) {
            foreach (ZombieGenerator generator in zombieGenerators) {
                Vector3 start = generator.transform.position,
                        end = human.transform.position;
                start.y = 0;
                end.y = 0;
                // y is zeroed so paths are computed on the ground plane; each result goes to
                // HandlePathCalculated.
                pathfinder.CalcPath (start, end, HandlePathCalculated, false);
            }
        }
    }

    private void HandlePathCalculated (ArrayList pathNodes) {
        if (isBlocked) {
            // No need to keep checking if it's already blocked.
            return;
        }

        // The first and last nodes are skipped, so only an obstacle strictly inside the path
        // counts. For example, a 5-node path is blocked only if node 1, 2 or 3 is an obstacle.
        for (int i = 0; i < pathNodes.Count; ++i) {
            PathResultNode node = (PathResultNode) pathNodes[i];
            if (i > 0 && 
                    i < pathNodes.Count - 1 && 
                    node.isObstacle) {
                isBlocked = true;
                break;
            }
        }
    }

    public GameObject ValidObstacleGUI {
        get {
            return validObstacleGUIInstance;
        }
    }

    public GameObject InvalidObstacleGUI {
        get {
            return invalidObstacleGUIInstance;
        }
    }

    public bool IsGuiActive {
        get {
            return isGuiActive;
        }
        set {
            isGuiActive = value;
        }
    }

    public void RegisterZombieGenerator (ZombieGenerator generator) {
        zombieGenerators.Add (generator);
        // Generators are also handed to the pathfinder, unlike humans and zombies.
        pathfinder.RegisterZombieGenerator (generator);
    }

    public IEnumerable ZombieGenerators {
        get {
            foreach (ZombieGenerator generator in zombieGenerators) {
                yield return generator;
            }
        }
    }

    /// <summary>
    /// Picks the zombie with the fewest nodes left to its goal; zombies seeking a spongecake get
    /// 15 added, so 10 nodes counts as 25.
    /// </summary>
    public Zombie FindMostDangerousZombie () {
        // When the per-frame cache is set it is returned without searching; with no zombies the
        // result stays null.
        Zombie result = mostDangerousZombie;
        if (result == null) {
            // Search for it.
            int nodesRemaining = int.MaxValue;
            foreach (Zombie zombie in zombies) {
                int zombieNodesRemaining = zombie.IsSeekingSpongecake ?
                        zombie.NodesRemainingToGoal + 15 : 
                        zombie.NodesRemainingToGoal;
                // Only a strictly smaller count replaces the choice, so on a tie the zombie found
                // first is kept.
                if (zombieNodesRemaining < nodesRemaining) {
                    nodesRemaining = zombieNodesRemaining;
                    mostDangerousZombie = zombie;
                }
            }
            result = mostDangerousZombie;
        }

        return result;
    }

    public bool IsValidNodePos (Vector3 pos) {
        return Pathfinder.IsValidNodePos (pos);
    }

    /// <summary>
    /// Targets are all spongecakes followed by all humans, rebuilt lazily after the human or
    /// spongecake list changes.
    /// </summary>
    private void BuildZombieTargets () {
        zombieTargets = new ArrayList ();
        foreach (Spongecake zombieCake in spongecakes) {
            zombieTargets.Add (zombieCake.gameObject);
        }
        foreach (GameObject human in humans) {
            zombieTargets.Add (human);
        }
    }

    public GameObject FindRandomTarget () {
        // Zero humans?
        if (humans == null || humans.Count == 0) {
            // Returns null when no human is registered, even if spongecakes exist.
            return null;
        }

        // Build targetable human list.
        if (zombieTargets == null) {
            // Rebuilt only when a register or unregister has set the list to null.
            BuildZombieTargets ();
        }

        int pick = -1;

        // Random.value can be exactly 1, which gives pick == Count, so the loop draws again until
        // the index is in range. For example, with 3 targets a value of 0.7 gives pick 2.
        while (pick < 0 || pick >= zombieTargets.Count) {
            pick = (int) (Random.value * zombieTargets.Count);
        }

        return (GameObject) zombieTargets[pick];
    }

    public GameObject FindRandomHuman () {
        // Zero humans?
        if (humans == null || humans.Count == 0) {
            return null;
        }

        // Pick random one.
        int pick = -1;
        while (pick < 0 || pick >= humans.Count) {
            pick = (int) (Random.value * humans.Count);
        }

        return (GameObject) humans[pick];
    }

    public GameObject FindClosestHuman (GameObject from) {
        GameObject closest = null;
        // Distance is compared on the x-z plane using squared length, which orders the same as
        // true distance; with no humans the result is null.
        Vector2 fromVec = new Vector2 (from.transform.position.x,
                from.transform.position.z);
        float closestDist = float.MaxValue;
        foreach (GameObject human in humans) {
            Vector2 posVec = new Vector2 (human.transform.position.x,
                    human.transform.position.z);
            Vector2 deltaPosVec = posVec - fromVec;
            float dist = deltaPosVec.sqrMagnitude;
            if (dist < closestDist) {
                closest = human;
                closestDist = dist;
            }
        }

        return closest;
    }

    public static DefenseModeGlobals Instance {
        get {
            return instance;
        }
    }

    public void ShakeCamera () {
        // Restarts the shake at full strength; Update decays it.
        shakeAmount = 1.0f;
    }

    public void RegisterHuman (GameObject human) {
        humans.Add (human);
        // Adding a human invalidates the target list.
        zombieTargets = null;
    }

    public void UnregisterHuman (GameObject human) {
        humans.Remove (human);
        zombieTargets = null;

        // Removing the last registered human calls Lose.
        if (humans.Count == 0) {
            // Lose.
            Lose ();
        }
    }

    public IEnumerable Humans {
        get {
            foreach (GameObject human in humans) {
                yield return human;
            }
        }
    }

    public void RegisterZombie (Zombie zombie) {
        zombies.Add (zombie);
    }

    public void UnregisterZombie (Zombie zombie) {
        zombies.Remove (zombie);
    }

    public IEnumerable Zombies {
        get {
            // Registering or unregistering a zombie while a caller iterates Zombies makes the
            // ArrayList enumerator throw.
            foreach (Zombie zombie in zombies) {
                yield return zombie;
            }
        }
    }

    public PrepareStandModeGUI PrepareGUI {
        get {
            // Fetched with GetComponent on every access rather than cached.
            return (PrepareStandModeGUI) GetComponent (typeof (PrepareStandModeGUI));
        }
    }

    private void HandleGameModeChanged (Globals.GameMode newGameMode) {
        // There are three cases. Entering Prepare enables placement and shows objects tagged
        // "PrepareMode". Entering Defend ends all placement, hides those objects, records
        // survivors, obstacles, bombs and spongecakes, and saves. Any other mode is treated as
        // game over.
        if (newGameMode == Globals.GameMode.Prepare) {
            // Defend ==> Prepare for next day.
            PrepareGUI.enabled = true;

            // Display GUI elements meant for preparation.
            GameObject[] prepGUIs = GameObject.FindGameObjectsWithTag ("PrepareMode");
            foreach (GameObject go in prepGUIs) {
                go.active = true;
            }
        }
        else if (newGameMode == Globals.GameMode.Defend) {
            // Prepare ==> Defend.
            PrepareGUI.EndBombPlacement ();
            PrepareGUI.EndObstaclePlacement ();
            PrepareGUI.EndSpongecakePlacement ();
            PrepareGUI.enabled = false;

            // Hide GUI elements meant for preparation.
            GameObject[] prepGUIs = GameObject.FindGameObjectsWithTag ("PrepareMode");
            foreach (GameObject go in prepGUIs) {
                go.active = false;
            }

            /// Record humans for saved-games.
            Globals.Instance.RecordSurvivors (humans);

            // Record obstacles for saved game.
            Globals.Instance.RecordObstacles (obstacles);

            // Record bombs for saved game.
            Globals.Instance.RecordBombs (bombs);

            // Record spongecakes for saved game.
            Globals.Instance.RecordSpongecakes (spongecakes);

            // Save game.
            Globals.Instance.SaveGame ();

            // Change bomb collider radius so it's better matched to actual mesh.
            foreach (Bomb bomb in bombs) {
                SphereCollider bombCollider = (SphereCollider) bomb.collider;
                // Bomb colliders are set to radius 1 only once defending starts.
                bombCollider.radius = 1;
            }
        }
        else {
            // Defend ==> Game over.

            // Restore humans' molotov and syringe count. (Forces 1 in inventory.)
            foreach (GameObject human in humans) {
                Human humanScript = (Human) human.GetComponent (typeof (Human));
                // Each remaining human's weapon inventory grows by one before the survivors are
                // recorded.
                humanScript.Weapon.NumInInventory = humanScript.Weapon.NumInInventory + 1;
            }

            Globals.Instance.RecordSurvivors (humans);

            // Record obstacles for saved game.
            Globals.Instance.RecordObstacles (obstacles);

            // Record spongecakes for saved game.
            Globals.Instance.RecordSpongecakes (spongecakes);

            // Credit remaining bombs and spongecakes.
            Globals.Instance.CreditUnusedBombs (bombs);
            Globals.Instance.CreditUnusedSpongecakes (spongecakes);
            // After the game ends this instance no longer reacts to mode changes.
            Globals.Instance.OnGameModeChanged -= gameModeChangedHandler;
        }

        ((PrepareStandModeGUI) GetComponent (typeof (PrepareStandModeGUI))).enabled = 
                newGameMode == Globals.GameMode.Prepare;
    }

    public void EndSurvivorPlacement () {
        // Re-runs the blocked-path check after survivors have been placed.
        HandleAStarUpdated ();
    }

    /// <summary>
    /// Rounds to the nearest node centre, with centres half a node away from multiples of nodeSize.
    /// For example, with nodeSize 1, val 2.3 shifts to 2.8, the remainder 0.8 rounds it up to 3.0,
    /// and subtracting 0.5 gives 2.5. A remainder of exactly half rounds up.
    /// </summary>
    public float RoundToNode (float val) {
        // Shift value to match node measure convention.
        val += pathfinder.nodeSize / 2;

        float nodeDist = pathfinder.nodeSize;
        float result = val;
        float rem = val % nodeDist;
        if (rem < nodeDist / 2) {
            result = val - rem;
        }
        else {
            result = val + (nodeDist - rem);
        }

        // Shift value to match node measure convention. 
        result -= pathfinder.nodeSize / 2;
        return result;
    }

    /// <summary>
    /// Rounds to the nearest multiple of nodeSize; with nodeSize 1, 2.3 gives 2.0 and 2.6 gives
    /// 3.0.
    /// </summary>
    public float RoundToNodeCorner (float val) {
        float nodeDist = pathfinder.nodeSize;
        float result = val;
        float rem = val % nodeDist;
        if (rem < nodeDist / 2) {
            result = val - rem;
        }
        else {
            result = val + (nodeDist - rem);
        }

        return result;
    }        

    public void ShowValidObstacleGUI (Vector3 position) {
        // Does nothing outside Prepare mode; showing one indicator hides the other.
        if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare) {
            invalidObstacleGUIInstance.active = false;
            validObstacleGUIInstance.active = true;
            validObstacleGUIInstance.transform.position = position;
        }
    }

    public void ShowInvalidObstacleGUI (Vector3 position) {
        if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare) {
            validObstacleGUIInstance.active = false;
            invalidObstacleGUIInstance.active = true;
            invalidObstacleGUIInstance.transform.position = position;
        }
    }

    public void HideObstacleGUI () {
        // Hides both indicators in any mode.
        invalidObstacleGUIInstance.active = false;
        validObstacleGUIInstance.active = false;
    }

    public void Lose () {
    }

    public GameObject CreateReticle () {
        // Each call instantiates a new reticle; nothing here keeps or destroys it.
        return (GameObject) Object.Instantiate (reticlePrefab);
    }

    public bool IsBlocked {
        get {
            return isBlocked;
        }
    }
}
