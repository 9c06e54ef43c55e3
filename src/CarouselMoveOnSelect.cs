/*
 * Moves a slot's geometry between its idle place under the slot and a show place higher up the
 * hierarchy, either at once (snap) or animated. The show position defaults to (0, selectedYPos,
 * selectedZPos) and the idle position to zero. When the slot is in a CarouselItemGroup,
 * GetPlacement may replace both with group offsets and may move the sibling items too. The
 * animated moves stop this component's running coroutines first, so a new move cancels one in
 * progress.
 */
using UnityEngine;

public class CarouselMoveOnSelect : MonoBehaviour
{
	public GameObject geometry;
	public float selectedYPos;
	public float moveTime = 0.15f;
	public float selectedZPos = -1.1f;
    public float selectDelay = 0.1f;
    /// <summary>
    /// Yaw passed to the head spinner. Each snap to the show place lowers it by 30 and wraps it
    /// into 0 to 360, e.g. 10 becomes -20 and then 340.
    /// </summary>
    private float snapPositionRotation = 250f;
    internal CarouselItemGroup itemGroup;

    public void snapToShowPosition()
    {
        if ( itemGroup != null )
        {
            // Inside a group the slot sits one level deeper, under the group's transform, so the
            // geometry goes up four parents instead of three.
            this.geometry.transform.parent = base.transform.parent.parent.parent.parent;
        }
        else
        {
            this.geometry.transform.parent = base.transform.parent.parent.parent;
        }
        
        Vector3 newPosition = new Vector3(0f, this.selectedYPos, this.selectedZPos);
        Vector3 newScale = Vector3.one;

        if ( itemGroup != null )
        {
            itemGroup.GetPlacement( this, true, ref newPosition, ref newScale, true );
        }
        
        this.geometry.transform.localPosition = newPosition;
        this.geometry.transform.localScale = newScale;
        CharacterHeadSpinner headSpinner = this.geometry.GetComponent<CharacterHeadSpinner>();
        if (headSpinner != null)
        {
            headSpinner.resetHeadRotation(0f, this.snapPositionRotation);
        }
        this.snapPositionRotation -= 30f;
        if (this.snapPositionRotation < 0f)
        {
            this.snapPositionRotation += 360f;
        }
    }
    
    public void snapToIdlePosition()
    {
        // The idle place is local to the slot itself.
        this.geometry.transform.parent = base.transform;

        Vector3 newPosition = Vector3.zero;
        Vector3 newScale = Vector3.one;

        if (itemGroup != null)
        {
            itemGroup.GetPlacement( this, false, ref newPosition, ref newScale, true );
        }
        this.geometry.transform.localPosition = newPosition;
        this.geometry.transform.localScale = newScale;
        CharacterHeadSpinner headSpinner = this.geometry.GetComponent<CharacterHeadSpinner>();
        if (headSpinner != null)
        {
            headSpinner.resetHeadRotation(0f, this.snapPositionRotation);
        }
    }

	public void carouselSlotWasSelected()
	{
		base.StopAllCoroutines();
        Vector3 newPosition = new Vector3(0f, this.selectedYPos, this.selectedZPos);
        Vector3 newScale = Vector3.one;
        if (itemGroup != null)
        {
            itemGroup.GetPlacement( this, true, ref newPosition, ref newScale, false );
        }
        // After selectDelay the geometry spins, is reparented, and then moves. The start values
        // are read after reparenting, so the move begins from where the geometry currently is in
        // the new parent's space.
        AnimationHelper.playAfterDelay( this, this.selectDelay, delegate
			{
				CharacterHeadSpinner headSpinner = this.geometry.GetComponent<CharacterHeadSpinner>();
				if (headSpinner != null)
				{
					headSpinner.resetHeadRotation(0f, this.snapPositionRotation);
				}

                if ( itemGroup != null )
                {
                    this.geometry.transform.parent = base.transform.parent.parent.parent.parent;
                }
                else
				{
                    this.geometry.transform.parent = base.transform.parent.parent.parent;
                }

                Vector3 startPosition = this.geometry.transform.localPosition;
                Vector3 startScale = this.geometry.transform.localScale;
                AnimationHelper.lerpMe( this, this.moveTime, delegate(float lerpValue)
                {
                    this.geometry.transform.localPosition = Vector3.Lerp( startPosition, newPosition, lerpValue );
                    this.geometry.transform.localScale = Vector3.Lerp( startScale, newScale, lerpValue );
                },
				delegate
				{
				}, Ellavex.SingletonMonobehaviour<AnimationHelper>.Instance.easeIn);
			});
	}

	public void carouselSlotWasDeselected()
	{
		// Stops any pending delayed select, so it cannot run after this deselect.
		base.StopAllCoroutines();
		this.geometry.transform.parent = base.transform;
		Vector3 startPosition = this.geometry.transform.localPosition;
		Vector3 startScale = this.geometry.transform.localScale;
        Vector3 newPosition = Vector3.zero;
        Vector3 newScale = Vector3.one;
        if (itemGroup != null)
        {
            itemGroup.GetPlacement( this, false, ref newPosition, ref newScale, false );
        }

        AnimationHelper.lerpMe( this, this.moveTime, delegate(float lerpValue)
        {
            this.geometry.transform.localPosition = Vector3.Lerp( startPosition, newPosition, lerpValue );
            this.geometry.transform.localScale = Vector3.Lerp( startScale, newScale, lerpValue );
        }, null, Ellavex.SingletonMonobehaviour<AnimationHelper>.Instance.easeOut);
	}
}
