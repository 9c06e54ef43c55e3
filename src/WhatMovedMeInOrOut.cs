/*
 * Logs the component's name each time its panel is about to move in or out, while the component is
 * enabled, so the log's stack trace shows the caller.
 */
using UnityEngine;

public class WhatMovedMeInOrOut : MonoBehaviour
{
    void Start()
    {
    }

    void panelWillMoveIn()
    {
        if (!enabled) return;

        MDebug.LogSalmon("Panel " + name + " moving in... (see stack trace for blame)");
    }

    void panelWillMoveOut()
    {
        if (!enabled) return;

        MDebug.LogSalmon("Panel " + name + " moving out... (see stack trace for blame)");
    }
}
