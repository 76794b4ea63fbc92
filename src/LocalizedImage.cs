using UnityEngine;
using UnityEngine.UI;
using TMPro;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class LocalizedImage : MonoBehaviour
{
    [SerializeField]
    private string key;
    [SerializeField]
    private Image Image;

    public void SetKey(string newKey)
    {
        if(key != newKey)
        {
            key = newKey;
            Localize();
        }
    }

    private void OnEnable()
    {
        //look up self if no reference
        if (Image == null)
        {
            Image = GetComponent<Image>();
        }

        //lookup value in text table and apply
        LocalizationManager.OnLocaleChanged += Localize;
        // Applies immediately so the image is correct even if the locale changed while disabled.
        Localize();
    }

    private void OnDisable()
    {
        LocalizationManager.OnLocaleChanged -= Localize;
    }

    private void Localize()
    {
        Sprite localImage = LocalizationManager.GetLocalizedAsset(key) as Sprite;
        // A missing or non-sprite asset leaves the current sprite untouched rather than blanking
        // it.
        if (localImage != null)
        {
            Image.sprite = localImage;
        }
    }

    private void OnValidate()
    {
        // Runs in the editor, also on a freshly added component before OnEnable found its image.
        key = (key ?? string.Empty).ToUpper();
        if (Image != null)
            Localize();
    }
}
