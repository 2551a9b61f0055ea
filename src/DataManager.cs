/*
 * Loads the game's data tables from JSON files into static fields and answers lookups over them.
 * The tables cover mobs, weapons, armor, abilities, shop goods, items, spells, app store goods and
 * awards. A caller starts each table with LoadData, which runs the ReadInFile coroutine. That
 * coroutine fills the static readResult string from a web request or a disk read and then calls
 * ParseData, which deserializes the text according to the dataType key and sets that table's
 * finished flag. GetIsDataLoadFinished turns true only once all nine flags are set, and the query
 * methods read the static tables directly, so each query needs the tables it touches to be loaded
 * first. Most list queries walk GameBoss.rarityLevels in its stored order and stop after the
 * requested maximum rarity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FullSerializer;
using UnityEngine;

/// <summary>
/// Kept alive across scene loads and reachable through the static instance field, but the tables
/// and readResult are static, so every instance shares the same data.
/// </summary>
public class DataManager : MonoBehaviour
{
    //Singleton pattern instance property
    public static DataManager instance;

    //Used to hold the deserialized JSON data
    public static MobData mobData;
    /// <summary>
    /// Each table wraps an items list that the queries below index directly. A table stays null
    /// until ParseData assigns it, so any query touching an unloaded table throws a
    /// NullReferenceException.
    /// </summary>
    public static WeaponData weaponData;
    public static ArmorData armorData;
    public static AbilityData abilityData;
    public static ShopData shopData;
    public static ItemData itemData;
    public static SpellData spellData;
    public static AppStoreData appStoreData;
    /// <summary>
    /// Unlike the other tables, awards are filled through FullSerializer rather than JsonUtility
    /// (see ParseData).
    /// </summary>
    public static AwardData awardData;

    //Used to display extra Debug.Log info
    private bool deepDebug = false;

    //Used to determine when the DataManager is "awake"
    private bool isReady = false;
    /// <summary>
    /// There is one flag per table. Only ParseData sets a flag, right after the matching
    /// deserialize, and nothing in this class ever clears one again.
    /// </summary>
    private bool mobLoadIsFinished = false;
    private bool weaponLoadIsFinished = false;
    private bool armorLoadIsFinished = false;
    private bool abilityLoadIsFinished = false;
    private bool shopLoadIsFinished = false;
    private bool itemLoadIsFinished = false;
    private bool spellLoadIsFinished = false;
    private bool appStoreLoadIsFinished = false;
    private bool achievementLoadIsFinished = false;

    /// <summary>
    /// Holds the raw text of the most recent file read. ReadInFile empties it at the start of every
    /// read, and ParseData parses whatever it holds at that moment, so all loads in flight share
    /// this one string.
    /// </summary>
    public static string readResult = string.Empty;

    #region dataAccess
    //Do this on Awake to make sure the instance property is set
    private void Awake()
    {
        //if the script private variable of DataManager is not set
        //this instance is probably a new one that was just created
        if (instance == null) {
            //set it to this new instance
            instance = this;
        }
        else if (instance != this) { // if it has been set already...
            //then destroy the gameObject that this instance was attached to
            Destroy (gameObject);
        }

        //DontDestroyOnLoad will cause a new instance to be removed, but
        //the instance value will still be set, so add it after the DataManager instance has be instantiated
        DontDestroyOnLoad(gameObject);  // and not destroy the DataManager object

        // GetIsAwake returns this flag. It becomes true only after the instance checks above have
        // run.
        isReady = true;
    }

    /// <summary>
    /// Collects the short names of active, non-magical weapons and then armor. Each table pass
    /// walks GameBoss.rarityLevels from its first entry up to and including maxRarityLevel.
    /// Example: with levels [A, B, C] and maxRarityLevel B, the weapon pass adds the A matches,
    /// then the B matches, then breaks, and the armor pass does the same. If maxRarityLevel is not
    /// in the list, the break never fires and every rarity is included.
    /// </summary>
    public List<string> MerchantItemsByRarityType(string maxRarityLevel)
    {
        List<string> items = new List<string> ();

        //Add Weapons first
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < weaponData.items.Count; x++) {
                if ((weaponData.items [x].itemRarity == itemRarity) && (weaponData.items [x].isMagical == false) && (weaponData.items [x].isActive == true)) {
                    items.Add (weaponData.items [x].itemShortName);
                }
            }
            // The break comes after the inner loop, so items of maxRarityLevel itself are added
            // before the walk stops.
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        //Add armors second
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < armorData.items.Count; x++) {
                if ((armorData.items [x].itemRarity == itemRarity) && (armorData.items [x].isMagical == false) && (armorData.items [x].isActive == true)) {
                    items.Add (armorData.items [x].itemShortName);
                }
            }
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        return items;
    }

    /// <summary>
    /// Uses the same rarity walk as MerchantItemsByRarityType but has no isMagical test, so both
    /// magical and non-magical active weapons and armor are returned, weapons first.
    /// </summary>
    public List<string> TownWeaponsByRarityType(string maxRarityLevel)
    {
        List<string> items = new List<string> ();

        //Add Weapons first
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string rarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < weaponData.items.Count; x++) {
                if ((weaponData.items [x].itemRarity == rarity) && (weaponData.items [x].isActive == true)) {
                    items.Add (weaponData.items [x].itemShortName);
                }
            }
            if (rarity == maxRarityLevel) {
                break;
            }
        }

        //Add armors second
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string rarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < armorData.items.Count; x++) {
                if ((armorData.items [x].itemRarity == rarity) && (armorData.items [x].isActive == true)) {
                    items.Add (armorData.items [x].itemShortName);
                }
            }
            if (rarity == maxRarityLevel) {
                break;
            }
        }

        return items;
    }

    /// <summary>
    /// Walks only itemData and keeps active entries up to maxRarityLevel, whether they are magical
    /// or not.
    /// </summary>
    public List<string> TownMagicItemsByRarityType(string maxRarityLevel)
    {
        List<string> items = new List<string> ();

        //Add items
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string rarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < itemData.items.Count; x++) {
                if ((itemData.items [x].itemRarity == rarity) && (itemData.items [x].isActive == true)) {
                    items.Add (itemData.items [x].itemShortName);
                }
            }
            if (rarity == maxRarityLevel) {
                break;
            }
        }

        return items;
    }

    /// <summary>
    /// Uses the same rarity walk over three tables in turn: weapons, then armor, then items. Only
    /// active, non-magical entries are kept. The result is grouped by table first and by rarity
    /// within each table.
    /// </summary>
    public List<string> NonMagicItemDropByMaxRarity(string maxRarityLevel)
    {
        List<string> items = new List<string>();

        //Add Weapons first
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < weaponData.items.Count; x++) {
                if ((weaponData.items [x].itemRarity == itemRarity) && (weaponData.items [x].isMagical == false) && (weaponData.items [x].isActive == true)) {
                    items.Add(weaponData.items[x].itemShortName);
                }
            }
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        //Add armors second
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < armorData.items.Count; x++) {
                if ((armorData.items [x].itemRarity == itemRarity) && (armorData.items [x].isMagical == false) && (armorData.items [x].isActive == true)) {
                    items.Add(armorData.items[x].itemShortName);
                }
            }
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        //Add items third
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < itemData.items.Count; x++) {
                if ((itemData.items [x].itemRarity == itemRarity) && (itemData.items [x].isMagical == false) && (itemData.items [x].isActive == true)) {
                    items.Add(itemData.items[x].itemShortName);
                }
            }
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        return items;
    }

    //the minimum rarity level is for when the boss awards items, it does not award common items, as those are inventory items
    public List<string> NonMagicItemDropByMinMaxRarity(string maxRarityLevel, string minRarityLevel)
    {
        // Each table pass collects only the inclusive band from minRarityLevel to maxRarityLevel.
        // Example: with levels [A, B, C, D], min B and max C, the pass adds B and C and skips A
        // and D. If min is not in the list, or comes after max, nothing is registered before the
        // walk ends, and the list is empty.
        List<string> items = new List<string>();

        //Add Weapons first
        bool startRegistering = false;
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            // The min test runs before the add and the max test after it, so both boundary
            // rarities are included.
            if (itemRarity == minRarityLevel) {
                startRegistering = true;
            }
            if (startRegistering == true) {
                for (int x = 0; x < weaponData.items.Count; x++) {
                    if ((weaponData.items [x].itemRarity == itemRarity) && (weaponData.items [x].isMagical == false) && (weaponData.items [x].isActive == true)) {
                        items.Add(weaponData.items[x].itemShortName);
                    }
                }
            }
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        //Add armors second
        startRegistering = false;
        // startRegistering is reset before each table pass. Without the reset, the flag would stay
        // true from the weapon pass and armor would be collected from the first rarity onward.
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            if (itemRarity == minRarityLevel) {
                startRegistering = true;
            }
            if (startRegistering == true) {
                for (int x = 0; x < armorData.items.Count; x++) {
                    if ((armorData.items [x].itemRarity == itemRarity) && (armorData.items [x].isMagical == false) && (armorData.items [x].isActive == true)) {
                        items.Add(armorData.items[x].itemShortName);
                    }
                }
            }
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        //Add items third
        startRegistering = false;
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            if (itemRarity == minRarityLevel) {
                startRegistering = true;
            }
            if (startRegistering == true) {
                for (int x = 0; x < itemData.items.Count; x++) {
                    if ((itemData.items [x].itemRarity == itemRarity) && (itemData.items [x].isMagical == false) && (itemData.items [x].isActive == true)) {
                        items.Add(itemData.items[x].itemShortName);
                    }
                }
            }
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        return items;
    }

    /// <summary>
    /// Keeps non-magical shop entries up to maxRarityLevel. Shop entries are not filtered on
    /// isActive.
    /// </summary>
    public List<string> ShopItemDropByMaxRarity(string maxRarityLevel)
    {
        List<string> items = new List<string>();

        //Add Shop Items
        for (int i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < shopData.items.Count; x++) {
                if ((shopData.items [x].itemRarity == itemRarity) && (shopData.items [x].isMagical == false)) {
                    items.Add(shopData.items[x].itemShortName);
                }
            }
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        return items;
    }

    /// <summary>
    /// Pools the active magical items up to maxRarityLevel and then draws itemCount distinct short
    /// names from that pool at random.
    /// </summary>
    public List<string> RandomMagicItemsByMaxRarity(string maxRarityLevel, int itemCount)
    {
        int i = 0;
        int itemRoll = 0;
        List<string> allItems = new List<string>();
        List<string> items = new List<string>();

        //Get all magic Items first
        for (i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < itemData.items.Count; x++) {
                if ((itemData.items [x].itemRarity == itemRarity) && (itemData.items [x].isActive == true) && (itemData.items [x].isMagical == true)) {
                    allItems.Add(itemData.items[x].itemShortName);
                }
            }
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        //If the pool is not larger than the quantity, return the whole pool
        if (allItems.Count <= itemCount) {
            return allItems;
        }

        //Get itemCount random items from allItems
        while (items.Count < itemCount) {
            // The roll minus one serves as a zero-based index into the pool. A repeated name just
            // loops again, so the number of rolls varies. Example: with a pool of 5 and an
            // itemCount of 4, the fourth pick keeps rolling until it lands on one of the two names
            // not yet taken.
            itemRoll = GameCalc.DiceRoll (1, allItems.Count, 0) - 1;
            if (items.Contains (allItems[itemRoll])) {
                //item is already in the list, do nothing to starts of roll again
            } else {
                items.Add(allItems[itemRoll]);
            }
        }

        return items;
    }

    /// <summary>
    /// Works like RandomMagicItemsByMaxRarity, but the pool is active magical armor followed by
    /// active magical weapons.
    /// </summary>
    public List<string> RandomMagicEquipByMaxRarity(string maxRarityLevel, int itemCount)
    {
        int i = 0;
        int equipRoll = 0;
        List<string> allEquip = new List<string>();
        List<string> equip = new List<string>();

        //Get all magic armor first
        for (i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < armorData.items.Count; x++) {
                if ((armorData.items [x].itemRarity == itemRarity) && (armorData.items [x].isActive == true) && (armorData.items [x].isMagical == true)) {
                    allEquip.Add(armorData.items[x].itemShortName);
                }
            }
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        //Get all magic weapons next
        for (i = 0; i < GameBoss.rarityLevels.Count; i++) {
            string itemRarity = GameBoss.rarityLevels[i];
            for (int x = 0; x < weaponData.items.Count; x++) {
                if ((weaponData.items [x].itemRarity == itemRarity) && (weaponData.items [x].isActive == true) && (weaponData.items [x].isMagical == true)) {
                    allEquip.Add(weaponData.items[x].itemShortName);
                }
            }
            if (itemRarity == maxRarityLevel) {
                break;
            }
        }

        //If the pool is not larger than the quantity, return the whole pool
        if (allEquip.Count <= itemCount) {
            return allEquip;
        }

        //Get itemCount random items from allEquip
        while (equip.Count < itemCount) {
            // Rerolls on duplicates exactly as in the item draw, so the picks are distinct short
            // names from the combined pool.
            equipRoll = GameCalc.DiceRoll (1, allEquip.Count, 0) - 1;
            if (equip.Contains (allEquip[equipRoll])) {
                //item is already in the list, do nothing to starts of roll again
            } else {
                equip.Add(allEquip[equipRoll]);
            }
        }

        return equip;
    }
        
    /// <summary>
    /// Matches one exact rarity with no walk over rarityLevels. Only active, non-magical weapons,
    /// armor and items are kept, and shopData is not consulted.
    /// </summary>
    public List<string> NonMagicNonShopItemByRarityType(string rarity)
    {
        List<string> items = new List<string> ();

        //Add Weapons
        for (int x = 0; x < weaponData.items.Count; x++) {
            if ((weaponData.items [x].itemRarity == rarity) && (weaponData.items [x].isMagical == false) && (weaponData.items [x].isActive == true)) {
                items.Add (weaponData.items [x].itemShortName);
            }
        }

        //Add armors
        for (int x = 0; x < armorData.items.Count; x++) {
            if ((armorData.items [x].itemRarity == rarity) && (armorData.items [x].isMagical == false) && (armorData.items [x].isActive == true)) {
                items.Add (armorData.items [x].itemShortName);
            }
        }

        //Add items
        for (int x = 0; x < itemData.items.Count; x++) {
            if ((itemData.items [x].itemRarity == rarity) && (itemData.items [x].isMagical == false) && (itemData.items [x].isActive == true)) {
                items.Add (itemData.items [x].itemShortName);
            }
        }

        return items;
    }

    /// <summary>
    /// Returns every shop entry at exactly this rarity, with no magic or active filter.
    /// </summary>
    public List<string> ShopItemByRarityType(string rarity)
    {
        List<string> items = new List<string> ();

        //Add shop items
        for (int x = 0; x < shopData.items.Count; x++) {
            if (shopData.items [x].itemRarity == rarity) {
                items.Add (shopData.items [x].itemShortName);
            }
        }

        return items;
    }

    /// <summary>
    /// Weapons, armor and shop entries are taken at this rarity with no filter, while item entries
    /// must also be active. Spells and app store entries are not included.
    /// </summary>
    public List<string> AllItemByRarityType(string rarity)
    {
        List<string> items = new List<string> ();

        //Add Weapons
        for (int x = 0; x < weaponData.items.Count; x++) {
            if (weaponData.items [x].itemRarity == rarity) {
                items.Add (weaponData.items [x].itemShortName);
            }
        }

        //Add armors
        for (int x = 0; x < armorData.items.Count; x++) {
            if (armorData.items [x].itemRarity == rarity) {
                items.Add (armorData.items [x].itemShortName);
            }
        }

        //Add shop
        for (int x = 0; x < shopData.items.Count; x++) {
            if (shopData.items [x].itemRarity == rarity) {
                items.Add (shopData.items [x].itemShortName);
            }
        }

        //Add items
        for (int x = 0; x < itemData.items.Count; x++) {
            if ((itemData.items [x].itemRarity == rarity) && (itemData.items [x].isActive == true)) {
                items.Add (itemData.items [x].itemShortName);
            }
        }

        return items;
    }

    /// <summary>
    /// Searches the tables in a fixed order: weapons, armor, shop, spell, item, app store. The
    /// first table that holds the short name supplies its display name, and null is returned when
    /// none does. Each branch runs Exists before FindIndex, so x is always a found index when it is
    /// used.
    /// </summary>
    public string GetItemNameByShortName(string shortName)
    {
        int x = -1;

        //Get weapon
        if (weaponData.items.Exists (delegate(WeaponStats obj) {
            return obj.itemShortName == shortName;
        })) {
            x = weaponData.items.FindIndex(delegate(WeaponStats obj) {
                return obj.itemShortName == shortName;
            });
            return weaponData.items[x].itemName;
        }
        //Get armor
        else if (armorData.items.Exists (delegate(ArmorStats obj) {
            return obj.itemShortName == shortName;
        })) {
            x = armorData.items.FindIndex(delegate(ArmorStats obj) {
                return obj.itemShortName == shortName;
            });
            return armorData.items[x].itemName;
        }
        //Get shop
        else if (shopData.items.Exists (delegate(ShopItem obj) {
            return obj.itemShortName == shortName;
        })) {
            x = shopData.items.FindIndex(delegate(ShopItem obj) {
                return obj.itemShortName == shortName;
            });
            return shopData.items[x].itemName;
        }
        //Get spell
        else if (spellData.items.Exists (delegate(SpellItem obj) {
            return obj.itemShortName == shortName;
        })) {
            x = spellData.items.FindIndex(delegate(SpellItem obj) {
                return obj.itemShortName == shortName;
            });
            return spellData.items[x].itemName;
        }
        //Get item
        else if (itemData.items.Exists (delegate(ItemItem obj) {
            return obj.itemShortName == shortName;
        })) {
            x = itemData.items.FindIndex(delegate(ItemItem obj) {
                return obj.itemShortName == shortName;
            });
            return itemData.items[x].itemName;
        }
        //Get appstore
        else if (appStoreData.items.Exists (delegate(AppStoreItem obj) {
            return obj.itemShortName == shortName;
        })) {
            x = appStoreData.items.FindIndex(delegate(AppStoreItem obj) {
                return obj.itemShortName == shortName;
            });
            return appStoreData.items[x].itemName;
        }
        return null;
    }

    /// <summary>
    /// Uses a different order from the name and object lookups, checking item before spell. It
    /// returns a fixed lowercase type tag, or null when no table holds the short name.
    /// </summary>
    public string GetItemTypeByShortName(string shortName)
    {
        //Get weapon
        if (weaponData.items.Exists (delegate(WeaponStats obj) {
            return obj.itemShortName == shortName;
        })) {
            return "weapon";
        }
        //Get armor
        else if (armorData.items.Exists (delegate(ArmorStats obj) {
            return obj.itemShortName == shortName;
        })) {
            return "armor";
        }
        //Get shop
        else if (shopData.items.Exists (delegate(ShopItem obj) {
            return obj.itemShortName == shortName;
        })) {
            return "shop";
        }
        //Get item
        else if (itemData.items.Exists (delegate(ItemItem obj) {
            return obj.itemShortName == shortName;
        })) {
            return "item";
        }
        //Get spell
        else if (spellData.items.Exists (delegate(SpellItem obj) {
            return obj.itemShortName == shortName;
        })) {
            return "spell";
        }
        //Get appstore
        else if (appStoreData.items.Exists (delegate(AppStoreItem obj) {
            return obj.itemShortName == shortName;
        })) {
            return "appstore";
        }
        return null;
    }

    /// <summary>
    /// Uses the same table order as GetItemNameByShortName. All six entry types are reference types
    /// here (their Get*Data lookups can return null), so the caller receives the stored entry
    /// itself, typed as IAllItems, and any change to it changes the table. Returns null on a miss.
    /// </summary>
    public IAllItems GetItemByShortName(string shortName)
    {
        int x = -1;
        //Get weapon
        if (weaponData.items.Exists (delegate(WeaponStats obj) {
            return obj.itemShortName == shortName;
        })) {
            x = weaponData.items.FindIndex(delegate(WeaponStats obj) {
                return obj.itemShortName == shortName;
            });
            return weaponData.items[x];
        }
        //Get armor
        else if (armorData.items.Exists (delegate(ArmorStats obj) {
            return obj.itemShortName == shortName;
        })) {
            x = armorData.items.FindIndex(delegate(ArmorStats obj) {
                return obj.itemShortName == shortName;
            });
            return armorData.items[x];
        }
        //Get shop
        else if (shopData.items.Exists (delegate(ShopItem obj) {
            return obj.itemShortName == shortName;
        })) {
            x = shopData.items.FindIndex(delegate(ShopItem obj) {
                return obj.itemShortName == shortName;
            });
            return shopData.items[x];
        }
        //Get spell
        else if (spellData.items.Exists (delegate(SpellItem obj) {
            return obj.itemShortName == shortName;
        })) {
            x = spellData.items.FindIndex(delegate(SpellItem obj) {
                return obj.itemShortName == shortName;
            });
            return spellData.items[x];
        }
        //Get item
        else if (itemData.items.Exists (delegate(ItemItem obj) {
            return obj.itemShortName == shortName;
        })) {
            x = itemData.items.FindIndex(delegate(ItemItem obj) {
                return obj.itemShortName == shortName;
            });
            return itemData.items[x];
        }
        //Get appstore
        else if (appStoreData.items.Exists (delegate(AppStoreItem obj) {
            return obj.itemShortName == shortName;
        })) {
            x = appStoreData.items.FindIndex(delegate(AppStoreItem obj) {
                return obj.itemShortName == shortName;
            });
            return appStoreData.items[x];
        }
        return null;
    }

    /// <summary>
    /// Maps a full ability name to its short name. The first match wins, and null is returned when
    /// nothing matches.
    /// </summary>
    public string GetAbilityShortName(string name)
    {
        for (int x = 0; x < abilityData.items.Count; x++) {
            if (abilityData.items [x].abilityName == name) {
                return abilityData.items [x].abilityShortName;
            }
        }
        return null;
    }

    /// <summary>
    /// The reverse lookup: returns the full name of the first ability whose short name matches, or
    /// null.
    /// </summary>
    public string GetAbilityName(string shortName)
    {
        for (int x = 0; x < abilityData.items.Count; x++) {
            if (abilityData.items [x].abilityShortName == shortName) {
                return abilityData.items [x].abilityName;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first matching mob's display name, or null.
    /// </summary>
    public string GetMobName(string shortName)
    {
        for (int x = 0; x < mobData.items.Count; x++) {
            if (mobData.items [x].mobShortName == shortName) {
                return mobData.items [x].mobName;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the mob's challenge rating, or -1 when the short name is unknown.
    /// </summary>
    public int GetMobCR(string shortName)
    {
        for (int x = 0; x < mobData.items.Count; x++) {
            if (mobData.items [x].mobShortName == shortName) {
                return mobData.items [x].mobCR;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns 0 when the item is not found, which callers cannot tell apart from an item whose
    /// stored effect amount is 0.
    /// </summary>
    public int GetMagicItemEffectAmount(string shortName)
    {
        int returnValue = 0;
        if (itemData.items.Exists (delegate(ItemItem obj) {
            return obj.itemShortName == shortName;
        })) {
            int x = itemData.items.FindIndex(delegate(ItemItem obj) {
                return obj.itemShortName == shortName;
            });
            returnValue = itemData.items [x].itemEffectAmount;
        }
        return returnValue;
    }

    public int GetAbilityCount()
    {
        return abilityData.items.Count;
    }

    /// <summary>
    /// Returns the number of ranks of the first award with this short name, or 0 when the award is
    /// unknown.
    /// </summary>
    public int GetAwardRankCount(string awardShortName)
    {
        int y = 0;
        for (int x = 0; x < awardData.items.Count; x++) {
            if (awardShortName == awardData.items[x].awardShortName) {
                y = awardData.items [x].awardRanks.Count;
                break;
            }
        }
        return y;
    }

    public string GetAwardTitle(string shortName, int rank)
    {
        // When useRankName is false, the award name is returned and rank is ignored. When the
        // award itself is unknown, the empty initial value is returned.
        string returnData = string.Empty;

        int x = GetAwardIndex(shortName);
        if (x != -1) {
            // When useRankName is set, the rank is looked up by rankNum. GetAwardRankIndex returns
            // -1 for an unknown rank, which gives an empty title.
            if (!awardData.items [x].useRankName) {
                returnData = awardData.items [x].awardName;
            } else {
                int y = GetAwardRankIndex(shortName, rank);
                if (y != -1) {
                    returnData = awardData.items [x].awardRanks [y].rankName;
                }
            }
        }
        return returnData;
    }

    /// <summary>
    /// Takes a position in awardData.items, such as one returned by GetAwardIndex, rather than a
    /// short name, so awardIndex must be a valid index. rank is matched against rankNum, not
    /// against list position, and an empty string comes back when no rank matches.
    /// </summary>
    public string GetAwardRankImage(int awardIndex, int rank)
    {
        string pathToIcon = string.Empty;
        for (int i = 0; i < awardData.items[awardIndex].awardRanks.Count; i++) {
            if (rank == awardData.items[awardIndex].awardRanks[i].rankNum) {
                pathToIcon = awardData.items [awardIndex].awardRanks [i].rankIcon;
                break;
            }
        }
        return pathToIcon;
    }

    /// <summary>
    /// Returns the position of the first award with this short name, or -1.
    /// </summary>
    public int GetAwardIndex(string awardShortName)
    {
        int index = -1;
        for (int i = 0; i < awardData.items.Count; i++) {
            if (awardShortName == awardData.items[i].awardShortName) {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Returns the list position of the rank whose rankNum equals awardRank, or -1 when either the
    /// award or the rank is unknown. Example: with ranks stored as rankNum 1, 2, 3, an awardRank of
    /// 2 gives index 1.
    /// </summary>
    public int GetAwardRankIndex(string awardShortName, int awardRank)
    {
        int index = -1;
        int awardIndex = -1;
        for (int i = 0; i < awardData.items.Count; i++) {
            if (awardShortName == awardData.items[i].awardShortName) {
                awardIndex = i;
                break;
            }
        }
        if (awardIndex >= 0) {
            for (int i = 0; i < awardData.items[awardIndex].awardRanks.Count; i++) {
                if (awardRank == awardData.items[awardIndex].awardRanks[i].rankNum) {
                    index = i;
                    break;
                }
            }
        }
        return index;
    }

    public string RandomMobToSpawn()
    {
        string mobName = string.Empty;

        //Setup constant for orb level ranges
        int compareOLAlpha = 50;
        int compareOLBeta = 60;
        int compareOLGamma = 70;
        int compareOLDelta = 80;
        int compareOLOmega = 90;

        //Decide what orb will spawn
        int mobCRLevel = 1;
        // The thresholds are tested from the highest down, so the first one the roll reaches sets
        // the CR cap. Example: a roll of 85 fails the 90 test, passes the 80 test and gives a cap
        // of 16, while a roll of 49 passes none of the tests and gives 3.
        int spawnRoll = GameCalc.PercentileRoll();
        if (spawnRoll >= compareOLOmega) {
            mobCRLevel = 100; //allows CR 100 and lower mobs to spawn
        } else if (spawnRoll >= compareOLDelta) {
            mobCRLevel = 16;  //allows CR 16 and lower mobs to spawn
        } else if (spawnRoll >= compareOLGamma) {
            mobCRLevel = 12;  //allows CR 12 and lower mobs to spawn
        } else if (spawnRoll >= compareOLBeta) {
            mobCRLevel = 9;   //allows CR 9 and lower mobs to spawn
        } else if (spawnRoll >= compareOLAlpha) {
            mobCRLevel = 6;   //allows CR 6 and lower mobs to spawn
        } else {
            mobCRLevel = 3;   //allows CR 3 and lower mobs to spawn
        }

        //Create list of all mobs that can spawn with CR less than leveler
        List<string> mobsToSpawn = new List<string> ();
        for (int i = 0; i < mobData.items.Count; i++) {
            //Ignore mobs with CR higher then leveler, ignore mobs not available for current version
            if (mobData.items [i].mobCR <= mobCRLevel && GameBoss.versionMobs.Contains(mobData.items [i].mobShortName)) {
                //Add mob to spawnable mobs
                mobsToSpawn.Add (mobData.items [i].mobShortName);
            }
        }

        //Roll on the mobsToSpawn
        int spawnRollLevel = GameCalc.DiceRoll (1, mobsToSpawn.Count, 0) - 1;
        mobName = mobsToSpawn [spawnRollLevel];

        if (deepDebug == true) {
            Debug.Log ("[DM] RandomMobToSpawn - chanceRoll = " + spawnRoll + ", mobName = " + mobName);
        }

        return mobName;
    }

    /// <summary>
    /// Unlike the other Get*Data lookups, a miss returns a newly constructed MobItem rather than
    /// null.
    /// </summary>
    public MobItem GetMobData(string mobshortName)
    {
        for (int i = 0; i < mobData.items.Count; i++) {
            if (mobData.items [i].mobShortName == mobshortName) {
                return mobData.items [i];
            }
        }
        return new MobItem();
    }

    /// <summary>
    /// A linear scan that returns the first weapon whose short name matches, or null. The armor,
    /// ability, shop, item, spell and app store lookups below follow the same pattern, with
    /// abilities matched on abilityShortName.
    /// </summary>
    public WeaponStats GetWeaponData(string itemshortName)
    {
        for (int i = 0; i < weaponData.items.Count; i++) {
            if (weaponData.items [i].itemShortName == itemshortName) {
                return weaponData.items [i];
            }
        }
        return null;
    }
        
    public ArmorStats GetArmorData(string itemshortName)
    {
        for (int i = 0; i < armorData.items.Count; i++) {
            if (armorData.items [i].itemShortName == itemshortName) {
                return armorData.items [i];
            }
        }
        return null;
    }

    public AbilityItem GetAbilityData(string itemshortName)
    {
        for (int i = 0; i < abilityData.items.Count; i++) {
            if (abilityData.items [i].abilityShortName == itemshortName) {
                return abilityData.items [i];
            }
        }
        return null;
    }

    public ShopItem GetShopData(string itemshortName)
    {
        for (int i = 0; i < shopData.items.Count; i++) {
            if (shopData.items [i].itemShortName == itemshortName) {
                return shopData.items [i];
            }
        }
        return null;
    }

    public ItemItem GetItemData(string itemshortName)
    {
        for (int i = 0; i < itemData.items.Count; i++) {
            if (itemData.items [i].itemShortName == itemshortName) {
                return itemData.items [i];
            }
        }
        return null;
    }

    public SpellItem GetSpellData(string itemshortName)
    {
        for (int i = 0; i < spellData.items.Count; i++) {
            if (spellData.items [i].itemShortName == itemshortName) {
                return spellData.items [i];
            }
        }
        return null;
    }

    public AppStoreItem GetAppStoreData(string itemshortName)
    {
        for (int i = 0; i < appStoreData.items.Count; i++) {
            if (appStoreData.items [i].itemShortName == itemshortName) {
                return appStoreData.items [i];
            }
        }
        return null;
    }

    //Use to setup the JSON data deserializion for Unity
    public void LoadData(string fileName, string dataType)
    {
        // StreamingAssets can be read directly from standalone builds
        var loadFilePath = Path.Combine(Application.streamingAssetsPath, fileName);

        // LoadData only starts the read, so the table is not ready when this returns. Callers
        // check the matching GetIs...Finished flag. When the combined path contains ://,
        // ReadInFile takes its WWW branch instead of reading the file system.
        StartCoroutine(ReadInFile (loadFilePath, dataType));
    }

    //Used to convert the JSON data string into a C# class of the same format
    public void ParseData(string dataType)
    {
        // ParseData takes no text parameter. It parses the static readResult, so it must run right
        // after a read has filled that string.
        int datalength = 0;
        //Deserialize the data
        string jsonString = readResult;
        // Surrounding whitespace is trimmed before the text reaches the deserializers.
        jsonString = jsonString.Trim();

        //Deserialize JSON string into C# data class
        if (dataType == "mob") {
            // Each known dataType assigns its static table, sets its finished flag and records the
            // entry count for the debug log.
            mobData = JsonUtility.FromJson<MobData> (jsonString);
            mobLoadIsFinished = true;
            datalength = mobData.items.Count;
        } else if (dataType == "weapon") {
            weaponData = JsonUtility.FromJson<WeaponData> (jsonString);
            weaponLoadIsFinished = true;
            datalength = weaponData.items.Count;
        } else if (dataType == "armor") {
            armorData = JsonUtility.FromJson<ArmorData> (jsonString);
            armorLoadIsFinished = true;
            datalength = armorData.items.Count;
        } else if (dataType == "ability") {
            abilityData = JsonUtility.FromJson<AbilityData> (jsonString);
            abilityLoadIsFinished = true;
            datalength = abilityData.items.Count;
        } else if (dataType == "shop") {
            shopData = JsonUtility.FromJson<ShopData> (jsonString);
            shopLoadIsFinished = true;
            datalength = shopData.items.Count;
        } else if (dataType == "item") {
            itemData = JsonUtility.FromJson<ItemData> (jsonString);
            itemLoadIsFinished = true;
            datalength = itemData.items.Count;
        } else if (dataType == "spell") {
            spellData = JsonUtility.FromJson<SpellData> (jsonString);
            spellLoadIsFinished = true;
            datalength = spellData.items.Count;
        } else if (dataType == "appstore") {
            appStoreData = JsonUtility.FromJson<AppStoreData> (jsonString);
            appStoreLoadIsFinished = true;
            datalength = appStoreData.items.Count;
        } else if (dataType == "award") {
            // Awards are parsed into an fsData tree and deserialized by FullSerializer, which
            // writes the result into the static field through ref.
            fsSerializer serializer = new fsSerializer ();
            fsData parsedJsonData = fsJsonParser.Parse (jsonString);
            serializer.TryDeserialize<AwardData> (parsedJsonData, ref awardData);
            achievementLoadIsFinished = true;
            datalength = awardData.items.Count;
        } else {
            // An unknown key assigns no table and sets no flag, and datalength stays 0.
            Debug.LogError ("<color=red>[DM] Did not pass in a dataType I know about! (dataType = " + dataType + ")</color>");
        }

        if (deepDebug == true) {
            Debug.Log ("[DM] Data loaded, " + dataType + " contains: " + datalength + " entries");
        }
    }

    //Used to read in the JSON data file and store it in a string object
    IEnumerator ReadInFile(string fileName, string dataType)
    {
        // Cleared at the start of every read. On a read error it stays empty and ParseData is not
        // called.
        readResult = string.Empty;

        bool readError = false;

        // Are we loading via WWW (below)
        // or are we just loading directly from the file system
        if (fileName.Contains("://"))
        {
            WWW www = new WWW(fileName);
            // The coroutine yields once per frame until the download completes, so the load
            // spreads across frames.
            while (!www.isDone)
            {
                // wait until the download is done
                yield return null;
            }

            // The download counts as successful when error is null or empty. Only then is the text
            // copied into readResult.
            if (www.error == null || www.error == string.Empty)
            {
                readResult = www.text;
            }
            else
            {
                Debug.LogError("<color=red>[DM] Could not read " + dataType + " file!</color>");
                readError = true;
            }
            // The WWW object is disposed on both the success and the error path, after its text
            // has been read.
            www.Dispose();
        }
        // File load for Mac, Win, or Linux
        else if (File.Exists(fileName))
        {
            // On the file-system path the whole file is read synchronously within this single
            // coroutine step.
            readResult = File.ReadAllText(fileName);
        }
        else
        {
            Debug.LogError("<color=red>[DM] Cannot find " + dataType + " file!</color>");
            readError = true;
        }

        // A failed read never reaches ParseData, so that table's finished flag stays false and
        // GetIsDataLoadFinished never turns true.
        if (!readError) {
            ParseData (dataType);
        }
    }

    public bool GetIsAwake()
    {
        return this.isReady;
    }

    /// <summary>
    /// Each of these getters reports one table's finished flag, which ParseData set.
    /// </summary>
    public bool GetIsMobFinished()
    {
        return this.mobLoadIsFinished;
    }

    public bool GetIsWeaponFinished()
    {
        return this.weaponLoadIsFinished;
    }

    public bool GetIsArmorFinished()
    {
        return this.armorLoadIsFinished;
    }

    public bool GetIsAbilityFinished()
    {
        return this.abilityLoadIsFinished;
    }

    public bool GetIsShopFinished()
    {
        return this.shopLoadIsFinished;
    }

    public bool GetIsItemFinished()
    {
        return this.itemLoadIsFinished;
    }

    public bool GetIsSpellFinished()
    {
        return this.spellLoadIsFinished;
    }

    public bool GetIsAppStoreFinished()
    {
        return this.appStoreLoadIsFinished;
    }

    public bool GetIsAchievementFinished()
    {
        return this.achievementLoadIsFinished;
    }

    public bool GetIsDataLoadFinished()
    {
        // All nine per-table flags must be set, including shop and achievement, before this
        // reports that loading is complete.
        if (this.weaponLoadIsFinished && this.mobLoadIsFinished && this.armorLoadIsFinished && this.abilityLoadIsFinished && this.itemLoadIsFinished && this.spellLoadIsFinished && this.appStoreLoadIsFinished && this.achievementLoadIsFinished && this.shopLoadIsFinished) {
            return true;
        }
        return false;
    }
    #endregion
}
