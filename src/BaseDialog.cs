/*
 * Declares shared game-wide types: dialog button layouts, log levels, success and failure results,
 * callback delegate signatures, UI event identifiers, screen block states and platform gate kinds.
 */
using UnityEngine;
using UnityEngine.UI;

public enum BaseDialogStyle
{
    ComfirmCancel = 0,
    ConfirmOnly = 1
}

public enum DialogStyle
{
    /// <summary>
    /// Members are numbered implicitly from 0, so DS_ConfirmOnly is 0 while
    /// BaseDialogStyle.ConfirmOnly is 1, and casting an int between the two enums changes the
    /// layout.
    /// </summary>
    DS_ConfirmOnly,
    DS_ConfirmCancel,
    DS_CancelConfirm
}

/// <summary>
/// Holds a class name, a method name and an argument, all as strings, and Notify below has the same
/// three fields.
/// </summary>
public struct Call
{
    public string clazz;
    public string method;
    public string arg;
}

public enum LogLevel
{
    Debug,
    Info,
    Error
}

public enum ExcuteType
{
    ROLL = 1,
    MOVE = 2,
}

public enum Status2 { Success, Fail }

public enum Status3 { Success, Fail, Cancel }

public delegate void CallBack();
public delegate void FloatCallBack(float f);
public delegate void IntCallBack(int i);
public delegate void IntStringCallBack(int i, string s);
public delegate void StringCallBack(string s);
public delegate void FunctionCallBack(CallBack cb);
public delegate void GameObjectCallBack(GameObject go);
public delegate void BoolCallBack(bool b);

/// <summary>
/// Values are explicit and leave gaps (2, 7, 10 to 12 and 17 are unused), so a new member needs a
/// free number and existing members must keep theirs.
/// </summary>
public enum EVENTTYPE
{
    SWITCH_PAGE = 0,
    SWITCH_WAITER = 1,
    SWITCH_WEBVIEW = 3,
    FILTER_BUTTON_CLICK = 4,
    FILTER_BUTTON_KEY_CLICK = 5,
    TIME_SECOND_UPDATE = 6,
    TIME_HOUR_UPDATE = 8,
    REFRESH_UI = 9,
    PAGE_BLOCK = 13,
    DIALOG_BLOCK = 14,
    INPUT_BLOCK = 15,
    PAGE_BLOCK_OFFSET = 16,
    ATTR_UPDATE = 18,
    MSG_TAG_UPDATE = 19,
    SWITCH_DAY = 20
}

public enum BlockState
{
    Disable = 0,
    Block = 1,
    BlackBlock = 2,
    Black = 3
}

public delegate bool EventDelegate();
public delegate bool EventDelegate<T>(T arg);

public struct Notify
{
    public string clazz;
    public string method;
    public string arg;
}

public enum GateType
{
    None,
    Android,
    iOS,
    DotNet
}
