using System.Collections.Generic;

// Something picked by tags and weighted chance (TagUtils).
public interface ITagged
{
    List<string> Tags { get; }
    float Chance { get; }
    string name { get; }
}
