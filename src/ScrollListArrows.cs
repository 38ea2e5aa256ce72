using UnityEngine;

/// <summary>
/// Page control for the UIScrollList on this object: each list item is a page. ButtonSound is the
/// arrows' click sound, which the sound manager swaps for its own source.
/// </summary>
public class ScrollListArrows : MonoBehaviour
{
	[SerializeField] private AudioSource m_button_sound = null;

	public AudioSource ButtonSound { get { return m_button_sound; } set { m_button_sound = value; } }

	public void go_to_page_number(int page, float seconds)
	{
		UIScrollList scroll_list = GetComponent<UIScrollList>();
		if (scroll_list)
		{
			scroll_list.ScrollToItem(page, seconds);
		}
	}
}
