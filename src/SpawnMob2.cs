/*
 * Places game objects on a Mapbox map: it spawns mobs, NPCs, treasure and towns around a
 * geographic point, saves each new one as a Parse record, and instantiates prefabs for records it
 * is given. Update waits until the map reports a center with nonzero x, then keeps the shared
 * reference center and scale in step with the map. Every geo-to-world and world-to-geo conversion
 * here uses that reference. RandomMobSpawn counts what already exists nearby with physics overlap
 * tests, works out how many of each kind are missing, and hands those counts to the RandomSpawn
 * coroutine. RandomSpawn picks positions and builds records, then waits on static flags that
 * AddGeoMob and AddGeoTown set after each save, so items are placed one at a time.
 * GeoMobStatusUpdate changes the status of an existing record.
 */
using Mapbox.Unity.Map;
using Mapbox.Unity.MeshGeneration.Factories;
using Mapbox.Unity.Utilities;
using Parse;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;

/// <summary>
/// One instance is kept in instance, but most state is static, so it is shared by every coroutine
/// this class starts.
/// </summary>
public class SpawnMob2 : MonoBehaviour
{
    /// <summary>
    /// Set by the first Start to run; any later instance destroys its own GameObject.
    /// </summary>
    public static SpawnMob2 instance;
    /// <summary>
    /// Source of the Mercator center and world-relative scale that Update reads each frame.
    /// </summary>
    public AbstractMap _map;
    /// <summary>
    /// Parent transform for every instantiated mob, NPC, treasure and town.
    /// </summary>
    public Transform spawnParent;

    /// <summary>
    /// Map center used as the reference for every conversion between latitude/longitude and world
    /// position; Update replaces it when the map center moves.
    /// </summary>
    static Mapbox.Utils.Vector2d mapRef;
    /// <summary>
    /// Latest center read from the map, compared against mapRef each frame.
    /// </summary>
    static Mapbox.Utils.Vector2d mapRefNew;
    /// <summary>
    /// Scale paired with mapRef in conversions; it is copied to GameBoss.mapScale whenever it is
    /// refreshed.
    /// </summary>
    private static float worldRelScale;
    /// <summary>
    /// False until Update reads a map center with nonzero x; it goes back to false if a later
    /// center has x of 0.
    /// </summary>
    private static bool spawnReady;
    /// <summary>
    /// Set when either coordinate of the center changed this frame, and cleared once the refresh is
    /// done.
    /// </summary>
    static bool mapUpdate;

    bool deepDebug = false; // use to turn ON/OFF detailed debug messages

    static public float yPos = 0.5f; // used to spawn mobs up off ground so it doesn't clip. seemed to work best when higher, but then falls out of sky if put on a moving platform
    /// <summary>
    /// Handshake flags: RandomSpawn clears one before each save, and AddGeoMob or AddGeoTown sets
    /// it after the save finishes, whether or not the save faulted.
    /// </summary>
    private static bool mobSpawned;
    private static bool townSpawned;
    /// <summary>
    /// Nearby counts filled by RandomMobSpawn. RandomSpawn reads the merchant and wizard counts
    /// again and bumps them as it picks NPC types.
    /// </summary>
    private static int nearbyMobsCount;
    private static int nearbyNPCsCount;
    private static int nearbyMerchantCount;
    private static int nearbyWizardCount;
    private static int nearbyTreasureCount;
    private static int nearbyTownCount;
    /// <summary>
    /// True from the start of RandomSpawn until it finishes; GetIsRMSRunning reports it.
    /// </summary>
    private static bool isRMSRunning;
    /// <summary>
    /// Text of the last failure in GeoMobStatusUpdate. Nothing here clears it, so it may describe
    /// an earlier update.
    /// </summary>
    private static string geoMobUpdateErrorMessage;
    /// <summary>
    /// Running totals across all RandomSpawn runs; this class never resets them.
    /// </summary>
    private static int mobsRandomlySpawned;
    private static int npcsRandomlySpawned;
    private static int townsRandomlySpawned;

    // Start is called before the first frame update
    void Start()
    {
        // The first instance registers itself. A second one removes its whole GameObject, not just
        // this component.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        if(deepDebug) { Debug.Log("[SM2] SpawnMob Start: " + Time.time); }
        spawnReady = false;
    }

    private void Update()
    {
        // Spawning stays blocked while CenterMercator has x of 0; the first nonzero center becomes
        // mapRef, together with the current scale.
        if (!spawnReady)
        {   // wait until the map has a valid center before allowing spawns
            mapRefNew = _map.CenterMercator;
            if (mapRefNew.x != 0)
            {
                mapRef = mapRefNew;
                worldRelScale = _map.WorldRelativeScale;
                spawnReady = true;
                GameBoss.mapScale = worldRelScale;
                if (deepDebug) { Debug.Log("[SM2] spawnReady updated to TRUE, world scale = " + worldRelScale); }
            }
        }
        else
        {   // becoming useful, though not in original Spawn Controller design. If map changes (typically on zoom update), update spawn check point
            // Once ready, a change in either coordinate of the center triggers a full refresh of
            // the reference center and scale.
            mapRefNew = _map.CenterMercator;
            if (mapRef.x != mapRefNew.x) { mapUpdate = true; }
            if (mapRef.y != mapRefNew.y) { mapUpdate = true; }
            if (mapUpdate)
            {
                if (deepDebug) { Debug.Log("[SM2] mapRef UPDATED, world scale = " + worldRelScale); }
                if (deepDebug) { Debug.Log("[SM2] mapRefNew: " + mapRefNew + "\nmapRef: " + mapRef); }
                // The center, scale and GameBoss.mapScale are refreshed together, and
                // ExploreManager.visibilitySet is cleared on every recenter.
                mapRef = mapRefNew;
                worldRelScale = _map.WorldRelativeScale;
                GameBoss.mapScale = worldRelScale;
                ExploreManager.visibilitySet = false;
                mapUpdate = false;
                // A recenter to x of 0 drops back to the waiting branch at the top of Update.
                if (mapRef.x == 0)
                {
                    spawnReady = false;
                    if (deepDebug) { Debug.Log("[SM2] spawnReady updated to FALSE"); }
                }

            }
        }
    }

    /// <summary>
    /// Counts what already exists around the given latitude and longitude, computes how many towns,
    /// mobs, NPCs and treasures are missing, and starts RandomSpawn with those counts. originPoint
    /// is computed from mapRef, so it is only meaningful after Update has set a center.
    /// </summary>
    public void RandomMobSpawn(double curLat, double curLon)
    {
        if (deepDebug)
        {
            Debug.Log("[RMS] RandomMobSpawn started at " + Time.time);
            Debug.Log("[RMS] input Lat = " + curLat + ", input Lon = " + curLon);
        }        

        // Radii are configured in feet and are turned into world units through feetToMeters and
        // mapScale. For example, 300 ft with a factor of 0.3048 and a mapScale of 0.5 gives about
        // 45.7 units.
        float spawnRadius = GameBoss.randomSpawnRadiusFt * GameCalc.feetToMeters * GameBoss.mapScale;
        float townRadius = GameBoss.townSpawnCheckRadius * GameCalc.feetToMeters * GameBoss.mapScale;
        // The given location in world space, relative to mapRef.
        Vector3 originPoint = Conversions.GeoToWorldPosition(curLat, curLon, mapRef, worldRelScale).ToVector3xz();

        if (deepDebug)
        {
            Debug.Log("[RMS] spawnRadius = " + spawnRadius + ", originPoint = " + originPoint);
            Debug.Log("[RMS] townRadius = " + townRadius);
        }        

        Collider[] nearbyObjects;

        // Every collider within spawnRadius is counted by tag. The counters are static, so they
        // are zeroed here before each count.
        nearbyObjects = Physics.OverlapSphere(originPoint, spawnRadius);
        nearbyMobsCount = 0;
        nearbyNPCsCount = 0;
        nearbyMerchantCount = 0;
        nearbyWizardCount = 0;
        nearbyTreasureCount = 0;
        nearbyTownCount = 0;


        for (int i = 0; i < nearbyObjects.Length; i++)
        {
            if (nearbyObjects[i].gameObject.tag == "town")
            {
                nearbyTownCount++;
            }
            else if (nearbyObjects[i].gameObject.tag == "mob")
            {
                nearbyMobsCount++;
            }
            else if (nearbyObjects[i].gameObject.tag == "npc")
            {
                nearbyNPCsCount++;

                // The NPC subtype comes from the GOData on the collider's object or on one of its
                // children. Only merchant and wizard are counted separately.
                if (nearbyObjects[i].gameObject.GetComponentInChildren<GOData>().ShortName == "merchant")
                {
                    nearbyMerchantCount++;
                }
                else if (nearbyObjects[i].gameObject.GetComponentInChildren<GOData>().ShortName == "wizard")
                {
                    nearbyWizardCount++;
                }
            }
            else if (nearbyObjects[i].gameObject.tag == "treasure")
            {
                nearbyTreasureCount++;
            }
        }

        // Towns use a second radius only when none was found within spawnRadius. That search stops
        // at the first town, so it adds at most one.
        if (nearbyTownCount == 0)
        {
            Collider[] nearbyTowns;

            nearbyTowns = Physics.OverlapSphere(originPoint, townRadius);
            for (int i = 0; i < nearbyTowns.Length; i++)
            {
                if (nearbyTowns[i].gameObject.tag == "town")
                {
                    nearbyTownCount++;
                    break;
                }
            }
        }

        if (deepDebug) { Debug.Log("[RMS] There are currently " + nearbyTownCount + " nearby Towns, " + nearbyMobsCount + " active mobs, " + nearbyNPCsCount + " active NPCs and " + nearbyTreasureCount + " active Treasures nearby"); }

        // A missing count comes out negative when more are nearby than configured, and RandomSpawn
        // only spawns a kind whose count is above 0. For example, randomMobSpawnCount 5 with 7
        // mobs nearby gives -2 and no mobs, unless the new-player rule in RandomSpawn raises it.
        int townToSpawn = GameBoss.randomTownSpawnCount - nearbyTownCount;
        int mobToSpawn = GameBoss.randomMobSpawnCount - nearbyMobsCount;
        int npcToSpawn = GameBoss.randomNPCSpawnCount - nearbyNPCsCount;
        // At most one treasure per call, decided by the single roll below.
        int treasureToSpawn = 0;

        if (deepDebug) {  Debug.Log("[RMS] mobsToSpawn = " + mobToSpawn + ", npcsToSpawn = " + npcToSpawn); }

        // The roll happens only when no treasure is nearby and GameBoss.treasureChecked is false.
        // This method sets the flag and never clears it. A roll of 7 against treasureChance 10
        // spawns one treasure; a roll of 11 spawns none but still sets the flag.
        if (nearbyTreasureCount == 0 && GameBoss.treasureChecked == false)
        {
            int tRoll = GameCalc.PercentileRoll();
            if (deepDebug) {  Debug.Log("[RMS] Treasure Check Roll  = " + tRoll + ", chance = " + GameBoss.treasureChance); }
            if(tRoll <= GameBoss.treasureChance)
            {
                treasureToSpawn++;
            }
            GameBoss.treasureChecked = true;
        }

        // check NPCs
        if (npcToSpawn < 0)
        {
            // Rules of this chain, in order. A surplus becomes 0, even if no merchant or wizard is
            // nearby. With neither present the count is forced to exactly 2, replacing any larger
            // shortfall. With one missing it is raised to at least 1. Example: randomNPCSpawnCount
            // 3 with three NPCs nearby, one a wizard and none a merchant, gives 0, which is then
            // raised to 1.
            npcToSpawn = 0;
        }
        else if (nearbyMerchantCount == 0 && nearbyWizardCount == 0)
        {
            // open new area - ensure a merchant and wizard will spawn
            npcToSpawn = 2;
        }
        else if (nearbyMerchantCount == 0 || nearbyWizardCount == 0)
        {
            // ensure at least one NPC will spawn if we just need a wizard or merchant
            if (npcToSpawn < 1) { npcToSpawn = 1; }
        }

        if (deepDebug) {  Debug.Log("[RMS] Need to randomly spawn " + townToSpawn + " towns, " + mobToSpawn + " mobs, " + npcToSpawn + " NPCs and " + treasureToSpawn + " treasures"); }
        // The spawning runs as a coroutine, so this method returns before anything is placed.
        StartCoroutine(RandomSpawn(townToSpawn, mobToSpawn, npcToSpawn, treasureToSpawn, spawnRadius, originPoint));
    }


    /// <summary>
    /// Places an existing mob, NPC or treasure record at its stored coordinates, converted against
    /// the current mapRef.
    /// </summary>
    public void SpawnGameObjectGPS(GeoMob _spawnMob)
    {
        Vector3 mobWorldPosition = Conversions.GeoToWorldPosition(_spawnMob.itemLat, _spawnMob.itemLon, mapRef, worldRelScale).ToVector3xz();

        if (deepDebug) { Debug.Log("[SM2] SpawnGameObjectGPS mobWorldPosition = " + mobWorldPosition); }


        // Only mobs are lifted by yPos, and only when the converted position sits exactly at y 0.
        if (mobWorldPosition.y == 0 && _spawnMob.itemType == "mob") { mobWorldPosition.y += yPos; }

        if(_spawnMob.itemType == "npc")
        {
            // An NPC record without a name gets one generated from the name list, and the record
            // is saved with it. The save is not awaited before the object is placed.
            if(_spawnMob.npcName == string.Empty || _spawnMob.npcName == null)
            {
                string[] nameArray = ReadFile("malehumannames.txt");
                ProceduralNameGenerator npcNames = new ProceduralNameGenerator(nameArray);
                _spawnMob.npcName = npcNames.GenerateRandomWord(5, 16);
                _spawnMob.SaveAsync();
            }
        }

        SpawnGameObject(mobWorldPosition, _spawnMob);
    }

    /// <summary>
    /// Converts a town record's coordinates and places the town, naming the object after the
    /// record's ObjectId.
    /// </summary>
    public void SpawnGameObjectTownGPS(GeoTown _spawnTown)
    {
        Vector3 mobWorldPosition = Conversions.GeoToWorldPosition(_spawnTown.townLat, _spawnTown.townLon, mapRef, worldRelScale).ToVector3xz();

        if (deepDebug) { Debug.Log("[SM2] SpawnGameObjectTownGPS mobWorldPosition = " + mobWorldPosition); }

         SpawnGameObjectTown(mobWorldPosition, _spawnTown.ObjectId, _spawnTown);
    }

    /// <summary>
    /// Instantiates the prefab for a record at a world position and copies the record's fields onto
    /// its GOData.
    /// </summary>
    public void SpawnGameObject(Vector3 position, GeoMob _spawnMob)
    {
        // && binds before ||, so mobs spawn only if their short name is in GameBoss.versionMobs,
        // and every other item type passes.
        if (_spawnMob.itemType == "mob" && GameBoss.versionMobs.Contains(_spawnMob.itemShortName) || _spawnMob.itemType != "mob")
        { // don't spawn mobs that aren't in the database yet
            Quaternion spawnMobRotation = Quaternion.identity;
            bool isNPCSpawn = false;
            bool isCreatureSpawn = false;
            // One random angle per spawn. Mobs and treasure are tipped -90 degrees on x and spun
            // about z; NPCs stand upright and turn about y.
            int randomAngle = UnityEngine.Random.Range(0, 360);
            string mobKey = string.Empty;

            if (_spawnMob.itemType == "mob")
            {
                spawnMobRotation.eulerAngles = new Vector3(-90, 0, randomAngle);
                mobKey = _spawnMob.itemShortName;
                isCreatureSpawn = true;
            }
            else if (_spawnMob.itemType == "npc")
            {
                isNPCSpawn = true;
                spawnMobRotation.eulerAngles = new Vector3(0, randomAngle, 0);
                // NPC prefabs are keyed by short name plus rarity, so "merchant" with "rare" looks
                // up "merchantrare". Mobs use the short name alone, and treasure uses a fixed key.
                mobKey = _spawnMob.itemShortName + _spawnMob.itemRarity;
            }
            else if (_spawnMob.itemType == "treasure")
            {
                spawnMobRotation.eulerAngles = new Vector3(-90, 0, randomAngle);
                mobKey = "treasure";
            }

            GameObject newSpawn = Instantiate(MobPrefabRef.instance.prefabObjects[mobKey], position, spawnMobRotation, spawnParent);
            // Naming the object after ObjectId ties the scene object to its stored record.
            newSpawn.name = _spawnMob.ObjectId;

            GOData GOData = newSpawn.GetComponent<GOData>();
            GOData.Source = "Random " + _spawnMob.itemType + " spawn";
            GOData.isNPC = isNPCSpawn;
            GOData.isCreature = isCreatureSpawn;
            GOData.Rarity = _spawnMob.itemRarity;
            GOData.ShortName = _spawnMob.itemShortName;
            GOData.npcName = _spawnMob.npcName;
            if (_spawnMob.specialItems != null)
            {
                // A new list is built so that later edits to GOData.specialItems do not change the
                // record's list.
                GOData.specialItems = new List<string>(_spawnMob.specialItems);
            }

            // With discovery on, every renderer starts hidden, but lights are switched off only on
            // objects tagged npc.
            if (GameBoss.mobDiscovery)
            {
                // turn off meshrenderers on spawn and wait until visibility triggers to turn on in RenderMobs
                MeshRenderer[] thisMesh = newSpawn.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer mesh in thisMesh)
                {
                    mesh.enabled = false;
                }

                if (newSpawn.tag == "npc")
                {
                    Light[] thisLight = newSpawn.GetComponentsInChildren<Light>();
                    foreach (Light light in thisLight)
                    {
                        light.enabled = false;
                    }
                }
            }


            if (deepDebug) { Debug.Log("[SM2] Spawned " + _spawnMob.itemType + " " + newSpawn.name + " at " + position); }
        }
    }

    /// <summary>
    /// Places a town: the prefab is chosen by townType and given a random upright yaw, and the
    /// town's fields are copied onto GOTownData.
    /// </summary>
    public void SpawnGameObjectTown(Vector3 _position, string _objectID, GeoTown _newTown)
    {
        Quaternion _newTownRotation = Quaternion.identity;
        int randomAngle = UnityEngine.Random.Range(0, 360);
        string mobKey = _newTown.townType;
        _newTownRotation.eulerAngles = new Vector3(0, randomAngle, 0);

        GameObject newTownSpawn = Instantiate(MobPrefabRef.instance.prefabObjects[mobKey], _position, _newTownRotation, spawnParent);
        newTownSpawn.name = _objectID;

        GOTownData _goTownData = newTownSpawn.GetComponent<GOTownData>();
        _goTownData.townName = _newTown.townName;
        _goTownData.townType = _newTown.townType;
        _goTownData.magicRarityLevel = _newTown.magicRarityLevel;
        _goTownData.weaponRarityLevel = _newTown.weaponRarityLevel;
        _goTownData.merchantName = _newTown.merchantName;
        _goTownData.wizardName = _newTown.wizardName;
        _goTownData.hasTemple = _newTown.hasTemple;
        _goTownData.healerName = _newTown.healerName;
        _goTownData.templeGodName = _newTown.templeGodName;
        _goTownData.mayorName = _newTown.mayorName;

        // Unlike the mob path, towns have both renderers and lights switched off whenever
        // discovery is on, with no tag check.
        if (GameBoss.mobDiscovery)
        {
            MeshRenderer[] thisMesh = newTownSpawn.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in thisMesh)
            {
                mesh.enabled = false;
            }

            Light[] thisLight = newTownSpawn.GetComponentsInChildren<Light>();
            foreach (Light light in thisLight)
            {
                light.enabled = false;
            }
        }
        if (deepDebug) { Debug.Log("[SM2] Spawned Town ObjectID " + newTownSpawn.name + ", named " + _newTown.townName +   " at " + _position); }
    }

    /// <summary>
    /// Places the counts from RandomMobSpawn in a fixed order: towns, then mobs, then NPCs, then
    /// treasure. Each item is saved through AddGeoMob or AddGeoTown. A save that faults places
    /// nothing, but the loop still counts it as done and moves on.
    /// </summary>
    IEnumerator RandomSpawn(int townsToSpawn, int mobsToSpawn, int npcsToSpawn, int treasureToSpawn, float spawnRadius, Vector3 originPoint)
    {
        if(deepDebug) { Debug.Log("[RMS] RandomSpawn starting"); }
        isRMSRunning = true;

        // check for new player flag, add additional monster spawns if new player
        bool newPlayer = false;
        // Radius for the new-player check and for placing starter mobs, built from
        // interactionRadiusFt the same way as the other radii.
        float newbiespawnRadius = GameBoss.interactionRadiusFt * GameCalc.feetToMeters * GameBoss.mapScale;
        int newbienearbyMobCount = 0;
        Collider[] nearbyNewbieMobs;

        // Spawn Towns first
        if (townsToSpawn > 0)
        {
            if (deepDebug) { Debug.Log("[SM2] RandomSpawn - Towns Starting"); }
            int townsSpawnedThisRun = 0;
            float townSpawnRadius = spawnRadius;

            for (int i = 0; i < townsToSpawn; i++)
            {
                GeoTown newTown = new GeoTown();

                townSpawned = false;

                Vector3 mobWorldPosition = new Vector3();
                // The x offset is uniform in ±r, and z is then drawn within what is left of r, so
                // points fall inside a diamond around the origin. For example, r 100 with an x
                // offset of 60 leaves z within ±40.
                mobWorldPosition.x = originPoint.x + UnityEngine.Random.Range(-townSpawnRadius, townSpawnRadius);
                float remainingRadius = townSpawnRadius - Mathf.Abs(originPoint.x - mobWorldPosition.x);
                mobWorldPosition.z = originPoint.z + UnityEngine.Random.Range(-remainingRadius, remainingRadius);

                // places items at y 0.5 which puts them up off the ground. makes them appear more enticing and keeps them from clipping when ground snaps
                mobWorldPosition.y = 0.5f;

                // The world position is converted back to latitude and longitude against the same
                // mapRef that originPoint used.
                newTown.townLat = mobWorldPosition.GetGeoPosition(mapRef, worldRelScale).x;
                newTown.townLon = mobWorldPosition.GetGeoPosition(mapRef, worldRelScale).y;

                if (deepDebug)
                {
                    Debug.Log("[RMS] RandomSpawn Town: mobWorldPosition = " + mobWorldPosition);
                    Debug.Log("[RMS] RandomSpawn Town: Lat = " + newTown.townLat + ", Lon = " + newTown.townLon);
                }

                // Name lists are read from streaming assets again for every town; 5 and 16 are
                // passed to GenerateRandomWord as its bounds.
                string[] townArray = ReadFile("townnames.txt");
                ProceduralNameGenerator townnames = new ProceduralNameGenerator(townArray);
                newTown.townName = townnames.GenerateRandomWord(5, 16);
                newTown.townType = "town";
                newTown.townStatus = "active";

                string[] nameArray = ReadFile("malehumannames.txt");
                ProceduralNameGenerator npcNames = new ProceduralNameGenerator(nameArray);
                newTown.merchantName = npcNames.GenerateRandomWord(5, 16);
                newTown.wizardName = npcNames.GenerateRandomWord(5, 16);
                newTown.mayorName = npcNames.GenerateRandomWord(5, 16);

                newTown.hasTemple = false;
                // The temple chance reuses GameBoss.npcRarityChance, and the healer and god names
                // are set only when a temple is rolled.
                if (GameCalc.PercentileRoll() <= GameBoss.npcRarityChance)
                {
                    newTown.hasTemple = true;
                    newTown.healerName = npcNames.GenerateRandomWord(5, 16);

                    string[] godsArray = ReadFile("godnames.txt");
                    ProceduralNameGenerator godnames = new ProceduralNameGenerator(godsArray);
                    newTown.templeGodName = godnames.GenerateRandomWord(4, 16);
                }

                newTown.magicRarityLevel = "uncommon";
                newTown.weaponRarityLevel = "uncommon";
                int magicRoll = GameCalc.PercentileRoll();
                int weaponRoll = GameCalc.PercentileRoll();
                // Magic and weapon tiers get separate rolls: 90 and up is legendary, 80-89 ultra
                // rare, 70-79 very rare, 60-69 rare, and anything lower stays uncommon.
                if (magicRoll >= 90) { newTown.magicRarityLevel = "legendary"; }
                else if (magicRoll >= 80) { newTown.magicRarityLevel = "ultra rare"; }
                else if (magicRoll >= 70) { newTown.magicRarityLevel = "very rare"; }
                else if (magicRoll >= 60) { newTown.magicRarityLevel = "rare"; }

                if (weaponRoll >= 90) { newTown.weaponRarityLevel = "legendary"; }
                else if (weaponRoll >= 80) { newTown.weaponRarityLevel = "ultra rare"; }
                else if (weaponRoll >= 70) { newTown.weaponRarityLevel = "very rare"; }
                else if (weaponRoll >= 60) { newTown.weaponRarityLevel = "rare"; }

                if (deepDebug) { Debug.Log("[RMS] RandomSpawn Town: magicRarity = " + newTown.magicRarityLevel + ", weaponRarity = " + newTown.weaponRarityLevel); }

                // AddGeoTown sets townSpawned when its save finishes, and waiting here one frame
                // at a time keeps towns strictly one after another.
                StartCoroutine(AddGeoTown(newTown, mobWorldPosition));
                while (!townSpawned)
                {   // wait until the town is spawned/saved before moving on with any future spawns 
                    yield return null;
                    if (deepDebug) { Debug.Log("[SM2] RandomSpawn, Town - yielding"); }
                }

                townsSpawnedThisRun++;

            }
            townsRandomlySpawned += townsSpawnedThisRun;
            if (deepDebug) { Debug.Log("[SM2] RandomSpawn - Towns Complete"); }
        }

        // New-player rule: when chm.pc.charLevel is below 3, mobs named dragon kin or twisted
        // sapling within newbiespawnRadius are counted.
        if (chm.pc.charLevel < 3)
        {
            newPlayer = true;

            nearbyNewbieMobs = Physics.OverlapSphere(originPoint, newbiespawnRadius);
            for (int i = 0; i < nearbyNewbieMobs.Length; i++)
            {
                if (nearbyNewbieMobs[i].gameObject.tag == "mob")
                {
                    if (nearbyNewbieMobs[i].gameObject.GetComponentInChildren<GOData>().ShortName == "dragon kin" || nearbyNewbieMobs[i].gameObject.GetComponentInChildren<GOData>().ShortName == "twisted sapling")
                    {
                        newbienearbyMobCount++;
                    }
                }
            }

            if (deepDebug) { Debug.Log("[RMS] There are currently " + newbienearbyMobCount + " newbie creatures nearby"); }



            // Raises the mob count to 2 when fewer than 2 mobs are due and fewer than 2 starter
            // creatures are nearby. Example: mobsToSpawn 0 with one starter nearby gives 2; the
            // first becomes a starter near the origin and the second a normal random mob.
            if (mobsToSpawn < 2 && newbienearbyMobCount < 2)
            {
                mobsToSpawn = 2;
            }

            if (deepDebug) { Debug.Log("[RMS] newPlayer flag set to TRUE, mobsToSpawn = " + mobsToSpawn); }
        }

        if (mobsToSpawn > 0)
        {
            if (deepDebug) { Debug.Log("[SM2] RandomSpawn - MOB Starting"); }
            int mobsSpawnedThisRun = 0;

            float mobSpacing = GameBoss.mobSpacingFt * GameCalc.feetToMeters * GameBoss.mapScale;
            if (deepDebug) { Debug.Log("[RMS] mobSpacing = " + mobSpacing); }

            List<string> mobList = new List<string>();
            if(GameBoss.instance.GetTimeOfDay() == "day")
            {
                if (deepDebug) { Debug.Log("[RMS] RandomSpawn using Day mob list"); }
                mobList = GameBoss.randomSpawnDay;
            }
            else
            {
                if (deepDebug) { Debug.Log("[RMS] RandomSpawn using Night mob list"); }
                mobList = GameBoss.randomSpawnNight;
            }

            for (int i = 0; i < mobsToSpawn; i++)
            {
                GeoMob newMob = new GeoMob();

                mobSpawned = false;

                Vector3 mobWorldPosition = new Vector3();
                bool mobSpacingOK = false;
                Collider[] nearbyObjectsToSpawn = new Collider[0];
                int mobSpacingCheckCount = 0;
                float spawnRadiusToUse = spawnRadius;

                // if new player, spawn monster very close if it hasn't already been done
                if (newPlayer && newbienearbyMobCount < 2)
                {
                    // Each starter spawn bumps newbienearbyMobCount, so only enough are placed to
                    // bring nearby starters to 2. A 1-10 roll of 5 or less picks twisted sapling;
                    // otherwise dragon kin is picked.
                    int newRoll = GameCalc.DiceRoll(1, 10, 0);
                    if (newRoll <= 5)
                    {
                        newMob.itemShortName = "twisted sapling";
                    } else
                    {
                        newMob.itemShortName = "dragon kin";
                    }
                    
                    spawnRadiusToUse = newbiespawnRadius;
                    if (deepDebug) { Debug.Log("[RMS] Spawning a very nearby " + newMob.itemShortName + " for the newbie"); }
                    newbienearbyMobCount++;
                }
                else
                {
                    // not new player or already had two close mobs spawn, use default random monster spawn
                    newMob.itemShortName = DataManager.instance.RandomMobToSpawn();
                }

                // Up to four positions are tried. A candidate is kept if no mob, NPC or town lies
                // within mobSpacing, and the fourth is kept regardless. Each rejected try waits
                // one real-time second, so a crowded area can delay a spawn by about three
                // seconds.
                while (mobSpacingOK == false)
                {
                    int tooCloseMobs = 0;

                    nearbyObjectsToSpawn.Initialize();
                    mobSpacingCheckCount++;

                    mobWorldPosition.x = originPoint.x + UnityEngine.Random.Range(-spawnRadiusToUse, spawnRadiusToUse);
                    float remainingRadius = spawnRadiusToUse - Mathf.Abs(originPoint.x - mobWorldPosition.x);
                    mobWorldPosition.z = originPoint.z + UnityEngine.Random.Range(-remainingRadius, remainingRadius);

                    // places items at y=0 which puts them ON the ground. snapping takes them off the ground so have to add height later.
                    mobWorldPosition.y = 0;


                    nearbyObjectsToSpawn = Physics.OverlapSphere(mobWorldPosition, mobSpacing);
                    for (int j = 0; j < nearbyObjectsToSpawn.Length; j++)
                    {
                        if (nearbyObjectsToSpawn[j].gameObject.tag == "mob" || nearbyObjectsToSpawn[j].gameObject.tag == "npc" || nearbyObjectsToSpawn[j].gameObject.tag == "town")
                        {
                            tooCloseMobs++;
                        }
                    }

                    if (tooCloseMobs == 0 || mobSpacingCheckCount > 3)
                    {
                        mobSpacingOK = true;                        
                    }
                    else
                    {
                        if (deepDebug) { Debug.Log("[RMS] " + tooCloseMobs + " Mob(s) detected too close to spawn point, reselecting spawn point - mobSpacingOK check round # " + mobSpacingCheckCount); }
                        yield return new WaitForSecondsRealtime(1f);
                    }
                }

                if (deepDebug) { Debug.Log("[RMS] Exiting mobSpacingOK check"); }

                // The spacing check runs at y 0, and only the saved position is lifted to 0.5.
                mobWorldPosition.y = 0.5f;
                newMob.itemLat = mobWorldPosition.GetGeoPosition(mapRef, worldRelScale).x;
                newMob.itemLon = mobWorldPosition.GetGeoPosition(mapRef, worldRelScale).y;

                if (deepDebug)
                {
                    Debug.Log("[RMS] RandomSpawn MOB: mobWorldPosition = " + mobWorldPosition);
                    Debug.Log("[RMS] RandomSpawn MOB: Lat = " + newMob.itemLat + ", Lon = " + newMob.itemLon);
                }

                newMob.itemType = "mob";

                StartCoroutine(AddGeoMob(newMob, mobWorldPosition));
                while (!mobSpawned)
                {   // wait until the mob is spawned/saved before moving on with any future spawns (randomSpawnMobCount) to make sure mobSpacingOK check is value for the next check 
                    yield return null;
                    if (deepDebug) { Debug.Log("[SM2] RandomSpawn, mob - yielding"); }
                }

                mobsSpawnedThisRun++;
            }

            mobsRandomlySpawned += mobsSpawnedThisRun;
            if (deepDebug) { Debug.Log("[SM2] RandomSpawn - MOB Complete"); }
        }


        if (npcsToSpawn > 0)
        {
            if (deepDebug) { Debug.Log("[SM2] RandomSpawn - NPC Starting"); }
            int npcsSpawnedThisRun = 0;
            // NPC spacing has two stages: mobs within mobSpacing first, then, only if there are
            // none, NPCs within npcSpacing. Towns are not checked here.
            float npcSpacing = GameBoss.npcSpacingFt * GameCalc.feetToMeters * GameBoss.mapScale;
            float mobSpacing = GameBoss.mobSpacingFt * GameCalc.feetToMeters * GameBoss.mapScale;
            if (deepDebug) { Debug.Log("[RMS] npcSpacing = " + npcSpacing); }

            for (int i = 0; i < npcsToSpawn; i++)
            {
                mobSpawned = false;

                Vector3 mobWorldPosition = new Vector3();
                bool npcSpacingOK = false;
                Collider[] nearbyObjectsToSpawn = new Collider[0];
                int npcSpacingCheckCount = 0;


                // Same four-try limit and one-second waits as the mob loop.
                while (npcSpacingOK == false)
                {
                    int tooCloseMobs = 0;

                    nearbyObjectsToSpawn.Initialize();
                    npcSpacingCheckCount++;

                    mobWorldPosition.x = originPoint.x + UnityEngine.Random.Range(-spawnRadius, spawnRadius);
                    float remainingRadius = spawnRadius - Mathf.Abs(originPoint.x - mobWorldPosition.x);
                    mobWorldPosition.z = originPoint.z + UnityEngine.Random.Range(-remainingRadius, remainingRadius);

                    // places items at y=0 which puts them ON the ground. snapping takes them off the ground so have to add height later.
                    mobWorldPosition.y = 0;

                    nearbyObjectsToSpawn = Physics.OverlapSphere(mobWorldPosition, mobSpacing);
                    for (int j = 0; j < nearbyObjectsToSpawn.Length; j++)
                    {
                        if (nearbyObjectsToSpawn[j].gameObject.tag == "mob")
                        {
                            tooCloseMobs++;
                        }
                    }

                    // if no mobs too close, now check for NPCs
                    if (tooCloseMobs == 0)
                    {
                        if (deepDebug) { Debug.Log("[RMS] npcSpacingOK - no nearby mobs, checking for nearby NPC"); }
                        nearbyObjectsToSpawn.Initialize();
                        nearbyObjectsToSpawn = Physics.OverlapSphere(mobWorldPosition, npcSpacing);
                        for (int j = 0; j < nearbyObjectsToSpawn.Length; j++)
                        {
                            if (nearbyObjectsToSpawn[j].gameObject.tag == "npc")
                            {
                                tooCloseMobs++;
                            }
                        }
                    }


                    if (tooCloseMobs == 0 || npcSpacingCheckCount > 3)
                    {
                        npcSpacingOK = true;                        
                    }
                    else
                    {
                        if (deepDebug) { Debug.Log("[RMS] " + tooCloseMobs + " Mob(s) detected too close to spawn point, reselecting spawn point - npcSpacingOK check round # " + npcSpacingCheckCount); }
                        yield return new WaitForSecondsRealtime(1f);
                    }
                }

                if (deepDebug) { Debug.Log("[RMS] Exiting npcSpacingOK check"); }

                mobWorldPosition.y = 0.5f;

                GeoMob newNPC = new GeoMob();
                newNPC.itemLat = mobWorldPosition.GetGeoPosition(mapRef, worldRelScale).x;
                newNPC.itemLon = mobWorldPosition.GetGeoPosition(mapRef, worldRelScale).y;
                if (deepDebug)
                {
                    Debug.Log("[RMS] RandomSpawn NPC: mobWorldPosition = " + mobWorldPosition);
                    Debug.Log("[RMS] RandomSpawn NPC: Lat = " + newNPC.itemLat + ", Lon = " + newNPC.itemLon);
                }
                newNPC.itemType = "npc";

                // The type choice reads the static counts from RandomMobSpawn and bumps them. With
                // neither type nearby, the first two NPCs become a merchant and then a wizard;
                // later ones are picked from GameBoss.npcTypes.
                if (nearbyMerchantCount == 0)
                {
                    nearbyMerchantCount++;
                    newNPC.itemShortName = "merchant";
                }
                else if (nearbyWizardCount == 0)
                {
                    nearbyWizardCount++;
                    newNPC.itemShortName = "wizard";
                }
                else
                {
                    // otherwise random roll
                    int npcTypeIdx = GameCalc.DiceRoll(1, GameBoss.npcTypes.Count, 0) - 1;
                    // DiceRoll(1, Count, 0) minus 1 is used as a zero-based index into npcTypes.
                    newNPC.itemShortName = GameBoss.npcTypes[npcTypeIdx];
                }

                // Rolls above npcRarityChance stay common. Rolls at or below it fall into five
                // bands, each threshMod wide. With npcRarityChance 20 and threshMod 4: 1-4
                // legendary, 5-8 ultra rare, 9-12 very rare, 13-16 rare, 17-20 uncommon.
                newNPC.itemRarity = "common";
                int npcRarityRoll = GameCalc.PercentileRoll();
                if (npcRarityRoll <= GameBoss.npcRarityChance)
                {
                    int threshMod = GameCalc.IntDivRndUp(GameBoss.npcRarityChance, 5);
                    if (npcRarityRoll <= threshMod) { newNPC.itemRarity = "legendary"; }
                    else if (npcRarityRoll <= threshMod * 2) { newNPC.itemRarity = "ultra rare"; }
                    else if (npcRarityRoll <= threshMod * 3) { newNPC.itemRarity = "very rare"; }
                    else if (npcRarityRoll <= threshMod * 4) { newNPC.itemRarity = "rare"; }
                    else if (npcRarityRoll <= threshMod * 5) { newNPC.itemRarity = "uncommon"; }
                }

                string[] nameArray = ReadFile("malehumannames.txt");
                ProceduralNameGenerator charNames = new ProceduralNameGenerator(nameArray);
                newNPC.npcName = charNames.GenerateRandomWord(5, 16);
                



                // Common NPCs get no special items. Others pass their own rarity and 3 to
                // DataManager.
                if (newNPC.itemRarity != "common")
                {
                    // generate magic items for NPC to carry. rarity of NPC is a measure of how successful they are at collecting items, so NPC's get 3 tries
                    // wizards hold magic at potion+
                    if (newNPC.itemShortName == "wizard")
                    {
                        newNPC.specialItems = DataManager.instance.RandomMagicItemsByMaxRarity(newNPC.itemRarity, 3);
                    }
                    // all else get magic equipment at potion+
                    else
                    {
                        newNPC.specialItems = DataManager.instance.RandomMagicEquipByMaxRarity(newNPC.itemRarity, 3);
                    }
                }


                StartCoroutine(AddGeoMob(newNPC, mobWorldPosition));
                while (!mobSpawned)
                {   // wait until the npc is spawned/saved before moving on with any future spawns (randomSpawnNPCCount) to make sure mobSpacingOK check is value for the next check 
                    yield return null;
                    if (deepDebug) { Debug.Log("[SM2] RandomSpawn, npc - yielding"); }
                }

                npcsSpawnedThisRun++;
            }

            npcsRandomlySpawned += npcsSpawnedThisRun;
            if (deepDebug) { Debug.Log("[SM2] RandomSpawn - NPC Complete"); }
        }


        if (treasureToSpawn > 0)
        {
            if (deepDebug) { Debug.Log("[RMS] RandomSpawn - Treasure Starting"); }
            int treasureSpawnedThisRun = 0;

            for (int i = 0; i < treasureToSpawn; i++)
            {
                mobSpawned = false;

                Vector3 mobWorldPosition = new Vector3();
                // Treasure has no spacing check and goes straight to y 0.5.
                mobWorldPosition.x = originPoint.x + UnityEngine.Random.Range(-spawnRadius, spawnRadius);
                float remainingRadius = spawnRadius - Mathf.Abs(originPoint.x - mobWorldPosition.x);
                mobWorldPosition.z = originPoint.z + UnityEngine.Random.Range(-remainingRadius, remainingRadius);

                // places items at y 0.5 which puts them up off the ground. makes them appear more enticing and keeps them from clipping when ground snaps
                mobWorldPosition.y = 0.5f;

                GeoMob newTreasure = new GeoMob();
                newTreasure.itemLat = mobWorldPosition.GetGeoPosition(mapRef, worldRelScale).x;
                newTreasure.itemLon = mobWorldPosition.GetGeoPosition(mapRef, worldRelScale).y;
                newTreasure.itemType = "treasure";

                if (deepDebug)
                {
                    Debug.Log("[RMS] RandomSpawn TRE: mobWorldPosition = " + mobWorldPosition);
                    Debug.Log("[RMS] RandomSpawn TRE: Lat = " + newTreasure.itemLat + ", Lon = " + newTreasure.itemLon);
                }

                StartCoroutine(AddGeoMob(newTreasure, mobWorldPosition));
                while (!mobSpawned)
                {   // wait until the mob is spawned/saved before moving on with any future spawns (randomSpawnMobCount) to make sure mobSpacingOK check is value for the next check 
                    yield return null;
                    if (deepDebug) { Debug.Log("[SM2] RandomSpawn, treasure - yielding"); }
                }

                treasureSpawnedThisRun++;
            }

            // When analytics is on, each run sends one custom event with the number of treasures
            // placed and the user id.
            if (GameBoss.unityAnalytics)
            {
                Dictionary<string, object> eventParameters = new Dictionary<string, object>();
                eventParameters.Add("totalcount", treasureSpawnedThisRun);
                eventParameters.Add("currentUser", GameBoss.parseUserId);
                Analytics.CustomEvent("RandomTreasureSpawn", eventParameters);
            }


            if (deepDebug) { Debug.Log("[RMS] RandomSpawn - Treasure Complete"); }
        }

        // This class sets SpawnController.RMSRun after a completed run and never clears it.
        if (!SpawnController.RMSRun)
        {
            SpawnController.RMSRun = true;
        }

        isRMSRunning = false;
        if(deepDebug) { Debug.Log("[SM2] RandomSpawn complete"); }
    }

    /// <summary>
    /// Stamps the record as active with a Parse geo point in "location", then places the object
    /// only once SaveAsync completes, so ObjectId is set when used as the name. A faulted save
    /// places nothing; mobSpawned is set even then, which keeps RandomSpawn from waiting forever.
    /// </summary>
    IEnumerator AddGeoMob(GeoMob _newMob, Vector3 position)
    {
        ParseGeoPoint point = new ParseGeoPoint(_newMob.itemLat, _newMob.itemLon);
        // The creation time is stored as a UTC string in the current culture's default date
        // format.
        _newMob.itemCreateDate = DateTime.UtcNow.ToString();
        _newMob.itemStatus = "active";
        _newMob["location"] = point;
        var saveGeoMob = _newMob.SaveAsync();

        while (!saveGeoMob.IsCompleted) { yield return null; }

        if (!saveGeoMob.IsFaulted) { SpawnGameObject(position, _newMob); }
        mobSpawned = true;
    }

    /// <summary>
    /// Town counterpart of AddGeoMob. It stores the geo point and a UTC creation time, saves, and
    /// places the town only if the save did not fault. townSpawned is set either way, so
    /// RandomSpawn moves on.
    /// </summary>
    IEnumerator AddGeoTown(GeoTown _newTown, Vector3 _position)
    {
        ParseGeoPoint point = new ParseGeoPoint(_newTown.townLat, _newTown.townLon);
        _newTown.townCreateDate = DateTime.UtcNow.ToString();
        _newTown["location"] = point;
        var saveGeoTown = _newTown.SaveAsync();

        while (!saveGeoTown.IsCompleted) { yield return null; }

        // ObjectId is read only after the save completes, since a new Parse object gets its id
        // from the save.
        string objectID = _newTown.ObjectId;
        if (!saveGeoTown.IsFaulted) { SpawnGameObjectTown(_position, objectID, _newTown); }
        townSpawned = true;
    }

    /// <summary>
    /// Starts the status update and returns at once; a failure shows up only through
    /// GetGeoMobUpdateErrorMessage.
    /// </summary>
    public void ChangeGeoMobStatus(string objectID, string status)
    {
        StartCoroutine(GeoMobStatusUpdate(objectID, status));
    }

    /// <summary>
    /// Fetches the record by id, then changes its status only if it differs and is not "perm". The
    /// callback runs off the main thread and only sets fields. The coroutine polls updateRunning
    /// and does the save on the main thread. Any fault skips the save and leaves the message for
    /// GetGeoMobUpdateErrorMessage. The record and the error flag are this update's own, so
    /// updates running side by side do not share them.
    /// </summary>
    IEnumerator GeoMobStatusUpdate(string objectID, string status)
    {
        bool geoMobUpdateError = false;
        GeoMob mobToUpdate = null;
        bool updateRunning = true;
        var geoMobQuery = new ParseQuery<GeoMob>();
        // The try covers only exceptions thrown while starting GetAsync. A failed query arrives in
        // the continuation as a faulted task.
        try
        {
        geoMobQuery.GetAsync(objectID).ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                geoMobUpdateError = true;
                updateRunning = false;
                // Only the first inner exception is reported.
                using (IEnumerator<System.Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        // Assumes the first inner exception is a ParseException. Any other type
                        // throws inside the continuation, after both flags are set.
                        ParseException error = (ParseException)enumerator.Current;
                            if (deepDebug) { Debug.Log("[SM2] GeoMobStatusUpdate isFaulted = " + error.Code + " " + error.Message); }
                            geoMobUpdateErrorMessage = "Fault: " + error.Code.ToString() + " - " + error.Message;                     
                    }
                }
            }
            else
            {
                mobToUpdate = t.Result;
                updateRunning = false;
            }
        });
        } catch (InvalidOperationException e)
        {
            geoMobUpdateError = true;
            if (deepDebug) { Debug.Log("[SM2] GeoMobStatusUpdate Catch = " + e.Message); }
            geoMobUpdateErrorMessage = "Catch: " + e.Message;
            updateRunning = false;
        }

        while (updateRunning) { yield return null; if (deepDebug) { Debug.Log("[SM2] GeoMobStatusUpdate - yielding"); } }
        if (!geoMobUpdateError)
        {
            if (mobToUpdate.ObjectId != null && mobToUpdate.ObjectId != string.Empty)
            {
                if (mobToUpdate.itemStatus != "perm")
                {
                    if (mobToUpdate.itemStatus != status)
                    {
                        mobToUpdate.itemStatus = status;
                        // The save is started and not awaited, so its outcome is not reported
                        // here.
                        mobToUpdate.SaveAsync();
                    }
                }
            }
        }
    }

    /// <summary>
    /// True once Update has seen a map center with nonzero x; until then mapRef holds no map
    /// center.
    /// </summary>
    public bool CheckSpawnReady()
    {
        return spawnReady;
    }

    public bool GetIsRMSRunning()
    {
        return isRMSRunning;
    }

    /// <summary>
    /// Totals since startup across all runs, not per run.
    /// </summary>
    public int GetMobsRandomlySpawnedCount()
    {
        return mobsRandomlySpawned;
    }

    public int GetNpcsRandomlySpawnedCount()
    {
        return npcsRandomlySpawned;
    }

    public string GetGeoMobUpdateErrorMessage()
    {
        return geoMobUpdateErrorMessage;
    }

    /// <summary>
    /// Reads a text file from streaming assets and returns its text split on '\n'. A path
    /// containing :// is fetched with WWW, and the empty loop spins until the request is done,
    /// blocking the caller. Any other path is read from disk. On a failed fetch or a missing file
    /// an error is logged and fileText stays empty.
    /// </summary>
    private string[] ReadFile(string _fileName)
    {
        string fullPath = Path.Combine(Application.streamingAssetsPath, _fileName);
        string fileText = string.Empty;
        if (fullPath.Contains("://"))
        {
            WWW www = new WWW(fullPath);

            do { } while (www.isDone != true);
            if (www.error == null || www.error == string.Empty)
            {
                fileText = www.text;
            }
            else
            {
                Debug.LogError("<color=red>[DM] Could not read " + fullPath + "</color>");
            }
            www.Dispose();
        }
        else if (File.Exists(fullPath))
        {
            fileText = File.ReadAllText(fullPath);
        }
        else
        {
            Debug.LogError("<color=red>[DM] Cannot find " + fullPath + "</color>");
        }

        return fileText.Split('\n');
    }

}
