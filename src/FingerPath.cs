/*
 * Leaves a trail by placing the next dot of a reused set at this object's position every
 * timeInterval seconds. Each dot fades over (dots.Length - 1) * timeInterval, so with 5 dots and
 * 0.5 s a dot fades for 2 s and is reused 2.5 s after release.
 */
using UnityEngine;

public class FingerPath : MonoBehaviour {

	public Transform[] dots;
	private float thisTime;

	public float timeInterval = 0.5f;

	private FingerPathDot[] fingerpathDots;

	private int dotIndex = 0;

	// Use this for initialization
	void Start ()
	{
		fingerpathDots = new FingerPathDot[dots.Length];
		for (int i = 0; i < dots.Length; i++)
		{
			fingerpathDots[i] = dots[i].GetComponent<FingerPathDot>();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// thisTime starts at 0, so the first dot is released on the first frame.
		thisTime -= Time.deltaTime;
		if (thisTime < 0)
		{
			releaseDot();
			thisTime = timeInterval;
		}
	}

	public void releaseDot()
	{
		if (dotIndex >= dots.Length)
		{
			dotIndex = 0;
		}

		var thisDot = dots[dotIndex];
		thisDot.transform.position = transform.position;
		thisDot.gameObject.SetActive(true);
		
		fingerpathDots[dotIndex].resetDot((dots.Length -1) * timeInterval);
		dotIndex++;
	}
}
