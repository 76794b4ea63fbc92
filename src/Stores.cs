/*
 * Defines the product and purchase-result types shared by the store managers. StoreProduct has one
 * constructor per source (a PlayFab catalog item, a Facebook purchase entry, or a Unity IAP
 * Product paired with its catalog item), each setting storeId and filling title, price, price
 * text, description and currency. StorePurchaseResult is built through static factories that set
 * the flags for error, cancel, success and asynchronous success.
 */
using PlayFab.ClientModels;
using UnityEngine;
using StorePurchaseCompleteHandler = System.Action<StorePurchaseResult>;
using StoreProductDataUpdatedHandler = System.Action;
using UnityEngine.Purchasing;
using System;
using PlayFab;
using UnityEngine.SceneManagement;

public class StoreProduct
{
    public CatalogItem catalogItem;

    public string storeId { get; private set; }

    //! Product identifier for this store product.
    public string productId { get; private set; }

    public string title { get; private set; }

    public float price { get; private set; }
    //! Localized display string of the price/cost of this product.
    /*!
        The value is formatted for the store matching the storeId property.
    */
    public string priceString { get; private set; }

    //! Localized display string of the description of this product.
    public string description { get; private set; }

    //! ISO currency code of the price of this product.
    public string currencyCode { get; private set; }

    public bool isSpecialOffer { get { return storeId.Contains("specialoffer"); } }

    public Product product;

    public StoreProduct(CatalogItem item)
    {
        storeId = "test";
        productId = item.ItemId;
        title = item.DisplayName;
        // Price is the RM entry of the catalog prices divided by 100, e.g. 499 becomes 4.99 and
        // priceString "4.99"; the currency code is fixed to USD. A catalog item without an RM
        // entry makes the dictionary lookup throw.
        price = item.VirtualCurrencyPrices["RM"] / 100f;
        priceString = price.ToString("f2");
        currencyCode = "USD";
        description = item.Description;
        
        this.catalogItem = item;
    }

    public StoreProduct(FacebookPurchase purchase)
    {
        storeId = "face";
        productId = purchase.id;
        title = purchase.title;
        description = purchase.description;
        // Only the first price entry is used; a purchase with no prices throws here.
        price = (float)purchase.data.prices[0].amount;
        priceString = purchase.data.prices[0].amount.ToString("f2");
        currencyCode = purchase.data.prices[0].currency;
        this.catalogItem = purchase.catalogItem;
    }

    public StoreProduct(CatalogItem item, Product prod)
    {
        // storeId is chosen by platform flag: goog when IsGooglePlay, otherwise amzn. This is the
        // only constructor that sets product, so it stays null for the other two sources.
        if (SystemInfoManager.IsGooglePlay)
        {
            storeId = "goog";
        }
        else
        {
            storeId = "amzn";
        }
        productId = prod.definition.id;
        title = prod.metadata.localizedTitle;
        price = (float)prod.metadata.localizedPrice;
        priceString = prod.metadata.localizedPriceString;
        description = prod.metadata.localizedDescription;
        currencyCode = prod.metadata.isoCurrencyCode;
        
        this.catalogItem = item;
        this.product = prod;
    }

    public override string ToString()
    {
        return string.Format("[StoreProduct[: productId: {0}, title: {1}, price: {2}, description: {3}, priceCurrencyCode: {4}]", 
            productId, title, price, description, currencyCode);
    }
}

//! The result of a consumable product purchase.
public class StorePurchaseResult
{
    public StoreProduct storeProduct;
    public string ErrorMessage;
    public bool isAsynchronous;
    public bool isSuccess;
    public bool isCancelled;

    /// <summary>
    /// Error status depends only on ErrorMessage, so GetErrorResult with a null message yields a
    /// result that is neither error, success nor cancel.
    /// </summary>
    public bool isError { 
        get {
            return ErrorMessage != null;
        }
    }

    public static StorePurchaseResult GetErrorResult(string message, StoreProduct sp)
    {
        return new StorePurchaseResult{ ErrorMessage = message, storeProduct = sp }; 
    }

    public static StorePurchaseResult GetUserCancelledResult(StoreProduct sp)
    {
        return new StorePurchaseResult{ storeProduct = sp, isCancelled = true}; 
    }

    public static StorePurchaseResult GetSuccessResult(StoreProduct sp)
    {
        return new StorePurchaseResult{ isSuccess = true, storeProduct = sp}; 
    }

    public static StorePurchaseResult GetAsyncSuccessResult(StoreProduct sp)
    {
        return new StorePurchaseResult{ isSuccess = true, storeProduct = sp, isAsynchronous = true}; 
    }
}
