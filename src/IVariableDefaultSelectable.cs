using UnityEngine.UI;

/// <summary>
/// A panel whose first selected control changes with its content.
/// </summary>
public interface IVariableDefaultSelectable
{
	Selectable defaultSelectable { get; }
}
