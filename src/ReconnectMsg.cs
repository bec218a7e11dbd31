/*
 * Maps each key string to a seat and disconnect time for reconnection.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReconnectMsg
{
    public Dictionary<string, ReconnectMsgSub> ret = new Dictionary<string, ReconnectMsgSub>();
}

public class ReconnectMsgSub
{
    public int site;
    public int disconnectTime;
}
