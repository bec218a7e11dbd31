/*
 * Holds references to an exchange store cell's button, texts, tags and icon; Data only forwards to
 * the base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangeStoreItem : UILoopItem
{
    public Button btnClick;
    public Text textPrice;
    public Text textNum;
    public GameObject goHot;
    public GameObject goNew;
    public Image icon;

    public override void Data(object data)
    {
        base.Data(data);
    }
}
