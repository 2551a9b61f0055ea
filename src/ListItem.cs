/*
 * Fills one row of a list prefab and sends its button click to the matching detail screen. Setup,
 * SetupEquip and SetupNPCBuy each take a list name that selects a mode. The mode decides which
 * record is fetched from DataManager, which texts and count badge are shown, which icon and frame
 * sprites are applied, and which click handler is attached. The short name, and for some modes a
 * body location, store type or NPC name, is written onto the button's ListItemData. The handlers
 * later read these back to build an item screen through ExpMainMenu or CombatManager, and sprites
 * are loaded once per key and shared through the static GameBoss.spriteObjects dictionary.
 */
using UnityEngine;
using UnityEngine.UI; // This is what lets us use the Image/Text component in our scripts!
using Parse;

/// <summary>
/// Component on the list item prefab. Its public fields are serialized, so Unity fills them from
/// the prefab. Each mode writes to them without null checks, so any field a mode touches must be
/// assigned or that mode throws.
/// </summary>
public class ListItem : MonoBehaviour {

    public Button itemButton;   //button on the entire prefab
    public Text itemName;       //top right text of the prefab
    public Text itemDescription;    //bottom right text, gold earned, gold price, level
    public Image itemImage;     //image object for item icon
    /// <summary>
    /// Badge object that each mode turns on or off. It is shown for the use, inv, combatSpell,
    /// exploreSpell, combatUse, spellbook, npcSell and npcLearnSpell modes and hidden for all the
    /// others.
    /// </summary>
    public GameObject itemCountImage;
    /// <summary>
    /// Holds a quantity from chm.GetItemCountByShortName for owned-item rows, or spellPoints for
    /// spell rows; npcBuy sets it to an empty string.
    /// </summary>
    public Text itemCountText;
    public Image itemFrameImage;    //image object for frame background
    /// <summary>
    /// Only the shopGold mode assigns this, switching it to dollarSprite. Every other mode keeps
    /// whatever currency sprite the prefab already carries.
    /// </summary>
    public Image itemCurrencyImage; //icon used in price area
    public Sprite coinSprite;
    public Sprite dollarSprite;

    #region List Item Screen Setup

    /// <summary>
    /// Configures the row for one of the general list modes. Each block is a separate if on an
    /// exact, case-sensitive listName match, and the names all differ, so at most one block runs.
    /// An unknown name leaves the prefab untouched and attaches no listener. Every block runs the
    /// same sequence: fetch the record, fill the texts, fetch or cache the icon, pick a frame,
    /// store the short name on the button's ListItemData, then add the click listener. AddListener
    /// appends, so calling Setup twice on the same row registers two handlers and one click would
    /// run both.
    /// </summary>
    public void Setup(string listName, string itemShortName, string storeType = null)
    {
        //Shop Screen ===========================================
        if (listName == "shop")
        {
            // Shop rows show a gold price instead of a quantity, so the count badge is hidden.
            itemCountImage.SetActive(false);

            // The result is used straight away with no null check; if GetShopData returns null,
            // the next line throws a NullReferenceException.
            ShopItem mySI = DataManager.instance.GetShopData(itemShortName);

            itemName.text = mySI.itemName;
            // N0 adds group separators and shows no decimals, following the current culture; for
            // example, a price of 12500 shows as 12,500 under an English culture.
            itemDescription.text = GameBoss.instance.GetItemBuyPrice(itemShortName).ToString("N0");

            // Lazy sprite cache. The first row that needs this icon loads it from the Resources
            // path in itemIcon and stores it under the short name, and later rows in any list
            // reuse it. The ContainsKey check is required because Dictionary.Add throws on a
            // duplicate key. Resources.Load returns null when no asset exists at the path, and
            // that null is cached as well, so later rows also get a blank icon without another
            // load attempt.
            if (!GameBoss.spriteObjects.ContainsKey(mySI.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(mySI.itemIcon);
                GameBoss.spriteObjects.Add(mySI.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[mySI.itemShortName];

            // Magical items get the magic frame and all others get the normal frame. The frame
            // path strings act as cache keys in the same dictionary as item short names, so a
            // short name equal to a frame path would share its entry.
            if (mySI.isMagical)
            {

                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.magicItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.magicItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.magicItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.magicItemFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.normalItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.normalItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.normalItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.normalItemFrame];

            }

            // The short name is stored on the button's ListItemData rather than captured in a
            // closure. HandleShopClick reads it back with GetComponentInChildren, which checks
            // this object before its children, so the button's ListItemData must be the first one
            // found from here.
            itemButton.GetComponent<ListItemData>().itemShortName = mySI.itemShortName;

            itemButton.onClick.AddListener(HandleShopClick);
        }

        //ShopGold Screen ===========================================
        if (listName == "shopGold")
        {
            itemCountImage.SetActive(false);

            // Gold-pack rows read from a separate data set through GetAppStoreData, but their
            // icons share the same sprite cache keyed by short name.
            AppStoreItem myASI = DataManager.instance.GetAppStoreData(itemShortName);

            itemName.text = myASI.itemName;
            // The price is a literal dollar sign joined to appStorePrice with no culture
            // formatting; an appStorePrice of 4.99 displays as $4.99.
            itemDescription.text = "$" + myASI.appStorePrice;

            if (!GameBoss.spriteObjects.ContainsKey(myASI.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(myASI.itemIcon);
                GameBoss.spriteObjects.Add(myASI.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[myASI.itemShortName];

            // Sets the currency icon to match the dollar prefix. This mode sets no frame sprite,
            // so the frame stays as it is on the prefab.
            itemCurrencyImage.sprite = dollarSprite;

            itemButton.GetComponent<ListItemData>().itemShortName = myASI.itemShortName;

            itemButton.onClick.AddListener(HandleShopGoldClick);
        }

        //Ability Screen ===========================================
        if (listName == "ability")
        {
            itemCountImage.SetActive(false);

            AbilityItem myAbility = DataManager.instance.GetAbilityData(itemShortName);

            itemName.text = myAbility.abilityName;
            // The description comes from the localization table under the ability short name plus
            // "Description"; a short name of dodge looks up the key dodgeDescription.
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(myAbility.abilityShortName + "Description");

            if (!GameBoss.spriteObjects.ContainsKey(myAbility.abilityShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(myAbility.itemIcon);
                GameBoss.spriteObjects.Add(myAbility.abilityShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[myAbility.abilityShortName];

            // Every ability-based mode (ability, abilityList, levelup) uses the single ability
            // frame and has no magical or cantrip variant.
            if (!GameBoss.spriteObjects.ContainsKey(GameBoss.abilityFrame))
            {
                Sprite sprite = Resources.Load<Sprite>(GameBoss.abilityFrame);
                GameBoss.spriteObjects.Add(GameBoss.abilityFrame, sprite);
            }
            itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.abilityFrame];

            // This mode stores the itemShortName argument itself, not the record's field, for the
            // click handler to read back.
            itemButton.GetComponent<ListItemData>().itemShortName = itemShortName;

            itemButton.onClick.AddListener(HandleAbilityClick);
        }

        //Ability Screen - just for the list, not interactive ========
        if (listName == "abilityList")
        {
            // Shows the same record and sprites as the ability mode, but with an empty
            // description. The click still goes to HandleAbilityClick.
            itemCountImage.SetActive(false);

            AbilityItem myAbility = DataManager.instance.GetAbilityData(itemShortName);

            itemName.text = myAbility.abilityName;
            itemDescription.text = string.Empty;

            if (!GameBoss.spriteObjects.ContainsKey(myAbility.abilityShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(myAbility.itemIcon);
                GameBoss.spriteObjects.Add(myAbility.abilityShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[myAbility.abilityShortName];

            if (!GameBoss.spriteObjects.ContainsKey(GameBoss.abilityFrame))
            {
                Sprite sprite = Resources.Load<Sprite>(GameBoss.abilityFrame);
                GameBoss.spriteObjects.Add(GameBoss.abilityFrame, sprite);
            }
            itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.abilityFrame];

            itemButton.GetComponent<ListItemData>().itemShortName = itemShortName;

            itemButton.onClick.AddListener(HandleAbilityClick);
        }

        // Use List Screen ==========================================
        if (listName == "use")
        {
            // Use rows show how many the character holds. The count is read from chm once, when
            // the row is built, so it only changes when the row is set up again.
            itemCountImage.SetActive(true);

            ShopItem myShopItem = DataManager.instance.GetShopData(itemShortName);

            itemName.text = myShopItem.itemName;
            // The localized text is a format template filled with itemEffectAmount; a template
            // holding {0} with an amount of 25 shows 25 in that place. string.Format throws a
            // FormatException if the template refers to an index above {0}.
            itemDescription.text = string.Format(LocalizationManager.instance.GetLocalizedValue(myShopItem.itemShortName + "Description"), myShopItem.itemEffectAmount);
            itemCountText.text = chm.GetItemCountByShortName(myShopItem.itemShortName).ToString();

            if (!GameBoss.spriteObjects.ContainsKey(myShopItem.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(myShopItem.itemIcon);
                GameBoss.spriteObjects.Add(myShopItem.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[myShopItem.itemShortName];


            if (myShopItem.isMagical)
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.magicItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.magicItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.magicItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.magicItemFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.normalItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.normalItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.normalItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.normalItemFrame];

            }

            itemButton.GetComponent<ListItemData>().itemShortName = myShopItem.itemShortName;

            // The click opens the frameless generic item screen through HandleUseClick.
            itemButton.onClick.AddListener(HandleUseClick);
        }

        // LevelUp List Screen ======================================
        if (listName == "levelup")
        {
            // Level-up rows show an ability name with no description and send the click to
            // HandleLevelUpClick.
            itemCountImage.SetActive(false);

            AbilityItem levelAbility = DataManager.instance.GetAbilityData(itemShortName);

            itemName.text = levelAbility.abilityName;
            itemDescription.text = string.Empty;

            if (!GameBoss.spriteObjects.ContainsKey(levelAbility.abilityShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(levelAbility.itemIcon);
                GameBoss.spriteObjects.Add(levelAbility.abilityShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[levelAbility.abilityShortName];

            if (!GameBoss.spriteObjects.ContainsKey(GameBoss.abilityFrame))
            {
                Sprite sprite = Resources.Load<Sprite>(GameBoss.abilityFrame);
                GameBoss.spriteObjects.Add(GameBoss.abilityFrame, sprite);
            }
            itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.abilityFrame];

            itemButton.GetComponent<ListItemData>().itemShortName = itemShortName;

            itemButton.onClick.AddListener(HandleLevelUpClick);
        }

        // Inventory List Screen ====================================
        if (listName == "inv")
        {
            itemCountImage.SetActive(true);

            // Inventory rows accept any item kind through IAllItems, so the name, icon and magical
            // flag come from interface getters instead of fields.
            IAllItems myIAI = DataManager.instance.GetItemByShortName(itemShortName);

            itemName.text = myIAI.GetName();
            itemDescription.text = string.Empty;
            // Reads the quantity by the passed-in short name, so it is the count at the moment the
            // row is built.
            itemCountText.text = chm.GetItemCountByShortName(itemShortName).ToString();

            if (!GameBoss.spriteObjects.ContainsKey(myIAI.GetShortName()))
            {
                Sprite sprite = Resources.Load<Sprite>(myIAI.GetIcon());
                GameBoss.spriteObjects.Add(myIAI.GetShortName(), sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[myIAI.GetShortName()];

            if (myIAI.GetisMagical())
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.magicItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.magicItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.magicItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.magicItemFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.normalItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.normalItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.normalItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.normalItemFrame];

            }

            itemButton.GetComponent<ListItemData>().itemShortName = itemShortName;

            itemButton.onClick.AddListener(HandleInvClick);
        }

        // Combat Spell List Screen =================================
        if (listName == "combatSpell")
        {
            // Spell rows use the count badge for spellPoints rather than a quantity.
            itemCountImage.SetActive(true);

            SpellItem mySpell = DataManager.instance.GetSpellData(itemShortName);

            itemName.text = mySpell.itemName;
            itemDescription.text = string.Empty;
            itemCountText.text = mySpell.spellPoints.ToString();

            if (!GameBoss.spriteObjects.ContainsKey(mySpell.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(mySpell.itemIcon);
                GameBoss.spriteObjects.Add(mySpell.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[mySpell.itemShortName];

            // Cantrips get their own frame, and every other spell uses the spell frame.
            if (mySpell.isCantrip)
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.cantripFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.cantripFrame);
                    GameBoss.spriteObjects.Add(GameBoss.cantripFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.cantripFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.spellFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.spellFrame);
                    GameBoss.spriteObjects.Add(GameBoss.spellFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.spellFrame];

            }

            itemButton.GetComponent<ListItemData>().itemShortName = itemShortName;

            // Combat spell clicks go to CombatManager rather than ExpMainMenu.
            itemButton.onClick.AddListener(HandleCombatSpellClick);
        }

        // Explore Spell List Screen ================================
        if (listName == "exploreSpell")
        {
            // Shows the same thing as combatSpell; only the listener differs, sending the click to
            // the exploration menu's generic item screen.
            itemCountImage.SetActive(true);

            SpellItem mySpell = DataManager.instance.GetSpellData(itemShortName);

            itemName.text = mySpell.itemName;
            itemDescription.text = string.Empty;
            itemCountText.text = mySpell.spellPoints.ToString();

            if (!GameBoss.spriteObjects.ContainsKey(mySpell.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(mySpell.itemIcon);
                GameBoss.spriteObjects.Add(mySpell.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[mySpell.itemShortName];

            if (mySpell.isCantrip)
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.cantripFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.cantripFrame);
                    GameBoss.spriteObjects.Add(GameBoss.cantripFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.cantripFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.spellFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.spellFrame);
                    GameBoss.spriteObjects.Add(GameBoss.spellFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.spellFrame];

            }

            itemButton.GetComponent<ListItemData>().itemShortName = itemShortName;

            itemButton.onClick.AddListener(HandleExploreSpellClick);
        }

        // Combat Use List Screen ===================================
        if (listName == "combatUse")
        {
            // Shows the same thing as the use mode, with a quantity and a formatted description,
            // but the click opens the combat item screen.
            itemCountImage.SetActive(true);

            ShopItem myShopItem = DataManager.instance.GetShopData(itemShortName);

            itemName.text = myShopItem.itemName;
            itemDescription.text = string.Format(LocalizationManager.instance.GetLocalizedValue(myShopItem.itemShortName + "Description"), myShopItem.itemEffectAmount);
            itemCountText.text = chm.GetItemCountByShortName(myShopItem.itemShortName).ToString();

            if (!GameBoss.spriteObjects.ContainsKey(myShopItem.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(myShopItem.itemIcon);
                GameBoss.spriteObjects.Add(myShopItem.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[myShopItem.itemShortName];

            if (myShopItem.isMagical)
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.magicItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.magicItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.magicItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.magicItemFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.normalItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.normalItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.normalItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.normalItemFrame];

            }

            itemButton.GetComponent<ListItemData>().itemShortName = myShopItem.itemShortName;

            itemButton.onClick.AddListener(HandleCombatUseClick);
        }

        // Spellbook List Screen ====================================
        if (listName == "spellbook")
        {
            // Shows the same thing as the other spell modes; the listener opens the generic item
            // screen with the spellbook label.
            itemCountImage.SetActive(true);

            SpellItem mySpell = DataManager.instance.GetSpellData(itemShortName);

            itemName.text = mySpell.itemName;
            itemDescription.text = string.Empty;
            itemCountText.text = mySpell.spellPoints.ToString();

            if (!GameBoss.spriteObjects.ContainsKey(mySpell.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(mySpell.itemIcon);
                GameBoss.spriteObjects.Add(mySpell.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[mySpell.itemShortName];

            if (mySpell.isCantrip)
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.cantripFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.cantripFrame);
                    GameBoss.spriteObjects.Add(GameBoss.cantripFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.cantripFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.spellFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.spellFrame);
                    GameBoss.spriteObjects.Add(GameBoss.spellFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.spellFrame];

            }

            itemButton.GetComponent<ListItemData>().itemShortName = itemShortName;

            itemButton.onClick.AddListener(HandleSpellbookClick);
        }

    }


    /// <summary>
    /// Equipment version of Setup that also stores itemLocation on ListItemData.
    /// HandleEquipSelectItemClick compares it against the slot names body, primaryHand, offHand and
    /// magicSlot1 to magicSlot3. As in Setup, each block needs an exact listName match, and an
    /// unknown name does nothing.
    /// </summary>
    public void SetupEquip(string listName, string itemShortName, string itemLocation)
    {
        //Equip Screen ==========================================
        if (listName == "equip")
        {

            // Equipment rows hide the count badge and show no description, only the name, icon and
            // frame.
            itemCountImage.SetActive(false);

            IAllItems myIAI = DataManager.instance.GetItemByShortName(itemShortName);

            itemName.text = myIAI.GetName();
            itemDescription.text = string.Empty;

            if (!GameBoss.spriteObjects.ContainsKey(myIAI.GetShortName()))
            {
                Sprite sprite = Resources.Load<Sprite>(myIAI.GetIcon());
                GameBoss.spriteObjects.Add(myIAI.GetShortName(), sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[myIAI.GetShortName()];


            if (myIAI.GetisMagical())
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.magicItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.magicItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.magicItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.magicItemFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.normalItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.normalItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.normalItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.normalItemFrame];

            }

            // Both the item and its body slot are stored, but HandleEquipClick later reads only
            // the slot.
            itemButton.GetComponent<ListItemData>().itemShortName = myIAI.GetShortName();
            itemButton.GetComponent<ListItemData>().itemBodyLocation = itemLocation;

            itemButton.onClick.AddListener(HandleEquipClick);
        }

        // SelectItem List Screen ===============================
        if (listName == "selectItem")
        {
            // Shows the same thing as the equip mode; only the stored short name source and the
            // listener differ.
            itemCountImage.SetActive(false);

            IAllItems myIAI = DataManager.instance.GetItemByShortName(itemShortName);

            itemName.text = myIAI.GetName();
            itemDescription.text = string.Empty;

            if (!GameBoss.spriteObjects.ContainsKey(myIAI.GetShortName()))
            {
                Sprite sprite = Resources.Load<Sprite>(myIAI.GetIcon());
                GameBoss.spriteObjects.Add(myIAI.GetShortName(), sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[myIAI.GetShortName()];


            if (myIAI.GetisMagical())
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.magicItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.magicItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.magicItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.magicItemFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.normalItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.normalItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.normalItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.normalItemFrame];

            }

            // The handler checks the stored short name for the exact value "remove item" and
            // treats that as an unequip request instead of an item.
            itemButton.GetComponent<ListItemData>().itemShortName = itemShortName;
            itemButton.GetComponent<ListItemData>().itemBodyLocation = itemLocation;

            itemButton.onClick.AddListener(HandleEquipSelectItemClick);
        }

    }


    /// <summary>
    /// Version of Setup for NPC trade screens. Every mode stores the NPC name on ListItemData so
    /// the click can pass it to BuildItemScreenNPCFrame, and only npcBuy also stores storeType.
    /// </summary>
    public void SetupNPCBuy(string listName, string itemShortName, string _npcName, string storeType = null)
    {
        // NPC Buy List Screen ======================================
        if (listName == "npcBuy")
        {
            itemCountImage.SetActive(false);

            IAllItems myIAI = DataManager.instance.GetItemByShortName(itemShortName);

            itemName.text = myIAI.GetName();
            // The buy price is formatted with N0 in the same way as in the shop mode.
            itemDescription.text = GameBoss.instance.GetItemBuyPrice(itemShortName).ToString("N0");
            // The count text is set to an empty string while the badge is hidden for buy rows.
            itemCountText.text = string.Empty;

            if (!GameBoss.spriteObjects.ContainsKey(myIAI.GetShortName()))
            {
                Sprite sprite = Resources.Load<Sprite>(myIAI.GetIcon());
                GameBoss.spriteObjects.Add(myIAI.GetShortName(), sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[myIAI.GetShortName()];

            if (myIAI.GetisMagical())
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.magicItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.magicItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.magicItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.magicItemFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.normalItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.normalItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.normalItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.normalItemFrame];

            }

            itemButton.GetComponent<ListItemData>().itemShortName = itemShortName;
            // storeType is null when the caller leaves out the optional argument, and it is passed
            // on unchanged when the row is clicked.
            itemButton.GetComponent<ListItemData>().storeType = storeType;
            itemButton.GetComponent<ListItemData>().npcName = _npcName;

            itemButton.onClick.AddListener(HandleNPCBuyClick);
        }

        // NPC Sell List Screen =====================================
        if (listName == "npcSell")
        {
            itemCountImage.SetActive(true);

            IAllItems myIAI = DataManager.instance.GetItemByShortName(itemShortName);

            itemName.text = myIAI.GetName();
            // Sell rows show how many of the item the character owns, read from chm when the row
            // is built.
            itemCountText.text = chm.GetItemCountByShortName(itemShortName).ToString();

            if (!GameBoss.spriteObjects.ContainsKey(myIAI.GetShortName()))
            {
                Sprite sprite = Resources.Load<Sprite>(myIAI.GetIcon());
                GameBoss.spriteObjects.Add(myIAI.GetShortName(), sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[myIAI.GetShortName()];

            if (myIAI.GetisMagical())
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.magicItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.magicItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.magicItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.magicItemFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.normalItemFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.normalItemFrame);
                    GameBoss.spriteObjects.Add(GameBoss.normalItemFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.normalItemFrame];

            }

            itemButton.GetComponent<ListItemData>().itemShortName = itemShortName;
            itemButton.GetComponent<ListItemData>().npcName = _npcName;

            itemButton.onClick.AddListener(HandleNPCSellClick);
        }

        // NPC Learn Spell List Screen ==============================
        if (listName == "npcLearnSpell")
        {
            itemCountImage.SetActive(true);

            SpellItem mySpell = DataManager.instance.GetSpellData(itemShortName);

            itemName.text = mySpell.itemName;
            // The cost of learning a spell comes from the same GetItemBuyPrice call used for shop
            // items, and the badge shows the spell's points.
            itemDescription.text = GameBoss.instance.GetItemBuyPrice(itemShortName).ToString("N0");
            itemCountText.text = mySpell.spellPoints.ToString();

            if (!GameBoss.spriteObjects.ContainsKey(mySpell.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(mySpell.itemIcon);
                GameBoss.spriteObjects.Add(mySpell.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[mySpell.itemShortName];

            if (mySpell.isCantrip)
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.cantripFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.cantripFrame);
                    GameBoss.spriteObjects.Add(GameBoss.cantripFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.cantripFrame];
            }
            else
            {
                if (!GameBoss.spriteObjects.ContainsKey(GameBoss.spellFrame))
                {
                    Sprite sprite = Resources.Load<Sprite>(GameBoss.spellFrame);
                    GameBoss.spriteObjects.Add(GameBoss.spellFrame, sprite);
                }
                itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.spellFrame];

            }

            itemButton.GetComponent<ListItemData>().itemShortName = itemShortName;
            itemButton.GetComponent<ListItemData>().npcName = _npcName;

            itemButton.onClick.AddListener(HandleNPCLearnSpellClick);
        }

    }

    #endregion

    #region List Item Click Handlers

    //generic list item click set up in QuestPanelListController
    public void HandleClick()
    {
        // Only shows a popup; none of the Setup modes here attach this handler.
        ExploreManager.instance.PopUpMessage("You just clicked a generic list item");
    }

    public void HandleShopClick()
    {
        // Reads the short name back from the button's ListItemData. The screen is built with the
        // shop label before ShowItemScreen is called.
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        ExpMainMenu.instance.BuildItemScreenShop("shop", myShortName, null);
        ExpMainMenu.instance.ShowItemScreen();
    }

    public void HandleShopGoldClick()
    {
        // Same path as a shop click, but the shopGold label tells BuildItemScreenShop to build the
        // gold-pack version.
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        ExpMainMenu.instance.BuildItemScreenShop("shopGold", myShortName, null);
        ExpMainMenu.instance.ShowItemScreen();
    }

    public void HandleUseClick()
    {
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        // Use clicks go to the frameless generic builder with the use label and no third argument.
        ExpMainMenu.instance.BuildItemScreenGenericNoFrame("use", myShortName, null);
        ExpMainMenu.instance.ShowItemScreen();
    }

    public void HandleAbilityClick()
    {
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        // Both ability and abilityList rows end up here, and both build the screen with the
        // abilityList label.
        ExpMainMenu.instance.BuildItemScreenGenericNoFrame("abilityList", myShortName, null);
        ExpMainMenu.instance.ShowItemScreen();
    }

    public void HandleLevelUpClick()
    {
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        // Level-up clicks use the frameless builder with the levelup label.
        ExpMainMenu.instance.BuildItemScreenGenericNoFrame("levelup", myShortName, null);
        ExpMainMenu.instance.ShowItemScreen();
    }

    public void HandleEquipClick()
    {
        // Slot rows open the item picker for that slot, so only the stored body location is passed
        // on.
        string itemBodyLocation = this.GetComponentInChildren<ListItemData>().itemBodyLocation;
        ExpMainMenu.instance.ItemSelectionStart(itemBodyLocation);
    }

    public void HandleEquipSelectItemClick()
    {
        // Stays empty unless the body location matches one of the six slot names checked below.
        string selectItemShortName = string.Empty;

        string itemBodyLocation = this.GetComponentInChildren<ListItemData>().itemBodyLocation;
        // Both values were written by SetupEquip in the selectItem mode.
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;

        //special case of remove item was clicked
        if (myShortName == "remove item")
        {
            // A null or empty location skips all the work, so the click does nothing.
            if (itemBodyLocation != null && itemBodyLocation != string.Empty) {
                // Each slot name maps to one field on chm.pc; for example, magicSlot2 reads
                // chm.pc.magicSlot2. A location not in the list leaves selectItemShortName empty.
                if (itemBodyLocation == "body") {
                    selectItemShortName = chm.pc.bodyItem;
                } else if (itemBodyLocation == "primaryHand") {
                    selectItemShortName = chm.pc.primaryHandItem;
                } else if (itemBodyLocation == "offHand") {
                    selectItemShortName = chm.pc.offHandItem;
                } else if (itemBodyLocation == "magicSlot1") {
                    selectItemShortName = chm.pc.magicSlot1;
                } else if (itemBodyLocation == "magicSlot2") {
                    selectItemShortName = chm.pc.magicSlot2;
                } else if (itemBodyLocation == "magicSlot3") {
                    selectItemShortName = chm.pc.magicSlot3;
                }

                // Only an occupied slot leads to an unequip, so an empty slot makes the click do
                // nothing. UnequipItem runs before BuildEquipScreen so the rebuilt screen shows
                // the slot after the change, and CloseButton2 is called last.
                if (selectItemShortName != null && selectItemShortName != string.Empty) {  
                    //remove current item
                    GameBoss.instance.UnequipItem(selectItemShortName, itemBodyLocation);
              
                    //rebuild the equip screen
                    ExpMainMenu.instance.BuildEquipScreen();
                    //close button 2
                    ExpMainMenu.instance.CloseButton2();
                }
            }
        }
        else
        {
            // Any other short name opens the equip item screen for that item and slot under the
            // selectItemEquip label.
            ExpMainMenu.instance.BuildItemScreenEquip("selectItemEquip", myShortName, itemBodyLocation);
            ExpMainMenu.instance.ShowItemScreen();
        }
    }

    public void HandleInvClick()
    {
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        // Inventory clicks use the framed generic builder with the inv label.
        ExpMainMenu.instance.BuildItemScreenGeneric("inv", myShortName, null);
        ExpMainMenu.instance.ShowItemScreen();
    }

    public void HandleCombatSpellClick()
    {
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        // CombatManager.BuildItemScreen takes only the label and short name, and its own
        // ShowItemScreen then displays the result.
        CombatManager.instance.BuildItemScreen("combatSpell", myShortName);
        CombatManager.instance.ShowItemScreen();
    }

    public void HandleExploreSpellClick()
    {
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        // Exploration spell clicks stay in ExpMainMenu and use the generic builder with the
        // exploreSpell label.
        ExpMainMenu.instance.BuildItemScreenGeneric("exploreSpell", myShortName, null);
        ExpMainMenu.instance.ShowItemScreen();
    }

    public void HandleCombatUseClick()
    {
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        // Combat use clicks follow the same CombatManager path as combat spells, with the
        // combatUse label.
        CombatManager.instance.BuildItemScreen("combatUse", myShortName);
        CombatManager.instance.ShowItemScreen();
    }

    public void HandleNPCBuyClick()
    {
        // All three stored values are read back from ListItemData. storeType is null unless
        // SetupNPCBuy was given one.
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        string myStoreType = this.GetComponentInChildren<ListItemData>().storeType;
        string myNpcName = this.GetComponentInChildren<ListItemData>().npcName;
        ExpMainMenu.instance.BuildItemScreenNPCFrame("npcBuy", myShortName, myNpcName, myStoreType);
        ExpMainMenu.instance.ShowItemScreen();
    }

    public void HandleNPCSellClick()
    {
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        string myNpcName = this.GetComponentInChildren<ListItemData>().npcName;
        // Sell clicks pass the NPC name but null for the store type.
        ExpMainMenu.instance.BuildItemScreenNPCFrame("npcSell", myShortName, myNpcName, null);
        ExpMainMenu.instance.ShowItemScreen();
    }

    public void HandleNPCLearnSpellClick()
    {
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        string myNpcName = this.GetComponentInChildren<ListItemData>().npcName;
        // Learn-spell clicks use the same NPC builder with the npcLearnSpell label and a null
        // store type.
        ExpMainMenu.instance.BuildItemScreenNPCFrame("npcLearnSpell", myShortName, myNpcName, null);
        ExpMainMenu.instance.ShowItemScreen();
    }

    public void HandleSpellbookClick()
    {
        string myShortName = this.GetComponentInChildren<ListItemData>().itemShortName;
        // Spellbook clicks open the generic item screen with the spellbook label and no third
        // argument.
        ExpMainMenu.instance.BuildItemScreenGeneric("spellbook", myShortName, null);
        ExpMainMenu.instance.ShowItemScreen();
    }

    #endregion
}
