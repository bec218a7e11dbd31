/*
 * Forwards the close button's click to whatever OnCloseButton the caller assigned; with nothing
 * assigned the click does nothing.
 */
using System;
using UnityEngine.UI;

// 可取消的等待遮罩：点关闭按钮时调用 OnCloseButton
public class CancelableBlockFloating : Floating
{
    public Button btnClose;

    public Action OnCloseButton;

    void Awake()
    {
        btnClose.onClick.AddListener(OnCloseClick);
    }

    void OnCloseClick()
    {
        if (OnCloseButton != null)
        {
            OnCloseButton();
        }
    }
}
