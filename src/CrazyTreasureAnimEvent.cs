/*
 * Passes a call to winningsEvent on to the linked page, which shows the next winner.
 */
using UnityEngine;

public class CrazyTreasureAnimEvent : MonoBehaviour {

    public CrazyTreasurePage ctpage;

	
	public void winningsEvent()
    {
        ctpage.refreshlastCTAnim();
    }
}
