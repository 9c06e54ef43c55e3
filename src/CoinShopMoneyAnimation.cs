/*
 * Flies this object over 0.75 s with ease-out toward a point 150 units left of the destination,
 * shrinking it to almost nothing, then calls the completion callback.
 */
using UnityEngine;

public class CoinShopMoneyAnimation : MonoBehaviour
{
	public RectTransform destination;
	
	public void doMovement(System.Action completion)
	{
		var start = transform.position;
		var end = destination.position;
		// Example: a destination at x = 400 gives an end point at x = 250.
		end.x -= 150;
		
		AnimationHelper.lerpMe(this, 0.75f, AnimationHelper.Instance.easeOut,
			(lerpValue) => {
				transform.position = Vector3.Lerp(start, end, lerpValue);
				transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.001f, lerpValue);
			},
			() => {
				
				completion();
			});
	}
}
