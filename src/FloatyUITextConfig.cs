using UnityEngine;

// The colour an object's floating texts use.
public class FloatyUITextConfig : MonoBehaviour
{
    public Color floatyTextColour = Color.white;
}
