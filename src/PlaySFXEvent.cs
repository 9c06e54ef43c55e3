// Sound events that guns post as stacked effects.
public static class PlaySFXEvent {
    public const SoundEventType SeaFoamChatter = SoundEventType.seaFoamChatter;
}
