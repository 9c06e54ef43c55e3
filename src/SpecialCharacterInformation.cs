/*
 * Holds three inspector-editable string keys for a character's info, with defaults.
 */
using UnityEngine;

public class SpecialCharacterInformation : MonoBehaviour
{
    public string secretInfoKey = "NOT_AVAILABLE_IN_MACHINE";

    public string unlockedInfoKey = string.Empty;

    public string externalURLKey = string.Empty;
}
