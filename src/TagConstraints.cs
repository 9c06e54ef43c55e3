/*
 * Serializable rule for how many tagged items to pick, and which tags they need.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TagConstraints
{
    /// <summary>
    /// TagUtils draws a count between these bounds; the default picks one.
    /// </summary>
    public int min = 1, max = 1;
    
    public List<string> prerequisiteTags;
    
}
