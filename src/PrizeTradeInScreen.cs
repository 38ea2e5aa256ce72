/*
 * Runs the screen for trading in collected copies of a prize, one copy per trade, for a reward
 * value shown per prize. show_screen records the collection set and prize, copies the prize icon,
 * and calls set_up_screen, which refreshes the count, button state, message and reward from the
 * prize's current count. A trade goes through display_confirm, which asks for confirmation when
 * exactly one copy is left and otherwise trades straight away. trade_in logs a metric, trades one
 * copy, pulses the count and refreshes the screen, closing it when the count reaches zero. init
 * records the count text's resting scale, which the refresh and the pulse restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrizeTradeInScreen : MonoBehaviour
{
	/// <summary>
	/// Seconds for each half of the pulse, so the whole grow-and-shrink takes about twice this.
	/// </summary>
	private const float c_time_to_pulse = 0.25f;

	[SerializeField] private PackedSprite m_number_tab = null;
	[SerializeField] private TextMesh m_number_text_mesh = null;
	[SerializeField] private TextMesh m_description_text_mesh = null;
	[SerializeField] private UIButton m_trade_in_button = null;
    [SerializeField] private GameObject m_prize_icon_location = null;
    [SerializeField] private GameObject m_trade_in_icon_location = null;
    [SerializeField] private TextMesh m_number_to_trade_in_text_mesh = null;
    [SerializeField] private TextMesh m_reward_text_mesh = null;
    [SerializeField] private PackedSprite m_number_to_trade_in_packed_sprite = null;
    [SerializeField] private string m_can_trade_in_message = "do you wish to\ntrade in?";
    [SerializeField] private string m_cannot_trade_in_message = "No Prize to\ntrade in";
    [SerializeField] private AudioSource m_button_ok_sound = null;
    [SerializeField] private AudioSource m_button_purchase_sound = null;
    [SerializeField] private GameObject m_confirmation_screen = null;
	
    private Prize m_prize = null;
    private CollectionSet m_collection_set = null;
	private bool m_screen_active = false;
	private GameObject m_prize_icon = null;
	/// <summary>
	/// Set only when both the collection set manager and the reward text exist.
	/// </summary>
	private int m_trade_in_value_per_prize = 0;
    private Vector3 m_number_text_mesh_scale = Vector3.one;
	
	public void init()
	{
		dismiss_screen();
        hide_confirm();

        if(m_number_text_mesh)
        {
            m_number_text_mesh_scale = m_number_text_mesh.transform.localScale;
        }
	}

	public void show_screen(CollectionSet collection_set, Prize prize, GameObject prize_icon)
	{
		if(!m_screen_active)
		{
			m_screen_active = true;
			gameObject.SetActive(true);

            m_collection_set = collection_set;
            m_prize = prize;

            if(prize_icon)
			{
				m_prize_icon = (GameObject)Instantiate(prize_icon);
				m_prize_icon.transform.parent = m_prize_icon_location.transform;
				// Local offset of -0.5 on z from the icon location.
				m_prize_icon.transform.localPosition = (Vector3.back * 0.5f);
				m_prize_icon.transform.localScale = Vector3.one;
			}

			set_up_screen();
		}
	}

    private void set_up_screen()
    {
        if(m_prize)
        {
            // With copies available, the amount per trade reads 1 and the button is enabled. The
            // number sprite plays animation 0 when exactly one copy remains and reverts to static
            // otherwise.
            if(m_prize.get_num_collected() > 0)
            {
                if(m_number_to_trade_in_text_mesh)
                {
                    m_number_to_trade_in_text_mesh.text = "1";
                }

                if(m_number_tab)
                {
                    m_number_tab.PlayAnim( 0 );
                }

                if(m_trade_in_button)
                {
                    m_trade_in_button.controlIsEnabled = true;
                }

                if(m_description_text_mesh)
                {
                    m_description_text_mesh.text = m_can_trade_in_message;
                }

                if(m_number_to_trade_in_packed_sprite)
                {
                    if (m_prize.get_num_collected() == 1)
                    {
                        m_number_to_trade_in_packed_sprite.PlayAnim(0);
                    }
                    else
                    {
                        m_number_to_trade_in_packed_sprite.RevertToStatic();
                    }
                }
            }
            else
            {
                if(m_number_to_trade_in_text_mesh)
                {
                    m_number_to_trade_in_text_mesh.text = "0";
                }

                if(m_number_tab)
                {
                    m_number_tab.RevertToStatic();
                }

                if(m_trade_in_button)
                {
                    m_trade_in_button.controlIsEnabled = false;
                }

                if(m_description_text_mesh)
                {
                    m_description_text_mesh.text = m_cannot_trade_in_message;
                }

                if(m_number_to_trade_in_packed_sprite)
                {
                    m_number_to_trade_in_packed_sprite.PlayAnim(1);
                }
            }

            if (m_number_text_mesh)
            {
                // The scale is restored so a refresh during a pulse does not leave the count
                // enlarged.
                m_number_text_mesh.transform.localScale = m_number_text_mesh_scale;
                m_number_text_mesh.text = m_prize.get_num_collected().ToString();
            }

            CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();

            if(collection_set_manager && m_reward_text_mesh)
            {
                // The reward depends only on the prize's rarity.
                m_trade_in_value_per_prize = collection_set_manager.get_prize_trade_in_value(m_prize.get_rarity_type());
                m_reward_text_mesh.text = m_trade_in_value_per_prize.ToString();
            }
        }
    }

    /// <summary>
    /// Exactly one copy left opens the confirmation screen, and two or more trade at once. With
    /// zero copies the else branch also runs, so trade_in then logs the metric and closes the
    /// screen.
    /// </summary>
    public void display_confirm()
    {
        //check if only this prize remains, if so display the confirmation screen.
        if(m_prize && m_prize.get_num_collected() == 1)
        {
            if(m_confirmation_screen)
            {
                if (m_button_ok_sound != null)
                {
                    m_button_ok_sound.Play();
                }
                m_confirmation_screen.SetActive(true);
            }
        }
        else
        {
            //otherwise just trade it in
            if (m_button_purchase_sound != null)
            {
                m_button_purchase_sound.Play();
            }
            trade_in();
        }
    }

    public void hide_confirm()
    {
        if(m_confirmation_screen)
        {
            m_confirmation_screen.SetActive(false);
        }
    }

	/// <summary>
	/// The metric is logged before the count is checked. The count is read again after the trade:
	/// for example, 1 copy trades to 0, and dismiss_screen deactivates the object, which also stops
	/// the pulse coroutine just started.
	/// </summary>
	public void trade_in()
	{
        if(m_prize != null)
        {
            track_trade_in_metrics(m_prize);
            if(m_prize.get_num_collected() > 0)
            {
                m_collection_set.trade_in_prize(m_prize.get_rarity_type(), 1);
            
                StartCoroutine(pulse_number_text_mesh());

                set_up_screen();
            }

            if(m_prize.get_num_collected() == 0)
            {
                dismiss_screen();
            }
        }
    }

    private void track_trade_in_metrics(Prize prize)
    {
        string collection_name = string.Empty;
        CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
        if(collection_set_manager != null)
        {
            ItemBase item_base = prize.get_item();
            if(item_base != null)
            {
                CollectionSet collectionSet = collection_set_manager.find_collection_set(item_base.get_collection_identifier());
                if(collectionSet != null)
                {
                    collection_name = UnityHelper.remove_whitespace(collectionSet.get_display_name());
                }
            }
        }

        // The collection name stays empty if the manager, the item or the set lookup is missing.
        MetricEventData eventData = new MetricEventData("Traded", "Items", new Dictionary<string, string>{ {"Name", prize.get_name()},{"Type", "Prize"},{"CollectionName", collection_name }});
        MetricsManager.Instance.track_event(eventData, MetricsLevel.IMPORTANT);
    }

    public void dismiss_screen()
    {
        if(m_prize_icon)
        {
            GameObject.Destroy(m_prize_icon);
            m_prize_icon = null;
        }

        m_screen_active = false;

        gameObject.SetActive(false);

        hide_confirm();
    }

    public bool is_screen_active()
    {
        return m_screen_active;
    }

    /// <summary>
    /// In play mode, keeps the object hidden if something activates it without show_screen having
    /// been called.
    /// </summary>
    public void OnEnable()
    {
        if(Application.isPlaying && !m_screen_active)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Scales the count text up to twice its resting scale, then back down, each over
    /// c_time_to_pulse seconds. For example, a resting scale of (1,1,1) reaches (2,2,2) after about
    /// 0.25 s and ends exactly on the resting scale.
    /// </summary>
    public IEnumerator pulse_number_text_mesh()
    {
        if (m_number_text_mesh)
        {
            Vector3 final_scale = m_number_text_mesh_scale + m_number_text_mesh_scale;
            float inverse_time = 1 / c_time_to_pulse;

            for (float t = 0; t < 1; t += Time.deltaTime * inverse_time)
            {
                m_number_text_mesh.transform.localScale = Vector3.Lerp(m_number_text_mesh_scale, final_scale, t);

                yield return new WaitForEndOfFrame();
            }

            for (float t = 0; t < 1; t += Time.deltaTime * inverse_time)
            {
                m_number_text_mesh.transform.localScale = Vector3.Lerp(final_scale, m_number_text_mesh_scale, t);

                yield return new WaitForEndOfFrame();
            }

            m_number_text_mesh.transform.localScale = m_number_text_mesh_scale;
        }
    }
}
