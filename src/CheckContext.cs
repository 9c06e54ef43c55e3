/// <summary>
/// An empty MonoBehaviour; attaching it adds no fields or behaviour.
/// </summary>
public class CheckContext : UnityEngine.MonoBehaviour {
}
