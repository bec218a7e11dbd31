/*
 * Holds the server's reply to a roll; random is the number of squares to advance.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiceData
{
	public int random;
}
