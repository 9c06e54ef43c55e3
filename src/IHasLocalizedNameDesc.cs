// Something with localization keys for its name and description.
public interface IHasLocalizedNameDesc
{
    string localizedNameKey { get; }
    string localizedDescriptionKey { get; }
}
