using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_Text))]
public class LocalizedText : MonoBehaviour
{
    [SerializeField]
    private string key;
    [SerializeField]
    private TMP_Text textMesh;

    public void SetKey (string newKey)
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
        if(textMesh == null)
        {
            textMesh = GetComponent<TMP_Text>();
        }

        //if the key is left blank use the default text in the text mesh
        if (string.IsNullOrEmpty(key))
        {
            // With a blank key, the text authored in the TMP component becomes the key, so the
            // label text doubles as the lookup key.
            key = textMesh.text;
        }

        //lookup value in text table and apply
        LocalizationManager.OnLocaleChanged += Localize;
        Localize();
    }

    private void OnDisable()
    {
        LocalizationManager.OnLocaleChanged -= Localize;
    }

    private void Localize()
    {
        textMesh.text = LocalizationManager.GetLocalizedString(key);
        // Passes the current font, so a replacement font is itself looked up by its own name on
        // later locale changes.
        textMesh.font = LocalizationManager.GetLocalizedFont(textMesh.font);
    }

    private void OnValidate()
    {
        if (textMesh == null)
        {
            textMesh = GetComponent<TMP_Text>();
        }
        key = key.ToUpper();
    }
}
