// The kind of device the game runs on (GameController.currentShootyDevice, set in the scene).
public enum ShootyDevice
{
    phone,
    tablet,
    desktop,
    kiosk
}
