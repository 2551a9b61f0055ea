/*
 * Checks the gold pack purchase flow through StandInStore and Purchaser. The store starts at boot
 * with four products, and a purchase is declined unless ApproveNextPurchase was called first. An
 * approved purchase credits 560 gold and is saved, while a made-up receipt is rejected. A purchase
 * made before any character exists stays pending until explore, and restore is refused on this
 * platform.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class GoldPackTests
{
    const string Pack = "com.BrivoVex.Adventure.560_gold_pieces";

    [Fact]
    public void ThePurchaserStartsWithTheStoreAtBoot()
    {
        using (GameRun game = new GameRun())
        {
            Assert.Contains("[Store] initialized with 4 products", game.Host.Lines);
            Assert.Equal(4, StandInStore.Current.products.all.Length);
        }
    }

    [Fact]
    public void APackBoughtAsAPlayerIsDeclined()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            int gold = chm.pc.charGold;
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.StoreMenuButton");
            game.PickAndAct("560 Gold Pieces");
            // A declined payment must leave gold unchanged and log PaymentDeclined for this
            // product.
            Assert.Equal(gold, chm.pc.charGold);
            Assert.Contains(game.Host.Lines, l => l.Contains("OnPurchaseFailed: FAIL. Product: '" + Pack + "', PurchaseFailureReason: PaymentDeclined"));
        }
    }

    [Fact]
    public void AnApprovedPurchaseIsCreditedAndAForgedOneIsNot()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            int gold = chm.pc.charGold;
            StandInStore.ApproveNextPurchase();
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.StoreMenuButton");
            game.PickAndAct("560 Gold Pieces");
            Assert.Equal(gold + 560, chm.pc.charGold);
            Assert.Equal("560 gold has been added to your purse. Thank you!", game.Popup);
            game.Do("wait 0.1");
            // The credited gold must also reach the stored Character row after a short wait.
            Assert.Equal(gold + 560, (int)game.Rows("Character").Single()["charGold"]);

            // Delivering a receipt with a made-up transaction id must not add gold a second time.
            EngineLoop.RunOnMain(() => StandInStore.Current.Deliver(Pack, "{\"Store\":\"StandInStore\",\"TransactionID\":\"made-up\"}"));
            Assert.Equal(gold + 560, chm.pc.charGold);
            Assert.Contains("<color=red>[Purchaser] Invalid receipt, not unlocking content</color>", game.Host.Lines);
        }
    }

    [Fact]
    public void APurchaseWithNoCharacterWaitsForExplore()
    {
        using (GameRun game = new GameRun())
        {
            StandInStore.ApproveNextPurchase();
            EngineLoop.RunOnMain(() => Purchaser.instance.BuyConsumable(Pack));
            // With no character yet, the purchase stays pending in both Purchaser and the store.
            // Once EnterExplore runs it is credited, adding 560 to the new character's 10 gold.
            Assert.True(Purchaser.instance.GetPurchasePending());
            Assert.Contains(Pack, StandInStore.Pending);

            game.EnterExplore();
            Assert.False(Purchaser.instance.GetPurchasePending());
            Assert.DoesNotContain(Pack, StandInStore.Pending);
            Assert.Equal(10 + 560, chm.pc.charGold);
        }
    }

    [Fact]
    public void RestoreIsNotSupportedOffApple()
    {
        using (GameRun game = new GameRun())
        {
            game.Do("press Purchaser.RestorePurchases");
            Assert.Contains("<color=red>[Purchaser] RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer</color>", game.Host.Lines);
        }
    }
}
