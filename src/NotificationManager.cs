/*
 * Provides a process-wide publish/subscribe hub: callbacks are registered under a string name, and
 * posting that name invokes each callback registered for it with a Notification carrying sender,
 * name and data. All static entry points route to one lazily created instance, whose dictionary
 * maps each name to its list of subscribers. Subscribers are removed by the object that owns the
 * callback, and one-shot subscribers drop out after their first call that returns normally.
 * WaitForNotification builds on this to let a coroutine pause until a named notification is
 * posted.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationManager
{
	internal class NotificationSubscriber
	{
		public string name;
		public bool isOneShot;
		public System.Action<Notification> action;
	}

	bool debugEnabled;
	static NotificationManager __sharedManager = null;
	/// <summary>
	/// Maps each notification name to its subscribers in registration order. RemoveObserver deletes
	/// the entry for a name once removal empties its list.
	/// </summary>
	Dictionary<string, List<NotificationSubscriber>> notifications = new Dictionary<string, List<NotificationSubscriber>>();

	static NotificationManager SharedManager
	{
		get {
			if( __sharedManager == null )
				__sharedManager = new NotificationManager();
			return __sharedManager;
		}
	}

	public static void AddObserver( string name, System.Action<Notification> callback )
	{
		AddObserver(name, false, callback);
	}

	public static void AddObserver( string name, bool isOneShot, System.Action<Notification> callback )
	{
		SharedManager._AddObserver (new NotificationSubscriber () {
			name = name,
			isOneShot = isOneShot,
			action = callback
		});
	}

	private void _AddObserver(NotificationSubscriber subscriber)
	{
		// Null or empty names are logged and dropped, so such a subscriber is never stored.
		if( subscriber.name == null || subscriber.name == string.Empty)
		{
			Debug.Log( "Null name specified for notification in AddObserver." );
			return;
		}
		
		if( debugEnabled )
			Debug.Log( "AddObserver: " + subscriber.action.Target.GetType().Name + ":" +  subscriber.name );
		
		if( notifications.ContainsKey( subscriber.name ) == false )
		{
			notifications[subscriber.name] = new List<NotificationSubscriber>();
		}
		
		// Duplicates are not checked, so registering the same callback twice makes it run twice
		// per post.
		notifications[subscriber.name].Add( subscriber );
	}

	public static void RemoveObserver( object observer )
	{
		RemoveObserver( observer, null );
	}
	
	public static void RemoveObserver( object observer, string name )
	{
		SharedManager._RemoveObserver( observer, name );
	}
	
	public void _RemoveObserver( object observer, string name )
	{
		// Matches are collected first and removed afterward, because removing from the list inside
		// the index loop would shift entries and skip the one after each removal.
		List<NotificationSubscriber> toRemove = new List<NotificationSubscriber> ();

		if (name != null && name != string.Empty) {

			if( debugEnabled )
				Debug.Log( "removing observer: " + observer.GetType().Name + " for " + name );
			
			List<NotificationSubscriber> list = null;
			if( notifications.TryGetValue( name, out list ) )
			{
				for( int i = 0; i < list.Count; ++i )
				{
					NotificationSubscriber subscriber = list[i];
					// Matching uses the delegate's Target, the instance its method is called on,
					// compared by reference. Every callback owned by that instance under this name
					// is removed.
					if( subscriber.action.Target == observer )
					{
						toRemove.Add( subscriber );
					}
				}
				
				for( int i = 0; i < toRemove.Count; ++i )
				{
					list.Remove( toRemove[i] );
				}
				toRemove.Clear();
				
				if( list.Count == 0 )
				{
					// Dropping the emptied entry means later posts of this name take the no-event
					// branch.
					notifications.Remove( name );
				}
			}
		} else {
			
			// Names whose lists become empty are gathered here and removed after the foreach,
			// because a Dictionary cannot be modified while it is being enumerated.
			List<string> keysToRemove = new List<string> ();
			
			foreach (KeyValuePair<string, List<NotificationSubscriber>> entry in notifications) {
				string notificationName = entry.Key;
				List <NotificationSubscriber> list = entry.Value;
				
				for( int i = 0; i < list.Count; ++i )
				{
					NotificationSubscriber subscriber = list[i];
					if( subscriber.action.Target == observer )
					{
						toRemove.Add( subscriber );
					}
				}
				
				
				for (int i = 0; i < toRemove.Count; ++i) {
					NotificationSubscriber subscriber = toRemove[i];
					
					if( debugEnabled )
						Debug.Log( "removing observer: " + observer.GetType().Name + " for " + entry.Key );
					
					list.Remove( subscriber );
				}
				toRemove.Clear();
				
				
				if( list.Count == 0 )
				{
					keysToRemove.Add( notificationName );
				}
			}
			
			for (int i = 0; i < keysToRemove.Count; ++i) {
				notifications.Remove( keysToRemove[i] );
			}
			
			keysToRemove.Clear();
		}
	}
	
	public static void PostNotification(string aName)
	{
		PostNotification(null, aName);
	}
	
	public static void PostNotification(object aSender, string aName)
	{
		PostNotification(aSender, aName, null);
	}
	
	public static void PostNotification(object aSender, string aName, object aData)
	{
		SharedManager.PostNotification(new Notification(aSender, aName, aData));
	}
	
	private void PostNotification(Notification aNotification)
	{
		if( aNotification.name == null || aNotification.name == string.Empty)
		{
			Debug.LogError( "Null name sent to PostNotification." );
			return;
		}
		
		if( notifications.ContainsKey( aNotification.name ) )
		{
			List<NotificationSubscriber> list = notifications[aNotification.name];
			
			// Invoking over a copy lets callbacks add or remove observers, or post again, without
			// disturbing this loop. A subscriber removed during the post still receives it if it
			// was in the copy.
			NotificationSubscriber[] copy = list.ToArray();
			foreach (NotificationSubscriber n in copy) {
				try {
					n.action.Invoke( aNotification );
					// The one-shot removal follows the invoke inside the try, so a one-shot
					// callback that throws stays registered and runs again on the next post.
					if (n.isOneShot)
						list.Remove(n);
				}
				catch (System.Exception e) {
					// The catch is per subscriber, so one failing callback is logged and the
					// remaining callbacks still run.
					Debug.LogError( "Exception when posting notification " + aNotification.name + ": " + e.Message + "\n" + e.StackTrace);
					Debug.LogException(e);
				}
			}
		}
		else if( debugEnabled )
		{
			Debug.LogWarning( "No event found: " + aNotification.name );
		}
	}
	
	public NotificationManager ()
	{
	}
}

public class Notification
{
	public object sender;
	public string name;
	public object data;

	public Notification(object aSender, string aName)
	{
		sender = aSender;
		name = aName;
		data = null;
	}	
	
	public Notification(object aSender, string aName, object aData)
	{
		sender = aSender;
		name = aName;
		data = aData;
	}
}

/// used to wait for a notification
/// from the thing that posted it
public class WaitForNotification : CustomYieldInstruction
{
	bool complete = false;

	public override bool keepWaiting
	{
		get
		{
			return !complete;
		}
	} 

	public WaitForNotification (string name)
	{
		// The one-shot callback sets complete on the first post of name. That makes keepWaiting
		// false, and the waiting coroutine resumes.
		NotificationManager.AddObserver(name, true,(n)=>{
			this.complete = true;
		});
	}
}
