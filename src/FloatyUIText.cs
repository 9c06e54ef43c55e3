using UnityEngine;

// A bit of text to float up over the game UI, in a colour.
public class FloatyUIText
{
    public Color textColour;
    public string textToFloat;

    public FloatyUIText(Color colour, string text)
    {
        textColour = colour;
        textToFloat = text;
    }
}
