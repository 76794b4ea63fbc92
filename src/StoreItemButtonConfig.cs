/*
 * A ScriptableObject asset that turns store image and flag ids, by their integer value, into
 * sprites and flag prefabs.
 */
using UnityEngine;

namespace Stores
{
	[CreateAssetMenu(fileName="StoreItemButtonConfig", menuName="Configs/Store Item Button Configuration", order=2)]
	public class StoreItemButtonConfig : ScriptableObject
	{
		// Indexed by StoreImageID and StoreFlagID; an id without an entry gets the Default one.
		public Sprite[] images;
		public StoreItemButtonFlag[] flagPrefabs;

		public Sprite GetSprite(StoreImageID id)
		{
			return Get(images, (int)id);
		}

		public StoreItemButtonFlag GetFlagPrefab(StoreFlagID id)
		{
			return Get(flagPrefabs, (int)id);
		}

		/// <summary>
		/// An index past the end, or a slot left empty, falls back to entries[0]: with three
		/// sprites, index 5 gives entries[0].
		/// </summary>
		static T Get<T>(T[] entries, int index) where T : Object
		{
			// A missing or empty array yields null.
			if (entries == null || entries.Length == 0)
			{
				return null;
			}

			return (index < entries.Length && entries[index] != null) ? entries[index] : entries[0];
		}
	}
}
