/*
 * Lists the player's firing sequence in the cockpit's gun slots and highlights the slot of the gun
 * that last fired, moving a cursor to it. SetFiringSequence fills slots in order and maps each gun
 * to its slot; Fire looks guns up in that map, and StopFiring or Clear remove the highlight. The
 * same sequence goes on to the special-weapons display when one exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CockpitGunBattery : SingletonMono<CockpitGunBattery> 
{
  public CockpitGunSlot[] gunSlots;
  public Transform cursor;
  public Color firingColor;
  public Color usedColor;
  public Color unusedColor;
  private Dictionary<FiringSequenceItem, CockpitGunSlot> slotsByGun = new Dictionary<FiringSequenceItem, CockpitGunSlot>();
  [System.NonSerialized]
  private CockpitGunSlot lastFired = null;
  
  public void SetFiringSequence(List<FiringSequenceItem> firingSequence)
  {
    if(!Cockpit.visible)
      return;
    
    slotsByGun.Clear();
    for(int i = 0;i < gunSlots.Length;i++)
    {
      if(i < firingSequence.Count)
      {
        // Guns past the number of slots get no entry, so Fire ignores them; Dictionary.Add throws
        // if the same gun appears twice.
        slotsByGun.Add(firingSequence[i], gunSlots[i]);
        gunSlots[i].label.text = firingSequence[i].description().Replace("(Clone)", string.Empty);
        gunSlots[i].background.color = usedColor;
      }
      else
      {
        gunSlots[i].label.text = string.Empty;
        gunSlots[i].background.color = unusedColor;
      }
    }

    if(SingletonMono<CockpitSpecialWeapons>.instance)
      SingletonMono<CockpitSpecialWeapons>.instance.SetFiringSequence(firingSequence);
  }

  public void Fire(FiringSequenceItem gun)
  {
    if(!Cockpit.visible)
      return;
    
    // The old highlight is reset before the lookup, so firing an unmapped gun still un-highlights
    // the previous slot.
    if(lastFired != null)
      lastFired.background.color = usedColor;
    if(!slotsByGun.ContainsKey(gun))
      return;
    
    CockpitGunSlot slot = slotsByGun[gun];
    cursor.position = slot.cursorPos.position;
    slot.background.color = firingColor;
    lastFired = slot;
  }
  
  public void StopFiring()
  {
    if(!Cockpit.visible)
      return;
    
    if(lastFired != null)
      lastFired.background.color = usedColor;
    lastFired = null;
  }

  public void Clear()
  {
    if(!Cockpit.visible)
      return;
    
    slotsByGun.Clear();
    // Parks the cursor on the first slot and blanks every slot.
    cursor.position = gunSlots[0].cursorPos.position;
    lastFired = null;
    for(int i = 0;i < gunSlots.Length;i++)
    {
      gunSlots[i].label.text = string.Empty;
      gunSlots[i].background.color = unusedColor;
    }
  }
}
