using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Routes carousel pointer events by screen height: touches above yCutoffForNubbins go to the
/// nubbins row, all others to the character row.
/// </summary>
public  class CarouselUIInputCapture : MonoBehaviour ,IPointerUpHandler, IPointerDownHandler, IDragHandler, IPointerExitHandler, IMoveHandler
{
  public CarouselInputHandler inputHandler;
  public RectTransform myRect;
  /// <summary>
  /// Fraction of screen height, 0 at the bottom and 1 at the top; at 0.66 on a 1000 pixel tall
  /// screen, touches above y 660 count as nubbins.
  /// </summary>
  public float yCutoffForNubbins = 0.66f;

  public void OnPointerUp(PointerEventData eventData)
  {
    if (inputHandler == null) return;

    //convert the y position into a percentage of the height of the screen
    float percentHeight = ((float)eventData.position.y) / ((float)Screen.height);
    if (percentHeight > yCutoffForNubbins)
    { // nubbins up
      inputHandler.touchUpNubbins(eventData);
    }
    else
    { //character up
      inputHandler.touchUpCharacters(eventData);
    }
  }

  public void OnPointerDown(PointerEventData eventData)
  {
    if (inputHandler == null) return;
    float percentHeight = ((float)eventData.position.y) / ((float)Screen.height);
    if (percentHeight > yCutoffForNubbins)
    { // nubbins down
      inputHandler.touchDownNubbins(eventData);
    }
    else
    { //character down
      inputHandler.touchDownCharacters(eventData);
    }
  }

  /// <summary>
  /// A pointer leaving the area is treated as a touch up, so a drag that exits still ends; skipped
  /// while full widescreen is on.
  /// </summary>
  public void OnPointerExit(PointerEventData eventData)
  {
    if (inputHandler == null) return;
    if (DebugSettings.fullWidescreenIsOn) return;
    //convert the y position into a percentage of the height of the screen
    float percentHeight = ((float)eventData.position.y) / ((float)Screen.height);
    if (percentHeight > yCutoffForNubbins)
    { // nubbins up
      inputHandler.touchUpNubbins(eventData);
    }
    else
    { //character up
      inputHandler.touchUpCharacters(eventData);
    }
  }

  public void OnDrag(PointerEventData eventData)
  {
    if (inputHandler == null) return;

    //convert the y position into a percentage of the height of the screen
    float percentHeight = ((float)eventData.position.y) / ((float)Screen.height);
    if (percentHeight > yCutoffForNubbins)
    { // nubbins drag
      inputHandler.handleDragNubbins(eventData);
    }
    else
    { //character drag
      inputHandler.handleDragCharacters(eventData);
    }
  }
  /// <summary>
  /// Left empty so that move navigation does nothing on the carousel.
  /// </summary>
  public void OnMove(AxisEventData eventData)
  {

  }

  /// <summary>
  /// After this, every handler returns early until inputHandler is set again.
  /// </summary>
  public void panelDidMoveOut()
  {
    inputHandler = null;
  }

} 
