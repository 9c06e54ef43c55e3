/*
 * A pooled marker that follows its enemy each frame. It returns itself to the pool when the enemy
 * is missing or killed, or when a random retarget time runs out, and 0.25 seconds later posts
 * targetNewEnemy.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class EnemyTargetUI : MonoBehaviourThatPools
{
	public GameObject healthBar;
	public EnemyController enemyTargeting;
	public float minRetargetTime = 4.0f;
	public float maxRetargetTime = 10.0f;
	
	private float timer;
	private float timeToRetarget = 4.0f;

    public override void OnExitPool(MonoBehaviourObjectPool pool)
    {
        reset();
    }
    public override void OnEnterPool(MonoBehaviourObjectPool pool)
    {
        
    }

    // Update is called once per frame
    public void Update ()
	{

	   if (enemyTargeting == null || enemyTargeting.killed)
	   {
	       resetTarget();
	       return;
	   }
		timer += Time.deltaTime;
		if (timer >= timeToRetarget)
		{
			resetTarget();
		}

		transform.position = enemyTargeting.transform.position;
	}

	void resetTarget()
	{
		AnimationHelper.playAfterDelay(SingletonMonobehaviour<AnimationHelper>.Instance,.25f, () =>
		{ 
			NotificationServer.instance.postNotification("targetNewEnemy");
		}); 
		returnSelfToPool();
	}

	void reset()
	{
		timer = 0;
		enemyTargeting = null;
		// Each pool exit draws a new retarget time between minRetargetTime and maxRetargetTime, 4
		// to 10 seconds by default.
		timeToRetarget = Random.Range(minRetargetTime, maxRetargetTime);
		healthBar.transform.localScale = Vector3.one;
	}
}
