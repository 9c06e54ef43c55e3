/*
 * Serializable set of states a carousel item can be shown in.
 */
using System;

[Serializable]
public enum CarouselItemState
{
    unknown,
    unlocked,
    secret,
    info,
    defaultUnlocked,
    locked
}
