// Stand-in for the app store billing plug-in: no store here, so every purchase comes back unpaid; only a test's own call
// makes one paid, and the receipts of those are kept, as a store keeps its records, for the server stand-in to check.
using System;
using System.Collections.Generic;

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

		// the signed data of the purchases made paid here
		static readonly HashSet<string> paid_receipts = new HashSet<string>();

		/// <summary>Whether this store made the receipt (signed data) of a paid purchase: the server stand-in asks, wired by the host.</summary>
		public static bool IsPaid(string receipt)
		{
			lock (paid_receipts) return paid_receipts.Contains(receipt);
		}

		public void Purchase(string productId)
		{
			int result = next_purchase_paid ? 0 : 1;
			next_purchase_paid = false;
			string signedData = "{\"productId\":\"" + productId + "\",\"orderId\":\"" + Guid.NewGuid() + "\"}";
			if (result == 0) lock (paid_receipts) paid_receipts.Add(signedData);
			if (result == 0 && onPaid != null) onPaid(productId, signedData, "");
			if (onPurchaseFinish != null) onPurchaseFinish(result);
		}

		// the store's own "connecting" indicator: nothing to show without a store
		public void ShowConnectingPopup() { }
		public void DismissConnectingPopup() { }
	}
}
