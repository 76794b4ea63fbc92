/*
 * Exposes collectable items from the cached inventory and wraps each one so it can be previewed or
 * opened. Rewards and FtueRewards filter by item class "Reward" and "FtueGift" respectively,
 * building new wrappers on every read. Collect unlocks the container on the server. On success it
 * drops the item from the cached inventory and passes on the granted rewards; on error it passes
 * null and leaves the inventory as it was.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class RewardManager : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public static CollectableReward[] Rewards
    {
        get
        {
            List<CollectableReward> rewards = new List<CollectableReward>();

            foreach (ItemInstance item in PlayFabDataStore.inventory)
            {
                if (item.ItemClass == "Reward")
                {
                    rewards.Add(new CollectableReward(item));
                }
            }

            return rewards.ToArray();
        }
    }

    public static CollectableReward[] FtueRewards
    {
        get
        {
            List<CollectableReward> rewards = new List<CollectableReward>();

            foreach (ItemInstance item in PlayFabDataStore.inventory)
            {
                if (item.ItemClass == "FtueGift")
                {
                    rewards.Add(new CollectableReward(item));
                }
            }

            return rewards.ToArray();
        }
    }
}

public class CollectableReward
{
    ItemInstance item;

    public CollectableReward(ItemInstance item)
    {
        this.item = item;
    }

    /// <summary>
    /// Preview only: parses the catalog entry and leaves the inventory unchanged.
    /// </summary>
    public void GetRewards(System.Action<Rewards> handler)
    {
        PlayFabManager.GetCatalogItem(item.CatalogVersion, item.ItemId, (CatalogItem catalogItem) =>
        {
            handler.Invoke(Rewards.Parse(catalogItem));
        });
    }

    public void Collect(System.Action<Rewards> handler)
    {
        UnlockContainerItemRequest request = new UnlockContainerItemRequest();
        request.CatalogVersion = item.CatalogVersion;
        request.ContainerItemId = item.ItemId;

        Debug.Log(JsonConvert.SerializeObject(request));

        PlayFabManager.UnlockContainerItem(request, (UnlockContainerItemResult result, PlayFabError error) =>
        {
            Rewards rewards = null;

            if (error != null)
            {
                Debug.LogError(error.ErrorMessage);
            }
            else
            {
                // The analytics event is logged only for Buyins-catalog rewards whose result
                // granted SC.
                if(item.ItemClass == "Reward" && item.CatalogVersion == "Buyins")
                {
                    if(result.VirtualCurrency != null && result.VirtualCurrency.ContainsKey("SC"))
                    {
                        PlayFabManager.LogEvent("GameRewardCollected", new Dictionary<string, object> { {"SC", result.VirtualCurrency["SC"] }});
                    }
                }

                // Removes the wrapped instance from a copy of the cached inventory, then assigns
                // the copy back as a new array.
                List<ItemInstance> inventoryItems = new List<ItemInstance>(PlayFabDataStore.inventory);
                inventoryItems.Remove(item);
                PlayFabDataStore.inventory = inventoryItems.ToArray();
                rewards = result.GetRewards();
            }

            handler.Invoke(rewards);
        });
    }
}
