/*
 * Two IBoard clipboards: EditorBoard reads and writes Unity's system copy buffer, while
 * AndroidBoard hands the text to static methods of a Java class.
 */
using UnityEngine;

internal class EditorBoard : IBoard
{
    public void SetText(string str)
    {
        GUIUtility.systemCopyBuffer = str;
    }

    public string GetText()
    {
       return GUIUtility.systemCopyBuffer;
    }
}

internal class AndroidBoard : IBoard
{
    /// <summary>
    /// Made once per AndroidBoard; each CallStatic goes through this JNI handle.
    /// </summary>
    AndroidJavaClass cb = new AndroidJavaClass("jp.ne.donuts.uniclipboard.Clipboard");
    public void SetText(string str)
    {
        Debug.Log("Set Text At AndroidBoard: " + str);
        cb.CallStatic("setText", str);
    }

    public string GetText()
    {
        return cb.CallStatic<string>("getText");
    }
}
