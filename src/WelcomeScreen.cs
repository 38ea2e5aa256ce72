using UnityEngine;

public class WelcomeScreen : MonoBehaviour
{
	#region Members
	[SerializeField] private string m_consumable_name = string.Empty;
	[SerializeField] private UIProgressBar m_consumable_progress_bar = null;
	[SerializeField] private TextMesh m_text_consumable_max_display = null;
	[SerializeField] private TextMesh m_text_consumable_regen_display = null;
    [SerializeField] private TextMesh m_text_consumable_regen_rate_offline_display = null;
    [SerializeField] private TextMesh m_text_consumable_regen_rate_online_display = null;
	[SerializeField] private PackedSprite m_sprite_animated_logo = null;
	[SerializeField] private GameObject m_unity_animated_logo_prefab = null;
	[SerializeField] private Transform m_unity_animated_logo_prefab_parent = null;
	
	private StarManager m_star_manager_hookup = null;
	[SerializeField] private int m_max_consumables = 20;
	#endregion
	
	#region Public Methods
	public void init(Player player, StarManager star)
	{
		gameObject.SetActive(true);
		
		//Instantiate the prefab now and hookup to the container
		//we are responsible to store in the editor
		if(m_unity_animated_logo_prefab && m_unity_animated_logo_prefab_parent)
		{
			GameObject logo_clone = Instantiate(m_unity_animated_logo_prefab) as GameObject;
			logo_clone.transform.parent = m_unity_animated_logo_prefab_parent;
			// These fixed local position and scale values place the logo clone inside its parent
			// container.
			logo_clone.transform.localPosition = new Vector3(3.525829f, 14.45409f, -1.03129f);
			logo_clone.transform.localScale = new Vector3(0.01925944f, 0.01925944f, 0.01925944f);
		}
		
		//Calculate how many consumables we get back...
		calculate_and_display_comsumables_regen(player, true);
		calculate_and_display_consumables_regen_rate();
		
		//Star is passed in to be the responsibility of displaying it when the
		//welcome screen leaves (this is because we want to display ¨A little star
		//popped out there saying Hey!~ But everything else shrinks and fades
		//into the background.~~
		m_star_manager_hookup = star;
        
        GameUIManagerPaplinko ui_mgr = GameUIManagerPaplinko.get_instance_paplinko();
        if (ui_mgr != null)
        {
            ui_mgr.set_consider_main_panel_active(false);
            ui_mgr.show_ad_banner();
        }
    }
	
	/**
	 * This method works in conjunction with the manager to determine if there are any 
	 * consumables to regen as well as how many consumables we regen by calculating
	 * how much time has passed for the player off the app.
	 */
	private bool calculate_and_display_comsumables_regen(Player player, bool show_screen_if_no_regen)
	{
		int consumables_regained = 0;
		int consumables_left_to_regen = 0;
		// This returns the ball count afterwards and, through the out value, how many balls were
		// given back.
		consumables_left_to_regen = GameBase.regen_consumables(player, 0, out consumables_regained);
		
		//did we regain any consumables (or the funcion can still cause this to be true)
		if(consumables_regained > 0 || show_screen_if_no_regen)
		{
			// The saved maximum is read from the slot for scene 0, and the serialized maximum is
			// used when nothing has been saved.
			int pref_max_consumables_value = SaveSystem.GetInt("scene" + 0 + "::max_consumables", m_max_consumables);  //Needed by the new time system to determine letting the player play/wait for another consumable
			
			//bind the max consumable value
			if(m_text_consumable_max_display)
			{
				m_text_consumable_max_display.text = string.Empty + pref_max_consumables_value;
			}
			
			//bind the consumables regained value
			if(m_text_consumable_regen_display)
			{
				m_text_consumable_regen_display.text = string.Empty + consumables_regained;
			}
			
			//bind the progress bar text
			if(m_consumable_progress_bar)
			{
				m_consumable_progress_bar.gameObject.SetActive(true);
				// The bar is the regained count capped at the maximum; for example, 25 of 20 shows
				// full and 5 of 20 shows 0.25. A maximum of zero or less shows full.
				if(pref_max_consumables_value > 0)
					m_consumable_progress_bar.Value = (float)Mathf.Min(consumables_regained, pref_max_consumables_value) / (float)pref_max_consumables_value;
				else
				 m_consumable_progress_bar.Value = 1.0f;
			}
		}
		
		return (consumables_regained > 0 || show_screen_if_no_regen);
	}
	
	public bool display_welcome_screen(Player player, GameUIManager game_ui_manager, bool show_screen_if_no_regen)
	{
		//if the player is sent to us the calculate and display our comsumables regen text
		if(player)
		{
			// If no balls were regained and showing is not forced, the screen stays
			// hidden and the caller gets false.
			if( !calculate_and_display_comsumables_regen(player, show_screen_if_no_regen) )
				return false;
			
			calculate_and_display_consumables_regen_rate();
		}
		
		gameObject.SetActive(true);
		if(game_ui_manager)
		{
			game_ui_manager.set_consider_main_panel_active(false);
		}
		
		if(m_sprite_animated_logo)
		{
			m_sprite_animated_logo.PlayAnim(0);
		}
        
        GameUIManagerPaplinko ui_mgr = GameUIManagerPaplinko.get_instance_paplinko();
        if (ui_mgr != null)
        {
            ui_mgr.show_ad_banner();
        }
        
        return true;
	}
	
	public void dismiss_welcome_screen()
	{
		gameObject.SetActive(false);
		
		// The game is marked as started before the star and the main panel appear.
		GamePaplinko.set_game_started();
		//display our star here since we want it to display after our panel
		//has gone into full resolve
		if(m_star_manager_hookup)
		{
			m_star_manager_hookup.display_star(true);
		}
        
        GameUIManagerPaplinko ui_mgr = GameUIManagerPaplinko.get_instance_paplinko();
        
        if (ui_mgr)
        {
            ui_mgr.set_consider_main_panel_active(true);

            ui_mgr.BringIn("MainPanel");
            ui_mgr.display_daily_bonus_screen();
        }
	}

    private void calculate_and_display_consumables_regen_rate()
    {
        float offline_regen_rate = ABVariables.OFFLINE_REGEN_RATE.Value;
        float online_regen_rate = ABVariables.OnlineRegenRate;

        if (GameBase.get_offline_time_unit() == GameBase.TimeUnits.minute)
        {
            // The offline rate is divided by 60 when the unit is minutes; for example, 300 becomes
            // "every 5 minutes".
            offline_regen_rate /= 60.0f;
        }

        // Both text meshes are used without a null check, unlike the other displays on this
        // screen.
        m_text_consumable_regen_rate_offline_display.text = "1 " + GameBase.get_consumable_name() + " every " + offline_regen_rate + " " + GameBase.get_offline_time_unit() + "s";
        m_text_consumable_regen_rate_online_display.text = "1 " + GameBase.get_consumable_name() + " every " + online_regen_rate + " " + GameBase.get_online_time_unit() + "s";
    }

    string get_offline_time_unit()
    {
        return System.Enum.GetName(typeof(GameBase.TimeUnits), GameBase.get_offline_time_unit());
    }
	#endregion

    #region VERSION CHECK CODE

    public void OnEnable()
    {
        // Only check version if we have internet
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            NativeUtilitiesCallbackManager.OnVersionCheckNewVersionAvailable += version_check_success;
            NativeUtilitiesCallbackManager.OnVersionCheckNoNewVersion += version_check_no_new_update_or_failed;
            NativeUtilitiesCallbackManager.OnVersionCheckFailed += version_check_no_new_update_or_failed;

            // We also want to track what the user does with this
            NativeUtilitiesCallbackManager.OnVersionCheckUserAttemptedDownload += version_check_user_attempted_download;
            NativeUtilitiesCallbackManager.OnVersionCheckUserRequestedReminder += version_check_user_requested_reminder;
            NativeUtilitiesCallbackManager.OnVersionCheckUserIgnoredUpdate += version_check_user_ignored_update;

            MarketUtilities.use_native_update_dialog = true;
            MarketUtilities.perform_update_check();
        }
    }

    private void version_check_success(VersionDetails new_version_details)
    {
        // If the user has ignored this version the proceed like nothing has happened
        if(MarketUtilities.ignored_version == new_version_details.Version)
        {
            version_check_no_new_update_or_failed();
        }
        else
        {
            // Otherwise, the update prompt will be prompted and we should unhook our events
            unhook_version_callback_events();
        }
    }

    private void version_check_no_new_update_or_failed()
    {
        version_check_no_new_update_or_failed(null);
    }

    /// <summary>
    /// Both callback sets are unhooked before the ad is considered, so a repeated result cannot
    /// show it twice.
    /// </summary>
    private void version_check_no_new_update_or_failed(string error = null)
    {
        unhook_version_callback_events();
        unhook_version_user_callback_events();

        GamePaplinko game = GamePaplinko.get_instance_paplinko();

        if (!Platforms.IsAmazonUnlocked &&
            game != null &&
            game.get_number_of_runs() >= 3)
        {
            AdSystemForPaplinko.show_game_launch_interstitial();
        }
    }

    private void unhook_version_callback_events()
    {
        NativeUtilitiesCallbackManager.OnVersionCheckNewVersionAvailable -= version_check_success;
        NativeUtilitiesCallbackManager.OnVersionCheckNoNewVersion -= version_check_no_new_update_or_failed;
        NativeUtilitiesCallbackManager.OnVersionCheckFailed -= version_check_no_new_update_or_failed;
    }

    private void version_check_user_attempted_download(string version)
    {
        track_version_check_user_metrics("AttemptedDownload", version);
        unhook_version_user_callback_events();
    }

    private void version_check_user_requested_reminder(string version)
    {
        track_version_check_user_metrics("RequestedReminder", version);
        unhook_version_user_callback_events();
    }

    private void version_check_user_ignored_update(string version)
    {
        track_version_check_user_metrics("IgnoredUpdate", version);
        unhook_version_user_callback_events();
    }

    private void track_version_check_user_metrics(string user_response, string version)
    {
        System.Collections.Generic.Dictionary<string, string> user_response_data = new System.Collections.Generic.Dictionary<string, string>() 
        { 
            {"UserResponse", user_response},
            {"VersionInfo", version}
        };

        // The response and version are packed into one JSON string stored under a single
        // "AdditionalData" key.
        Singleton<MetricsManager>.Instance.track_event(new MetricEventData("NewVersionPopup", 
                                                        new System.Collections.Generic.Dictionary<string, string>() 
                                                           { {"AdditionalData", MiniJsonExtensions.to_json(user_response_data)} }
                                                      ));
    }

    private void unhook_version_user_callback_events()
    {
        NativeUtilitiesCallbackManager.OnVersionCheckUserAttemptedDownload -= version_check_user_attempted_download;
        NativeUtilitiesCallbackManager.OnVersionCheckUserRequestedReminder -= version_check_user_requested_reminder;
        NativeUtilitiesCallbackManager.OnVersionCheckUserIgnoredUpdate -= version_check_user_ignored_update;
    }

    #endregion
}
