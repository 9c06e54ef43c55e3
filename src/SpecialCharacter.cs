/*
 * Turns its objectsToShow on when startSpecial gets a character ID it claims and off for any other
 * ID, keeping isActive in step.
 */
using System.Collections.Generic;
using UnityEngine;

// Extra scenery or behaviour shown only while one of its pilots flies (a child of SpecialCharacterController).
public class SpecialCharacter : MonoBehaviour
{
    public List<string> characterIDs = new List<string>();
    public GameObject[] objectsToShow;
    public bool isActive;

    public void startSpecial(string lowerCharacterID)
    {
        // Matches the ID itself or any underscore variant of it, lower-casing only the listed IDs.
        // For example, 'ace' claims 'ace' and 'ace_2'. The argument must already be lower case to
        // match.
        bool mine = characterIDs.Exists(id => id.ToLower() == lowerCharacterID || lowerCharacterID.StartsWith(id.ToLower() + "_"));
        if (!mine)
        {
            endSpecial();
            return;
        }
        isActive = true;
        setShown(true);
    }

    public void endSpecial()
    {
        isActive = false;
        setShown(false);
    }

    void setShown(bool shown)
    {
        if (objectsToShow == null) return;
        for (int i = 0; i < objectsToShow.Length; i++)
        {
            if (objectsToShow[i] != null) objectsToShow[i].SetActive(shown);
        }
    }
}
