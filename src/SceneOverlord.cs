using UnityEngine;
using UnityEngine.SceneManagement;

// Every scene change of the app goes through here, so each one is logged in the same place.
public static class SceneOverlord
{
	public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
	{
		Debug.LogFormat("SceneOverlord: load {0} ({1})", sceneName, mode);
		SceneManager.LoadScene(sceneName, mode);
	}

	public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
	{
		Debug.LogFormat("SceneOverlord: load async {0} ({1})", sceneName, mode);
		return SceneManager.LoadSceneAsync(sceneName, mode);
	}
}
