/*
 * Wraps one head icon number for the list cells: 0 for the Facebook picture, 1 to 44 for atlas
 * sprites.
 */
using UnityEngine;
using UnityEngine.UI;
public class RoleHeadIcon
{
    public int index;
}
