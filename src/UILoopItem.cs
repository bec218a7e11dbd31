/*
 * Holds the data a list row displays, and passes taps to the list through onClick. Data and
 * SetSelected are virtual; here Data only stores the value and SetSelected does nothing.
 */
using System;
using UnityEngine;

// 列表单元：保存绑定的数据；点击由 UILoopList 接到单元的 Button 上
public class UILoopItem : MonoBehaviour
{
    private object mData;

    internal Action<UILoopItem> onClick;

    public virtual void Data(object data)
    {
        mData = data;
    }

    public object GetData()
    {
        return mData;
    }

    public virtual void SetSelected(bool selected)
    {
    }

    // 点击单元（Button 的监听，也可由 Inspector 连线调用）
    public void OnItemClick()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }
}
