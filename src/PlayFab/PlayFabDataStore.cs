/*
 * Caches game and account data as JSON strings in Unity PlayerPrefs under "pfm:" keys and exposes
 * each as a static property. Each property loads its value the first time it is read and falls
 * back to an empty collection or a new object when the key is missing or unreadable. After that it
 * keeps returning the same cached instance. Callers change those instances in place, pass them to
 * MarkDirty, and later call Save, which writes back the flagged ones. The inventory and PlayerTags
 * setters instead write immediately, and catalogs lives only in memory.
 */
using System;
using System.Collections.Generic;
using System.Text;

using PlayFab;
using PlayFab.ClientModels;

using UnityEngine;

using Newtonsoft.Json;

namespace PlayFab
{
    public static class PlayFabDataStore
    {
        /// <summary>
        /// No Get loads this and Save never writes it, so it starts empty each run.
        /// </summary>
        public static Dictionary<string, GetCatalogItemsResult> catalogs = new Dictionary<string, GetCatalogItemsResult>();

        /// <summary>
        /// Records which cached instances have been marked since they were last written. MarkDirty
        /// sets entries, and Save reads them and resets each one it writes.
        /// </summary>
        static DirtyObjects dirtyObjects = new DirtyObjects();

        public static Dictionary<string, object> settings
        {
            get
            {
                // Loaded once per run. After that the cached dictionary is returned even if the
                // "pfm:settings" key is changed by other code, so changes must go through this
                // instance to be kept.
                if (s_settings == null)
                {
                    s_settings = Get<Dictionary<string, object>>("pfm:settings");
                    if (s_settings == null)
                        s_settings = new Dictionary<string, object>();
                }
                return s_settings;
            }
        }
        static Dictionary<string, object> s_settings;

        public static Dictionary<string, object> settingsQueue
        {
            get
            {
                // Every collection property below uses the same lazy load and empty fallback, each
                // under its own "pfm:" key.
                if (s_settingsQueue == null)
                {
                    s_settingsQueue = Get<Dictionary<string, object>>("pfm:settingsQueue");
                    if (s_settingsQueue == null)
                        s_settingsQueue = new Dictionary<string, object>();
                }
                return s_settingsQueue;
            }
        }
        static Dictionary<string, object> s_settingsQueue;

        public static Dictionary<string, bool> userFlagQueue
        {
            get
            {
                if (s_userFlagQueue == null)
                {
                    s_userFlagQueue = Get<Dictionary<string, bool>>("pfm:userFlagQueue");
                    if (s_userFlagQueue == null)
                        s_userFlagQueue = new Dictionary<string, bool>();
                }
                return s_userFlagQueue;
            }
        }
        static Dictionary<string, bool> s_userFlagQueue;

        public static Dictionary<string, bool> userFlags
        {
            get
            {
                if (s_userFlags == null)
                {
                    s_userFlags = Get<Dictionary<string, bool>>("pfm:userFlags");
                    if (s_userFlags == null)
                        s_userFlags = new Dictionary<string, bool>();
                }
                return s_userFlags;
            }
        }
        static Dictionary<string, bool> s_userFlags;

        public static List<Session> sessionQueue
        {
            get
            {
                if (s_sessionQueue == null)
                {
                    s_sessionQueue = Get<List<Session>>("pfm:sessionQueue");
                    if (s_sessionQueue == null)
                        s_sessionQueue = new List<Session>();
                }
                return s_sessionQueue;
            }
        }
        static List<Session> s_sessionQueue;

        public static SessionInfo sessionInfo
        {
            get
            {
                if (s_sessionInfo == null)
                {
                    s_sessionInfo = Get<SessionInfo>("pfm:sessionInfo");
                    if (s_sessionInfo == null)
                        s_sessionInfo = new SessionInfo();
                }
                return s_sessionInfo;
            }
        }
        static SessionInfo s_sessionInfo;

        public static Dictionary<string, int> statisticsQueue
        {
            get
            {
                if (s_statisticsQueue == null)
                {
                    s_statisticsQueue = Get<Dictionary<string, int>>("pfm:statisticsQueue");
                    if (s_statisticsQueue == null)
                        s_statisticsQueue = new Dictionary<string, int>();
                }
                return s_statisticsQueue;
            }
        }
        static Dictionary<string, int> s_statisticsQueue;

        public static Dictionary<string, int> highScoreQueue
        {
            get
            {
                if ( s_highScoreQueue == null )
                {
                    s_highScoreQueue = Get<Dictionary<string, int>>("pfm:highScoreQueue");
                    if ( s_highScoreQueue == null )
                        s_highScoreQueue = new Dictionary<string, int>();
                }
                return s_highScoreQueue;
            }
        }
        static Dictionary<string, int> s_highScoreQueue;


        public static Dictionary<string, int> statistics
        {
            get
            {
                if (s_statistics == null)
                {
                    s_statistics = Get<Dictionary<string, int>>("pfm:statistics");
                    if (s_statistics == null)
                        s_statistics = new Dictionary<string, int>();
                }
                return s_statistics;
            }
        }
        static Dictionary<string, int> s_statistics;

        public static Dictionary<string, int> currencies
        {
            get
            {
                if (s_currencies == null)
                {
                    s_currencies = Get<Dictionary<string, int>>("pfm:currencies");
                    if (s_currencies == null)
                        s_currencies = new Dictionary<string, int>();
                }
                return s_currencies;
            }
        }
        static Dictionary<string, int> s_currencies;

		public static List<string> PendingPurchasedItems
		{
			get
			{
				if( s_PendingPurchasedItems == null )
				{
					// The key "pfm:pendingPurchases" does not follow the property name, and
					// neither does "pfm:purchases" for PurchasedItems.
					s_PendingPurchasedItems = Get<List<string>>("pfm:pendingPurchases");
                    if (s_PendingPurchasedItems == null)
                        s_PendingPurchasedItems = new List<string>();
				}
				return s_PendingPurchasedItems;
			}
		}
		static List<string> s_PendingPurchasedItems;

		public static List<string> PurchasedItems
		{
			get
			{
				if( s_PurchasedItems == null )
				{
					s_PurchasedItems = Get<List<string>>("pfm:purchases");
					if( s_PurchasedItems == null )
						s_PurchasedItems = new List<string>();;
				}
				return s_PurchasedItems;
			}
		}
		static List<string> s_PurchasedItems;

		public static List<StoreReceipt> receiptQueue
		{
			get
			{
				if( s_receiptQueue == null )
				{
					s_receiptQueue = Get<List<StoreReceipt>>("pfm:receiptQueue");
					if( s_receiptQueue == null )
						s_receiptQueue = new List<StoreReceipt>();
				}
				return s_receiptQueue;
			}
		}
		static List<StoreReceipt> s_receiptQueue;

        public static ItemInstance InventoryItemForId(string itemId)
        {
            // Linear search that returns the first instance whose ItemId matches, or null when
            // none does. Reading inventory here may trigger its first load.
            for (int i = 0; i < inventory.Length; i++)
            {
                if (itemId == inventory[i].ItemId)
                    return inventory[i];
            }
            return null;
        }

        public static void AddInventoryItems(List<ItemInstance> items)
        {
            // Builds a new array of the old items followed by the new ones, with no check for
            // repeated ItemIds; 3 old and 2 new items give 5 in that order. The final assignment
            // goes through the inventory setter, which writes the array to PlayerPrefs at once.
            List<ItemInstance> result = new List<ItemInstance> ();
            // copy old
            for (int oldIndex = 0; oldIndex < inventory.Length; oldIndex++)
            {
                result.Add ( inventory[oldIndex] );
            }

            // add new ones
            for (int newIndex = 0; newIndex < items.Count; newIndex++)
            {
                result.Add(items[newIndex]);
            }
            // save
            inventory = result.ToArray();
        }

		public static ItemInstance[] inventory
        {
            get
            {
                if (s_inventory == null)
                {
                    s_inventory = Get<ItemInstance[]>("pfm:inventory");
                    if (s_inventory == null)
                        s_inventory = new ItemInstance[0];
                }
                return s_inventory;
            }
            set
            {
                // Replaces the cache and writes the JSON immediately, so no MarkDirty or Save is
                // needed after assigning a new array. Assigning null deletes the key, so the next
                // read finds nothing and yields an empty array.
                s_inventory = value;
                Set("pfm:inventory", value);
            }
        }
        static ItemInstance[] s_inventory;


        public static List<ItemInstance> offers
        {
            get
            {
                if (s_offers == null)
                {
                    s_offers = Get<List<ItemInstance>>("pfm:offers");
                    if (s_offers == null)
                        s_offers = new List<ItemInstance>();
                }
                return s_offers;
            }
        }
        static List<ItemInstance> s_offers;

        public static List<CatalogItem> offersCatalog
        {
            get
            {
                if (s_offersCatalog == null)
                {
                    s_offersCatalog = Get<List<CatalogItem>>("pfm:offersCatalog");
                    if (s_offersCatalog == null)
                        s_offersCatalog = new List<CatalogItem>();
                }
                return s_offersCatalog;
            }
        }
        static List<CatalogItem> s_offersCatalog;

        public static void MarkDirty(object o)
        {
            // Flags o for the next Save. Only the instances that Save checks, which are the ones
            // these properties return, are ever written by it.
            dirtyObjects.Mark(o);
        }

        public static bool Save ()
        {

            // When dirtyObjects reports a Count of 0, nothing is written and false is returned.
            // Otherwise each flagged property is written in turn and true is returned.
            if( dirtyObjects.Count == 0 )
            {
                return false;
            }

            // Each check reads the property, which first loads the value if it has not been read
            // yet, and then looks up that cached instance's flag.
            if (dirtyObjects[settings])
            {
                Set("pfm:settings", settings);
                dirtyObjects[settings] = false;
            }

            if (dirtyObjects[settingsQueue])
            {
                Set("pfm:settingsQueue", settingsQueue);
                dirtyObjects[settingsQueue] = false;
            }

            if (dirtyObjects[userFlags])
            {
                Set("pfm:userFlags", userFlags);
                dirtyObjects[userFlags] = false;
            }

            if (dirtyObjects[userFlagQueue])
            {
                Set("pfm:userFlagQueue", userFlagQueue);
                dirtyObjects[userFlagQueue] = false;
            }

            if (dirtyObjects[sessionInfo])
            {
                Set("pfm:sessionInfo", sessionInfo);
                dirtyObjects.Clear(sessionInfo);
            }

            if (dirtyObjects[sessionQueue])
            {
                Set("pfm:sessionQueue", sessionQueue);
                dirtyObjects.Clear(sessionQueue);
            }

            if (dirtyObjects[statisticsQueue])
            {
                Set("pfm:statisticsQueue", statisticsQueue);
                dirtyObjects.Clear(statisticsQueue);
            }

            if (dirtyObjects[highScoreQueue])
            {
                Set("pfm:highScoreQueue", highScoreQueue);
                dirtyObjects.Clear(highScoreQueue);
            }

            if (dirtyObjects[statistics])
            {
                Set("pfm:statistics", statistics);
                dirtyObjects.Clear(statistics);
            }

			if (dirtyObjects[currencies])
            {
                Set("pfm:currencies", currencies);
                dirtyObjects.Clear(currencies);
            }

			if (dirtyObjects[PendingPurchasedItems])
			{
				Set("pfm:pendingPurchases", PendingPurchasedItems);
				dirtyObjects.Clear(PendingPurchasedItems);
			}
			
			if (dirtyObjects[PurchasedItems])
			{
				Set("pfm:purchases", PurchasedItems);
				dirtyObjects.Clear(PurchasedItems);
			}

			if (dirtyObjects[receiptQueue])
			{
				Set("pfm:receiptQueue", receiptQueue);
				dirtyObjects.Clear(receiptQueue);
			}

            if (dirtyObjects[offers])
            {
                Set("pfm:offers", offers);
                dirtyObjects[offers] = false;
            }

            if (dirtyObjects[offersCatalog])
            {
                Set("pfm:offersCatalog", offersCatalog);
                dirtyObjects[offersCatalog] = false;
            }

            // Assigning a new inventory already writes it through the setter; this block covers an
            // array whose elements were changed in place and then marked dirty.
            if (dirtyObjects[inventory])
            {
                Set("pfm:inventory", inventory);
                dirtyObjects[inventory] = false;
            }

			return true;
		}

		/// <summary>
		/// Returns default(T), which is null for the reference types used here, when the key is
		/// missing or the stored text fails to parse. A null id is thrown and caught inside the
		/// same try, so it is logged rather than propagated. Callers then substitute an empty
		/// value.
		/// </summary>
		static T Get<T> (string id)
		{
			try {
				if (id == null)
					throw new System.ArgumentException("id");
				if (!PlayerPrefs.HasKey(id)) {
					return default(T);
				}
				var textValue = PlayerPrefs.GetString(id);
				return JsonConvert.DeserializeObject<T>(textValue);
			} catch (System.Exception e) {
				Debug.LogException(e);
				return default(T);
			}
		}

		static void Set<T> (string id, T value)
		{
			if (id == null)
				throw new System.ArgumentException("id");
			
			// A null value removes the key instead of storing the JSON text "null", so a later Get
			// sees the key as missing.
			if (value == null) {
				PlayerPrefs.DeleteKey(id);
				return;
			} else {
				// Newtonsoft.Json serializes with default settings and Get deserializes with the
				// same library, so stored types must round-trip through it.
				string textValue = JsonConvert.SerializeObject(value);
				PlayerPrefs.SetString(id, textValue);
				return;
			}
		}

        public static string[] PlayerTags
        {
            get
            {
                if (s_playerTags == null)
                {
                    // Uses the same lazy load with an empty-array fallback, and like inventory its
                    // setter writes to PlayerPrefs immediately.
                    s_playerTags = Get<string[]>("pfm:tags");
                    if (s_playerTags == null)
                        s_playerTags = new string[0];
                }
                return s_playerTags;
            }
            set
            {
                s_playerTags = value;
                Set("pfm:tags", value);
            }
        }
        static string[] s_playerTags;

    }
}
