/*
 * Exercises items through the explore menus and through direct calls. It covers the inventory
 * list, equipping body armour, hand items and magic items with their effect on AC, proficiency
 * rules, healing potions, and buying and selling in the game store, at a merchant camp and in a
 * town. Tests add items with chm.AdjustInventoryByShortName and set gold or HP on chm.pc, then
 * drive the screens through GameRun's Row, Text and PickAndAct, which find list rows by their
 * shown item name. Results are checked in memory and, after a short wait, in the stored rows.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ItemTests
{
    [Fact]
    public void InventoryListsWhatIsHeldWithCounts()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // The new character already holds one healing potion, so adding 2 shows a count of 3;
            // four rows are listed in all.
            chm.AdjustInventoryByShortName("healing potion", 2);
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.AllItemsButton");
            Assert.Equal("3", game.Text(game.Row("Healing Potion") + "/itemCountText"));
            Assert.Equal("1", game.Text(game.Row("Club") + "/itemCountText"));
            Assert.Equal(4, game.Show().Count(l => l.Contains("inventoryContent/") && l.Contains("/itemName: ")));
        }
    }

    [Fact]
    public void EquipArmourWeaponsShieldAndMagicItems()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            foreach (string item in new[] { "studded leather", "greataxe", "shield", "ring of protection" }) chm.AdjustInventoryByShortName(item, 1);
            // Shield proficiency is granted up front so the shield can be equipped later; the
            // starting gear gives AC 14.
            chm.pc.AddToList("armorProficiencies", "Shields");
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.CharInfoButton");
            Assert.Equal("14", game.Text("charInfoAC"));
            game.Do("press ExpMainMenu.CloseButton2", "press ExpMainMenu.EquipButton");
            Assert.Equal("Leather Armor", game.Text("equipBodyContent/listItemNoDescFrame(Clone)/itemName"));
            Assert.Equal("Empty Slot", game.Text("equipOffHandContent/listItemNoDescFrame(Clone)/itemName"));

            // Each slot button opens a picker, and PickAndAct chooses the item and presses its
            // first action, which equips it.
            game.Do("press ExpMainMenu/mainCanvas/equipScreen/equipBodyContent/listItemNoDescFrame(Clone)/itemButton");
            game.PickAndAct("Studded Leather");
            Assert.Equal("Studded Leather", game.Text("equipBodyContent/listItemNoDescFrame(Clone)/itemName"));
            Assert.False(chm.inv.Single(i => i.itemShortName == "leather armor").isEquipped);
            Assert.True(chm.inv.Single(i => i.itemShortName == "studded leather").isEquipped);

            // The two-handed greataxe also fills the off hand, shown as Slot Full, and unequips
            // the club.
            game.Do("press ExpMainMenu/mainCanvas/equipScreen/equipPrimaryHandContent/listItemNoDescFrame(Clone)/itemButton");
            game.PickAndAct("Greataxe");
            Assert.Equal("Greataxe", game.Text("equipPrimaryHandContent/listItemNoDescFrame(Clone)/itemName"));
            Assert.Equal("Slot Full", game.Text("equipOffHandContent/listItemNoDescFrame(Clone)/itemName"));
            Assert.False(chm.inv.Single(i => i.itemShortName == "club").isEquipped);

            // Putting the shield in the off hand clears the primary hand back to Empty Slot.
            game.Do("press ExpMainMenu/mainCanvas/equipScreen/equipOffHandContent/listItemNoDescFrame(Clone)/itemButton");
            game.PickAndAct("Shield");
            Assert.Equal("Shield", game.Text("equipOffHandContent/listItemNoDescFrame(Clone)/itemName"));
            Assert.Equal("Empty Slot", game.Text("equipPrimaryHandContent/listItemNoDescFrame(Clone)/itemName"));

            game.Do("press ExpMainMenu/mainCanvas/equipScreen/equipMagicItem1/listItemNoDescFrame(Clone)/itemButton");
            game.PickAndAct("Ring of Protection");
            Assert.Equal("Ring of Protection", game.Text("equipMagicItem1/listItemNoDescFrame(Clone)/itemName"));
            // Studded leather, shield and ring give 18. After the ring is removed the sheet shows
            // 17, so the ring adds 1.
            Assert.Equal(18, GameBoss.instance.GetCharAC());
            // Only one ring is held, so the second magic slot's picker must not offer it while it
            // sits in the first.
            game.Do("press ExpMainMenu/mainCanvas/equipScreen/equipMagicItem2/listItemNoDescFrame(Clone)/itemButton");
            Assert.DoesNotContain(game.Show(), l => l.Contains("selectItemScreenContent") && l.EndsWith("Ring of Protection"));
            game.Do("press ExpMainMenu.CloseButton2", "press ExpMainMenu/mainCanvas/equipScreen/equipMagicItem1/listItemNoDescFrame(Clone)/itemButton");
            // Picking the Remove Item row empties the slot and unequips the ring.
            game.Do("press " + game.Row("Remove Item") + "/itemButton");
            Assert.Equal("Empty Slot", game.Text("equipMagicItem1/listItemNoDescFrame(Clone)/itemName"));
            Assert.False(chm.inv.Single(i => i.itemShortName == "ring of protection").isEquipped);

            game.Do("press ExpMainMenu.CloseButton2", "press ExpMainMenu.CharInfoButton");
            Assert.Equal("17", game.Text("charInfoAC"));
            // After a short wait, the stored Character row holds the short names of the equipped
            // body and off-hand items.
            game.Do("wait 0.1");
            JObject saved = game.Rows("Character").Single();
            Assert.Equal("studded leather", (string)saved["bodyItem"]);
            Assert.Equal("shield", (string)saved["offHandItem"]);
        }
    }

    [Fact]
    public void ArmourNeedsItsProficiencyAndAShieldCountsOnce()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            chm.AdjustInventoryByShortName("scale mail", 1);
            chm.AdjustInventoryByShortName("shield", 2);
            // Without proficiencies, both the scale mail and the shield are refused and the
            // leather armour stays on.
            Assert.False(GameBoss.instance.ChangeArmor("scale mail"));
            Assert.False(GameBoss.instance.ChangeHandItem("shield", "offHand"));
            Assert.Equal("leather armor", chm.pc.bodyItem);

            chm.pc.AddToList("armorProficiencies", "Medium Armor");
            chm.pc.AddToList("armorProficiencies", "Shields");
            Assert.True(GameBoss.instance.ChangeArmor("scale mail"));
            Assert.True(GameBoss.instance.ChangeHandItem("shield", "offHand"));
            // Once proficient, a second shield may go in the primary hand, yet AC counts only one
            // shield's 2. That 2 comes on top of 14 and a Dex modifier capped at 2. Example: a
            // modifier of 3 still gives 14 + 2 + 2 = 18.
            Assert.True(GameBoss.instance.ChangeHandItem("shield", "primaryHand"));
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.CharInfoButton");
            Assert.Equal((14 + System.Math.Min(2, GameCalc.StatMod(chm.pc.charDexBase)) + 2).ToString(), game.Text("charInfoAC"));
        }
    }

    [Fact]
    public void UsingAHealingPotionHealsOnlyWhenItCan()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.UseButton");
            // At full HP the potion is not used: its count stays at 1 and the use action stays on
            // screen.
            game.PickAndAct("Healing Potion");
            Assert.Equal(1, chm.GetItemCountByShortName("healing potion"));
            Assert.Contains(game.Show(), l => l.EndsWith("/itemAction1"));

            chm.pc.currentHP = 1;
            // At 1 HP the same action heals to maxHP and uses the last potion; the stored
            // CharInventory row then reads 0.
            game.Do("press " + game.Show().First(l => l.EndsWith("/itemAction1")).Substring(9));
            Assert.Equal(chm.pc.maxHP, chm.pc.currentHP);
            Assert.Equal(0, chm.GetItemCountByShortName("healing potion"));
            Assert.Equal("0", (string)game.Rows("CharInventory").Single(r => (string)r["itemShortName"] == "healing potion")["itemCount"]);

            // With no potion left, picking it again must not heal.
            chm.pc.currentHP = 1;
            game.PickAndAct("Healing Potion");
            Assert.Equal(1, chm.pc.currentHP);
        }
    }

    [Fact]
    public void TheGameStoreSellsForGold()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // 60 gold covers one potion priced at 50, leaving 10, which is too little for a
            // second.
            chm.pc.charGold = 60;
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.StoreMenuButton");
            Assert.Equal("50", game.Text(game.Row("Healing Potion") + "/itemDescription"));
            game.PickAndAct("Healing Potion");
            Assert.Equal("You bought a Healing Potion.", game.Popup);
            Assert.Equal("Your gold: 10", game.Text("storeFooter"));
            Assert.Equal(2, chm.GetItemCountByShortName("healing potion"));

            game.Do("press ExploreManager.PopUpOK", "press ExpMainMenu.CloseButton2");
            game.PickAndAct("Healing Potion");
            Assert.Equal("You don't have enough gold for the Healing Potion.", game.Popup);
            Assert.Equal(10, chm.pc.charGold);
            Assert.Equal(2, chm.GetItemCountByShortName("healing potion"));
        }
    }

    /// <summary>
    /// Moves to the first stored merchant, taps it and presses the popup's explore button to open
    /// the camp.
    /// </summary>
    static void VisitMerchant(GameRun game)
    {
        JObject merchant = game.Rows("GeoMob").First(r => (string)r["itemShortName"] == "merchant");
        game.GoTo(merchant);
        game.Do("tap " + merchant["objectId"], "wait 0.1", "press ExploreManager.PopUpExplore");
    }

    [Fact]
    public void AMerchantBuysAndSells()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            JObject row = game.Rows("GeoMob").First(r => (string)r["itemShortName"] == "merchant");
            GOData npc = GameObject.Find((string)row["objectId"]).GetComponent<GOData>();
            // Setting the camp's rarity to rare and its special items before the visit puts the
            // Cloak of Protection on its buy list.
            npc.Rarity = "rare";
            npc.specialItems = new List<string> { "cloak of protection" };
            chm.pc.charGold = 100;
            VisitMerchant(game);
            Assert.Equal("A merchant camp", game.Text("npcHeaderText"));

            game.Do("press ExpMainMenu.NPCBuyButton");
            Assert.Contains(game.Show(), l => l.EndsWith("/itemName: Longsword"));
            Assert.Contains(game.Show(), l => l.EndsWith("/itemName: Cloak of Protection"));
            game.PickAndAct("Longsword");
            Assert.EndsWith("sells you the Longsword.", game.Popup);
            // Buying the Longsword costs 15 (100 to 85); selling it back pays 7 (85 to 92) and
            // drops it from the sell list, where the club never appears.
            Assert.Equal(85, chm.pc.charGold);
            Assert.Equal(1, chm.GetItemCountByShortName("longsword"));

            game.Do("press ExploreManager.PopUpOK", "press ExpMainMenu.CloseButton2", "press ExpMainMenu.CloseButton2", "press ExpMainMenu.NPCSellButton");
            Assert.DoesNotContain(game.Show(), l => l.EndsWith("/itemName: Club"));
            game.PickAndAct("Longsword");
            Assert.EndsWith("pays you 7 gold for the Longsword.", game.Popup);
            Assert.Equal(92, chm.pc.charGold);
            Assert.Equal(0, chm.GetItemCountByShortName("longsword"));
            Assert.DoesNotContain(game.Show(), l => l.EndsWith("/itemName: Longsword"));
        }
    }

    [Fact]
    public void TownShopsAndTheTemple()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            JObject row = game.Rows("GeoTown").Single();
            GOTownData town = GameObject.Find((string)row["objectId"]).GetComponent<GOTownData>();
            // Town data is set on the scene object before entering. With common weapons a Dagger
            // is listed but no Longsword, while rare magic items include the Ring of Protection.
            town.weaponRarityLevel = "common";
            town.magicRarityLevel = "rare";
            town.hasTemple = true;
            town.healerName = "Ilse";
            town.templeGodName = "Aurelion";
            game.GoTo(row);
            game.Do("tap " + row["objectId"], "wait 0.1", "press ExploreManager.PopUpExplore", "press ExpMainMenu.TownWeaponButton");
            List<string> screen = game.Show();
            Assert.Contains(screen, l => l.EndsWith("/itemName: Dagger"));
            Assert.DoesNotContain(screen, l => l.EndsWith("/itemName: Longsword"));
            game.Do("press ExpMainMenu.CloseButton2", "press ExpMainMenu.TownMagicButton", "press ExpMainMenu.TownMagicItemsButton");
            Assert.Contains(game.Show(), l => l.EndsWith("/itemName: Ring of Protection"));

            game.Do("press ExpMainMenu.CloseButton2", "press ExpMainMenu.CloseButton2", "press ExpMainMenu.TempleButton");
            // With 4 HP missing and 7 gold, two HealUp steps select 2 HP for 5 gold. Stepping up
            // to 4 HP is refused as unaffordable, and HealMax settles back on 2. Applying leaves
            // HP 2 short of max and 2 gold.
            chm.pc.currentHP = chm.pc.maxHP - 4;
            chm.pc.charGold = 7;
            game.Do("press ExpMainMenu.HealUp", "press ExpMainMenu.HealUp");
            Assert.Equal("2", game.Text("templeHPtoHeal"));
            Assert.Equal("5", game.Text("templeCost"));
            game.Do("press ExpMainMenu.HealUp", "press ExpMainMenu.HealUp");
            Assert.Equal("You can't afford to donate that much.", game.Popup);
            game.Do("press ExploreManager.PopUpOK", "press ExpMainMenu.HealDown", "press ExpMainMenu.HealMax");
            Assert.Equal("2", game.Text("templeHPtoHeal"));
            game.Do("press ExpMainMenu.HealApply");
            Assert.Equal("Ilse calls on Aurelion and your wounds close.", game.Popup);
            Assert.Equal(chm.pc.maxHP - 2, chm.pc.currentHP);
            Assert.Equal(2, chm.pc.charGold);
        }
    }
}
