/*
 * A UIInput subclass that adds no members of its own.
 */
using UnityEngine;

public class UIInputSaved : UIInput
{
}
