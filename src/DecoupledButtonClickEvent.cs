/*
 * Posts the configured notification name, with this component as the note, on each click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DecoupledButtonClickEvent : MonoBehaviour, IPointerClickHandler
{
	public string notification;
	
	
	public void OnPointerClick(PointerEventData eventData)
	{
		NotificationServer.instance.postNotification(
			notification: notification,
			note: this);
	}
							
}
