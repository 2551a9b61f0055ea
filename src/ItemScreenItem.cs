/*
 * Configures one row of a list UI for a chosen mode (game shop, real-money shop, inventory,
 * spells, abilities, equipment, merchant) and handles that row's button presses. A Setup method
 * picks a branch from a type string and fills the name, description, count and price widgets from
 * DataManager records. It loads the icon and frame sprites into the shared GameBoss.spriteObjects
 * cache on first use, stores the item's short name (plus body location or NPC name where needed)
 * on a ListItemData component attached to itemName, and wires itemAction1 to one handler. On a
 * press, that handler reads the stored values back through GetComponentInChildren<ListItemData>()
 * and calls GameBoss, CombatManager, LevelUp, Purchaser or ExpMainMenu to act and redraw screens.
 * A setup call therefore has to run before any click, or the handler reads whatever ListItemData
 * already held.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row is driven by one of Setup, SetupEquip or SetupNPC; the type string passed to it selects
/// which widgets are visible and which Handle method becomes the onClick listener of the main
/// button.
/// </summary>
public class ItemScreenItem : MonoBehaviour
{
    /// <summary>
    /// itemAction1 is the main button: every interactive branch adds one listener to it and
    /// relabels its child Text. itemAction2 is hidden in every branch except "levelup", where it
    /// becomes the BACK button.
    /// </summary>
    public Button itemAction1, itemAction2;
    public Text itemName;
    public Text itemDescription;
    public Image itemImage;
    /// <summary>
    /// Turned on only where itemCountText carries a number: owned counts for use, combatUse, inv
    /// and npcSell, and the spell point cost for the four spell modes.
    /// </summary>
    public GameObject itemCountImage;
    public Text itemCountText;
    public Image itemFrameImage;
    /// <summary>
    /// Only the shopGold branch assigns this, switching it to dollarSprite; every other branch
    /// leaves whatever sprite it already had.
    /// </summary>
    public Image itemCurrencyImage;
    public Sprite coinSprite, dollarSprite;
    /// <summary>
    /// Holds a price: the N0-formatted buy price for shop, npcBuy and npcLearnSpell, the N0 sell
    /// price for npcSell, or "$" followed by appStorePrice for shopGold.
    /// </summary>
    public Text itemCurrencyText;


    // Debugging
    private bool deepDebug = false;

    /// <summary>
    /// The if blocks are independent but test distinct strings, so at most one runs and an unknown
    /// type leaves the row untouched. In each block the short name is the key into DataManager,
    /// into the localization table (as short name + "Description") and into the sprite cache, and
    /// the lookups are assumed to return a record.
    /// </summary>
    public void Setup(string itemType, string itemShortName, string storeType = null)
    {
        //type: shop, use, ability, levelup, combatSpell, exploreSpell

        if (itemType == "shop")
        {
            // Shop mode sells for in-game currency, so the second button and the owned-count badge
            // are hidden.
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(false);
            ShopItem shopItem = DataManager.instance.GetShopData(itemShortName);
            itemName.text = shopItem.itemName;
            // The localized description is a format template whose {0} is filled with
            // itemEffectAmount, so a template such as "Restores {0} HP" with an amount of 25 reads
            // "Restores 25 HP".
            itemDescription.text = string.Format(LocalizationManager.instance.GetLocalizedValue(shopItem.itemShortName + "Description"), shopItem.itemEffectAmount);
            // The displayed price comes from GameBoss.GetItemBuyPrice rather than the ShopItem
            // record; N0 adds group separators and drops decimals for the current culture, e.g.
            // 1500 shows as "1,500" under an English culture.
            itemCurrencyText.text = GameBoss.instance.GetItemBuyPrice(itemShortName).ToString("N0");
            // The first row to need an icon loads it from Resources and caches it under the short
            // name, and later rows reuse it; the ContainsKey test keeps Add from being given the
            // same key twice. Resources.Load returns null when nothing is found at the path, and
            // that null is what gets cached and shown.
            if (!GameBoss.spriteObjects.ContainsKey(shopItem.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(shopItem.itemIcon);
                GameBoss.spriteObjects.Add(shopItem.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[shopItem.itemShortName];
            // Magical items get the magic frame, others the normal frame; frame sprites are cached
            // under their path strings exactly as icons are cached under short names.
            if (shopItem.isMagical)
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
            // The short name is kept on the ListItemData attached to itemName so HandleShopClick
            // can tell which item this row stands for.
            itemName.GetComponent<ListItemData>().itemShortName = shopItem.itemShortName;
            // AddListener appends to the button's listener list rather than replacing it.
            itemAction1.onClick.AddListener(HandleShopClick);
            itemAction1.GetComponentInChildren<Text>().text = "BUY";
        }

        // Real-money items come from the app store table; the price text is "$" plus appStorePrice
        // instead of a GameBoss price, the currency icon is switched to dollarSprite, and
        // itemFrameImage is not touched in this branch.
        if (itemType == "shopGold")
        {
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(false);
            AppStoreItem shopItem = DataManager.instance.GetAppStoreData(itemShortName);
            itemName.text = shopItem.itemName;
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(shopItem.itemShortName + "Description");
            itemCurrencyText.text = "$" + shopItem.appStorePrice;
            if (!GameBoss.spriteObjects.ContainsKey(shopItem.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(shopItem.itemIcon);
                GameBoss.spriteObjects.Add(shopItem.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[shopItem.itemShortName];
            itemCurrencyImage.sprite = dollarSprite;
            itemName.GetComponent<ListItemData>().itemShortName = shopItem.itemShortName;
            // HandleShopGoldClick passes the purchase to Purchaser instead of GameBoss.
            itemAction1.onClick.AddListener(HandleShopGoldClick);
            itemAction1.GetComponentInChildren<Text>().text = "BUY";
        }

        // Use mode shows the owned quantity in the badge and wires the USE button to
        // HandleUseClick.
        if (itemType == "use")
        {
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(true);
            ShopItem useItem = DataManager.instance.GetShopData(itemShortName);
            itemName.text = useItem.itemName;
            itemDescription.text = string.Format(LocalizationManager.instance.GetLocalizedValue(useItem.itemShortName + "Description"), useItem.itemEffectAmount);
            // The owned count comes from chm.GetItemCountByShortName and is printed with plain
            // ToString, without the grouping used for prices.
            itemCountText.text = chm.GetItemCountByShortName(useItem.itemShortName).ToString();
            if (!GameBoss.spriteObjects.ContainsKey(useItem.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(useItem.itemIcon);
                GameBoss.spriteObjects.Add(useItem.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[useItem.itemShortName];
            if (useItem.isMagical)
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
            itemName.GetComponent<ListItemData>().itemShortName = useItem.itemShortName;
            itemAction1.onClick.AddListener(HandleUseClick);
            itemAction1.GetComponentInChildren<Text>().text = "USE";
        }

        // Ability rows read AbilityItem records and always use the single ability frame, with no
        // magical or cantrip variant.
        if (itemType == "ability")
        {
            AbilityItem ability = DataManager.instance.GetAbilityData(itemShortName);
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(false);
            itemName.text = ability.abilityName;
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(ability.abilityShortName + "Description");
            if (!GameBoss.spriteObjects.ContainsKey(ability.abilityShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(ability.itemIcon);
                GameBoss.spriteObjects.Add(ability.abilityShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[ability.abilityShortName];
            if (!GameBoss.spriteObjects.ContainsKey(GameBoss.abilityFrame))
            {
                Sprite sprite = Resources.Load<Sprite>(GameBoss.abilityFrame);
                GameBoss.spriteObjects.Add(GameBoss.abilityFrame, sprite);
            }
            itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.abilityFrame];
            // Ability branches store the itemShortName argument as passed, not the record's
            // abilityShortName; HandleLevelUpClick forwards exactly this string.
            itemName.GetComponent<ListItemData>().itemShortName = itemShortName;
            // HandleAbilityClick only posts a fixed pop-up message and changes no state.
            itemAction1.onClick.AddListener(HandleAbilityClick);
            itemAction1.GetComponentInChildren<Text>().text = "SELECT";
        }

        // Display-only form of the ability row: both buttons are hidden, so no handler is
        // attached.
        if (itemType == "abilityList")
        {
            AbilityItem ability = DataManager.instance.GetAbilityData(itemShortName);
            itemAction1.gameObject.SetActive(false);
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(false);
            itemName.text = ability.abilityName;
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(ability.abilityShortName + "Description");
            if (!GameBoss.spriteObjects.ContainsKey(ability.abilityShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(ability.itemIcon);
                GameBoss.spriteObjects.Add(ability.abilityShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[ability.abilityShortName];
            if (!GameBoss.spriteObjects.ContainsKey(GameBoss.abilityFrame))
            {
                Sprite sprite = Resources.Load<Sprite>(GameBoss.abilityFrame);
                GameBoss.spriteObjects.Add(GameBoss.abilityFrame, sprite);
            }
            itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.abilityFrame];
            itemName.GetComponent<ListItemData>().itemShortName = itemShortName;
        }

        // Level-up rows are the only ones with two buttons: SELECT ABILITY hands the choice to
        // LevelUp, and BACK only closes the item screen.
        if (itemType == "levelup")
        {
            AbilityItem ability = DataManager.instance.GetAbilityData(itemShortName);
            itemAction2.gameObject.SetActive(true);
            itemCountImage.SetActive(false);
            itemName.text = ability.abilityName;
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(ability.abilityShortName + "Description");
            if (!GameBoss.spriteObjects.ContainsKey(ability.abilityShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(ability.itemIcon);
                GameBoss.spriteObjects.Add(ability.abilityShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[ability.abilityShortName];
            if (!GameBoss.spriteObjects.ContainsKey(GameBoss.abilityFrame))
            {
                Sprite sprite = Resources.Load<Sprite>(GameBoss.abilityFrame);
                GameBoss.spriteObjects.Add(GameBoss.abilityFrame, sprite);
            }
            itemFrameImage.sprite = GameBoss.spriteObjects[GameBoss.abilityFrame];
            itemName.GetComponent<ListItemData>().itemShortName = itemShortName;
            itemAction1.onClick.AddListener(HandleLevelUpClick);
            itemAction1.GetComponentInChildren<Text>().text = "SELECT ABILITY";
            itemAction2.onClick.AddListener(HandleBackClick);
            itemAction2.GetComponentInChildren<Text>().text = "BACK";
        }

        // In the spell modes the badge shows the spell's spellPoints cost, not an owned quantity.
        if (itemType == "combatSpell")
        {
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(true);
            SpellItem spell = DataManager.instance.GetSpellData(itemShortName);
            itemName.text = spell.itemName;
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(spell.itemShortName + "Description");

            itemCountText.text = spell.spellPoints.ToString();
            if (!GameBoss.spriteObjects.ContainsKey(spell.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(spell.itemIcon);
                GameBoss.spriteObjects.Add(spell.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[spell.itemShortName];
            // Cantrips and ordinary spells get different frames; the same isCantrip flag later
            // decides which slot limit the learning handlers check.
            if (spell.isCantrip)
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
            itemName.GetComponent<ListItemData>().itemShortName = spell.itemShortName;
            itemAction1.onClick.AddListener(HandleCombatSpellClick);
            itemAction1.GetComponentInChildren<Text>().text = "CAST";
        }

        // Displays exactly like combatSpell, but the button reads LEARN and routes to
        // HandleExploreSpellClick, which adds the spell with no gold charge.
        if (itemType == "exploreSpell")
        {
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(true);
            SpellItem spell = DataManager.instance.GetSpellData(itemShortName);
            itemName.text = spell.itemName;
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(spell.itemShortName + "Description");

            itemCountText.text = spell.spellPoints.ToString();
            if (!GameBoss.spriteObjects.ContainsKey(spell.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(spell.itemIcon);
                GameBoss.spriteObjects.Add(spell.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[spell.itemShortName];
            if (spell.isCantrip)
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
            itemName.GetComponent<ListItemData>().itemShortName = spell.itemShortName;
            itemAction1.onClick.AddListener(HandleExploreSpellClick);
            itemAction1.GetComponentInChildren<Text>().text = "LEARN";
        }

        // Same display as the use branch; only the handler differs, closing the combat use popups
        // instead of rebuilding the explore menu.
        if (itemType == "combatUse")
        {
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(true);
            ShopItem useItem = DataManager.instance.GetShopData(itemShortName);
            itemName.text = useItem.itemName;
            itemDescription.text = string.Format(LocalizationManager.instance.GetLocalizedValue(useItem.itemShortName + "Description"), useItem.itemEffectAmount);
            itemCountText.text = chm.GetItemCountByShortName(useItem.itemShortName).ToString();
            if (!GameBoss.spriteObjects.ContainsKey(useItem.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(useItem.itemIcon);
                GameBoss.spriteObjects.Add(useItem.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[useItem.itemShortName];
            if (useItem.isMagical)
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
            itemName.GetComponent<ListItemData>().itemShortName = useItem.itemShortName;
            itemAction1.onClick.AddListener(HandleCombatUseClick);
            itemAction1.GetComponentInChildren<Text>().text = "USE";
        }

        // Inventory rows read through the IAllItems interface so any item kind can be shown; both
        // buttons are hidden and nothing is written to ListItemData.
        if (itemType == "inv")
        {
            itemAction1.gameObject.SetActive(false);
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(true);
            IAllItems invItem = DataManager.instance.GetItemByShortName(itemShortName);
            itemName.text = invItem.GetName();
            // Same {0} substitution as the shop branch, with the value taken from
            // GetEffectAmount() on the interface.
            itemDescription.text = string.Format(LocalizationManager.instance.GetLocalizedValue(itemShortName + "Description"), invItem.GetEffectAmount());
            itemCountText.text = chm.GetItemCountByShortName(itemShortName).ToString();
            if (!GameBoss.spriteObjects.ContainsKey(invItem.GetShortName()))
            {
                Sprite sprite = Resources.Load<Sprite>(invItem.GetIcon());
                GameBoss.spriteObjects.Add(invItem.GetShortName(), sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[invItem.GetShortName()];
            if (invItem.GetisMagical())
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
        }

        // Spellbook rows are display-only: they show the spell and its point cost and store the
        // short name, but attach no handler.
        if (itemType == "spellbook")
        {
            itemAction1.gameObject.SetActive(false);
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(true);
            SpellItem spell = DataManager.instance.GetSpellData(itemShortName);
            itemName.text = spell.itemName;
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(spell.itemShortName + "Description");

            itemCountText.text = spell.spellPoints.ToString();
            if (!GameBoss.spriteObjects.ContainsKey(spell.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(spell.itemIcon);
                GameBoss.spriteObjects.Add(spell.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[spell.itemShortName];
            if (spell.isCantrip)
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
            itemName.GetComponent<ListItemData>().itemShortName = spell.itemShortName;
        }
    }


    /// <summary>
    /// Builds a row for choosing gear for one body slot. Along with the short name it stores
    /// itemBodyLocation on ListItemData, and HandleEquipItemClick uses that string to choose which
    /// GameBoss change method to call. Any itemType other than "selectItemEquip" leaves the row
    /// untouched.
    /// </summary>
    public void SetupEquip(string itemType, string itemShortName, string itemBodyLocation)
    {
        // selectItemEquip
        if (itemType == "selectItemEquip")
        {
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(false);
            IAllItems invItem = DataManager.instance.GetItemByShortName(itemShortName);
            itemName.text = invItem.GetName();
            // Here the localized description is shown as is, with no effect amount substituted.
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(itemShortName + "Description");
            if (!GameBoss.spriteObjects.ContainsKey(invItem.GetShortName()))
            {
                Sprite sprite = Resources.Load<Sprite>(invItem.GetIcon());
                GameBoss.spriteObjects.Add(invItem.GetShortName(), sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[invItem.GetShortName()];
            if (invItem.GetisMagical())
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
            // Both values are read back by HandleEquipItemClick; itemBodyLocation decides which
            // equip call is made.
            itemName.GetComponent<ListItemData>().itemShortName = itemShortName;
            itemName.GetComponent<ListItemData>().itemBodyLocation = itemBodyLocation;
            itemAction1.onClick.AddListener(HandleEquipItemClick);
             itemAction1.GetComponentInChildren<Text>().text = "EQUIP";
        }
    }

    /// <summary>
    /// Builds merchant rows for buying, selling, or paying to learn a spell. npcName is stored on
    /// ListItemData in all three modes so the handlers can name the merchant in their messages;
    /// storeType is stored only for npcBuy.
    /// </summary>
    public void SetupNPC(string itemType, string itemShortName, string npcName, string storeType = null)
    {
        if (itemType == "npcBuy")
        {
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(false);
            IAllItems invItem = DataManager.instance.GetItemByShortName(itemShortName);
            itemName.text = invItem.GetName();
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(itemShortName + "Description");
            // The buy price comes from GameBoss.GetItemBuyPrice, the same call the shop branch of
            // Setup uses, formatted with N0.
            itemCurrencyText.text = GameBoss.instance.GetItemBuyPrice(itemShortName).ToString("N0");
            if (!GameBoss.spriteObjects.ContainsKey(invItem.GetShortName()))
            {
                Sprite sprite = Resources.Load<Sprite>(invItem.GetIcon());
                GameBoss.spriteObjects.Add(invItem.GetShortName(), sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[invItem.GetShortName()];
            if (invItem.GetisMagical())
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
            itemName.GetComponent<ListItemData>().itemShortName = itemShortName;
            // storeType is null when the caller leaves out the optional argument, since null is
            // the parameter default.
            itemName.GetComponent<ListItemData>().storeType = storeType;
            itemName.GetComponent<ListItemData>().npcName = npcName;
            itemAction1.onClick.AddListener(HandleNPCBuyClick);
            itemAction1.GetComponentInChildren<Text>().text = "BUY";
        }

        // Sell rows show both the owned count and the sell price for one item.
        if (itemType == "npcSell")
        {
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(true);
            IAllItems invItem = DataManager.instance.GetItemByShortName(itemShortName);
            itemName.text = invItem.GetName();
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(itemShortName + "Description");
            itemCountText.text = chm.GetItemCountByShortName(itemShortName).ToString();
            // HandleNPCSellClick calls GetItemSellPrice again when it composes the sold message.
            itemCurrencyText.text = GameBoss.instance.GetItemSellPrice(itemShortName).ToString("N0");
            if (!GameBoss.spriteObjects.ContainsKey(invItem.GetShortName()))
            {
                Sprite sprite = Resources.Load<Sprite>(invItem.GetIcon());
                GameBoss.spriteObjects.Add(invItem.GetShortName(), sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[invItem.GetShortName()];
            if (invItem.GetisMagical())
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
            itemName.GetComponent<ListItemData>().itemShortName = itemShortName;
            itemName.GetComponent<ListItemData>().npcName = npcName;
            itemAction1.onClick.AddListener(HandleNPCSellClick);
            itemAction1.GetComponentInChildren<Text>().text = "SELL";
        }

        // The badge shows the spell point cost and the price text shows GetItemBuyPrice for the
        // spell; HandleNPCLearnSpellClick charges through GameBoss.BuyItem with the spell's short
        // name.
        if (itemType == "npcLearnSpell")
        {
            itemAction2.gameObject.SetActive(false);
            itemCountImage.SetActive(true);
            SpellItem spell = DataManager.instance.GetSpellData(itemShortName);
            itemName.text = spell.itemName;
            itemDescription.text = LocalizationManager.instance.GetLocalizedValue(spell.itemShortName + "Description");

            itemCountText.text = spell.spellPoints.ToString();
            itemCurrencyText.text = GameBoss.instance.GetItemBuyPrice(itemShortName).ToString("N0");

            if (!GameBoss.spriteObjects.ContainsKey(spell.itemShortName))
            {
                Sprite sprite = Resources.Load<Sprite>(spell.itemIcon);
                GameBoss.spriteObjects.Add(spell.itemShortName, sprite);
            }
            itemImage.sprite = GameBoss.spriteObjects[spell.itemShortName];
            if (spell.isCantrip)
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
            itemName.GetComponent<ListItemData>().itemShortName = spell.itemShortName;
            itemName.GetComponent<ListItemData>().npcName = npcName;
            itemAction1.onClick.AddListener(HandleNPCLearnSpellClick);
            itemAction1.GetComponentInChildren<Text>().text = "LEARN";
        }
    }


    /// <summary>
    /// Posts a fixed pop-up message and changes nothing else.
    /// </summary>
    public void HandleClick()
    {
        // Perform a generic action on this item or do nothing
        ExploreManager.instance.PopUpMessage("You just clicked a generic list item");
    }

    /// <summary>
    /// Reads the short name back from ListItemData and fetches the ShopItem first, so its display
    /// name is ready for either message. GameBoss.BuyItem then does the purchase: on true the store
    /// footer is refreshed, and any false result is reported with the insufficient-gold text.
    /// </summary>
    public void HandleShopClick()
    {
        // GetComponentInChildren searches this object and its children and returns the first
        // ListItemData it finds; the handlers rely on that being the one Setup wrote on itemName.
        string shortItemName = GetComponentInChildren<ListItemData>().itemShortName;
        ShopItem shopItem = DataManager.instance.GetShopData(shortItemName);
        // attempt to buy the item here
        bool bought = GameBoss.instance.BuyItem(shortItemName);
        if (bought)
        {
            // The localized template receives the item's display name as {0}.
            ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("itemBoughtGameStore"), shopItem.itemName));
            ExpMainMenu.instance.SetStoreFooter();
        }
        else
        {
            ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("storeInsufficientGold"), shopItem.itemName));
        }

    }

    /// <summary>
    /// Starts a real-money purchase through Purchaser.BuyConsumable and closes the item screen at
    /// once; this handler neither waits for nor reports the purchase result.
    /// </summary>
    public void HandleShopGoldClick()
    {
        string shortItemName = GetComponentInChildren<ListItemData>().itemShortName;
        Purchaser.instance.BuyConsumable(shortItemName);
        ExpMainMenu.instance.CloseItemScreen();
    }

    /// <summary>
    /// UseShopItem returns false when the item is not applied, and then nothing changes on screen
    /// and no message appears.
    /// </summary>
    public void HandleUseClick()
    {
        string shortItemName = GetComponentInChildren<ListItemData>().itemShortName;
        bool success = false;
        // the item will not be used if it would do nothing...
        success = GameBoss.instance.UseShopItem(shortItemName);
        if (success)
        {
            // On success the use-item list is rebuilt before the item screen closes, so the list
            // reflects the used item, and ExploreManager then refreshes the status display.
            ExpMainMenu.instance.BuildUseItemScreen();
            ExpMainMenu.instance.CloseItemScreen();
            ExploreManager.instance.StatusUpdate();
        }

    }

    public void HandleAbilityClick()
    {
        ExploreManager.instance.PopUpMessage(string.Format("You just clicked an ability list item"));
    }

    /// <summary>
    /// Passes the chosen ability's short name to LevelUp.SetPickedAbility and closes the item
    /// screen.
    /// </summary>
    public void HandleLevelUpClick()
    {
        string itemShortName = GetComponentInChildren<ListItemData>().itemShortName;
        LevelUp.instance.SetPickedAbility(itemShortName);
        ExpMainMenu.instance.CloseItemScreen();
    }

    /// <summary>
    /// Wired only to itemAction2 in the levelup branch; closes the item screen without choosing
    /// anything.
    /// </summary>
    public void HandleBackClick()
    {
        ExpMainMenu.instance.CloseItemScreen();
    }


    /// <summary>
    /// Casts only when chm.pc.currentSpellPoints covers the spell's cost; otherwise the refusal
    /// goes through CombatManager's pop-up, not ExploreManager's. No spell points are deducted in
    /// this method.
    /// </summary>
    public void HandleCombatSpellClick()
    {
        string itemShortName = GetComponentInChildren<ListItemData>().itemShortName;
        SpellItem spell = DataManager.instance.GetSpellData(itemShortName);
        // The comparison is inclusive: with 5 current points a spell costing 5 is cast, and one
        // costing 6 shows the not-enough-points message.
        if (chm.pc.currentSpellPoints >= spell.spellPoints)
        {
            // close all popups so cast will have full effect
            CombatManager.instance.CharSpellAllClose();
            // cast the spell
            CombatManager.instance.CharSpell(itemShortName);
        }
        else
        {
            CombatManager.instance.RemotePopUpMessage(LocalizationManager.instance.GetLocalizedValue("combatNotEnoughSpellPoints"));
        }

    }

    /// <summary>
    /// Adds a spell to chm.pc.spellsKnown at no gold cost after checks in a fixed order: already
    /// known, then a free slot of the right kind, then, for non-cantrips, enough maximum spell
    /// points. Each refusal posts a message and stops without saving. On success the character is
    /// saved and the main menu and spell screen are rebuilt.
    /// </summary>
    public void HandleExploreSpellClick()
    {
        string itemShortName = GetComponentInChildren<ListItemData>().itemShortName;
        // The SpellItem supplies isCantrip, spellPoints and itemName for the checks and messages
        // below.
        SpellItem spell = DataManager.instance.GetSpellData(itemShortName);

        // check if player already knows spell
        if (chm.pc.spellsKnown.Contains(itemShortName))
        {
            // An already known spell returns here, before any slot is counted.
            ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("spellLearnAlreadyKnow"));
            return;
        }
        // check if cantrip or spell
        if (spell.isCantrip)
        {
            // check if there is an open cantrip slot
            if (chm.pc.cantripSlots > GameBoss.instance.CantripsKnown())
            {
                // Reached only when cantripSlots exceeds CantripsKnown(): with 3 slots and 2
                // cantrips known the cantrip is added, and with 3 known the else branch refuses
                // it.
                chm.pc.AddToList("spellsKnown", itemShortName);
                if (deepDebug)
                {
                    // Joins every known spell with a trailing comma and space into one log line.
                    string knownListStr = "[ISI] Spells Known list now = ";
                    foreach (string spellShortName in chm.pc.spellsKnown)
                    {
                        knownListStr += spellShortName + ", ";
                    }
                    Debug.Log(knownListStr);
                }
                // SaveChar comes after AddToList so the saved character includes the new spell.
                chm.instance.SaveChar();
                ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("spellLearnCantrip"), spell.itemName));
                // BuildMainMenu and ResetSpellScreen redraw the menus from the updated spellsKnown
                // list.
                ExpMainMenu.instance.BuildMainMenu();
                ExpMainMenu.instance.ResetSpellScreen();
            }
            else
            {
                ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("spellLearnNoOpenCantripSlot"));
            }
        }
        else
        {
            // check if there is an open spell slot
            if (chm.pc.spellSlots > GameBoss.instance.SpellsKnown())
            {
                // check if player's Max SP < the spell's cost
                if (chm.pc.maxSpellPoints < spell.spellPoints)
                {
                    // Reached when maxSpellPoints is below the cost: a spell costing 8 is refused
                    // at a maximum of 7 and allowed at 8, whatever the current points are.
                    ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("spellLearnNotEnoughSpellPoints"), spell.itemName));
                }
                else
                {
                    // Same add, optional log, save and redraw sequence as the cantrip path.
                    chm.pc.AddToList("spellsKnown", itemShortName);
                    if (deepDebug)
                    {
                        string knownListStr = "[ISI] Spells Known list now = ";
                        foreach (string spellShortName in chm.pc.spellsKnown)
                        {
                            knownListStr += spellShortName + ", ";
                        }
                        Debug.Log(knownListStr);
                    }
                    chm.instance.SaveChar();
                    ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("spellLearnSpell"), spell.itemName));
                    ExpMainMenu.instance.BuildMainMenu();
                    ExpMainMenu.instance.ResetSpellScreen();
                }
            }
            else
            {
                // The spell slot test mirrors the cantrip one, comparing spellSlots with
                // GameBoss.SpellsKnown().
                ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("spellLearnNoOpenSpellSlot"));
            }
        }
    }

    /// <summary>
    /// As in HandleUseClick, a false from UseShopItem leaves everything as it was; on success only
    /// the combat use popups are closed.
    /// </summary>
    public void HandleCombatUseClick()
    {
        string shortItemName = GetComponentInChildren<ListItemData>().itemShortName;
        bool success = false;
        // the item will not be used if it would do nothing...
        success = GameBoss.instance.UseShopItem(shortItemName);
        if (success)
        {
            // take down popup screen
            CombatManager.instance.CharUseCloseAll();
        }

    }

    /// <summary>
    /// Dispatches on the body location stored by SetupEquip: "body" goes to ChangeArmor,
    /// "primaryHand" and "offHand" to ChangeHandItem, and any location containing "magic"
    /// (case-sensitive) to ChangeMagicItem. A location matching none of these does nothing and
    /// leaves every screen open. bodyLocation must not be null here, since Contains is called on
    /// it.
    /// </summary>
    public void HandleEquipItemClick()
    {
        string shortItemName = GetComponentInChildren<ListItemData>().itemShortName;
        string bodyLocation = GetComponentInChildren<ListItemData>().itemBodyLocation;


        // switch by body location
        if (bodyLocation == "body")
        {
            // equip the item
            if (GameBoss.instance.ChangeArmor(shortItemName))
            {
                // item changed, reload the equip screen
                ExpMainMenu.instance.BuildEquipScreen();
                // After a successful change the equip screen is rebuilt first, then both the item
                // screen and the item select screen close; a refused change closes only the item
                // screen, leaving the select list up.
                ExpMainMenu.instance.CloseItemScreen();
                ExpMainMenu.instance.CloseItemSelectScreen();
            }
            else
            {
                // no item changed
                ExpMainMenu.instance.CloseItemScreen();
            }
        }
        
        // The hand name is passed through so ChangeHandItem knows which hand to fill.
        if ((bodyLocation == "primaryHand") || (bodyLocation == "offHand"))
        {
            // equip the item
            if (GameBoss.instance.ChangeHandItem(shortItemName, bodyLocation))
            {
                // item changed, reload the equip screen
                ExpMainMenu.instance.BuildEquipScreen();
                ExpMainMenu.instance.CloseItemScreen();
                ExpMainMenu.instance.CloseItemSelectScreen();
            }
            else
            {
                // no item changed
                ExpMainMenu.instance.CloseItemScreen();
            }
        }

        // Every location string with "magic" in it lands in this branch, and the full string is
        // forwarded to ChangeMagicItem.
        if (bodyLocation.Contains("magic"))
        {
            // equip the item
            if (GameBoss.instance.ChangeMagicItem(shortItemName, bodyLocation))
            {
                // item changed, reload the equip screen
                ExpMainMenu.instance.BuildEquipScreen();
                ExpMainMenu.instance.CloseItemScreen();
                ExpMainMenu.instance.CloseItemSelectScreen();
            }
            else
            {
                // no item changed
                ExpMainMenu.instance.CloseItemScreen();
            }
        }
    }

    /// <summary>
    /// Same flow as HandleShopClick, but the item is read through IAllItems and the success
    /// template receives npcName as {0} and the item name as {1}.
    /// </summary>
    public void HandleNPCBuyClick()
    {
        string shortItemName = GetComponentInChildren<ListItemData>().itemShortName;
        string npcName = GetComponentInChildren<ListItemData>().npcName;
        IAllItems invItem = DataManager.instance.GetItemByShortName(shortItemName);
        // attempt to buy the item here
        bool bought = GameBoss.instance.BuyItem(shortItemName);
        if (bought)
        {
            ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("itemBoughtMerchant"), npcName, invItem.GetName()));
            ExpMainMenu.instance.SetStoreFooter();
        }
        else
        {
            ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("storeInsufficientGold"), invItem.GetName()));
        }
    }

    /// <summary>
    /// Sells through GameBoss.SellItem. When it returns false nothing is shown and the screen stays
    /// open.
    /// </summary>
    public void HandleNPCSellClick()
    {
        string shortItemName = GetComponentInChildren<ListItemData>().itemShortName;
        string npcName = GetComponentInChildren<ListItemData>().npcName;
        IAllItems invItem = DataManager.instance.GetItemByShortName(shortItemName);
        bool sold = GameBoss.instance.SellItem(shortItemName);
        if (sold)
        {
            // The template receives npcName, the result of GetItemSellPrice (queried after the
            // sale) and the item name as {0}, {1} and {2}.
            ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("itemSoldMerchant"), npcName, GameBoss.instance.GetItemSellPrice(shortItemName), invItem.GetName()));
            // The sell list is rebuilt before the item screen closes so counts reflect the sale.
            ExpMainMenu.instance.BuildNPCSellScreen();
            ExpMainMenu.instance.CloseItemScreen();
        }
    }

    /// <summary>
    /// Runs the same checks as HandleExploreSpellClick in the same order, but the spell must also
    /// be bought with GameBoss.BuyItem. The learn flag records success so the add, save and footer
    /// refresh happen once at the end for both cantrips and spells. CloseItemScreen runs on every
    /// path, refusals included, after the message is posted.
    /// </summary>
    public void HandleNPCLearnSpellClick()
    {
        string shortItemName = GetComponentInChildren<ListItemData>().itemShortName;
        string npcName = GetComponentInChildren<ListItemData>().npcName;
        bool learn = false;
        SpellItem spell = DataManager.instance.GetSpellData(shortItemName);


        // check if player already knows spell
        if (chm.pc.spellsKnown.Contains(shortItemName))
        {
            ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("spellLearnAlreadyKnow"));
        }
        // check if cantrip or spell
        else if (spell.isCantrip)
        {
            // check if there is an open cantrip slot
            if (chm.pc.cantripSlots > GameBoss.instance.CantripsKnown())
            {
                // Payment is tried only after the slot check passes, so a refused cantrip costs
                // nothing.
                bool bought = GameBoss.instance.BuyItem(spell.itemShortName);
                if (bought)
                {
                    learn = true;
                    // A null or empty npcName switches to the generic learn message that takes
                    // only the spell name.
                    if  (!string.IsNullOrEmpty(npcName))
                        ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("spellLearnNPCCantrip"), npcName, spell.itemName));
                    else
                        ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("spellLearnCantrip"), spell.itemName));
                }
                else
                {
                    // A false from BuyItem leaves learn unset, so spellsKnown is not changed and
                    // nothing is saved.
                    ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("trainingInsufficientGold"), spell.itemName));
                }

            }
            else
            {
                ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("spellLearnNoOpenCantripSlot"));
            }
        }
        else
        {
            // check if there is an open spell slot
            if (chm.pc.spellSlots > GameBoss.instance.SpellsKnown())
            {
                // check if player's Max SP < the spell's cost
                if (chm.pc.maxSpellPoints < spell.spellPoints)
                {
                    // Checked before BuyItem, so a spell whose cost exceeds maxSpellPoints is
                    // refused without charging.
                    ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("spellLearnNotEnoughSpellPoints"), spell.itemName));
                }
                else
                {
                    // Payment happens only after both the slot and spell point checks pass.
                    bool bought = GameBoss.instance.BuyItem(spell.itemShortName);
                    if (bought)
                    {
                        learn = true;
                        if (!string.IsNullOrEmpty(npcName))
                            ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("spellLearnNPCSpell"), npcName, spell.itemName));
                        else
                            ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("spellLearnSpell"), spell.itemName));
                    }
                    else
                    {
                        ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("trainingInsufficientGold"), spell.itemName));
                    }
                }

            }
            else
            {
                ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("spellLearnNoOpenSpellSlot"));
            }
        }
        if (learn)
        {
            // The spell is added only after a successful purchase, so spellsKnown changes only
            // when the purchase went through.
            chm.pc.AddToList("spellsKnown", shortItemName);
            if (deepDebug)
            {
                string knownListStr = "[ISI] Spells Known list now = ";
                foreach (string spellShortName in chm.pc.spellsKnown)
                {
                    knownListStr += spellShortName + ", ";
                }
                Debug.Log(knownListStr);
            }
            // Saved after the add, then the spell screen footer is refreshed.
            chm.instance.SaveChar();
            ExpMainMenu.instance.SetSpellScreenFooter();
        }
        // Reached on every path, so the item screen closes after both success and refusal
        // messages.
        ExpMainMenu.instance.CloseItemScreen();

    }
}
