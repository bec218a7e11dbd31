/*
 * Declares a Floating subclass that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;


public class PopFloating : Floating
{
}
