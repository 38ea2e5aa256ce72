/*
 * Builds and refreshes the rewards panel for one collection set, with a slot per prize showing how
 * many are owned and a trade button for the whole set. `init` runs once. It copies the prize item
 * icons and the reward icon into place, wires button callbacks, and covers the slots with lock or
 * coming-soon icons. `update` must then be called again and again to keep counts, rank text,
 * trade-button visuals and lock icons in step with the set. Clicks open one of three trade-in
 * screens, but only while none of them is already active.
 */
using UnityEngine;

public class PrizesScreenComponent : MonoBehaviour
{
	/// <summary>
	/// One prize slot. The rarity is used to look up the prize when the slot is clicked, and the
	/// item icon is filled in by init at runtime rather than saved with the scene.
	/// </summary>
	[System.Serializable]
	private class PrizeUIDescription
	{
	    public CollectionSetManager.RarityTypes m_prize_rarity;
	    public UIButton m_button_parent;
	    public PackedSprite m_number_tab;
	    public TextMesh m_text_mesh;
	    [System.NonSerialized] public ItemBase m_item_icon;
	};
	
	/// <summary>
	/// Parts of the trade button. The original text material is captured in init so update can swap
	/// between it and the faded-out material.
	/// </summary>
	[System.Serializable]
	private class TradeButtonDescription
	{
		public UIButton m_trade_button;
		public PackedSprite m_arrow;
        public PackedSprite m_trade_image;
		public TextMesh m_trade_text;
		[System.NonSerialized] public Material m_original_text_material;
	}
	
    [SerializeField] private CollectionSet m_collection_set;
    [SerializeField] private TextMesh m_prizeline_title_text_mesh;
    [SerializeField] private TextMesh m_prizeline_rank_text_mesh;
    [SerializeField] private TextMesh m_prizeline_number_level_text_mesh;
    /// <summary>
    /// Slot i is paired with the collection set's prize at index i, both when icons are built in
    /// init and when counts are read in update.
    /// </summary>
    [SerializeField] private PrizeUIDescription[] m_prize_text_meshes;
    [SerializeField] private GameObject m_reward_position;
	[SerializeField] private TradeButtonDescription m_trade_button_description;
	[SerializeField] private float m_prize_scaling = 0.95f;
	[SerializeField] private string m_text_mesh_prefix = string.Empty;
	[SerializeField] private Material m_faded_out_font_material;
    [SerializeField] private PackedSprite m_locked_prize_icon;
    /// <summary>
    /// Holds one icon per prize slot plus a final entry for the reward position. update destroys
    /// them all and empties the array once the set is unlocked.
    /// </summary>
    private PackedSprite[]    m_locked_prize_icons;
    [SerializeField] private PackedSprite m_coming_soon_icon;
    private PrizeTradeInScreen m_prize_trade_in_screen;
    private PrizelineTradeInScreen m_prizeline_trade_in_screen;
	private PrizeLineTradeInLockedScreen m_prizeline_trade_in_locked_screen;
    /// <summary>
    /// Parallel to m_prize_text_meshes; a slot stays null when the set has no prize or item at that
    /// index.
    /// </summary>
    private ItemBase[] m_item_icons;
    private SpriteBase m_reward_icon;
    private GameObject m_rank_number_object;
	/// <summary>
	/// True between a press on the trade button and its release, move or release outside; while
	/// set, update shows the trade image static.
	/// </summary>
	private bool m_trade_button_pressed;
	
	/// <summary>
	/// With a null set, the panel is blanked into a coming-soon state and nothing is wired.
	/// Otherwise the screens are stored, callbacks and sounds are hooked up, icons are copied in,
	/// and lock icons are added if the set is locked.
	/// </summary>
	public void init( PrizeTradeInScreen prize_trade_in_screen, PrizelineTradeInScreen prizeline_trade_in_screen, PrizeLineTradeInLockedScreen prizeline_trade_in_locked_screen, CollectionSet collection_set)
	{
	    if(collection_set != null)
	    {
	        m_collection_set = collection_set;
	    }
	    else 
	    {
	        // initialise with default, "empty" values
	        m_prizeline_title_text_mesh.text = string.Empty;
	        m_prizeline_rank_text_mesh.text = string.Empty;
	        // Hides the rank number's parent and everything under it, since there is no rank to
	        // show.
	        UnityHelper.set_renderer_recursively(m_prizeline_number_level_text_mesh.transform.parent, false);
	        m_prizeline_number_level_text_mesh.text = string.Empty;
	        
	        m_trade_button_description.m_trade_text.text = string.Empty;
	        m_trade_button_description.m_trade_button.controlIsEnabled = false;
	        m_trade_button_description.m_arrow.GetComponent<Pulse>().disable();
	        // Pulse.disable restores the arrow's original scale, so this smaller scale is applied
	        // after it.
	        m_trade_button_description.m_arrow.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
	        
	        // One extra entry is reserved for the icon over the reward position.
	        m_locked_prize_icons = new PackedSprite[m_prize_text_meshes.Length + 1];
	        // blank the text and disable the collider for all prize buttons
	        for(int prize_index = 0; prize_index < m_prize_text_meshes.Length; ++prize_index)
	        {
	            m_locked_prize_icons[prize_index] = GameObject.Instantiate(m_coming_soon_icon) as PackedSprite;
                m_locked_prize_icons[prize_index].transform.parent = m_prize_text_meshes[prize_index].m_button_parent.transform;
                m_locked_prize_icons[prize_index].transform.localRotation = Quaternion.identity;
                // A local z of -3 puts these icons one step further along -z than the item icons,
                // which sit at -2 in the same parent.
                m_locked_prize_icons[prize_index].transform.localPosition = new Vector3(0.0f, 0.0f, -3);
                m_locked_prize_icons[prize_index].transform.localScale = Vector3.one * m_prize_scaling;
                m_locked_prize_icons[prize_index].gameObject.layer = gameObject.layer;
	            
	            m_prize_text_meshes[prize_index].m_text_mesh.text = string.Empty;
	            m_prize_text_meshes[prize_index].m_button_parent.controlIsEnabled = false;
	        }
            // The last entry covers the reward, and is scaled 1.15 times larger than the slot
            // icons.
            m_locked_prize_icons[m_locked_prize_icons.Length - 1] = GameObject.Instantiate(m_coming_soon_icon) as PackedSprite;
            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.parent = m_reward_position.transform;
            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localRotation = Quaternion.identity;
            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localPosition = new Vector3(0.0f, 0.0f, -2);
            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localScale = Vector3.one * m_prize_scaling * 1.15f;
            m_locked_prize_icons[m_locked_prize_icons.Length - 1].gameObject.layer = gameObject.layer;
	        
	        return;
	    }
	    
		m_prize_trade_in_screen = prize_trade_in_screen;
	    m_prizeline_trade_in_screen = prizeline_trade_in_screen;
		m_prizeline_trade_in_locked_screen = prizeline_trade_in_locked_screen;
		
		if(m_prizeline_trade_in_screen)
		{
			// Lets the prizeline trade screen call back after a trade; activate_trade_in_effects
			// filters by set identifier.
			m_prizeline_trade_in_screen.register_prizeline_traded_delegate(activate_trade_in_effects);
		}
		
		SoundManagerPaplinko sound_manager = SoundManagerPaplinko.get_instance();
		
		if(m_collection_set)
		{
			if(m_trade_button_description.m_trade_button)
			{
				m_trade_button_description.m_trade_button.AddInputDelegate(trade_in_prizeline);
				
				if(sound_manager)
				{
					// Replaces the button's click sound with the one the sound manager returns for
					// that prefab.
					m_trade_button_description.m_trade_button.soundOnClick = sound_manager.get_audio_source_from_prefab(m_trade_button_description.m_trade_button.soundOnClick);
				}
			}
			
			if(m_trade_button_description.m_trade_text)
			{
			    // Reading .material gives this renderer its own material instance. update later
			    // compares against this reference to tell which material is currently applied.
			    m_trade_button_description.m_original_text_material = m_trade_button_description.m_trade_text.GetComponent<Renderer>().material;
			}
			
			if(m_prizeline_title_text_mesh)
			{
				m_prizeline_title_text_mesh.text = m_collection_set.get_display_name();
			}
			
			if(m_prizeline_number_level_text_mesh)
			{
				 // The rank number's parent object, which update shows or hides depending on
				 // whether the set has been traded once.
				 m_rank_number_object = m_prizeline_number_level_text_mesh.transform.parent.gameObject;
			}
			
            m_item_icons = new ItemBase[m_prize_text_meshes.Length];
			for(int prize_index = 0; prize_index < m_prize_text_meshes.Length; ++prize_index)
			{
				m_prize_text_meshes[prize_index].m_button_parent.AddInputDelegate(trade_in_individual_prize);
				
				if(sound_manager)
				{
					m_prize_text_meshes[prize_index].m_button_parent.soundOnClick = sound_manager.get_audio_source_from_prefab(m_prize_text_meshes[prize_index].m_button_parent.soundOnClick);
				}
				
				Prize prize = m_collection_set.get_prize_script_by_index(prize_index);
				
				if(prize && prize.get_item())
				{
				    m_item_icons[prize_index] = GameObject.Instantiate(prize.get_item()) as ItemBase;
					m_item_icons[prize_index].transform.parent = m_prize_text_meshes[prize_index].m_button_parent.transform;
					m_item_icons[prize_index].transform.localRotation = Quaternion.identity;
					m_item_icons[prize_index].transform.localPosition = new Vector3(0.0f, 0.0f, -2);
					m_item_icons[prize_index].transform.localScale = Vector3.one * m_prize_scaling;
                    m_item_icons[prize_index].gameObject.layer = gameObject.layer;
					// Removes the trail and all child objects so the copy acts as a plain icon.
					// Destroy only takes effect at the end of the frame, so removing children
					// while iterating the transform is fine.
					TrailRenderer trailrenderer = m_item_icons[prize_index].gameObject.GetComponent<TrailRenderer>();
					if(trailrenderer)
					{
						Destroy(trailrenderer);
					}
					foreach(Transform child in m_item_icons[prize_index].transform)
					{
						Destroy(child.gameObject);
					}
					
					// Stored on the slot so trade_in_individual_prize can pass the icon to the
					// trade screen.
					m_prize_text_meshes[prize_index].m_item_icon = m_item_icons[prize_index];
				}
			}
			
			if(m_reward_position)
			{
				m_reward_icon = m_collection_set.get_trade_in_icon_copy();
				
				if(m_reward_icon)
				{
				    // Assigning a new parent keeps the world transform and so changes localScale;
				    // the saved scale is reapplied afterwards.
				    Vector3 reward_scale = m_reward_icon.transform.localScale;
					m_reward_icon.transform.parent = m_reward_position.transform;
					m_reward_icon.transform.localPosition = new Vector3(0.0f, 0.0f, -1);
					m_reward_icon.transform.localScale = reward_scale;
				}
			}
			
            // Refreshes the lock state before it is read.
            m_collection_set.check_collection_locked();
			if(m_collection_set.is_collection_locked())
			{
			    // Uses the locked icon instead of the coming-soon icon, with the same layout as
			    // the null-set branch.
			    m_locked_prize_icons = new PackedSprite[m_prize_text_meshes.Length + 1];
			    for(int prize_index = 0; prize_index < m_prize_text_meshes.Length; ++prize_index)
			    {
			        m_locked_prize_icons[prize_index] = GameObject.Instantiate(m_locked_prize_icon) as PackedSprite;
		            m_locked_prize_icons[prize_index].transform.parent = m_prize_text_meshes[prize_index].m_button_parent.transform;
		            m_locked_prize_icons[prize_index].transform.localRotation = Quaternion.identity;
		            m_locked_prize_icons[prize_index].transform.localPosition = new Vector3(0.0f, 0.0f, -3);
		            m_locked_prize_icons[prize_index].transform.localScale = Vector3.one * m_prize_scaling;
                    m_locked_prize_icons[prize_index].gameObject.layer = gameObject.layer;
			    }
                m_locked_prize_icons[m_locked_prize_icons.Length - 1] = GameObject.Instantiate(m_locked_prize_icon) as PackedSprite;
	            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.parent = m_reward_position.transform;
	            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localRotation = Quaternion.identity;
	            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localPosition = new Vector3(0.0f, 0.0f, -2);
	            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localScale = Vector3.one * m_prize_scaling * 1.15f;
                m_locked_prize_icons[m_locked_prize_icons.Length - 1].gameObject.layer = gameObject.layer;
			}
		}
	}
	
	/// <summary>
	/// Receives trade notifications for every set. It pulses the rank text for two seconds only
	/// when the identifier matches this panel's set.
	/// </summary>
	public void activate_trade_in_effects(int identifier)
	{
		if(m_collection_set && identifier == m_collection_set.get_identifier())
		{
			GameUIManager game_ui_manager = GameUIManager.get_instance();
			GameUIManager.PulsatingTextCoroutineDataSet pulsating_coroutine_data_set = new GameUIManager.PulsatingTextCoroutineDataSet();
			if(game_ui_manager && m_prizeline_rank_text_mesh)
			{
				game_ui_manager.pulsate_text(m_prizeline_rank_text_mesh.transform, pulsating_coroutine_data_set, 2.0f);
			}
		}
	}

	/// <summary>
	/// The lowercase name means Unity does not call this itself; the owner must call it to refresh
	/// the panel from the set's current state.
	/// </summary>
	public void update()
	{
		if(m_collection_set)
		{
			if(m_prizeline_rank_text_mesh)
			{
				if(m_collection_set.get_has_traded_once())
				{
					m_prizeline_rank_text_mesh.text = m_collection_set.get_trade_in_rank_display_string();
				}
				else
				{
					m_prizeline_rank_text_mesh.text = string.Empty;
				}
			}
			
			if(m_prizeline_number_level_text_mesh)
			{
				if(m_collection_set.get_has_traded_once())
				{
					 // Shows the level counted from one, so a rank level of 0 is displayed as "1".
					 m_prizeline_number_level_text_mesh.text = (m_collection_set.get_trade_in_rank_level() + 1).ToString();
				}
				else
				{
					m_prizeline_number_level_text_mesh.text = string.Empty;
				}
			}
		

		    // Toggles the object only when its state differs from whether a trade has happened.
		    if(m_rank_number_object && !m_rank_number_object.activeInHierarchy && m_collection_set.get_has_traded_once())
		    {
		        m_rank_number_object.SetActive(true);
		    }
		    else if(m_rank_number_object && m_rank_number_object.activeInHierarchy && !m_collection_set.get_has_traded_once())
		    {
		        m_rank_number_object.SetActive(false);
		    }
			
			int collected_prize_count = 0;
			
			for(int prize_index = 0; prize_index < m_prize_text_meshes.Length; ++prize_index)
			{
				Prize prize = m_collection_set.get_prize_script_by_index(prize_index);
				if(prize && m_prize_text_meshes[prize_index] != null)
				{
					// Counts slots that hold at least one copy, not the total number of copies.
					collected_prize_count += (prize.get_num_collected() > 0) ? 1 : 0;
					if(m_prize_text_meshes[prize_index].m_text_mesh)
					{
						// For example, a prefix of "x" and 3 collected shows "x3".
						m_prize_text_meshes[prize_index].m_text_mesh.text = m_text_mesh_prefix + prize.get_num_collected();
					}
					
					if(m_prize_text_meshes[prize_index].m_number_tab)
					{
						if( prize.get_num_collected() == 0 )
						{
							m_prize_text_meshes[prize_index].m_number_tab.RevertToStatic();
						}
						else
						{
							m_prize_text_meshes[prize_index].m_number_tab.PlayAnim();
						}
					}
				}
			}
			
			// With exactly four slots collected, the arrow animates and pulses and the text gets
			// its original material back. Any other count resets the arrow and image and fades the
			// text.
			if(collected_prize_count == 4)
			{
				if(m_trade_button_description.m_arrow)
				{
				    m_trade_button_description.m_arrow.PlayAnim();
				    if(m_trade_button_description.m_arrow.GetComponent<Pulse>() != null)
				    {
				        m_trade_button_description.m_arrow.GetComponent<Pulse>().enable();
				    }
				}

				if(m_trade_button_description.m_trade_image)
				{
					// While the button is held down, the image stays static instead of animating.
					if( !m_trade_button_pressed )
						m_trade_button_description.m_trade_image.PlayAnim();
					else
						m_trade_button_description.m_trade_image.RevertToStatic();
				}

				if(m_trade_button_description.m_original_text_material && m_trade_button_description.m_trade_text.GetComponent<Renderer>().material != m_trade_button_description.m_original_text_material)
				{
					m_trade_button_description.m_trade_text.GetComponent<Renderer>().material = m_trade_button_description.m_original_text_material;
				}
			}
			else
			{
				if(m_trade_button_description.m_arrow)
				{
				    m_trade_button_description.m_arrow.RevertToStatic();
				    if(m_trade_button_description.m_arrow.GetComponent<Pulse>() != null)
				    {
				        m_trade_button_description.m_arrow.GetComponent<Pulse>().disable();
				    }
				}
				
				if(m_trade_button_description.m_trade_image)
				{
					m_trade_button_description.m_trade_image.RevertToStatic();
				}
				
				// Swaps only when the original is still applied, so the faded material is not
				// assigned again every frame.
				if(
					m_trade_button_description.m_original_text_material && 
					m_faded_out_font_material && 
					m_trade_button_description.m_trade_text.GetComponent<Renderer>().material == m_trade_button_description.m_original_text_material)
				{
					m_trade_button_description.m_trade_text.GetComponent<Renderer>().material = m_faded_out_font_material;
				}
			}
			
            m_collection_set.check_collection_locked();
			// Once unlocked, every lock or coming-soon icon is destroyed. The array is replaced
			// with an empty one so later calls skip the loop.
			if(!m_collection_set.is_collection_locked() && m_locked_prize_icons != null)
			{
			    for(int prize_index = 0; prize_index < m_locked_prize_icons.Length; ++prize_index)
			    {
			        Destroy(m_locked_prize_icons[prize_index].gameObject);
			    }
			    m_locked_prize_icons = new PackedSprite[0];
			}
		}
	}
	
	/// <summary>
	/// Acts only on release and only when no trade screen is open. It finds the clicked slot by
	/// comparing game objects, then opens either the single-prize trade screen or the locked screen
	/// with the set's lock puzzle.
	/// </summary>
	private void trade_in_individual_prize(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE && !is_screen_open())
		{
			foreach(PrizeUIDescription prize_ui_description in m_prize_text_meshes)
			{
				if(ptr.targetObj.gameObject == prize_ui_description.m_button_parent.gameObject)
				{
					if(!m_collection_set.is_collection_locked() && m_prize_trade_in_screen)
					{
						// The prize is found by the slot's rarity, not by its index.
						m_prize_trade_in_screen.show_screen(m_collection_set, m_collection_set.find_prize_with_rarity(prize_ui_description.m_prize_rarity), prize_ui_description.m_item_icon.gameObject);
					}
					else if( m_prizeline_trade_in_locked_screen )
					{
						m_prizeline_trade_in_locked_screen.show_screen(m_collection_set.get_lock_puzzle());
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Tracks whether the button is held from its pointer events. On release with no screen open,
	/// it opens the full prizeline trade screen with the copied item icons and reward icon, or the
	/// locked screen if the set is locked.
	/// </summary>
	private void trade_in_prizeline(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
		    m_trade_button_pressed = true;
		}
		
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OUTSIDE)
		{
		    m_trade_button_pressed = false;
		}
		
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{
			m_trade_button_pressed = false;
			if(!is_screen_open())
			{
				if(!m_collection_set.is_collection_locked() && m_prizeline_trade_in_screen)
				{
					m_prizeline_trade_in_screen.show_screen(m_collection_set, m_item_icons, m_reward_icon);
				}
				else if( m_prizeline_trade_in_locked_screen )
				{
					m_prizeline_trade_in_locked_screen.show_screen(m_collection_set.get_lock_puzzle());
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true if any of the three trade screens that were given to init is active; screens
	/// that are missing are skipped.
	/// </summary>
	private bool is_screen_open()
	{
		if(m_prize_trade_in_screen && m_prize_trade_in_screen.is_screen_active())
			return true;
		
		if(m_prizeline_trade_in_screen && m_prizeline_trade_in_screen.is_screen_active())
			return true;
			
		if(m_prizeline_trade_in_locked_screen && m_prizeline_trade_in_locked_screen.is_screen_active())
			return true;
		
		return false;
	}
}
