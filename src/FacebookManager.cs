/*
 * Wraps the Facebook Unity SDK in one persistent MonoBehaviour, and the rest of the game reaches
 * it through static members. Awake registers the instance and starts SDK init. Login, profile
 * loading, permission requests, picture download, app events and purchase lookups then run as
 * coroutines or Graph API callbacks on that instance. Progress lives in one state field that
 * starts at its default Started value and moves through Initializing, Initialized, SigningIn,
 * LoadingUserData and Ready, and each change is broadcast through NotificationManager. Several
 * coroutines poll that state every frame to wait out init or a sign-in already in progress.
 */
using UnityEngine;
using PlayFab.ClientModels;
using System;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Facebook.MiniJSON;

using Newtonsoft.Json;

using Facebook.Unity;

public class FacebookManager : DebuggableMonoBehavior {

	/// <summary>
	/// Awake moves the state to Initializing. Signout and failed or cancelled logins fall back to
	/// Initialized.
	/// </summary>
	public enum ManagerState
	{
		Started,
		Initializing,
		Initialized,
		SigningIn,
		LoadingUserData,
		Ready
	}

	// Internal

	static FacebookManager sharedManager = default(FacebookManager);

	ManagerState currentState;

	/// <summary>
	/// In-memory sprite cache keyed by the Graph picture request path from GetPictureURL, not by
	/// the resolved image URL. Only LoadPicture writes to it, and it lives as long as the manager.
	/// </summary>
	Dictionary<string, Sprite> imageCache = new Dictionary<string, Sprite>();
	
    // Notifications

    public const string UserStateUpdatedNotification = "FacebookUserStateUpdated";
    /// <summary>
    /// Carries the same string as UserStateUpdatedNotification, so observers of either name receive
    /// every state change.
    /// </summary>
    public const string UserLoginCompletedNotification = "FacebookUserStateUpdated";
    public const string UserSwitchedNotification = "UserSwitchedNotification";

    /// <summary>
    /// The fm: names are posted without a sender, unlike the state notification, which passes the
    /// manager.
    /// </summary>
    public const string UserProfileUpdated = "fm:UserProfileUpdated";
    public const string UserProfilePictureUpdated = "fm:UserProfilePictureUpdated";

    /// <summary>
    /// Logs and broadcasts only on a real transition. LoadUserData sets Ready twice, but only the
    /// first call posts a notification.
    /// </summary>
    void SetCurrentState(ManagerState state)
	{
		if (this.currentState != state) {
			Info (this.currentState + " -> " + state);

			this.currentState = state;
			NotificationManager.PostNotification (this, UserStateUpdatedNotification);
		}
	}

	/// <summary>
	/// Keeps the first instance as the shared singleton. A later duplicate only logs an error and
	/// returns, so it neither starts init nor registers the level observer. DontDestroyOnLoad keeps
	/// the instance and its coroutines alive across scene loads.
	/// </summary>
	void Awake ()
    {
		if (FacebookManager.sharedManager != null) {
			Debug.LogError ("Facebook manager is being initialized more than once");
			return;
		}

		FacebookManager.sharedManager = this;
		DontDestroyOnLoad(this);

		SetCurrentState (ManagerState.Initializing);

		// If the SDK was already initialized elsewhere, the completion callback is invoked
		// directly so the state still reaches Initialized.
		if (!FB.IsInitialized) {
			Info ("FB.Init");
			FB.Init (OnFacebookInitComplete);
		} else {
			Debug.LogWarning ("Skipping facebook initialization");
			OnFacebookInitComplete ();
		}

		// Each level change is checked against the configured list. For example, if facebookLevels
		// holds 5 and the player reaches level 5, one achievement event is logged.
		NotificationManager.AddObserver ("ProgressionManager.LevelUpdatedNotification", (Notification n) => {
			if (PlayFabManager.TitleData.defaults.levelEvents.facebookLevels.Contains (ProgressionManager.Level)) {
				FB.LogAppEvent ("fb_mobile_achievement_unlocked");
			}
		});
	}

    private void ActivateApp()
    {
        // Activation is sent only on Android and iOS players. On other platforms init still
        // completes, but no activation event is logged.
        if (SystemInfoManager.IsRuntimePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer))
        {
            FB.ActivateApp();
        }
    }

	/// <summary>
	/// On resume, the app is reactivated. If the SDK never finished initializing, init is retried
	/// with the same completion callback.
	/// </summary>
	void OnApplicationPause (bool paused)
    {
		if(currentState == ManagerState.Initializing) {
			// Early OnApplicationPause can be called in android just before
			// the partner assets connects, early out here
			return;
		}

		if (!paused) {
			if (FB.IsInitialized) {
				ActivateApp ();
			} else {
				FB.Init (OnFacebookInitComplete);
			}
		}
	}

	/// <summary>
	/// Does not sign in by itself. The state stops at Initialized until SignIn or ShowLoginUI is
	/// called.
	/// </summary>
	void OnFacebookInitComplete ()
    {
        Debug.Log("OnFacebookInitComplete");

		ActivateApp ();

		SetCurrentState (ManagerState.Initialized);

		Info ("Not signed in");
		
	}

	private bool IsFacebookRequired() {
		return false;
	}

	/// <summary>
	/// Returns false when no instance exists. It is true only in Ready, so LoadingUserData still
	/// counts as not signed in.
	/// </summary>
	public static bool IsSignedIn {
		get {
			if (FacebookManager.sharedManager == null) {
				return false;
			}
			return FacebookManager.sharedManager.currentState == ManagerState.Ready;
		}
	}

	public static bool IsSigningIn {
		get {
			if (FacebookManager.sharedManager == null) {
				return false;
			}
			return FacebookManager.sharedManager.currentState == ManagerState.SigningIn;
		}
	}

	/// <summary>
	/// Reflects the SDK's cached token and does not depend on currentState, so it can be true while
	/// IsSignedIn is false, for example before LoadUserData finishes.
	/// </summary>
	public static bool HasAccessToken {
		get {
			return Facebook.Unity.AccessToken.CurrentAccessToken != null;
		}
	}

	/// <summary>
	/// Three paths. A loaded user who holds all scopes succeeds at once, a login already in flight
	/// is waited on, and otherwise a new login coroutine starts. IsSignedIn is tested first, so
	/// HasPermissions, which reads loggedInUser, is reached only after a profile has loaded.
	/// </summary>
	void StartLoginToFacebook(List<string> scope, Action<FacebookSigninResult> handler)
	{
		Info ("StartLoginToFacebook");

		if (FacebookManager.IsSignedIn && HasPermissions(scope)) {
			// Already logged in
			Info("Already logged in");
			handler(FacebookSigninResult.ResultWithSuccess());
		} else if (currentState == ManagerState.SigningIn) {
			Info("Waiting for sign-in to complete");
			StartCoroutine (WaitForSigninToComplete (handler));
		} else {
			StartCoroutine (LoginToFacebook (scope, handler));
		}
	}
	
	/// <summary>
	/// Stores userId and returns true only when a different id was stored before, so the very first
	/// call reports no switch.
	/// </summary>
	bool UpdateUserId(string userId)
	{
		bool hasChanged = false;
		
		if (PlayerPrefs.HasKey("fm:lastUserId")) {
			hasChanged = PlayerPrefs.GetString ("fm:lastUserId") != userId;
		}
		
		PlayerPrefs.SetString ("fm:lastUserId", userId);
		
		return hasChanged;
	}

	/// <summary>
	/// Result of LoadUserData. Success is just the absence of an error, and IsTokenInvalid singles
	/// out error code 190.
	/// </summary>
	class LoadUserDataResult {
		public FacebookError error;

        public LoadUserDataResult()
        {
        }

		public bool IsError {
			get { return error != null; }
		}

		public bool IsSuccess {
			get { return error == null; }
		}

        public bool IsTokenInvalid
        {
            get { return error != null && error.code == 190; }
        }

		public string ErrorMessage {
			get { return error == null ? null : error.message; }
		}

		public static LoadUserDataResult ResultWithSuccess() {
			return new LoadUserDataResult ();
		}

		public static LoadUserDataResult ResultWithError(FacebookError error) {
			return new LoadUserDataResult () { error = error };
		}
	}

	/// <summary>
	/// Fetches the profile, marks Ready, then resolves the profile picture from the texture cache
	/// or the Graph API. A call made while another load is running exits at once without invoking
	/// its handler. On a Graph error the handler receives the error result and Ready is not set.
	/// </summary>
	IEnumerator LoadUserData(Action<LoadUserDataResult> handler = null)
	{
		LoadUserDataResult loadUserDataResult = new LoadUserDataResult();

		bool done = false;
		
		Info ("LoadUserData");
		
		if (currentState == ManagerState.LoadingUserData) {
            yield break;
		}

		SetCurrentState (ManagerState.LoadingUserData);
		Info ("Waiting for connection");
		// Polls each frame until SystemInfoManager reports the network as reachable.
		while (!SystemInfoManager.IsReachable) {
			yield return null;
		}
		

		// Get profile info
		Info ("Loading user info");
		done = false;
		
		// The permissions field is requested with the profile so that UserProfile can build the
		// granted list that HasPermissions checks.
		FB.API("/me?fields=id,first_name,name,currency,permissions&redirect=false", HttpMethod.GET, (IGraphResult result) =>
		{
			Debug.Log("APICallback");

			if (!string.IsNullOrEmpty (result.Error)) {
				Error ("FacebookManager: " + result.RawResult);

				FacebookError error = FacebookError.FromResult(result);

				loadUserDataResult = LoadUserDataResult.ResultWithError(error);
			} else {
				UserProfileResult userProfileResult = Newtonsoft.Json.JsonConvert.DeserializeObject<UserProfileResult>(result.RawResult);

                loggedInUser = new UserProfile(userProfileResult);

                // UserSwitchedNotification fires only when an earlier load stored a different id,
                // not on the first login.
                if (UpdateUserId(loggedInUser.id)) {
                    NotificationManager.PostNotification(UserSwitchedNotification);
                }
			}

			done = true;
		});

		// The Graph callback sets done, and this loop yields until then so the later steps see its
		// result.
		while (!done) {
			yield return null;
		}

		if (loadUserDataResult.IsError) {
			if (handler != null) {
				handler(loadUserDataResult);
			}
			yield break;
		}

		// Ready is set before the picture arrives, so observers of UserProfileUpdated may still
		// see ProfileSprite as null.
		SetCurrentState (ManagerState.Ready);

        NotificationManager.PostNotification(UserProfileUpdated);
		
		Info ("Loading user profile picture");

		// For example, user id 42 gives the key fb-picture-42 in the facebook cache group.
		string cacheKey = string.Format ("fb-picture-{0}", loggedInUser.id);

		Texture2D texture = CacheManager.textureNamed (cacheKey, "facebook");

		// On a cache miss, LoadPicture downloads the image and the callback stores its texture
		// under the same key. The handler at the end is called without waiting for that download.
		if (texture == null) {
			LoadPicture (loggedInUser, (FacebookManager.UserProfile user, Sprite image) => 
			{
				Info ("MyPictureCallback");
				loggedInUserProfileImage = image;
				if (image != null) {
					CacheManager.setTextureNamed (image.texture, cacheKey, "facebook");
				}
                NotificationManager.PostNotification(UserProfilePictureUpdated);
			});
		} else {
			Sprite image = Sprite.Create (texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			loggedInUserProfileImage = image;
            NotificationManager.PostNotification(UserProfilePictureUpdated);
		}

        // This second post uses a different name string and passes the manager as sender. It is
        // separate from the fm:UserProfileUpdated post above.
        NotificationManager.PostNotification(this, "UserProfileUpdated");

        SetCurrentState(ManagerState.Ready);

		if (handler != null) {
			handler(loadUserDataResult);
		}
	}
	
	/// <summary>
	/// Waits out initialization, defers to a sign-in already in flight, then calls the SDK login.
	/// The handler receives success as soon as the SDK reports a login; profile loading continues
	/// afterwards in LoadUserData.
	/// </summary>
	IEnumerator LoginToFacebook (List<string> scope, Action<FacebookSigninResult> handler)
	{
		Info ("LoginToFacebook");

		Info ("Waiting for initialization");
		while (this.currentState == ManagerState.Initializing) {
			yield return null;
		}
		
		Info ("Waiting for reachable");
		if (this.currentState == FacebookManager.ManagerState.SigningIn) {
			Info ("Waiting for signin to complete");
			StartCoroutine(WaitForSigninToComplete(handler));
			yield break;
		}

		// Because of the short-circuit ||, HasPermissions is evaluated only when IsSignedIn is
		// true, which keeps it from reading a null loggedInUser.
		if (!IsSignedIn || !HasPermissions(scope))
		{
			// For a fresh login the caller's own list is extended. For example, ShowLoginUI's
			// [email, user_friends] becomes [email, user_friends, public_profile].
			if (!IsSignedIn && !scope.Contains("email")) {
				scope.Add ("email");
			}

			if (!IsSignedIn && !scope.Contains("public_profile")) {
				scope.Add ("public_profile");
			}

			if (!IsSignedIn && !scope.Contains("user_friends")) {
				scope.Add ("user_friends");
			}

			Info ("Logging in: " + JsonConvert.SerializeObject(scope));
			// Login to facebook
			SetCurrentState (ManagerState.SigningIn);
			FB.LogInWithReadPermissions(scope, (ILoginResult result) =>
			{
				Info ("Login result received");

				FacebookError error = null;

				if (result.Error != null) {
					Info ("Login result: " + result.Error);

					error = FacebookError.FromResult(result);

					// Analytics records the error code, Cancelled or Success for every login
					// attempt before the outcome is handled.
					AnalyticsManager.Health_FB_Login_Attempt(error.code.ToString());
				} else if (result.Cancelled) {
					AnalyticsManager.Health_FB_Login_Attempt("Cancelled");
				} else {
					AnalyticsManager.Health_FB_Login_Attempt("Success");
				}

				if (result.Cancelled) {
					Info ("Facebook Login cancelled: " + result.RawResult);
					SetCurrentState(ManagerState.Initialized);
					
					handler(FacebookSigninResult.ResultWithCancelled());
				}
				else if (result.Error == null && FB.IsLoggedIn)
				{
					// If the user is already Ready, as in a permission re-login, the profile is
					// not reloaded; RequestPermissions patches the permission list instead.
					if (this.currentState != ManagerState.Ready) {
						StartCoroutine (LoadUserData()); // should only be called once;
					}

					handler(FacebookSigninResult.ResultWithSuccess());
				}
				else 
				{
					// Failure returns the state to Initialized. A retry happens only when
					// IsFacebookRequired returns true; otherwise the error is passed to the
					// handler.
					SetCurrentState(ManagerState.Initialized);
					if (IsFacebookRequired())
					{
						StartCoroutine(LoginToFacebook(scope, handler));
					}
					else
					{
						Debug.LogError ("Facebook Login Error: " + result.Error);
						handler(FacebookSigninResult.ResultWithError(error));					
					}
				}
			});

		} else {
			// Already signed in

			handler(FacebookSigninResult.ResultWithSuccess());			
		}		
		
    }

	/// <summary>
	/// Polls until the state leaves SigningIn, then calls the handler with null rather than a
	/// result object, so the handler must accept a null result.
	/// </summary>
	IEnumerator WaitForSigninToComplete(Action<FacebookSigninResult> handler) {
		while (this.currentState == ManagerState.SigningIn) {
			yield return null;
		}

		Info ("Signin complete");

		handler(null);
	}
	
	/// <summary>
	/// Requests the current user's picture metadata at 128×128 and passes the resolved image URL to
	/// callback, or null on error. A current access token must exist.
	/// </summary>
	public static void GetMyPictureURL (Action<string> callback, int? width = null, int? height = null, string type = null) {
		string requestURL = FacebookManager.GetPictureURL (Facebook.Unity.AccessToken.CurrentAccessToken.UserId, 128, 128);
		
		FB.API (requestURL, HttpMethod.GET, delegate(IGraphResult result) {
			if (!string.IsNullOrEmpty (result.Error)) {
				FacebookManager.sharedManager.Error (result.Error);
				callback(null);
			} else {
				string pictureURL = FacebookManager.DeserializePictureURLString(result.RawResult);
				callback(pictureURL);
			}
		}, null);
	}
	
	/// <summary>
	/// Builds a Graph picture path. Trace: the current user's id with width 128 and height 128
	/// gives /me/picture?g&amp;width=128&amp;height=128&amp;redirect=false. Because
	/// &amp;redirect=false is always appended, the query string is always attached, and the
	/// response is JSON holding the URL rather than the image itself.
	/// </summary>
	static string GetPictureURL (string facebookID, int? width = null, int? height = null, string type = null) {
		if (facebookID == Facebook.Unity.AccessToken.CurrentAccessToken.UserId) {
			facebookID = "me";
		}
		
		string urlBase = string.Format ("/{0}/picture", facebookID);
		string parameter = width != null ? "&width=" + width.ToString() : string.Empty;
		parameter += height != null ? "&height=" + height.ToString() : string.Empty;
		parameter += type != null ? "&type=" + type : string.Empty;
		
		parameter += "&redirect=false";
		
		if (parameter != string.Empty) {
			urlBase += "?g" + parameter;
		}
		
		return urlBase;
	}
	
	private void dumpUserProfile (UserProfile up) {
		Debug.Log (JsonConvert.SerializeObject(up));
	}
	
	/// <summary>
	/// Serves from imageCache when the same request path was loaded before. Otherwise it takes two
	/// steps: a Graph call for the picture URL, then a WWW download. An error in the Graph step
	/// calls block with a null sprite.
	/// </summary>
	void LoadPicture (UserProfile user, Action<UserProfile, Sprite> block)
	{
		dumpUserProfile (user);
		
		string facebookID = user.id;
		string picURL = FacebookManager.GetPictureURL (facebookID, 128, 128);
		
		if (imageCache.ContainsKey (picURL)) {
			block(user, imageCache[picURL]);
		} else {
			
			FB.API (picURL, HttpMethod.GET, delegate(IGraphResult result) {
				if (!string.IsNullOrEmpty (result.Error)) {
					Error (result.Error);
					block(user, null);
					return;
				}
				
				string url = FacebookManager.DeserializePictureURLString(result.RawResult);
				StartCoroutine(LoadPictureCoroutine(url, sprite => {
					imageCache[picURL] = sprite;
					block(user, sprite);
				}));
				
			}, null);
		}
	}
	
	/// <summary>
	/// Creates a sprite that covers the whole downloaded texture, with its pivot at the center.
	/// </summary>
	private IEnumerator LoadPictureCoroutine (string url, Action<Sprite> block) {
		WWW www = new WWW (url);
		yield return www;
		
		Texture2D tex = www.texture;
		Sprite s = Sprite.Create (tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		block (s);
	}

	private static UserProfile DeserializeJSONProfile (string response) {
		return JsonConvert.DeserializeObject<UserProfile>(response);
	}

	/// <summary>
	/// MiniJSON helper that returns the data array, or an empty list when the key is absent.
	/// </summary>
	private static List<object> DeserializeScores (string response) {
		Dictionary<string, object> dict = Json.Deserialize (response) as Dictionary<string, object>;
		object scoresValue;
		List<object> scores = new List<object>();
		
		if (dict.TryGetValue ("data", out scoresValue)){
			scores = (List<object>)scoresValue;
		}
		
		return scores;
	}

	/// <summary>
	/// Returns friends.data from a profile response, or null when there is no friends key.
	/// </summary>
	private static List<object> DeserializeJSONFriends (string response) {
		Dictionary<string, object> data = Json.Deserialize (response) as Dictionary<string, object>;        
		object friendsValue;
		List<object> friends = null;
		
		if (data.TryGetValue ("friends", out friendsValue)) {
			Dictionary<string, object> friendsList = (Dictionary<string, object>)friendsValue;
			friends = (List<object>)friendsList ["data"];
		}
		
		return friends;
	}
	
	private static string DeserializePictureURLString (string response) {
		return DeserializePictureURLObject (Json.Deserialize (response));
	}
	
	/// <summary>
	/// Expects {"data": {"url": ...}} and returns null if url is missing. A missing data key makes
	/// the cast throw instead.
	/// </summary>
	private static string DeserializePictureURLObject (object pictureObj) {
		Dictionary<string, object> picture	= (Dictionary<string, object>)((Dictionary<string, object>)pictureObj)["data"];
		object urlValue;
		
		if (picture.TryGetValue ("url", out urlValue)) {
			return (string)urlValue;
		}
		
		return null;
	}
	
	UserProfile loggedInUser = null;
	
	/// <summary>
	/// CurrentUser, ProfileSprite and State dereference sharedManager directly, so they need the
	/// instance from Awake. CurrentUser stays null until a profile load succeeds.
	/// </summary>
	public static FacebookManager.UserProfile CurrentUser {
		get {
			return sharedManager.loggedInUser;
		}
	}

	Sprite loggedInUserProfileImage = null;
	
	public static Sprite ProfileSprite {
		get {
			return sharedManager.loggedInUserProfileImage;
		}
	}
	
	public static bool SignIn (Action<FacebookSigninResult> handler) {
		return sharedManager._SignIn (handler);
	}
	
	/// <summary>
	/// Only resumes a session the SDK already holds. It returns false with no side effects when FB
	/// is not logged in. Otherwise the handler runs once LoadUserData finishes, built from that
	/// load's error.
	/// </summary>
	bool _SignIn (Action<FacebookSigninResult> handler) {
		if (FB.IsLoggedIn)
        {
            SetCurrentState(ManagerState.SigningIn);
            Info("Logged in, completing signin");
			StartCoroutine(LoadUserData(result =>
			{
				handler(FacebookSigninResult.ResultWithError(result.error));
			}));

			return true;			
		}

        return false;
	}

	/// <summary>
	/// A fresh list is built on every call, and LoginToFacebook may append public_profile to it.
	/// </summary>
	public static void ShowLoginUI(Action<FacebookSigninResult> handler)
	{
		List<string> scope = new List<string> {
			"email",
			"user_friends"
		};

		sharedManager.StartLoginToFacebook(scope, handler);
    }


	/// <summary>
	/// Acts only when Ready. loggedInUser and the profile sprite are kept, so CurrentUser still
	/// returns the old profile after sign-out.
	/// </summary>
	public static void Signout () {
		if (IsSignedIn)
        {
			FB.LogOut();
			sharedManager.SetCurrentState(ManagerState.Initialized);
		}
	}

    /// <summary>
    /// Any exception, such as when no token is current, yields null instead.
    /// </summary>
    public static string AccessToken
    {
        get {
            try
            {
                return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            }
            catch
            {
                return null;
            }
        }
    }

    public static ManagerState State
    {
        get
        {
            return sharedManager.currentState;
        }
    }

    /// <summary>
    /// Returns true for an empty list and stops at the first missing permission. loggedInUser must
    /// already be loaded.
    /// </summary>
    bool HasPermissions(List<string> perms)
	{
		bool hasPerms = true;

		foreach (string perm in perms) {
			if (!loggedInUser.permissions.Contains (perm)) {
				hasPerms = false;
				break;
			}
		}

		return hasPerms;
	}

	void RequestPermission(string permission, Action<FacebookSigninResult> handler)
	{
		List<string> permissions = new List<string> ();

		permissions.Add (permission);

		RequestPermissions (permissions, handler);
	}

	/// <summary>
	/// After a successful re-login the requested names are appended to the local permission list,
	/// so later checks pass without reloading the profile. The handler is called in every branch.
	/// </summary>
	void RequestPermissions(List<string> permissions, Action<FacebookSigninResult> handler)
	{
		if (!this.HasPermissions (permissions)) {
			StartLoginToFacebook (permissions, result => {
				if (!FacebookManager.IsSignedIn) {
					Debug.LogWarning ("Facebook is disabled");

				} else if (result.IsError) {
					Debug.LogError ("Could not get requested permissions: " + permissions + "\n" + result.ErrorMessage);
				} else {
					foreach (string perm in permissions) {
						if (!loggedInUser.permissions.Contains (perm)) {
							loggedInUser.permissions.Add (perm);
						}
					}
				}

				handler(result);
			});
		} else {
			handler(FacebookSigninResult.ResultWithSuccess());
		}
	}

	/// <summary>
	/// Requests publish_actions first and reports false if that fails. The upload name gets a
	/// random number from 0 to 999999, for example Cribbage12345.jpg, and the JPEG and message are
	/// posted as a form to /me/photos. The handler gets true only when the Graph call returns no
	/// error.
	/// </summary>
	public static void ShareScreenShot(string message, Texture2D screenShot, Action<bool> handler)
	{
		sharedManager.RequestPermission ("publish_actions", (result) => {

			if (result.IsError) {
				handler(false);
				return;
			}

			string screenshotName = string.Format("Cribbage{0}.jpg", UnityEngine.Random.Range(0, 1000000));

			WWWForm wwwForm = new WWWForm();
			wwwForm.AddBinaryData( "image", screenShot.EncodeToJPG(), screenshotName);
			wwwForm.AddField( "message", message );

			FB.API("/me/photos", HttpMethod.POST, (apiResult) => {
				if (apiResult.Error != null) {
					StringBuilder sb = new StringBuilder();
					sb.Append("Photo upload failed: ");
					sb.Append(apiResult.RawResult);
					sb.Append("\n\n");
					sb.Append("Permissions: ");
					sb.Append(String.Join(",", sharedManager.loggedInUser.permissions.ToArray()));
					Debug.LogError("Photo upload failed: " + sb.ToString());
				}

				handler (apiResult.Error == null);
			}, wwwForm);
		});
	}

	public static void SendAppInvite(Action completionHandler = null)
	{
		FB.Mobile.AppInvite(new Uri("https://fb.me/YOUR_APP_LINK_ID"), null, (result) =>
		{
			Debug.Log(result.RawResult);

			if (completionHandler != null)
			{
				completionHandler();
			}
		});
	}

	public static void LogAppEvent(
		string eventName,
		float? value = null,
		Dictionary<string, object> parameters = default(Dictionary<string, object>))
	{
		sharedManager.StartLogAppEventCoRoutine (eventName, value, parameters);
	}

	/// <summary>
	/// An event logged before the SDK is ready is held in its own coroutine that polls every frame,
	/// and it is sent once init completes.
	/// </summary>
	void StartLogAppEventCoRoutine (string logEvent, float? valueToSum = default(float?), Dictionary<string, object> parameters = null)
	{
		if (!FB.IsInitialized) {
			StartCoroutine (LogAppEventCoRoutine (logEvent, valueToSum, parameters));
		} else {
			FB.LogAppEvent (logEvent, valueToSum, parameters);
		}
	}

	IEnumerator LogAppEventCoRoutine (string logEvent, float? valueToSum = default(float?), Dictionary<string, object> parameters = null)
	{
		while (!FB.IsInitialized) {
			yield return null;
		}
		FB.LogAppEvent (logEvent, valueToSum, parameters);
	}

	public static void FetchPurchaseData (CatalogItem[] items, Action<string, FacebookPurchase[]>handler) 
	{
		sharedManager._FetchPurchaseData(items, handler);
	}

	void _FetchPurchaseData (CatalogItem[] items, Action<string, FacebookPurchase[]>handler) 
	{
		StartCoroutine(FetchPurchaseDataCoroutine(items, handler));
	}
	

	/// <summary>
	/// Waits until initialization and any sign-in finish, then asks the Graph API to scrape one
	/// object URL per catalog item. For example, items A and B give ?scrape=true&amp;ids=urlA,urlB.
	/// The lookup results feed FetchPurchaseObjects, and an error goes to the handler with a null
	/// array.
	/// </summary>
	IEnumerator FetchPurchaseDataCoroutine (CatalogItem[] items, Action<string, FacebookPurchase[]>handler)
	{
		while (this.currentState == ManagerState.Initializing) {
			yield return null;
		}

		while (this.currentState == ManagerState.SigningIn) {
			yield return null;
		}

		StringBuilder sb = new StringBuilder("?scrape=true&ids=");

		bool firstAdded = false;

		foreach (CatalogItem item in items) {
			if (firstAdded) {
				sb.Append(',');
			}
			string objectId = PlayFabManager.GetFacebookPurchaseItemURL(item);
			sb.Append(objectId);
			firstAdded = true;
		}

		Debug.Log (sb.ToString());

		FB.API (sb.ToString(), HttpMethod.GET, (result) => {
			if (result.Error != null) {
				Debug.LogError(result.Error);

				handler(result.Error, null);
			} else {
				Debug.Log("FM: Success: " + result.RawResult);

				Dictionary<string, ProductLookupResult> productLookupResults = JsonConvert.DeserializeObject<Dictionary<string, ProductLookupResult>>(result.RawResult);
				// now we have the product refs, do a lookup for all the products from facebook

				ProductLookupResult[] productLookupResultsArray = new ProductLookupResult[productLookupResults.Keys.Count];

				// The array order follows the dictionary's enumeration, not the order of items.
				productLookupResults.Values.CopyTo(productLookupResultsArray, 0);

				FetchPurchaseObjects(items, productLookupResultsArray, handler);
			}
		});
	}

	/// <summary>
	/// Linear search that returns null when no item has that id.
	/// </summary>
	static CatalogItem GetCatalogItemWithItemId(CatalogItem[] items, string itemId)
	{
		for (int i = 0; i < items.Length; i++) {
			if (items[i].ItemId == itemId)
				return items[i];
		}
		return null;
	}

	/// <summary>
	/// Second round: requests the Open Graph objects found by the scrape and maps each one back to
	/// its catalog item. productLookup maps og_object.id to itemId, and every returned purchase id
	/// must be one of its keys or the indexer throws.
	/// </summary>
	void FetchPurchaseObjects (CatalogItem[] items, ProductLookupResult[] products, Action<string, FacebookPurchase[]> handler)
	{
		StringBuilder sb = new StringBuilder("?ids=");

		Dictionary<string, string> productLookup = new Dictionary<string, string>();

		bool firstAdded = false;

		foreach (ProductLookupResult product in products) {
			if (firstAdded) {
				sb.Append(',');
			}
			sb.Append(product.og_object.id);
			productLookup[product.og_object.id] = product.itemId;
			firstAdded = true;
		}
		
		Debug.Log (sb.ToString());

		FB.API (sb.ToString(), HttpMethod.GET, (result) => {
			if (result.Error != null) {
				Debug.LogError(result.Error);
				
				handler(result.Error, null);
			} else {
				Debug.Log("" + result.RawResult);

				Dictionary<string, FacebookPurchase> productResults = JsonConvert.DeserializeObject<Dictionary<string, FacebookPurchase>>(result.RawResult);

				FacebookPurchase[] purchases = new FacebookPurchase[productResults.Values.Count];

				productResults.Values.CopyTo(purchases, 0);

				for (int i = 0; i < purchases.Length; i++) {
					purchases[i].catalogItem = GetCatalogItemWithItemId(items, productLookup[purchases[i].id]);
				}

				handler(null, purchases);
			}
		});
	}

	/// <summary>
	/// Shape of the /me response. OptIn means only members marked JsonProperty are read.
	/// </summary>
	[JsonObjectAttribute(MemberSerialization.OptIn)]
	public class UserProfileResult {

        // User fields

        [JsonPropertyAttribute]
        public string id;
		[JsonPropertyAttribute]
		public string name;
	    [JsonPropertyAttribute]
		public string email;
		[JsonPropertyAttribute]
		public string first_name;
		[JsonPropertyAttribute]
		public Currency currency;
		[JsonPropertyAttribute]
		public FacebookPermissions permissions;

		[JsonObjectAttribute(MemberSerialization.OptIn)]
		public class FacebookPermission {
			[JsonPropertyAttribute]
			public string permission;
			[JsonPropertyAttribute]
			public string status;
		}

        [JsonObjectAttribute(MemberSerialization.OptIn)]
        public class FacebookPermissions {
			[JsonPropertyAttribute]
            public FacebookPermission[] data;
		}
    }

    /// <summary>
    /// Flattened profile kept for the session. Its permissions list holds only granted names.
    /// </summary>
    public class UserProfile
    {
        public string id;
        public string name;
        public string first_name;
        public string email;
        public Currency currency;
		public List<string> permissions;

        public UserProfile(UserProfileResult userProfileResult)
        {
            this.id = userProfileResult.id;
            this.name = userProfileResult.name;
			this.first_name = userProfileResult.first_name;
			this.email = userProfileResult.email;
			this.currency = userProfileResult.currency;
			this.permissions = new List<string>();

			// For example, data [{email, granted}, {user_friends, declined}] leaves permissions as
			// [email]. The loop needs permissions.data to be present, so the /me request must
			// include the permissions field.
			for (int i = 0; i < userProfileResult.permissions.data.Length; i++) {
				UserProfileResult.FacebookPermission permission = userProfileResult.permissions.data[i];
				if (permission.status == "granted") {
					this.permissions.Add(permission.permission);
				}
			}
		}
    }

    [JsonObjectAttribute(MemberSerialization.OptIn)]
    public class Currency {
        [JsonPropertyAttribute]
        public int currency_offset;
        [JsonPropertyAttribute]
        public float usd_exchange;
        [JsonPropertyAttribute]
        public float usd_exchange_inverse;
        [JsonPropertyAttribute]
        public string user_currency;
    }

	/// <summary>
	/// One entry of the scrape response. Its og_object carries the id that FetchPurchaseObjects
	/// queries.
	/// </summary>
	[JsonObjectAttribute(MemberSerialization.OptIn)]
	class ProductLookupResult {
		[JsonPropertyAttribute]
		public string id;
		[JsonPropertyAttribute]
		public OpenGraphObject og_object;

		/// <summary>
		/// Returns the last path segment of id: an id ending in /items/gold10 gives gold10, and an
		/// id without a slash is returned whole.
		/// </summary>
		public string itemId {
			get {
				string[] components = id.Split('/');
				return components[components.Length-1];
			}
		}
	}

	[JsonObjectAttribute(MemberSerialization.OptIn)]
	class OpenGraphObject { // snake case due to serialization
		[JsonPropertyAttribute]
		public string id;
		[JsonPropertyAttribute]
		public string description;
		[JsonPropertyAttribute]
		public string title;
		[JsonPropertyAttribute]
		public string type;
	}
}
