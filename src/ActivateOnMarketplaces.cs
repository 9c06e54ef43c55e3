/*
 * Shows or hides its GameObject based on the marketplace that EnvironmentController reports, using
 * only the per-marketplace Player flags. The check runs when the object is enabled during play and
 * when a panel sends panelWillMoveIn, and it can be put off by one frame. When the result is
 * inactive, the object is either destroyed (destroySelf) or deactivated, and cancelMoveIn is sent
 * to its own components.
 */
using UnityEngine;

public class ActivateOnMarketplaces : MonoBehaviour
{
	public bool iOSPlayer;
	public bool iOSEditor;
	public bool gpgsPlayer;
	public bool gpgsEditor;

	public bool amazonPlayer;
	public bool amazonEditor;
	public bool steamPlayer;
	public bool steamEditor;

	public bool itchPlayer;
	public bool itchEditor;

	public bool unknownPlayer;
	public bool unknownEditor;

	public bool waitOneFrame = false;

	public bool destroySelf = false;

    void OnEnable()
    {
        // Skips edit mode and frame zero, so objects enabled while the first scene loads are not
        // toggled through this path.
        if(!Application.isPlaying || Time.frameCount == 0)
        {
            return;
        }
        Check();
    }

    void panelWillMoveIn()
    {
         if(!Application.isPlaying)
        {
            return;
        }
        Check();
    }

    void Check()
    {
        // An inactive object cannot run coroutines, so in that case GameController.instance hosts
        // the one-frame delay.
        MonoBehaviour loopingMonoBehaviour = gameObject.activeInHierarchy ? (MonoBehaviour)this : GameController.instance;
        if(waitOneFrame)
        {
            AnimationHelper.playOnNextFrame(loopingMonoBehaviour, Activate);
        }
        else
        {
            Activate();
        }
    }


    void Activate()
    {
    	bool isActive = shouldBeActive;
        if(destroySelf && !isActive)
        {
            // Returns straight after Destroy, so a destroyed object never receives cancelMoveIn.
            Destroy(gameObject);
            return;
        }
        gameObject.SetActive(isActive);
    	// Lets a panel on this object that was about to slide in abort; DontRequireReceiver makes
    	// this a no-op when nothing listens.
    	if(!gameObject.activeSelf)
		{
			SendMessage("cancelMoveIn",SendMessageOptions.DontRequireReceiver);
		}
    }

    public bool shouldBeActive
    {
    	get
    	{
            switch(EnvironmentController.marketplace())
	        {
                case EnvironmentMarketplace.amazon:
                {
                    return amazonPlayer;
                }
	        	case EnvironmentMarketplace.googlePlay:
	        	{
	        		return gpgsPlayer;
	        	}

                case EnvironmentMarketplace.ios:
                {
                    return iOSPlayer;
                }

	        	case EnvironmentMarketplace.itchio:
	        	{
	        		return itchPlayer;
	        	}

	        	case EnvironmentMarketplace.steam:
	        	{
	        		return steamPlayer;
	        	}
	        	case EnvironmentMarketplace.unknown:
	        	{
	        		return unknownPlayer;
	        	}       		
	        }
    		// A marketplace value with no case falls through to false and hides the object.
    		return false;
    	}
    }

}
