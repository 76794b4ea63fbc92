// Stand-in for TextMesh Pro (TMPro): plain text components and input field holding what the code sets; nothing is drawn.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public class TMP_Text : Graphic
    {
        static TMP_FontAsset s_defaultFont;

        public string text = "";
        public TMP_FontAsset font = s_defaultFont ?? (s_defaultFont = ScriptableObject.CreateInstance<TMP_FontAsset>());

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : MonoBehaviour
    {
        [SerializeField] string m_text = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        public string text
        {
            get { return m_text; }
            set
            {
                value = value ?? "";
                if (m_text == value) return;
                m_text = value;
                onValueChanged.Invoke(value);
            }
        }

        // Focus only brings up the on-screen keyboard, which this stand-in lacks.
        public void ActivateInputField() { }
    }
}
