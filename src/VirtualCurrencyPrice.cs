/*
 * Builds prices tagged with a currency code string for XP, soft or hard currency.
 */
using UnityEngine;

public class VirtualCurrencyPrice {
  public string currency;
  public int amount;

  public static VirtualCurrencyPrice GetXP(int price) {
    return new VirtualCurrencyPrice() {
      currency = "XP",
      amount = price
    };
  }

  public static VirtualCurrencyPrice GetSoftCurrency(int price) {
    return new VirtualCurrencyPrice() {
      currency = "SC",
      amount = price
    };
  }

  public static VirtualCurrencyPrice GetHardCurrency(int price) {
    return new VirtualCurrencyPrice() {
      currency = "HC",
      amount = price
    };
  }
}
