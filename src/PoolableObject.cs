using UnityEngine;

public class PoolableObject : MonoBehaviourThatPools
{
	// If denoted as less than zero, this acts like a standard object pool
	// If greater than zero, the object will self-disable, and return itself to the pool
	public float timeToLive = -1;

    public override void OnExitPool(MonoBehaviourObjectPool pool)
    {
		// A timeToLive of zero or less leaves the object active until the pool takes it back.
		if (timeToLive > 0)
		{
			AnimationHelper.playAfterDelay(this,timeToLive, () => {
				gameObject.SetActive(false);
			});
		}
    }
}
