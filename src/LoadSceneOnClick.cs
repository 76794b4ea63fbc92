/*
 * Asks SceneOverlord to load the configured scene when the required Button is clicked, in Additive
 * mode if additive is set, otherwise Single.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Button))]
[DisallowMultipleComponent]
public class LoadSceneOnClick : MonoBehaviour
{
    [SerializeField]
    private string sceneToLoad;

    [SerializeField]
    private bool additive;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(HandleClick);
    }

    private void HandleClick()
    {
        SceneOverlord.LoadScene(sceneToLoad, additive ?  LoadSceneMode.Additive : LoadSceneMode.Single);
    }
}
