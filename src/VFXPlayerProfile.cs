using TMPro;
using UnityEngine;
using UnityEngine.UI;

// A player's picture, name and bankroll inside an effect such as the elimination showdown.
public class VFXPlayerProfile : MonoBehaviour
{
    [SerializeField]
    private Image profileImage;

    [SerializeField]
    private TextMeshProUGUI nameLabel;

    [SerializeField]
    private TextMeshProUGUI bankrollLabel;

    public void Init(int bankroll, Sprite image, string name)
    {
        nameLabel.text = name;
        bankrollLabel.text = bankroll.ToStringC();
        // Without a picture the prefab's default portrait stays.
        if (image != null)
        {
            profileImage.sprite = image;
        }
    }
}
