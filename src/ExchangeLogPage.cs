/*
 * Builds the exchange log list once, in Start, by cloning a template row ten times under a parent,
 * and wires each clone's button to open the detail page. The page's close button goes back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExchangeLogPage : Page
{
    public Button btnClose;
    public Button btnPre;
    public Button btnNext;

    public Transform transLstParent;
    public GameObject goTeamp;

    List<ExchangeLogItem> itemLst = new List<ExchangeLogItem>();

    private void Start()
    {
        btnClose.onClick.AddListener(() => StuffObject<UIEngine>.Stuff.Back());
        for (int i = 0; i < 10; i++)
        {
            GameObject go = GameObject.Instantiate(goTeamp);
            // Setting transform.parent keeps the world scale, so the local scale is reset to one
            // afterwards.
            go.transform.parent = transLstParent;
            go.transform.localScale = Vector3.one;
            ExchangeLogItem item = go.GetComponent<ExchangeLogItem>();
            // Every row opens ExchangeLogDetailPage with no parameter, so the detail page gets
            // nothing that tells it which row was clicked.
            item.btnClick.onClick.AddListener(() => StuffObject<UIEngine>.Stuff.Forward<ExchangeLogDetailPage>());
            itemLst.Add(item);
        }
	}
}
