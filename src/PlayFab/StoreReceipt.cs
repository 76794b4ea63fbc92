/*
 * Wraps a Unity IAP Product purchase as a receipt that Json.NET can serialize for reporting to
 * PlayFab. The public constructor parses product.receipt into the nested store, transaction and
 * payload record, then copies the product id, price and currency. It then reads platform-specific
 * parts of the payload: the Amazon fields go into amazonPayload, and on Google Play the signature
 * is stored. The Receipt property parses the payload again each time it is read and picks the JSON
 * to send based on the running platform.
 */
using UnityEngine.Purchasing;
using Newtonsoft.Json;
using UnityEngine;
using System.Diagnostics;
using System.Collections.Generic;

namespace PlayFab {
[JsonObject(MemberSerialization.OptIn), DebuggerDisplay("productId = {productId}, purchasePrice = {purchasePrice}{currencyCode} TransactionId = {TransactionId}")]
public class StoreReceipt {
	[JsonProperty]
	public string productId;

	//Price in currency
	[JsonProperty]
	public decimal purchasePrice;

	//PlayFab value for the field
	[JsonProperty]
	public int playFabPurchasePrice;

	[JsonProperty]
	public string currencyCode;

	[JsonProperty]
	public string signature;


	[JsonObject(MemberSerialization.OptIn)]
	class UnityPurchaseReceipt {
		[JsonProperty]
		public string Store;
		[JsonProperty]
		public string TransactionId;
		[JsonProperty]
		public string Payload;
	}
	[JsonProperty]
	UnityPurchaseReceipt purchaseReceipt;

	[JsonObject(MemberSerialization.OptIn)]
	class AmazonPayload {
		[JsonProperty]
		public bool isSandbox;

		[JsonProperty]
		public string userId;

		[JsonProperty]
		public string receiptId;
	}

	/// <summary>
	/// Not marked JsonProperty, so Json.NET skips it; only the public constructor fills it, and
	/// only when running on Amazon.
	/// </summary>
	AmazonPayload amazonPayload;

	#region public interface properties

	//Gets the json data of the receipt.
	public string Receipt {
		get {
			string receiptToShip;
			// The Google Play payload is itself JSON, and its "json" entry is sent; iOS sends the
			// raw payload, and other platforms get null.
			if (SystemInfoManager.IsRunTimeGooglePlay) {
				receiptToShip = PayloadHash ["json"];
			}
			else if (SystemInfoManager.IsRuntimePlatform (RuntimePlatform.IPhonePlayer)) {
				receiptToShip = purchaseReceipt.Payload;
			}
			else
				receiptToShip = null;
			return receiptToShip;
		}
	}
	//Gets the signiture field.
	public string Signature {
		get {
			return signature;
		}
	}
	//Gets the TransactionID from UnityPurchasing
	public string TransactionId {
		get {
			return purchaseReceipt.TransactionId;
		}
	}

	//Gets the Amazon receiptId from UnityPurchasing
	public string ReceiptId {
		get {
			return amazonPayload.receiptId;
		}
	}

	//Gets the Amazon playerId
	public string UserId {
		get {
			return amazonPayload.userId;
		}
	}

	#endregion

	#region private helper properties

	//Dictionary representation of the payload
	System.Collections.Generic.Dictionary<string, string> PayloadHash {
		get {
			return JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>> (purchaseReceipt.Payload);
		}
	}
	#endregion

	#region Constructors

	//For Json.Net
	[JsonConstructor]
	protected StoreReceipt () { }

	//Initializes this StoreReceipt based on a [UnityEngine.Purchasing.Product]
	public StoreReceipt (UnityEngine.Purchasing.Product product) {
		purchaseReceipt = JsonConvert.DeserializeObject<UnityPurchaseReceipt> (product.receipt);
		productId = product.definition.storeSpecificId;
		purchasePrice = product.metadata.localizedPrice;
		// Price in whole cents, truncated: a localized price of 4.99 gives 499, and 1.005 gives
		// 100.
		playFabPurchasePrice = (int)(product.metadata.localizedPrice * 100);
		currencyCode = product.metadata.isoCurrencyCode;

		if (SystemInfoManager.IsRuntimeAmazon)
			amazonPayload = JsonConvert.DeserializeObject<AmazonPayload> (purchaseReceipt.Payload);
		else if (SystemInfoManager.IsRunTimeGooglePlay) {
			// The Google Play payload is parsed as a map from strings to strings so its
			// "signature" entry can be read.
			Dictionary<string, string> payloadHash = JsonConvert.DeserializeObject<Dictionary<string, string>> (purchaseReceipt.Payload);
			signature = payloadHash ["signature"];
		}
	}
	#endregion
}
}
