/// <summary>
/// A scrolling list that controller navigation can scroll and page.
/// </summary>
public interface IScrollPanel
{
	void Scroll(float amount);
	void EndScroll();
	void ShowPreviousList();
	void ShowNextList();
}
