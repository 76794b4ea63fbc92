/*
 * Spawns a floating text message that pops in, holds, fades out and destroys itself. Show
 * instantiates the cached prefab and sets position, text and hold time on its controller
 * synchronously, before Start first runs. Start's coroutine then plays the whole sequence.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class MessageController : MonoBehaviour
{
    [SerializeField]
    private TMP_Text label;

    private static GameObject s_prefab;

    private float timeToFadeOut = 1f;

    /// <summary>
    /// Loaded from Resources on first use and cached in s_prefab for later calls.
    /// </summary>
    private static GameObject prefab
    {
        get
        {
            if (s_prefab == null)
            {
                s_prefab = Resources.Load<GameObject>("Prefabs/MessageController");
            }
            return s_prefab;
        }
    }

    public static void Show(string message, float timeToFadeOut)
    {
        Show(message, Vector3.zero, timeToFadeOut);
    }

    public static void Show(string message)
    {
        Show(message, Vector3.zero, 1f);
    }

    public static float Show(string message, Vector3 position, float timeToFadeOut = 1f)
    {
        GameObject instance = Instantiate(prefab);

        MessageController controller = instance.GetComponent<MessageController>();
        controller.label.transform.position = position;
        controller.label.text = message;
        controller.timeToFadeOut = timeToFadeOut;

        return timeToFadeOut;
    }

    private IEnumerator Start()
    {
        Vector3 scale = label.transform.localScale;
        label.transform.localScale = Vector3.zero;
        label.transform.ScaleTo(scale, 1.0f, iTween.EaseType.easeOutBounce);
        // The one-second bounce runs alongside this wait, so the hold time includes it; with the
        // default 1f the object lives about 1.25 seconds.
        yield return new WaitForSeconds(timeToFadeOut);

        label.transform.FadeTo(0f, 0.25f, iTween.EaseType.linear);
        yield return new WaitForSeconds(0.25f);

        DestroyObject(this.gameObject);
    }
}
