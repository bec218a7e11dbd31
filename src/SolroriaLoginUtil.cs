/*
 * Returns the persisted guest id, creating and saving a new GUID when none, or an empty one, is
 * stored.
 */
using UnityEngine;

public class SolroriaLoginUtil 
{
	public static string LoadOrCreateGuestId()
	{
		string guestId = PlayerPrefs.GetString("guestId", null);
		if (guestId == null || guestId == "")
		{
			guestId = System.Guid.NewGuid().ToString();
			PlayerPrefs.SetString("guestId", guestId);
		}
		return guestId;
	}
}
