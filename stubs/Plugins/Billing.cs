// Stand-in for the app store billing plug-in: no store here, so every purchase comes back unpaid.
using System;

namespace Message
{
	public class PurchaseListener
	{
		public static PurchaseListener Instance { get; } = new PurchaseListener();

		public bool IsInitFinished { get; private set; } = true;
		public bool IsInitSucceeded { get; private set; } = true;
		public bool IsReadyToPurchase { get; internal set; }
	}

	public class PurchaseManager
	{
		public static PurchaseManager Instance { get; } = new PurchaseManager();

		// result: 0 paid, 1 failed, 2 cancelled (as BuyGemManager's callers read it)
		public Action<int> onPurchaseFinish;

		static bool next_purchase_paid;

		/// <summary>Test-only: the next Purchase reports paid (0). Nothing in the game or the start calls this.</summary>
		public static void TestSetNextPurchasePaid(bool paid)
		{
			next_purchase_paid = paid;
		}

		public void requestProductData(string[] productIds)
		{
			PurchaseListener.Instance.IsReadyToPurchase = true;
		}

		/// <summary>Where the store hands a paid purchase's receipt (product id, signed data, signature): the game's receiver, wired by the host.</summary>
		public static Action<string, string, string> onPaid;

		public void Purchase(string productId)
		{
			int result = next_purchase_paid ? 0 : 1;
			next_purchase_paid = false;
			if (result == 0 && onPaid != null) onPaid(productId, "{\"productId\":\"" + productId + "\",\"orderId\":\"" + Guid.NewGuid() + "\"}", "");
			if (onPurchaseFinish != null) onPurchaseFinish(result);
		}

		// the store's own "connecting" indicator: nothing to show without a store
		public void ShowConnectingPopup() { }
		public void DismissConnectingPopup() { }
	}
}
