/*
 * Holds a finished round's room uid and the final address and type of each listed piece.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleRoundOver
{
    public string uid;
    public List<BattleRoundOverUser> plane = new List<BattleRoundOverUser>();
}
public class BattleRoundOverUser
{
    public string id;
    public string uid;
    public int true_address;
    public int type;
}
