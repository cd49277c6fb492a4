/*
 * Holds one booster's type, icon, description and price label, greys out its frame and icon while
 * the booster is marked used, and reads the price back from the label text.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterItem : MonoBehaviour
{
    public BoosterType type;
    public Image img;
    public string description;
    public TMPro.TextMeshProUGUI _priceTxt;
    public bool isUsed;
    public string id;
    private Image frameImg;

    private void Awake()
    {
        this.isUsed = false;
        // The Image on the same object is the frame that SetIsUsed tints.
        this.frameImg = GetComponent<Image>();
    }

    public void SetIsUsed(bool enabled)
    {
        this.isUsed = enabled;
        if (isUsed)
        {
            this.frameImg.color = Color.gray;
            this.img.color = Color.gray;
        }
        else
        {
            this.frameImg.color = Color.white;
            this.img.color = Color.white;
        }
    }

    public int getPrice()
    {
        if (_priceTxt == null)
            return 0;
        // short.Parse throws on text that is not a whole number or lies outside -32768 to 32767; a
        // missing label gives 0.
        int val = short.Parse(_priceTxt.text);
        return val;
    }

}
