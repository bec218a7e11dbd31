/*
 * Fills one result row. Winners get a background picked by their color and a coin amount, losers a
 * neutral background and the fail text; every row shows the head frame, icon, name and kill count.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultTemplate : MonoBehaviour {
	public Image bkgImage;
	public Image headBKGImage;
	public Image headImage;
	public Text playerNameText;
	public Text killValue;
	public Text failText;
	public GameObject CoinObj;
	public Text coinText;


	public void SetValue(PlayerInfo player, int coin, bool isWin){
		BattleColorRow colorData = StuffObject<StaticData> .Stuff.BattleColorTable[player.Color];
		killValue.text = player.killNumber.ToString ();
		if (isWin) {
			// Sprite names follow the color id, so color 2 loads "listbg-2"; losers use
			// "listbg-0".
			bkgImage.sprite = Single<ResLoader> .Instance.loadSprite("BattleAtlas", "listbg-" + player.Color);
			CoinObj.SetActive (true);
			failText.enabled = false;
			// Zero shows as "0", and any other amount gets a plus sign, so 30 shows "+30".
			if (coin == 0) {
				coinText.text = coin.ToString ();
			} else {
				coinText.text = "+" + coin.ToString ();
			}
		} else {
			bkgImage.sprite = Single<ResLoader> .Instance.loadSprite("BattleAtlas", "listbg-0");
			CoinObj.SetActive (false);
			failText.enabled = true;
		}
		headBKGImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", colorData.headbkg);
		Util.setHeadIcon (headImage, player.icon);
		playerNameText.text = player.name;
	}
}
