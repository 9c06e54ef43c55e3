/*
 * Forwards UI pointer events from this object to the scene's TouchEventCollector. A press starts a
 * touch, and a release or the pointer leaving the object ends it. Drag or move starts a touch only
 * if none is down.
 */
using UnityEngine;
using UnityEngine.EventSystems;   

public class UIEventCollector : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler, IPointerExitHandler, IMoveHandler // this is a hacky handler for positional events
{

	TouchEventCollector eventCollector;

	public void OnPointerUp(PointerEventData eventData)             
	{
		// The collector is looked up lazily and cached; with none in the scene the event is
		// dropped and the search repeats on the next event.
		if(eventCollector == null)
		{
			eventCollector = FindObjectOfType<TouchEventCollector>();
		}
		if(eventCollector == null)
		{
			return;
		}
		// The collector ignores touchUp until its first touch has been handled.
		eventCollector.touchUp();    
	}
	
	public void OnPointerDown(PointerEventData eventData)            
	{
		if(eventCollector == null)
		{
			eventCollector = FindObjectOfType<TouchEventCollector>();
		}
		if(eventCollector == null)
		{
			return;
		}
		eventCollector.touchDown(); 
	}  
	
	public void OnPointerExit(PointerEventData eventData)           
	{
		if(eventCollector == null)
		{
			eventCollector = FindObjectOfType<TouchEventCollector>();
		}
		if(eventCollector == null)
		{
			return;
		}
		eventCollector.touchUp();    
	} 

	public void OnDrag(PointerEventData eventData)              
	{
		if(eventCollector == null)
		{
			eventCollector = FindObjectOfType<TouchEventCollector>();
		}
		if(eventCollector == null)
		{
			return;
		}
		eventCollector.pointerDidMove();    
	} 

	public void OnMove(AxisEventData eventData)               
	{
		if(eventCollector == null)
		{
			eventCollector = FindObjectOfType<TouchEventCollector>();
		}
		if(eventCollector == null)
		{
			return;
		}
		eventCollector.pointerDidMove();   
	} 
}
