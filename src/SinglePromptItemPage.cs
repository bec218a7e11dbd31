/*
 * Shows an item prompt page with a title, a count, and the icon and localized name looked up in
 * the item table. The close button returns through UIEngine.Back.
 */
using UnityEngine;
using UnityEngine.UI;

public class SinglePromptItemPage : Page {
	
	public Button btnClose;
	public Text textTitle;
	public Text textName;
	public Text textNum;
	public Image icon;

	// Start is called before the first frame update
	void Start()
	{
		this.btnClose.onClick.AddListener(onCloseClick);
	}


	public void SetInfo(string title, int itemID, int num) {
		this.textTitle.text = title;
		this.textNum.text = num.ToString();
		// The item table is keyed by the ID as a string. The name array is indexed by the current
		// language index.
		ItemRow itemRow = StuffObject<StaticData>.Stuff.ItemTable[itemID.ToString()];
		this.icon.sprite =  Single<ResLoader>.Instance.loadSprite(itemRow.atlas, itemRow.icon);
		textName.text = itemRow.name[Localization.mLanguageIndex];
	}

	public void onCloseClick() {
		StuffObject<UIEngine>.Stuff.Back();
	}
}
