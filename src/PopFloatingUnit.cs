/*
 * Writes the string passed to SetUnit into the assigned Text component.
 */
using UnityEngine;
using UnityEngine.UI;


public class PopFloatingUnit : MonoBehaviour
{
    public Text contentText;


    public void SetUnit(string content) {
		contentText.text = content;
	}
}
