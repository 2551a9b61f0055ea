using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The combat scene, loaded beside explore: a fight in turns between the character and the mob
/// GameBoss was handed. Initiative decides who goes first. On the player's turn they attack with
/// the weapon in the primary hand (a d20, from the dice when GameBoss.rollCombat is on, plus the
/// Str modifier, proficiency and the award bonus, against the mob's AC), cast a known spell for
/// its spell points, use an item, or fly into a rage. The mob attacks against the character's AC.
/// Victory pays XP, gold and a drop and counts the kill; defeat leaves the character unconscious.
/// </summary>
public class CombatManager : MonoBehaviour
{
    public static CombatManager instance;

    public GameObject combatCanvas;
    public GameObject mobInfoContent;
    public GameObject mobInfoPrefab;
    public GameObject activeSpellContent;
    public GameObject activeSpellPrefab;
    public Text combatLog;
    public Text playerHealth;
    public Text playerSpellPoints;
    public GameObject actionPanel;
    public GameObject attackButton;
    public GameObject spellButton;
    public GameObject useButton;
    public GameObject rageButton;
    public GameObject spellScreen;
    public GameObject spellContent;
    public GameObject useScreen;
    public GameObject useContent;
    public GameObject itemScreen;
    public GameObject listItemPrefab;
    public GameObject itemScreenPrefab;
    public GameObject dicePanel;
    public GameObject rollButton;
    public SillyDice attackDie;
    public GameObject popupCanvas;
    public Text popupText;
    public GameObject popupOkButton;
    public GameObject endPanel;
    public Text endText;
    public GameObject continueButton;

    private MobItem mob;
    private bool isAwake = false;
    private bool combatOver = false;
    private bool awaitingRoll = false;
    private string result = string.Empty;
    private bool deepDebug = false;

    void Awake()
    {
        instance = this;
        isAwake = true;
    }

    public bool GetIsAwake()
    {
        return isAwake;
    }

    private string GetLocalizedValue(string key)
    {
        return LocalizationManager.instance.GetLocalizedValue(key);
    }

    private void Log(string line)
    {
        combatLog.text += line + "\n";
        if (deepDebug) { Debug.Log("[CM] " + line); }
    }

    private void ClearChildren(GameObject parent)
    {
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            Destroy(parent.transform.GetChild(i).gameObject);
        }
    }

    public void StartNewCombat()
    {
        mob = GameBoss.combatMob;
        combatOver = false;
        awaitingRoll = false;
        result = string.Empty;
        ClearChildren(mobInfoContent);
        ClearChildren(activeSpellContent);

        GameObject go = Instantiate(mobInfoPrefab, mobInfoContent.transform);
        go.GetComponent<MobInfoItem>().SetupPrefab(mob, 0);
        attackDie.SetDiceIndex(0);

        endPanel.SetActive(false);
        popupCanvas.SetActive(false);
        CharSpellAllClose();
        useScreen.SetActive(false);
        dicePanel.SetActive(false);
        rageButton.SetActive(chm.GetAbilityIndex("battle rage 1") >= 0);
        combatCanvas.SetActive(true);

        combatLog.text = string.Empty;
        Log(string.Format(GetLocalizedValue("combatStart"), mob.mobName));
        UpdatePlayerStatus();

        int playerInitiative = GameCalc.DiceRoll(1, 20, chm.pc.charInitMod);
        int mobInitiative = GameCalc.DiceRoll(1, 20, 0);
        if (playerInitiative >= mobInitiative)
        {
            Log(GetLocalizedValue("combatPlayerFirst"));
            actionPanel.SetActive(true);
        }
        else
        {
            Log(string.Format(GetLocalizedValue("combatMobFirst"), mob.mobName));
            MobTurn();
        }
    }

    private void UpdatePlayerStatus()
    {
        playerHealth.text = chm.pc.currentHP + " / " + chm.pc.maxHP;
        playerSpellPoints.text = chm.pc.currentSpellPoints + " / " + chm.pc.maxSpellPoints;
    }

    // PLAYER ACTIONS

    public void AttackButton()
    {
        if (combatOver || awaitingRoll)
        {
            return;
        }
        actionPanel.SetActive(false);
        if (GameBoss.rollCombat)
        {
            awaitingRoll = true;
            SetDicePanel(true);
        }
        else
        {
            PlayerAttack(GameCalc.DiceRoll(1, 20, 0));
        }
    }

    public void RollButton()
    {
        attackDie.RollTheDie();
    }

    /// <summary>
    /// The die reports its face; -1 is a failed read, and the roll button comes back to roll again.
    /// </summary>
    public void RollResult(int diceIndex, int value)
    {
        if (!awaitingRoll || diceIndex != attackDie.diceIndex)
        {
            return;
        }
        if (value == -1)
        {
            SetDicePanel(true);
            return;
        }
        awaitingRoll = false;
        PlayerAttack(value);
    }

    /// <summary>
    /// A natural 1 misses and a natural 20 hits with double damage dice.
    /// </summary>
    private void PlayerAttack(int roll)
    {
        WeaponStats weapon = DataManager.instance.GetWeaponData(chm.pc.primaryHandItem);
        int statMod = GameCalc.StatMod(chm.pc.charStrBase);
        int proficiency = weapon != null && chm.pc.weaponProficiencies.Contains(weapon.weaponProficiency) ? chm.pc.charProfBonus : 0;
        int toHit = roll + statMod + proficiency + chm.GetAwardBonusHit(mob.mobType);

        if (roll != 1 && (roll == 20 || toHit >= mob.mobAC))
        {
            int dice = weapon == null ? 1 : weapon.damageDiceCount;
            int size = weapon == null ? 1 : weapon.damageDiceSize;
            if (roll == 20)
            {
                dice *= 2;
            }
            int damage = Math.Max(1, GameCalc.DiceRoll(dice, size, statMod));
            Log(string.Format(GetLocalizedValue("combatPlayerHit"), roll, toHit, damage));
            DamageMob(damage);
        }
        else
        {
            Log(string.Format(GetLocalizedValue("combatPlayerMiss"), roll, toHit));
        }
        EndPlayerTurn();
    }

    private void DamageMob(int damage)
    {
        mob.currentHP -= damage;
        mobInfoContent.GetComponentInChildren<MobInfoItem>().UpdateHealthBar();
    }

    private void EndPlayerTurn()
    {
        UpdatePlayerStatus();
        if (mob.currentHP < 1)
        {
            Victory();
        }
        else
        {
            MobTurn();
        }
    }

    /// <summary>
    /// Damage of a type the character resists (as in a rage) is halved.
    /// </summary>
    private void MobTurn()
    {
        int roll = GameCalc.DiceRoll(1, 20, 0);
        if (roll != 1 && (roll == 20 || roll + mob.mobAttackBonus >= GameBoss.instance.GetCharAC()))
        {
            int damage = Math.Max(1, GameCalc.DiceRoll(roll == 20 ? mob.mobDamageDiceCount * 2 : mob.mobDamageDiceCount, mob.mobDamageDiceSize, mob.mobDamageBonus));
            if (chm.pc.tempResistances.Contains(mob.mobDamageType) || chm.pc.Resistances.Contains(mob.mobDamageType))
            {
                damage = damage / 2;
                Log(string.Format(GetLocalizedValue("combatMobHitResisted"), mob.mobName, damage));
            }
            else
            {
                Log(string.Format(GetLocalizedValue("combatMobHit"), mob.mobName, damage));
            }
            chm.pc.currentHP = Math.Max(0, chm.pc.currentHP - damage);
        }
        else
        {
            Log(string.Format(GetLocalizedValue("combatMobMiss"), mob.mobName));
        }

        UpdatePlayerStatus();
        if (chm.pc.currentHP < 1)
        {
            Defeat();
        }
        else
        {
            actionPanel.SetActive(true);
        }
    }

    public void SpellButton()
    {
        CharSpellAllClose();
        foreach (string shortName in chm.pc.spellsKnown)
        {
            GameObject go = Instantiate(listItemPrefab, spellContent.transform);
            go.GetComponent<ListItem>().Setup("combatSpell", shortName, null);
        }
        spellScreen.SetActive(true);
    }

    /// <summary>
    /// Casts a known spell, whose points the caller has checked: a damage spell hits the mob, a
    /// healing spell heals the character, and the spell shows as the active one.
    /// </summary>
    public void CharSpell(string shortName)
    {
        SpellItem spell = DataManager.instance.GetSpellData(shortName);
        chm.pc.currentSpellPoints -= spell.spellPoints;

        ClearChildren(activeSpellContent);
        GameObject go = Instantiate(activeSpellPrefab, activeSpellContent.transform);
        go.GetComponent<ActiveSpellItem>().SetupPrefab(spell);

        int amount = GameCalc.DiceRoll(spell.spellDiceCount, spell.spellDiceSize, 0);
        if (spell.spellEffect == "heal")
        {
            chm.pc.currentHP = Math.Min(chm.pc.maxHP, chm.pc.currentHP + amount);
            Log(string.Format(GetLocalizedValue("combatSpellHeal"), spell.itemName, amount));
        }
        else
        {
            Log(string.Format(GetLocalizedValue("combatSpellDamage"), spell.itemName, amount));
            DamageMob(amount);
        }
        EndPlayerTurn();
    }

    public void CharSpellAllClose()
    {
        itemScreen.SetActive(false);
        ClearChildren(itemScreen);
        spellScreen.SetActive(false);
        ClearChildren(spellContent);
    }

    public void UseButton()
    {
        useScreen.SetActive(false);
        ClearChildren(useContent);
        for (int i = 0; i < DataManager.shopData.items.Count; i++)
        {
            GameObject go = Instantiate(listItemPrefab, useContent.transform);
            go.GetComponent<ListItem>().Setup("combatUse", DataManager.shopData.items[i].itemShortName, null);
        }
        useScreen.SetActive(true);
    }

    /// <summary>
    /// Called after an item was used: the screens close and using it ends the turn.
    /// </summary>
    public void CharUseCloseAll()
    {
        itemScreen.SetActive(false);
        ClearChildren(itemScreen);
        useScreen.SetActive(false);
        ClearChildren(useContent);
        Log(GetLocalizedValue("combatItemUsed"));
        EndPlayerTurn();
    }

    public void RageButton()
    {
        if (chm.StartCharacterRage())
        {
            Log(GetLocalizedValue("combatRage"));
        }
        else
        {
            RemotePopUpMessage(GetLocalizedValue("combatRageNotReady"));
        }
    }

    public void BuildItemScreen(string listName, string shortName)
    {
        ClearChildren(itemScreen);
        GameObject go = Instantiate(itemScreenPrefab, itemScreen.transform);
        go.GetComponent<ItemScreenItem>().Setup(listName, shortName, null);
    }

    public void ShowItemScreen()
    {
        itemScreen.SetActive(true);
    }

    public void RemotePopUpMessage(string message)
    {
        popupText.text = message;
        popupCanvas.SetActive(true);
    }

    public void PopupOkButton()
    {
        popupCanvas.SetActive(false);
    }

    public void SetDicePanel(bool state)
    {
        dicePanel.SetActive(state);
    }

    /// <summary>
    /// The die keeps its own rolling flags and reports through RollResult, so combat needs no
    /// state of its own here.
    /// </summary>
    public void SetRolling(bool state)
    {
    }

    // THE END

    /// <summary>
    /// XP by the mob, gold by its CR, a drop from the shop goods or the non-magic items up to a
    /// rarity its CR sets; the kill is counted for the week, in all and for its type's award.
    /// </summary>
    private void Victory()
    {
        combatOver = true;
        actionPanel.SetActive(false);

        int gold = GameCalc.DiceRoll(mob.mobCR, 10, 0);
        chm.pc.charXP += mob.mobXP;
        chm.pc.charGold += gold;
        string drop = RandomDrop();
        string dropText = string.Empty;
        if (drop != null)
        {
            chm.AdjustInventoryByShortName(drop, 1);
            dropText = string.Format(GetLocalizedValue("combatDrop"), DataManager.instance.GetItemNameByShortName(drop));
        }
        if (!chm.pc.knownMobs.Contains(mob.mobShortName))
        {
            chm.pc.AddToList("knownMobs", mob.mobShortName);
        }

        chm.record.totalKillsWeek += 1;
        chm.record.Increment("totalKills");
        chm.record.Increment("kills" + char.ToUpper(mob.mobType[0]) + mob.mobType.Substring(1));
        ExploreManager.instance.CheckEarnAchievement();
        chm.instance.SaveChar();
        ExploreManager.instance.UpdateLevelUpState();

        result = "victory";
        endText.text = string.Format(GetLocalizedValue("combatVictory"), mob.mobName, mob.mobXP, gold, dropText);
        endPanel.SetActive(true);
    }

    private string RandomDrop()
    {
        List<string> drops;
        if (GameCalc.PercentileRoll() <= 50)
        {
            drops = DataManager.instance.ShopItemDropByMaxRarity("common");
        }
        else
        {
            drops = DataManager.instance.NonMagicItemDropByMaxRarity(mob.mobCR >= 5 ? "rare" : mob.mobCR >= 3 ? "uncommon" : "common");
        }
        return drops.Count == 0 ? null : drops[GameCalc.DiceRoll(1, drops.Count, 0) - 1];
    }

    private void Defeat()
    {
        combatOver = true;
        actionPanel.SetActive(false);

        chm.pc.currentHP = 0;
        chm.pc.charStatus = "uncon";
        chm.pc.charStatusStartTime = DateTime.UtcNow.ToString();
        chm.StopCharacterRage();
        chm.instance.SaveChar();
        MrNotifier.MNCreateLocalNotification(GameBoss.unconRecoveryTime * 60, string.Format(GetLocalizedValue("alertUnconRecovery"), chm.pc.charName));

        result = string.Empty;
        endText.text = string.Format(GetLocalizedValue("combatDefeat"), mob.mobName);
        endPanel.SetActive(true);
    }

    /// <summary>
    /// Leaves the combat scene and hands back to explore; a defeated mob leaves the map once the map
    /// is shown again, as RemoveMob finds only objects that are shown.
    /// </summary>
    public void ContinueButton()
    {
        SceneManager.UnloadSceneAsync(GameBoss.sceneCombat);
        ExploreManager.instance.ExploreDark("on");
        if (result == "victory")
        {
            ExploreManager.RemoveMob(GameBoss.combatMobName);
        }
        ExploreManager.instance.ReturnFromCombat(result);
        ExploreManager.instance.StatusUpdate();
        MrSound.instance.StartMusic();
    }
}
