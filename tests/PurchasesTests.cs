using UnityEngine.Purchasing;
using Xunit;

public class PurchasesTests : SceneTest {

	[Fact]
	public void StartInitialisesTheStoreAndFillsEveryPriceFromTheCatalogue () {
		UnityPurchasing.catalogue["silodiamondthree"] = new ProductMetadata (9.99m, "EUR");
		UnityPurchasing.catalogue["siloweapontwo"] = new ProductMetadata (1.99m, "EUR");
		Start ();
		Assert.Contains ("OnInitialized: PASS", log.ToString ());
		Assert.Equal (9.99f, ShopManager.iapPriceDiamondPack3);
		Assert.Equal (1.99f, ShopManager.iapPriceWeapon2);
		Assert.Equal (0f, ShopManager.iapPriceCoinPack1);
		Assert.Equal ("EUR", ShopManager.currencyOfPlayer);
	}
}
