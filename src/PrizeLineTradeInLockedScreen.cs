/*
 * Shows a modal screen for a locked puzzle, displaying its scene icon and scene number text, and
 * tells the shop screen that a pop-up screen is up while it is open. init stores the shop
 * reference and starts hidden; show_screen is ignored while the screen is already open;
 * dismiss_screen destroys the icon copy and hides the screen again.
 */
using UnityEngine;

public class PrizeLineTradeInLockedScreen : MonoBehaviour 
{
    [SerializeField] private GameObject m_scene_parent = null;
    [SerializeField] private TextMesh m_scene_text = null;

    private PackedSprite m_scene_icon = null;
    private bool m_screen_active = false;
    private ShopScreen m_shop_screen_ref = null;

	public void init(ShopScreen shop_screen)
	{
        m_shop_screen_ref = shop_screen;
        
        dismiss_screen();
    }

    /// <summary>
    /// Because calls are ignored while the screen is open, a second call cannot replace the icon. A
    /// fresh icon instance is placed at the origin of m_scene_parent at unit scale, after any
    /// earlier copy is destroyed.
    /// </summary>
    public void show_screen(Puzzle puzzle)
    {
        if(!m_screen_active)
        {
            m_screen_active = true;
            gameObject.SetActive(true);

            if(m_shop_screen_ref)
            {
                m_shop_screen_ref.set_display_pop_up_screen(true);
            }

            if(puzzle)
            {
                if(m_scene_icon != null)
                {
                    Destroy(m_scene_icon.gameObject);
                }

                if(m_scene_parent != null)
                {
                    m_scene_icon = (PackedSprite)Instantiate(puzzle.get_scene_icon());
                    m_scene_icon.transform.parent = m_scene_parent.transform;
                    m_scene_icon.transform.localPosition = Vector3.zero;
                    m_scene_icon.transform.localScale = Vector3.one;
                }

                if(m_scene_text != null)
                {
                    m_scene_text.text = puzzle.get_scene_number_text();
                }
            }
        }
    }

    /// <summary>
    /// Also runs from init while the screen is already hidden; clearing m_scene_icon keeps the next
    /// show_screen from destroying a stale copy.
    /// </summary>
    public void dismiss_screen()
    {
        if(m_shop_screen_ref)
        {
            m_shop_screen_ref.set_display_pop_up_screen(false);
        }

        if(m_scene_icon != null)
        {
            GameObject.Destroy(m_scene_icon.gameObject);
            m_scene_icon = null;
        }

        m_screen_active = false;

        gameObject.SetActive(false);
    }

    public bool is_screen_active()
    {
        return m_screen_active;
    }
}
