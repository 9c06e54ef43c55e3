// Named groups of the ZoneController's hover zones that a homing mover may ask for.
public enum GameZoneType
{
    any, back, midHorizontal, midVertical, front, left, right, diagLeftToRight, diagRightToLeft, plus, corners,
    backSix, frontSix, rightSix, leftSix, backCenter, midCenter, frontCenter, backOuter, midOuter, frontOuter,
    backWall, surrounded, bossCenterZone
}
