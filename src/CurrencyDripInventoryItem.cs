/*
 * Wraps an inventory item instance for the currency drip and reads its custom data once, at
 * construction, to tell when the drip is available and whether video collection is allowed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

public class CurrencyDripInventoryItem
{
    public ItemInstance itemInstance;
    public uint SoftCurrencyAmount;
    CustomData customData;
    
    public CurrencyDripInventoryItem(ItemInstance itemInstance)
    {
        Debug.LogFormat("CurrencyDripInventoryItem: New Item Instance: {0}", JsonConvert.SerializeObject(itemInstance));
        this.itemInstance = itemInstance;
        this.customData = CustomData.Parse(itemInstance.CustomData);
    }

    public TimeSpan TimeToAvailable
    {
        get
        {
            // Compared with local time; a past date is clamped to zero, so an item available at
            // 12:00 reports 30 seconds at 11:59:30 and zero from 12:00 on.
            var diff = customData.availableDate - DateTime.Now;
            if (diff.TotalMilliseconds < 0)
                diff = new TimeSpan(0);
            return diff;
        }
    }

    public bool CVAEnabled
    {
        get { return !customData.cvaDisabled; }
    }

    class CustomData
    {
        public bool cvaDisabled;
        public DateTime availableDate;

        public static CustomData Parse(Dictionary<string, string> dict)
        {
            var customData = new CustomData();
            // Without custom data the item is never available and video collection is off; with
            // it, availableDate is required and cvaDisabled is optional, defaulting to false.
            if (dict != null)
            {
                var dateJson = dict["availableDate"];
                customData.availableDate = DateTime.Parse(dateJson);
                Debug.LogFormat("CurrencyDripInventoryItem: {0} => {1}", dateJson, customData.availableDate);
                if (dict.ContainsKey("cvaDisabled"))
                {
                    customData.cvaDisabled = Convert.ToBoolean(dict["cvaDisabled"]);
                }
            }
            else
            {
                customData.availableDate = DateTime.MaxValue;
                customData.cvaDisabled = true;
            }
            return customData;
        }
    }
}
