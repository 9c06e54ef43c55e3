using UnityEngine;

/// <summary>
/// Empty component; Unity constructs MonoBehaviours itself, so the constructor does nothing.
/// </summary>
public class Score : MonoBehaviour
{
	public Score()
	{
	}
		
	void Start()
	{
	}

	void Update()
	{
	}
}
