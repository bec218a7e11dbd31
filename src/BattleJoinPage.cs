/*
 * Join-by-number page: keeps the color chosen earlier and, on Join, passes it with the typed room
 * id as "color&roomID" to BattleCreateRoomPage.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BattleJoinPage : Page {
	public InputField inputField;

	private int selectColorID;


	public override void OnNavigatedTo() {
		if (this.param != null) {
			this.selectColorID = int.Parse (this.param.ToString ());
		}

		this.inputField.placeholder.GetComponent<Text> ().text = Localization.Get("PI_MODE_FRIEND_6");
	}

	public void BtnJoin(){
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		// An empty room id is ignored, after the click sound has played.
		if (string.IsNullOrEmpty(this.inputField.text)) {
			return;
		}
		StuffObject<UIEngine>.Stuff.ShowFloating<NetworkBlockFloating> ();
		StuffObject<UIEngine>.Stuff.ForwardOrBackTo<BattleCreateRoomPage> (this.selectColorID + "&" + this.inputField.text);
	}

	public void BtnClose (){
		StuffObject<VideoMgr>.Stuff.PlaySE ("close");
		StuffObject<UIEngine>.Stuff.Back ();
	}
}
