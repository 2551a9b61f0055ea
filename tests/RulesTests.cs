/*
 * Calls GameBoss rule methods directly after EnterExplore, with no UI presses. It checks level
 * bonuses, the level cap, and equipment, shop and revive actions that return false when refused.
 * Later steps build on state set earlier, such as unequipped armor and an unconscious character.
 */
using System.Linq;
using Xunit;

public class RulesTests
{
    [Fact]
    public void LevelBonusesAndTheCap()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            Assert.Equal(new[] { "1 prof", "con mod hp" }, GameBoss.instance.StandardLevelBonus(5));
            Assert.Equal(new[] { "con mod hp", "1 stat" }, GameBoss.instance.StandardLevelBonus(4));
            // At GameBoss.maxLevel, even 1000000 XP gives no level-up, and the tier reads 10.
            chm.pc.charLevel = GameBoss.maxLevel;
            chm.pc.charXP = 1000000;
            Assert.False(GameBoss.instance.CheckLevelUp());
            Assert.Equal(10, GameBoss.instance.GetPlayerTier());
        }
    }

    [Fact]
    public void EquipmentAndTradeRefuseWhatCannotBeDone()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            Assert.False(GameBoss.instance.SellItem("club"));
            Assert.False(GameBoss.instance.SellItem("healing potion"));
            Assert.False(GameBoss.instance.ChangeHandItem("club", "offHand"));
            Assert.False(GameBoss.instance.ChangeArmor("greataxe"));
            Assert.False(GameBoss.instance.ChangeMagicItem("ring of protection", "magicSlot1"));
            Assert.False(GameBoss.instance.UseShopItem("revive ward"));
            Assert.Equal(1, GameBoss.instance.TotalWeaponHands());

            // With the body armor off, AC falls to 10 plus the Dex modifier.
            Assert.True(GameBoss.instance.UnequipItem("leather armor", "body"));
            Assert.Equal(10 + GameCalc.StatMod(chm.pc.charDexBase), GameBoss.instance.GetCharAC());
            Assert.False(chm.inv.Single(i => i.itemShortName == "leather armor").isEquipped);

            // Status "uncon" with 0 HP makes the healing potion refused but the revive ward
            // accepted, which leaves status normal and HP at 1.
            chm.pc.charStatus = "uncon";
            chm.pc.currentHP = 0;
            Assert.False(GameBoss.instance.UseShopItem("healing potion"));
            Assert.True(GameBoss.instance.UseShopItem("revive ward"));
            Assert.Equal("normal", chm.pc.charStatus);
            Assert.Equal(1, chm.pc.currentHP);

            // With 1 gold the dagger purchase fails and the gold is left unchanged.
            chm.pc.charGold = 1;
            Assert.False(GameBoss.instance.BuyItem("dagger"));
            Assert.Equal(1, chm.pc.charGold);
            Assert.Equal(1, GameBoss.instance.GetItemSellPrice("dagger"));
        }
    }
}
