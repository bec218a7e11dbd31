/*
 * Holds the name, time and price texts, background image and button for one exchange log row.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangeLogItem : MonoBehaviour
{
    public Text textName;
    public Text textTime;
    public Text textPrice;

    public Image imagBk;
    public Button btnClick;

    public void init()
    {

	}
}
