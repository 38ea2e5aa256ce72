using UnityEngine;

/// <summary>
/// A generic popup class.
/// </summary>
public class GenericPopup : MonoBehaviour
{
	/// <summary>
	/// The title text mesh.
	/// </summary>
	[SerializeField]
	private TextMesh m_title_text_mesh = null;

	/// <summary>
	/// The description text mesh.
	/// </summary>
	[SerializeField]
	private TextMesh m_description_text_mesh = null;

	/// <summary> /// Gets or sets a value indicating whether this <see cref="GenericPopup"/> is show the popup.
	/// </summary>
	/// <value>
	/// <c>true</c> if show the popup; otherwise, <c>false</c>.
	/// </value>
	public bool IsShowing { get; private set; }

	/// <summary>
	/// Shows the popup that is requested to be shown through show_popup message.
	/// Opens up the popup with the title and description.
	/// </summary>
	public void show_popup(string title, string description)
	{
		// Text is set before activation so the first frame shown already has the new content.
		m_title_text_mesh.text = title;
		m_description_text_mesh.text = description;
		gameObject.SetActive(true);
		IsShowing = true;
	}

	/// <summary>
	/// Dismisses the popup. It doesnt destroy the game object, just deactivates it. Can be called multiple times.
	/// </summary>
	public void dismiss()
	{
		// Safe to repeat; deactivating an inactive object does nothing and the flag just stays
		// false.
		gameObject.SetActive(false);
		IsShowing = false;
	}
}
