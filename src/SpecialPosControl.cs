/*
 * Holds two inspector-set GameObject lists, idelPos and SpecialPos, with no logic.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialPosControl : MonoBehaviour {

    public List<GameObject> idelPos = new List<GameObject>();
    public List<GameObject> SpecialPos = new List<GameObject>();
	
}
