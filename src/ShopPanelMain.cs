using UnityEngine;

public class ShopPanelMain : MonoBehaviour
{
	/*
	 * This is a Singleton pattern!
	*/
	
	//the singleton instance (a static reference to this class)
	private static ShopPanelMain s_instance = null;
	
	[SerializeField]
	private EffectsScreen m_effects_screen_instance = null;
	public EffectsScreen EffectsScreenInstance
	{
		get { return m_effects_screen_instance; }
	}
	
	/**
	 * This is the scroll list that we can quickly access to hide/show, etc.  
	 */
	[SerializeField]
	private UIScrollList m_shop_scroll_list = null;
	public UIScrollList ShopScrollList
	{
		get{return m_shop_scroll_list;}
	}
	
	/**
	 * This is the parent game object that houses all our ui elements that we can
	 * quickly access (and therefore hide/show) those elements
	 */
	[SerializeField]
	private GameObject m_shop_panel = null;
	public GameObject ShopPanel
	{
		get { return m_shop_panel; }
	}
	
	[SerializeField]
	private TextMesh m_coin_text = null;
	[SerializeField]
	private TextMesh m_ball_text = null;
	[SerializeField]
	private TextMesh m_bucks_text = null;
	
	/**
	 * Since we are a singleton we need to make sure that we are what is left when we get loaded
	 */
	private void Awake()
	{
		//were we already referenced or not?
		if(ShopPanelMain.s_instance == null)
		{
			//we're not so since this is an Awake its the first one loaded so we win
			ShopPanelMain.s_instance = this;
		}
		
		//the following few lines don't really need to be part of this class but I needed
		//a place to put them and this class gets loaded later in the scene graph that GUIManager
		//does so I figured I might as well put them here instead and not worry that the
		//ui panels didn't get properly setup in the manager because they weren't passed
		//in through the inspector (I really just don't want to have to do any more drag
		//and drop in the editor for the general build anyway beyond the need to hook up
		//the sounds for the various ui buttons.)
		GameUIManagerPaplinko gui_mgr = GameUIManagerPaplinko.get_instance_paplinko();
		// Everything below depends on the GUI manager singleton; without it the panel gets no
		// parent, no button wiring, no sounds, no currency text and no intro animation.
		if(gui_mgr)
		{
			// The shop panel is registered with the GUI manager before its buttons are given that
			// manager as their panel manager.
			gui_mgr.AddChild(m_shop_panel);
			//get our pane list so that we can make sure any UIBtnChangePanel scripts know
			//how to set and get their ui panel manager much quicker (which will hopefully fix
			//the push notification crash
			UIBtnChangePanel[] btn_pnls = m_shop_panel.GetComponentsInChildren<UIBtnChangePanel>();
			foreach(UIBtnChangePanel current_item in btn_pnls)
			{
				// Buttons that already have a panel manager set in the inspector keep it; only the
				// empty ones are pointed at the GUI manager.
				if(current_item.panelManager == null)
					current_item.panelManager = gui_mgr;
			}
			
			//hook sounds to the assets we use on this scene that we didn't place in the
			//scene by drag and drop in the editor
			attach_sound_assets();
			
			//Hook up the Currency Text Hookup
			Player local_player = Player.get_instance();
			// Without a local player the three counters stay as authored in the scene, but the
			// intro animation still runs.
			if(local_player != null)
			{
				// Each counter takes two calls: the hookup tags the text mesh with its type, then
				// the second call binds the getter that supplies its value.
				gui_mgr.add_ui_text_mesh_hookup(m_coin_text, string.Empty, string.Empty, GameUIManager.TextMeshType.CURRENCY_COUNT);
				// Hook into the local Player's inherent currency amount.  It will always drift to the right value...:)
				gui_mgr.add_ui_text_mesh(m_coin_text, string.Empty, string.Empty, local_player.get_current_bonus_currency);
				
				gui_mgr.add_ui_text_mesh_hookup(m_ball_text, string.Empty, string.Empty, GameUIManager.TextMeshType.CONSUMABLE_COUNT);
				// Hook into the local Player's inherent currency amount.  It will always drift to the right value...:)
				gui_mgr.add_ui_text_mesh(m_ball_text, string.Empty, string.Empty, local_player.get_current_consumable_count);
				
				gui_mgr.add_ui_text_mesh_hookup(m_bucks_text, string.Empty, string.Empty, GameUIManager.TextMeshType.PREMIUM_CURRENCY_COUNT);
				// Hook into the local Player's inherent currency amount.  It will always drift to the right value...:)
				gui_mgr.add_ui_text_mesh(m_bucks_text, string.Empty, string.Empty, local_player.get_current_premium_currency);
				
			}
			
			//Now that we are setup kick off our intro animation
			gui_mgr.invoke_panel_scene_loaded( "Shop_Panel" );
		}
	}
	
	/**
	 * Provides a reference to the singleton instance of this class
	 * 
	 * @returns:  the singleton instance
	 */
	public static ShopPanelMain get_instance()
	{
		// Returns null until some instance has run Awake. A later duplicate never replaces the
		// first, but still wires its own panel.
		return (ShopPanelMain.s_instance);
	}
	
	/**
	 * This method attaches the sound assets to some of the items on this screen
	 * that didn't already have sounds.  This should give us parity with the other
	 * screens. 
	 */
	public void attach_sound_assets()
	{
		// This only checks that some instance exists, not that it is this one; the buttons
		// searched are always this object's own.
		if( ShopPanelMain.s_instance != null)
		{
			//look through all our child ui buttons
			//add the sound prefab audio source to the ui buttons
			//that didn't already have one
			UIButton[] btns = m_shop_panel.GetComponentsInChildren<UIButton>();
			SoundManagerPaplinko sound_manager = SoundManagerPaplinko.get_instance();
			if(sound_manager)
			{
				if(btns != null)
				{
					foreach(UIButton current in btns)
					{
						// Only buttons that already have a click sound get theirs swapped; buttons
						// with no sound are left silent.
						if(current != null && current.soundOnClick != null)
							current.soundOnClick = sound_manager.get_audio_source_from_prefab(current.soundOnClick);
					}
				}
				
				//do the same thing for any scroll view arrow we find
				ScrollListArrows[] arrows = m_shop_panel.GetComponentsInChildren<ScrollListArrows>();
				if(arrows != null)
				{
					foreach(ScrollListArrows current in arrows)
					{
						if(current != null && current.ButtonSound != null)
							current.ButtonSound = sound_manager.get_audio_source_from_prefab(current.ButtonSound);
					}
				}
			}
		}
	}
	
}
