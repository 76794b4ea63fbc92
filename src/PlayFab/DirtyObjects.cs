using System.Collections.Generic;
namespace PlayFab {
	internal class DirtyObjects {
		/// <summary>
		/// Only the presence of a key matters, and the stored value is always true. Keys use the
		/// objects' own equality, and a null key throws.
		/// </summary>
		Dictionary<object, bool> dirtyObjects = new Dictionary<object, bool> ();

		public DirtyObjects()
		{
		}

		//Set the object dirty.
		public void Mark(object o)
		{
			dirtyObjects [o] = true;
		}


		//Set the object not dirty. This is used if for instance we change the state of a startup call
		//after we initialized the player from an external location.
		public void Clear(object o)
		{
			// Removing an object that isn't dirty does nothing.
			dirtyObjects.Remove (o);
		}

		public bool this[object o] { 
			get { 
				return dirtyObjects.ContainsKey (o); 
			} 
			set { 
				// Setting false removes the entry, so Count and IsDirty count only objects still
				// marked.
				if (value)
					dirtyObjects [o] = true;
				else
					dirtyObjects.Remove (o);
			}
		}

		//Return if this object is dirty
		public bool Contains(object o)
		{
			return dirtyObjects.ContainsKey(o);
		}

		//Returns true if there ae dirty objects
		public bool IsDirty {
			get {
				return dirtyObjects.Count > 0;
			}
		}

		//returns the number of dirty objects
		public int Count{ get { return dirtyObjects.Count; } }
	}
}
