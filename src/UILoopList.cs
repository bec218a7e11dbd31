/*
 * Each Data call destroys the previous rows and builds one row per element, so row state such as
 * selection does not carry over. The tapped row is found by reference in the items list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 列表：按数据个数从模板复制单元（名为 item0、item1…）放到 content 下，点击单元时选中并通知 onSelectedEvent
public class UILoopList : MonoBehaviour
{
    public UILoopItem itemTemplate;
    public Transform content;

    public Action<UILoopItem> onSelectedEvent;

    private readonly List<UILoopItem> items = new List<UILoopItem>();

    public void Data(IList list)
    {
        foreach (UILoopItem old in items)
        {
            if (old != null)
            {
                // Unity defers Destroy until after the current Update loop, so the old rows still
                // sit under the parent until then.
                Destroy(old.gameObject);
            }
        }
        items.Clear();
        // The template is hidden so it never shows as a row itself; its clones are activated one
        // by one.
        itemTemplate.gameObject.SetActive(false);

        Transform parent = content != null ? content : transform;
        for (int i = 0; i < list.Count; i++)
        {
            GameObject go = Instantiate(itemTemplate.gameObject, parent);
            go.name = "item" + i;
            go.SetActive(true);
            UILoopItem item = go.GetComponent<UILoopItem>();
            // 单元上有按钮就用它（如 btnClick），没有就在单元上加一个
            Button button = item.GetComponentInChildren<Button>(true);
            if (button == null)
            {
                button = go.AddComponent<Button>();
            }
            button.onClick.AddListener(item.OnItemClick);
            item.onClick = OnItemClick;
            item.Data(list[i]);
            items.Add(item);
        }
    }

    // 只改变选中显示，不触发 onSelectedEvent
    public void SetSelectedIndex(int index)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].SetSelected(i == index);
        }
    }

    private void OnItemClick(UILoopItem item)
    {
        // An item not in the list gives index -1, which clears the selection on every row.
        SetSelectedIndex(items.IndexOf(item));
        if (onSelectedEvent != null)
        {
            onSelectedEvent(item);
        }
    }
}
