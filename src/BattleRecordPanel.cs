/*
 * Battle scoreboard with a summary line for the local player and a collapsible list holding one
 * row per player. InitRecord builds or reuses rows from a template in player order and collapses
 * the list. RefreshInfo later updates existing rows by matching uid. The detail button toggles the
 * list by tweening its vertical scale and flipping the arrow.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
public class BattleRecordPanel : MonoBehaviour {

	public Text killValue;
	public Text deadValue;
	public Text sexValue;
	public Image arrowImage;

	public GameObject detailPanel;
	public VerticalLayoutGroup layoutGrid;
	public BattleRecordUnit templateUnit;

	List<BattleRecordUnit> unitList = new List<BattleRecordUnit>();
	bool IsOpenDetail = false;

	//初始化
	public void InitRecord(PlayerInfo[] playerInfo){
		int index = 0;
		for (int i = 0; i < playerInfo.Length; i++) {
			if (playerInfo [i] != null) {
				// Rows are reused by position, and a new one is cloned only when non-null players
				// outnumber the existing rows; null entries are skipped and take no row.
				if (index >= unitList.Count) {
					GameObject go = GameObject.Instantiate (templateUnit.gameObject);
					go.SetActive (true);
					ToolFunc.InitTransformInfo (go, layoutGrid.transform);
					BattleRecordUnit unit = go.GetComponent<BattleRecordUnit> ();
					unitList.Add (unit);
				}
				unitList[index].RefreshPlayer (playerInfo [i]);
				if (playerInfo [i].uid == Singleton<BattleManager>.ins.selfPlayer.uid) {
					killValue.text = playerInfo [i].killNumber.ToString ();
					deadValue.text = playerInfo [i].killed.ToString ();
					sexValue.text = playerInfo [i].maxPoint.ToString ();
				}
				index++;
			}
		}
		detailPanel.transform.localScale = new Vector3(1, 0, 1);
		arrowImage.transform.eulerAngles = Vector3.zero;
		IsOpenDetail = false;
	}

	public void RefreshInfo(PlayerInfo[] playerInfo){
		for (int i = 0; i < playerInfo.Length; i++) {
			if (playerInfo [i] != null) {
				BattleRecordUnit unit = unitList.Find(it=>it.uid == playerInfo[i].uid);
				// Players that got no row in InitRecord are ignored here; no rows are added.
				if (unit == null) {
					continue;
				}
				unit.RefreshPlayer (playerInfo [i]);
				if (playerInfo [i].uid == Singleton<BattleManager>.ins.selfPlayer.uid) {
					killValue.text = playerInfo [i].killNumber.ToString ();
					deadValue.text = playerInfo [i].killed.ToString ();
					sexValue.text = playerInfo [ i ].maxPoint.ToString ();
				}
			}
		}
	}

	//打开关闭详情面板
	public void BtnDetailPanel(){
		if (IsOpenDetail) {
			CloseDetailPanel ();
		} else {
			OpenDetailPanel ();
		}
		// The flag flips after the tween starts, so it records the state just requested.
		IsOpenDetail = !IsOpenDetail;
	}
	public void OpenDetailPanel(){
		detailPanel.transform.DOScale (Vector3.one, 0.2f);
		arrowImage.transform.eulerAngles = new Vector3 (0, 0, 180);
	}
	public void CloseDetailPanel(){
		detailPanel.transform.DOScale (new Vector3(1, 0, 1), 0.2f);
		arrowImage.transform.eulerAngles = Vector3.zero;
	}


}
