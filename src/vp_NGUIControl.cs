/*
 * Empty subclass that inherits all of its behaviour from vp_UIControl, adding no members.
 */
using UnityEngine;

public class vp_NGUIControl : vp_UIControl
{
}
