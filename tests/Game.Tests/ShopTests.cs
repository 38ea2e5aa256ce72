/*
 * Drives the shop through named taps: the panel, its tabs and scrolling, buying unlockables and
 * ball sets with coins or bucks, the locked and cannot-afford popups, coin bundles, powers and
 * in-app offers. Each test opens the shop with Program.start and a ShopButton tap, and most then
 * grant currency before tapping items. Purchases are checked again after quit and start, to show
 * that ownership and the equipped index persist. An offer tapped without
 * IAPManager.pay_next_purchase is refused.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	private static void tap(string name)
	{
		Program.run_command("tap " + name, TextWriter.Null);
	}

	private static Player open_shop()
	{
		Program.start();
		tap("ShopButton");
		return Player.get_instance();
	}

	[Fact]
	public void the_shop_button_brings_in_the_loaded_shop_whose_tabs_and_counters_work()
	{
		Player player = open_shop();
		player.change_current_bonus_currency(70, false, false, true);
		EngineLoop.run_seconds(1f);

		Assert.Equal("ShopPanel", GameUIManager.get_instance().CurrentPanel.name);
		Assert.Equal(player.get_current_bonus_currency().ToString(), text("ShopCoinsText"));
		Assert.Equal("Unlockables", text("ShopTitle"));
		tap("ShopHelpButton");
		Assert.StartsWith("Buy backgrounds", text("ShopHelpText"));
		tap("ShopArrowDown");
		EngineLoop.run_seconds(2f);
		// One down-arrow tap, given 2 seconds to animate, scrolls the list to halfway.
		Assert.Equal(0.5f, GameObject.Find("UnlockablesList").GetComponent<UIScrollList>().ScrollPosition);
		Assert.False(shown("ShopHelpText"));
		// Leaving the tab while the list scrolls stops the scroll; the arrows still work on return.
		tap("ShopArrowUp");
		tap("TabIAP");
		// One frame lets the tab switch apply before its title and items are read.
		EngineLoop.step();
		Assert.Equal("In App Store", text("ShopTitle"));
		Assert.True(shown("Offer_balls_small"));
		Assert.False(shown("SunsetBackground(Clone)"));
		tap("TabUnlockables");
		tap("ShopArrowUp");
		EngineLoop.run_seconds(2f);
		Assert.Equal(0f, GameObject.Find("UnlockablesList").GetComponent<UIScrollList>().ScrollPosition);
	}

	[Fact]
	public void buying_with_coins_confirms_takes_the_price_unlocks_equips_and_keeps_it_after_a_restart()
	{
		Player player = open_shop();
		player.change_current_bonus_currency(70, false, false, true);
		int coins = player.get_current_bonus_currency();

		tap("SunsetBackground(Clone)");
		// The confirm popup shows a price of 25 coins, which the 70 coins added above cover.
		Assert.Equal("x 25", text("ConfirmPrice"));
		tap("ConfirmBuyButton");

		Assert.Equal(coins - 25, player.get_current_bonus_currency());
		Assert.Contains("Sunset Background", text("SuccessText"));
		Assert.Equal("Current", text("SunsetBackgroundOwnedState"));
		// The equipped index reads 0 right after the purchase and again after the restart.
		Assert.Equal(0, BackgroundManager.get_instance().get_current_index());
		EngineLoop.run_seconds(3f);
		Assert.False(shown("ShopPurchaseSuccessful"));

		Program.run_command("quit", TextWriter.Null);
		open_shop();
		Assert.Equal(0, BackgroundManager.get_instance().get_current_index());
		// After the restart the owned copy of the item is shown in place of the buyable one.
		Assert.True(shown("SunsetBackgroundOwned(Clone)"));
		Assert.False(shown("SunsetBackground(Clone)"));
	}

	[Fact]
	public void a_ball_set_bought_with_bucks_is_equipped_and_the_owned_ones_switch_on_tap()
	{
		Player player = open_shop();
		// The 5 bucks match the gold balls' price, so the balance falls to 0.
		player.change_current_premium_currency(5, true);

		tap("GoldBalls(Clone)");
		tap("ConfirmBuyButton");
		Assert.Equal(0, player.get_current_premium_currency());
		Assert.Equal(1, PaplinkoManager.get_instance().get_current_index());

		// Tapping an owned set equips it with no confirm step, and the state labels swap between
		// Current and Select.
		tap("DefaultBallsOwned(Clone)");
		Assert.Equal(0, PaplinkoManager.get_instance().get_current_index());
		Assert.Equal("Current", text("DefaultBallsOwnedState"));
		Assert.Equal("Select", text("GoldBallsOwnedState"));
		// Gold is equipped again, so the restart check expects index 1.
		tap("GoldBallsOwned(Clone)");

		Program.run_command("quit", TextWriter.Null);
		open_shop();
		Assert.Equal(1, PaplinkoManager.get_instance().get_current_index());
		Assert.Equal("Current", text("GoldBallsOwnedState"));
	}

	[Fact]
	public void items_out_of_reach_show_the_cannot_afford_level_lock_or_puzzle_lock_popup()
	{
		Player player = open_shop();

		// With no bucks, gold balls open the cannot-afford popup with the bucks icon, not the coin
		// icon.
		tap("GoldBalls(Clone)");
		Assert.Equal("0", text("CannotAffordWallet"));
		Assert.True(shown("CannotAffordBucksIcon"));
		Assert.False(shown("CannotAffordCoinIcon"));
		tap("CannotAffordOkButton");

		// The night background asks for level 10, shown with the level icon.
		tap("NightBackground(Clone)");
		Assert.Equal("Level locked", text("LockedTitle"));
		Assert.Equal("10", text("LockedRequired"));
		Assert.True(shown("LockedLevelIcon"));
		tap("LockedOkButton");

		// The beach background is locked by the prize line instead, with the level icon hidden.
		tap("BeachBackground(Clone)");
		Assert.Equal("Prize line locked", text("LockedTitle"));
		Assert.True(shown("LockedPrizelineIcon"));
		Assert.False(shown("LockedLevelIcon"));
		tap("LockedOkButton");

		tap("GardenBackground(Clone)");
		// Coins read 30 afterwards, with none added in this test.
		Assert.True(PopUpContainer.get_instance().PrizelineTradeInLocked.gameObject.activeSelf);
		Assert.Equal(30, player.get_current_bonus_currency());
	}

	[Fact]
	public void a_coin_bundle_grants_its_balls()
	{
		Player player = open_shop();
		player.change_current_bonus_currency(70, false, false, true);
		int balls = player.get_current_consumable_count();

		tap("TabBalls");
		tap("Buy50Balls");
		tap("ConfirmBuyButton");

		// The bundle takes the whole balance, so the check expects 0 coins and 50 more balls.
		Assert.Equal(0, player.get_current_bonus_currency());
		Assert.Equal(balls + 50, player.get_current_consumable_count());
	}

	[Fact]
	public void a_power_button_spends_bucks_or_says_that_more_are_needed()
	{
		Player player = open_shop();
		tap("TabPowers");
		tap("PowerButton(Clone)");
		// Without bucks the power tap opens the not-enough popup with a buy-bucks button; with 5
		// it spends them all.
		Assert.Equal("Not enough bucks", text("LockedTitle"));
		Assert.True(shown("LockedBuyBucksButton"));
		tap("LockedOkButton");

		player.change_current_premium_currency(5, true);
		tap("PowerButton(Clone)");
		Assert.Equal(0, player.get_current_premium_currency());
	}

	[Fact]
	public void an_unpaid_offer_is_refused_and_the_shop_says_so()
	{
		Player player = open_shop();
		int balls = player.get_current_consumable_count();

		tap("TabIAP");
		tap("Offer_balls_small");

		Assert.True(shown("PurchaseCancelledPopup"));
		Assert.Equal(balls, player.get_current_consumable_count());
		// A refused offer leaves MadePurchaseEver false and grants no balls.
		Assert.False(IAPManager.Instance.MadePurchaseEver);
		tap("PurchaseCancelledOkButton");
		Assert.False(shown("PurchaseCancelledPopup"));
	}

	[Fact]
	public void a_paid_offer_grants_its_bucks_and_removes_ads_for_good()
	{
		Player player = open_shop();
		int balls = player.get_current_consumable_count();
		tap("TabIAP");
		// Ads can show before the purchase, so the false check after it comes from the purchase.
		Assert.True(AdSystemForPaplinko.can_show_interstitial(AdSystemForPaplinko.InterstitialPlacements.GameQuit));
		IAPManager.pay_next_purchase();
		tap("Offer_bucks_small");

		Assert.Equal(10, player.get_current_premium_currency());
		Assert.True(IAPManager.Instance.MadePurchaseEver);
		Assert.True(GameUIManager.get_instance().are_ads_permanently_removed());
		Assert.False(AdSystemForPaplinko.can_show_interstitial(AdSystemForPaplinko.InterstitialPlacements.GameQuit));
		Assert.False(shown("RemovesAdsText"));
		// Each paid offer here has its own pay_next_purchase call just before its tap.
		IAPManager.pay_next_purchase();
		tap("Offer_balls_large");
		Assert.Equal(balls + 500, player.get_current_consumable_count());

		Program.run_command("quit", TextWriter.Null);
		Program.start();
		player = Player.get_instance();
		balls = player.get_current_consumable_count();
		// After the restart a drop still costs one ball and no respawn popup shows; the bucks and
		// the ad removal are kept.
		tap("TapToDrop 1 10");
		Assert.Equal(balls - 1, player.get_current_consumable_count());
		Assert.False(shown("RespawnPopup"));
		Assert.Equal(10, player.get_current_premium_currency());
		Assert.True(GameUIManager.get_instance().are_ads_permanently_removed());
	}
}
