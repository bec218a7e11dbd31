/*
 * Page listing treasure records, fetched 20 rows per request for at most three pages.
 * OnNavigatedTo refreshes the top bar, clears the list and starts reqCTInfo unless page has
 * already reached 3. Each response is appended, the whole list is resorted newest first and pushed
 * to uiList. onBackClick resets page to 1 so the next visit fetches again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrazyTreasureRecordPage : Page
{

	public TopBarUnitl topUntil;
	public Button btnRule;
	public Button btnBack;
	public UILoopList uiList;
	public GameObject noData;

	private List<CTRecordSubData> lst = new List<CTRecordSubData>();

	int page = 1;

	// Use this for initialization
	void Start () {
		btnBack.onClick.AddListener(onBackClick);
		btnRule.onClick.AddListener(onRuleClick);
	}

	override public void OnNavigatedTo()
	{
		topUntil.refresh();

		// Once page is 3, returning to this page keeps the list that was already built.
		if (page>= 3) {
			return;
		}
		lst = new List<CTRecordSubData>();
		reqCTInfo();
	}

	private void onRuleClick()
	{
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		StuffObject<UIEngine>.Stuff.Forward<RuleInfoPage> ("PI_TREASURE_main_14");
	}

	private void onBackClick()
	{
		StuffObject<UIEngine>.Stuff.Back("");
		page = 1;
	}

	async private void reqCTInfo()
	{
		Dictionary<string, string> lst = new Dictionary<string, string>();
		lst ["page"] = page.ToString ();
		lst ["size"] = "20";
		CrazyTreasureRecordData data2 = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<CrazyTreasureRecordData>((int)(NetworkManager.msgTypes.CrazyTreasureRecordList), lst);
		// Rows from every request are added to the field list, not the local dictionary that
		// shares its name.
		this.lst.AddRange (data2.rows);
		sortLst (ref this.lst);
		uiList.Data (this.lst);

		noData.SetActive (this.lst.Count == 0);

		// A full page of 20 means more rows may exist; starting from page 1, this allows at most
		// three requests, so up to 60 rows.
		if (data2.rows.Count >= 20 && page < 3) {
			page++;
			reqCTInfo ();
		}
	}

	private void sortLst(ref List<CTRecordSubData> lst)
	{
		// Sorts by time descending, then by key descending; when both are equal, the comparison
		// returns 0.
		lst.Sort ((CTRecordSubData x, CTRecordSubData y) => {

			if (x.time > y.time) {
				return -1;
			}	else if (x.time < y.time) {
				return 1;
			}	else {
				if (x.key > y.key) {
					return -1;
				}
				else if (x.key < y.key) {
					return 1;
				}
				else {
					return 0;
				}
			}
		});
	}

}
