/*
 * One gun slot's label, background and cursor anchor, set by the gun battery.
 */
using UnityEngine;
using UnityEngine.UI;

public class CockpitGunSlot : MonoBehaviour
{
  public Text label;
  public Graphic background;
  public Transform cursorPos;
}
