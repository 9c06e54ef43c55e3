// Reading direction of a language.
public enum LocalizedLanguageDirection
{
    LeftToRight,
    RightToLeft
}
