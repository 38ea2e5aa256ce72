/*
 * Tracks which achievements are unlocked as a bit array that runs parallel to the serialized
 * description array. It totals the points of unlocked achievements and builds the scrolling
 * achievement list from per-type prefabs. The list lives in a scene loaded additively. Loading it
 * first saves the unlock bits; when the load callback fires, panel_scene_loaded takes the panel's
 * scroll list and title mesh, calls init to build pages, then reloads the bits to mark completed
 * entries. Counters in AchievementCallDescription push progress through
 * update_achievement_progress and trigger unlock_achievement at thresholds. The static entry
 * points act through s_instance, the first instance that calls init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class AchievementSystem : MonoBehaviour
{
    /// <summary>
    /// Save-format version stored next to the unlock bits. A lower stored version, or 0 when none
    /// is saved, makes load_instance_data run update_version before the bits are read.
    /// </summary>
    private const float ACHIEVEMENT_VERSION = 1f;

    [SerializeField]
    AchievementInfo[] m_achievement_descriptions;

    [SerializeField]
    AchievementPrefabInfo[] m_achievement_ui_prefab_hookups;

    [SerializeField]
    private UIListItemContainer m_page_prefab;

    [SerializeField]
    private UIScrollList m_achievement_scroll_list;

    [SerializeField]
    private float m_delta_y = 3.9f;

    [SerializeField]
    private float m_start_y = 6.0f;

    [SerializeField]
    private TextMesh m_achievement_text_mesh;

    /// <summary>
    /// One bit per description at the same index. It stays null until load_instance_data runs, so
    /// progress and unlock calls need that load to have happened first.
    /// </summary>
    private System.Collections.BitArray m_achievements_unlocked;

    /// <summary>
    /// Points of unlocked achievements; each description's points_added flag keeps its points from
    /// being counted twice.
    /// </summary>
    private int m_unlocked_points;

    /// <summary>
    /// Set only when an unlock changes a bit. It is cleared at the start of every unlock attempt
    /// and after go_to_latest_achievement scrolls to it.
    /// </summary>
    private AchievementInfo m_latest_achievement;

    ScrollListArrows m_scroll_list_arrows;

    private enum AchievementType
    {
        LEVEL,
        MONEY,
        PEG,
        PRIZE,
        PUZZLE,
        SCORE,
        BALLS,
        MULTIPLIER,
        MISSION,

        /// <summary>
        /// Count of the real types; it sizes the prefab lookup in init and is not itself a type.
        /// </summary>
        SIZE
    }

    [System.Serializable]
    private class AchievementInfo
    {
        public AchievementType achievement_type;

		public string title_string = "";
        public string pre_unlock_description = "";
        public string post_unlock_description = "";
        public int points = 5;
        public int page_number;

		/// <summary>
		/// Written by update_achievement_progress as floor(current / total * 100) and shown by init
		/// as a 0-1 fraction.
		/// </summary>
		public int current_progress; //Percentage done, 0 - 100
		
		public string game_center_id = "";

        [System.NonSerialized]
        public AchievementUIComponent ui_component;

        [System.NonSerialized]
        public bool points_added;
    }

    [System.Serializable]
    private class AchievementPrefabInfo
    {
        public AchievementUIComponent achievement_ui_prefab;
        public AchievementType achievement_type;
    }

    static AchievementSystem s_instance = null;

	private Dictionary<string, double> m_game_center_achievements = new Dictionary<string, double>();

    /// <summary>
    /// The popup from the last create_pop_up call. It is handed to the UI manager to destroy when
    /// the panel is opened.
    /// </summary>
    static UnityEngine.GameObject s_active_popup;

    /// <summary>
    /// Sets s_instance only if it is unset. If a scroll list is present, builds one page object per
    /// page_number that is used. Each achievement whose type has a prefab becomes a child item,
    /// initialised with its texts, points and saved progress, and the pages are then added to the
    /// list in order.
    /// </summary>
    public void init()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }

        if( s_instance.m_achievement_scroll_list )
        {

            // Indexed by (int)AchievementType. A slot stays null when no hookup names that type.
            AchievementUIComponent[] achievement_prefabs = new AchievementUIComponent[(int)AchievementType.SIZE];

            foreach( AchievementPrefabInfo info in s_instance.m_achievement_ui_prefab_hookups )
            {
                if( info.achievement_type != AchievementType.SIZE )
                {
					achievement_prefabs[(int)info.achievement_type] = info.achievement_ui_prefab;
                }
            }

            List<UIListItemContainer> pages = new List<UIListItemContainer>();

            foreach( AchievementInfo achievement_info in s_instance.m_achievement_descriptions)
            {
				// Achievements whose type has no prefab get no UI and do not cause a page to be
				// created.
				if(achievement_prefabs[(int)achievement_info.achievement_type])
                {
                    // Pads with nulls until page_number is a valid index. For example, a first
                    // achievement on page 2 turns an empty list into [null, null, null].
                    while( achievement_info.page_number >= pages.Count )
                    {
                        pages.Add(null);
                    }

                    if( pages[achievement_info.page_number] == null )
                    {
                        pages[achievement_info.page_number] = Instantiate(s_instance.m_page_prefab);
                    }

					AchievementUIComponent achievement_prefab_instance = Instantiate(achievement_prefabs[(int)achievement_info.achievement_type]);

                    // Parenting happens before positioning, so the page's childCount already
                    // includes this item and localPosition is relative to the page.
                    achievement_prefab_instance.transform.parent = pages[achievement_info.page_number].transform;

                    // childCount - 1 is this item's index on its page. The third item gets 6.0 -
                    // 3.9 * 2 = -1.8 with the defaults.
                    achievement_prefab_instance.transform.localPosition = Vector3.up * (m_start_y - m_delta_y * (pages[achievement_info.page_number].transform.childCount - 1));

                    achievement_prefab_instance.init(achievement_info.title_string, achievement_info.pre_unlock_description, achievement_info.post_unlock_description, achievement_info.points);

                    // set the progress on startup
                    achievement_prefab_instance.set_achievement_progress(((float)achievement_info.current_progress) / 100.0f);
                    // Kept so that later progress and unlock calls can update this entry;
                    // load_instance_data marks completed entries after init.
                    achievement_info.ui_component = achievement_prefab_instance;
                }
            }

            // Pages are added in page_number order, so list position matches the page number that
            // go_to_latest_achievement asks for.
            for( int i = 0; i < pages.Count; i++ )
            {
                s_instance.m_achievement_scroll_list.AddItem(pages[i]);
            }

            s_instance.m_scroll_list_arrows = s_instance.m_achievement_scroll_list.gameObject.GetComponent<ScrollListArrows>();
        }
    }

    public void go_to_latest_achievement_prefab()
    {
        go_to_latest_achievement();
    }


	/// <summary>
	/// Scrolls first, while m_latest_achievement is still set, because the scroll clears it. Then
	/// closes the stored popup and brings in the panel.
	/// </summary>
	public void go_to_latest_achievement_and_open_panel_prefab()
	{
		go_to_latest_achievement();

		GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();

		if (ui_manager)
		{
            ui_manager.destroy_active_popup(s_active_popup);
			ui_manager.BringIn("AchievementPanel");
		}
	}

    /// <summary>
    /// Set as soon as the additive load is requested, so later calls do not load the scene again.
    /// </summary>
    private bool achievement_panel_loaded=false;
    /// <summary>
    /// Tells panel_scene_loaded whether to open the panel once loading finishes.
    /// </summary>
    private bool m_bring_in_panel = false;
	/// <summary>
	/// Also the target that create_pop_up wires into the popup button. The first call saves the
	/// bits, starts the additive load, registers the load callback and asks for the panel to open.
	/// Later calls just scroll and open.
	/// </summary>
	public static void load_achievement_panel_and_bring_in()
    {
        if(s_instance)
        {
            if(s_instance.achievement_panel_loaded == false)
            {
                
                // panel_scene_loaded replaces the bit array from saved data, so the bits are saved
                // first to keep unlocks made since the last save.
                s_instance.save_instance_data(0);
                SceneManager.LoadScene("Achievement_Panel", LoadSceneMode.Additive);

                GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
            
                if (ui_manager)
                {
                    ui_manager.register_panel_scene_loaded_delegate(s_instance.panel_scene_loaded);
                }

                s_instance.achievement_panel_loaded = true;
                s_instance.m_bring_in_panel = true;
            }

            else
            {
                s_instance.go_to_latest_achievement_and_open_panel_prefab();
            }
        }
    }

	/// <summary>
	/// Same load path as load_achievement_panel_and_bring_in, but the panel is not opened when
	/// loading finishes.
	/// </summary>
	public void load_achievement_panel()
	{
        if (s_instance && s_instance.achievement_panel_loaded==false)
        {
            
            s_instance.save_instance_data(0);
            SceneManager.LoadScene("Achievement_Panel", LoadSceneMode.Additive);

            GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko ();
            
            if (ui_manager)
            {
                ui_manager.register_panel_scene_loaded_delegate( panel_scene_loaded );
            }

            s_instance.achievement_panel_loaded = true;
            m_bring_in_panel = false;
        }
	}
	
	/// <summary>
	/// Acts only on the achievement scene. The panel's references are copied in before init,
	/// because init builds into m_achievement_scroll_list. load_instance_data runs after init so it
	/// can mark the new UI items complete. The callback is unregistered so the setup runs once.
	/// </summary>
	public void panel_scene_loaded (string name)
	{
		if (s_instance && name == "Achievement_Panel")
		{
			AchievementPanelMain panel_main = AchievementPanelMain.get_instance();
            
			if (panel_main != null)
			{						
				s_instance.m_achievement_scroll_list = panel_main.Achievements_Scroll_List;
                s_instance.m_achievement_text_mesh = panel_main.Achievements_Title;
    
                init();
                s_instance.load_instance_data(0);

				GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko ();
            
                if (ui_manager)
                {
                    ui_manager.unregister_panel_scene_loaded_delegate( panel_scene_loaded );
                }
            }        

            if(m_bring_in_panel)
            {
                go_to_latest_achievement_and_open_panel_prefab();
            }
		}
	}



    /// <summary>
    /// Scrolls the list to the page of the most recent unlock, then forgets it, so repeat calls do
    /// nothing until the next unlock. It needs m_scroll_list_arrows from init.
    /// </summary>
    public static void go_to_latest_achievement()
    {
        if (s_instance && s_instance.m_latest_achievement != null)
        {
			s_instance.m_scroll_list_arrows.go_to_page_number( s_instance.m_latest_achievement.page_number, 0.0f );
            s_instance.m_latest_achievement = null;
        }
    }

    /// <summary>
    /// Acts on the first description whose title matches and only while it is locked. With
    /// unlock_if_over and current &gt;= total, the achievement unlocks without a popup; otherwise
    /// its bar shows current/total. For example, 3 of 8 gives a bar of 0.375 and stores 37.
    /// </summary>
    public static void update_achievement_progress( string title, int current, int total, bool unlock_if_over )
    {
        // max things will sometimes call this with 0... this should be bound, imo.
        if (total == 0)
        {
            // Returning here keeps both divisions by total below from dividing by zero.
            return;
        }

        if (s_instance)
        {
			for (int i = 0; i < s_instance.m_achievement_descriptions.Length; i++)
			{
				if (s_instance.m_achievement_descriptions [i].title_string == title)
				{
					if (s_instance.m_achievements_unlocked [i] == false)
					{
						if( unlock_if_over && current >= total )
						{
							unlock_achievement(title, false);
						}
						else if( s_instance.m_achievement_descriptions[i].ui_component )
						{
							s_instance.m_achievement_descriptions[i].ui_component.set_achievement_progress(((float)current) / ((float)total));
						}
                        // Runs in both branches, so an unlocked entry still records its
                        // percentage. 10 of 8 stores 125.
                        s_instance.m_achievement_descriptions[i].current_progress = Mathf.FloorToInt( ((float)current) / ((float)total) * 100.0f );
					}

					// Only the first matching title is handled.
					break;
				}
			}
        }
    }

    /// <summary>
    /// Raised with the title once per transition from locked to unlocked.
    /// </summary>
    public static event System.Action<string> on_achievement_unlocked_event;

    /// <summary>
    /// Clearing m_latest_achievement first means that repeating an unlock of an already unlocked
    /// title leaves it null, so no scroll happens. A first unlock sets the bit, adds points once,
    /// optionally shows a popup, marks the UI item and raises the event. Whenever the title
    /// matches, the point text is refreshed.
    /// </summary>
    private static void unlock_achievement(string title, bool create_popup)
    {
        if (s_instance)
        {
            s_instance.m_latest_achievement = null;
            
            bool found_title = false;

            for( int i = 0; i < s_instance.m_achievement_descriptions.Length; i++ )
            {
                if( s_instance.m_achievement_descriptions[i].title_string == title )
                {
                    if (s_instance.m_achievements_unlocked[i] == false)
                    {
                        s_instance.m_achievements_unlocked[i] = true;
	                    s_instance.m_latest_achievement = s_instance.m_achievement_descriptions[i];


		                    if (s_instance.m_achievement_descriptions[i].points_added == false)
		                    {
		                        s_instance.m_unlocked_points += s_instance.m_achievement_descriptions[i].points;
		                        s_instance.m_achievement_descriptions[i].points_added = true;
		                    }

                        if( create_popup )
                        {
                            create_pop_up(s_instance.m_achievement_descriptions[i].title_string);
                        }

                        if (s_instance.m_achievement_descriptions[i].ui_component)
                        {
                            s_instance.m_achievement_descriptions[i].ui_component.set_achievement_complete(true);
                        }

                        if (on_achievement_unlocked_event != null)
                            on_achievement_unlocked_event(title);
                    }

                    found_title = true;

                    break;
                }
            }

            if( found_title )
            {
                if( s_instance.m_achievement_text_mesh )
                {
                    s_instance.m_achievement_text_mesh.text = s_instance.m_unlocked_points.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Gets the achievement popup from the UI manager, with show_trophy_in_menu as its callback.
    /// Among the popup's children, one whose name contains "Title" provides the TextMesh, and any
    /// whose name contains "Button" is rewired to call load_achievement_panel_and_bring_in on
    /// s_instance.
    /// </summary>
    private static void create_pop_up( string title_string )
    {
        GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        
        if(ui_manager)
        {
            UnityEngine.GameObject popup_instance = ui_manager.popup_event( PopUpManager.PopUpEvent.Achievement_Unlock, null, s_instance.show_trophy_in_menu, SoundItemPaplinko.SoundEnum.SOUND_ACHIEVEMENT );

            s_active_popup = popup_instance;

            if (popup_instance)
            {
                TextMesh title = null;

                foreach ( UnityEngine.Transform child in popup_instance.transform )
                {
                    if( child.name.Contains("Title") )
                    {
                        title = child.gameObject.GetComponent<TextMesh>();
                    }
                    else if( child.name.Contains("Button") )
                    {
                        UIButton button = child.gameObject.GetComponent<UIButton>();

                        if(button)
                        {
                            button.scriptWithMethodToInvoke = s_instance;
                            button.methodToInvoke = "load_achievement_panel_and_bring_in";
                        }
                    }
                }

                if(title)
                {
                    char[] characters = title_string.ToCharArray();

                    // Titles of LINE_LENGTH characters or fewer are shown unchanged.
                    if(title_string.Length > LINE_LENGTH)
                    {
                        int char_index = 1;

                        int last_space_index = -1;

                        while(char_index < title_string.Length)
                        {
                            if(characters[char_index] == ' ')
                            {
                                last_space_index = char_index;
                            }

                            // At each index that is a multiple of 14, the latest space at or
                            // before it becomes a line break. "Collect Many Shiny Prizes" has
                            // spaces at 7, 12 and 18; at index 14 the space at 12 breaks, giving
                            // "Collect Many\nShiny Prizes". With no space yet, that point gets no
                            // break.
                            if( char_index % LINE_LENGTH == 0 && last_space_index > -1)
                            {
                                characters[last_space_index] = '\n';
                            }

                            ++char_index;
                        }
                    }

                    title.text = new string( characters );
                }
            }
        }
    }


    /// <summary>
    /// Turns on the achievements notification in the pop-out menu, then returns true.
    /// </summary>
    private bool show_trophy_in_menu(UnityEngine.GameObject message)
    {
        GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        
        if(ui_manager)
        {
            ui_manager.enable_menu_notification(PopOutMenu.PopOutMenuButtonType.ACHIEVEMENTS);
        }

        return true;
    }


    private const int LINE_LENGTH = 14;

    /// <summary>
    /// Adds the increment to the caller's own counter and copies the result into the description,
    /// so both hold the same total. Progress is pushed, then thresholds are checked.
    /// </summary>
    public static void check_achievement(ref int amount, int increment_amount, AchievementCallDescription description)
    {
        amount += increment_amount;
        description.set_current_amount(amount);

        check_achievement( description );
    }

    /// <summary>
    /// Like the ref overload, but the count is kept only in the description.
    /// </summary>
    public static void check_achievement(int increment_amount, AchievementCallDescription description)
    {
        description.increment_current_amount(increment_amount);

        check_achievement( description );
    }

    /// <summary>
    /// Unlocks, with a popup, every threshold reached and not yet checked, in array order. With
    /// thresholds 10, 20 and 50, an amount of 25 unlocks the first two. The checked flags are not
    /// saved, so after a restart unlock_achievement sees an already set bit and changes nothing.
    /// </summary>
    private static void check_achievement(AchievementCallDescription description)
    {
        for (int i = 0; i < description.achievements.Length; ++i)
        {
            if ( description.achievements[i].achievement_checked == false && description.get_current_amount() >= description.achievements[i].amount )
            {
                description.achievements[i].achievement_checked = true;

                unlock_achievement(description.achievements[i].title_string, true);
            }
        }
    }

    public void save_instance_data(int scene_number)
    {
        // The version is written even when there are no bits to save.
        SaveSystem.SetFloat("Achvmnt::version", ACHIEVEMENT_VERSION);

        if (s_instance && s_instance.m_achievements_unlocked != null)
        {
            UnityHelper.save_bitarray_with_prefix("Achvmnt::", s_instance.m_achievements_unlocked);
        }
    }

    /// <summary>
    /// Old saves are converted before the bits are read. Bits are then read for the current
    /// description count, each set bit marks its UI item complete and adds its points once, and the
    /// point text is refreshed.
    /// </summary>
    public void load_instance_data(int scene_number)
    {
        if (s_instance)
        {
            float version = SaveSystem.GetFloat("Achvmnt::version", 0.0f);
            
            if( version < ACHIEVEMENT_VERSION )
            {
                update_version(version);
            }

            s_instance.m_achievements_unlocked = UnityHelper.load_bitarray_with_prefix("Achvmnt::", s_instance.m_achievement_descriptions.Length);

            for (int i = 0; i < s_instance.m_achievement_descriptions.Length; ++i )
            {
                if( s_instance.m_achievements_unlocked[i] )
                {
                    if( s_instance.m_achievement_descriptions[i].ui_component )
                    {
                        s_instance.m_achievement_descriptions[i].ui_component.set_achievement_complete(true);
                    }

                    if (s_instance.m_achievement_descriptions[i].points_added == false)
                    {
                        s_instance.m_unlocked_points += s_instance.m_achievement_descriptions[i].points;
                        s_instance.m_achievement_descriptions[i].points_added = true;
                    }
                }
            }

            if( s_instance.m_achievement_text_mesh )
            {
                s_instance.m_achievement_text_mesh.text = s_instance.m_unlocked_points.ToString();
            }
        }
    }

    /// <summary>
    /// Stamps the current version first, so the conversion below runs once per save.
    /// </summary>
    private void update_version(float old_version)
    {
        if (s_instance)
        {
            SaveSystem.SetFloat("Achvmnt::version", ACHIEVEMENT_VERSION);

            // Get rid of BRONZE_2 data right.
            if (old_version == 0.0f)
            {
                // Version-0 saves had one more entry. The bit at index 2 is dropped and the later
                // bits shift down by one. The loop runs over the old length, so the old final bit
                // is copied too.
                System.Collections.BitArray old_achievement_array = UnityHelper.load_bitarray_with_prefix("Achvmnt::", s_instance.m_achievement_descriptions.Length + 1);

                // Sized to the current count, e.g. old bits [a, b, c, d, e] for four descriptions
                // become [a, b, d, e].
                bool[] new_achievement_array = new bool[s_instance.m_achievement_descriptions.Length];

                for (int i = 0, j = 0; i < old_achievement_array.Length; ++i)
                {
                    if (i != 2) //BRONZE_2
                    {
                        new_achievement_array[j++] = old_achievement_array[i];
                    }
                }

                // Written under the same prefix, so the read that follows in load_instance_data
                // sees the converted layout.
                UnityHelper.save_bitarray_with_prefix("Achvmnt::", new System.Collections.BitArray(new_achievement_array) );
            }
        }
    }

    /// <summary>
    /// A counter shared by one or more threshold achievements. Every change to the count pushes
    /// progress to each of them. The count itself is not serialized; callers persist it through
    /// save_instance_data and load_instance_data with their own key.
    /// </summary>
    [System.Serializable]
    public class AchievementCallDescription
    {
        public void save_instance_data(string save_string)
        {
            SaveSystem.SetInt(save_string, current_amount);
        }

        /// <summary>
        /// Uses initial_amount when nothing is saved. Replays progress with unlock_if_over set, so
        /// thresholds already reached unlock without popups.
        /// </summary>
        public void load_instance_data(string save_string, int initial_amount)
        {
            current_amount = SaveSystem.GetInt(save_string, initial_amount);

            for (int i = 0; i < achievements.Length; ++i )
            {
				AchievementSystem.update_achievement_progress(achievements[i].title_string, current_amount, achievements[i].amount, true);
            }
        }

        public void init(int amount)
        {
            current_amount = amount;

            for (int i = 0; i < achievements.Length; ++i )
            {
				AchievementSystem.update_achievement_progress(achievements[i].title_string, current_amount, achievements[i].amount, true);
            }
        }

        public AchievementCallDescription.InternalAchievementCallDescription[] achievements;


        /// <summary>
        /// Progress only; unlocking with a popup is left to check_achievement.
        /// </summary>
        public void set_current_amount(int amount)
        {
            current_amount = amount;

            for (int i = 0; i < achievements.Length; ++i)
            {
                AchievementSystem.update_achievement_progress(achievements[i].title_string, current_amount, achievements[i].amount, false);
            }
        }

        public void increment_current_amount(int amount)
        {
            current_amount += amount;

            for (int i = 0; i < achievements.Length; ++i)
            {
                AchievementSystem.update_achievement_progress(achievements[i].title_string, current_amount, achievements[i].amount, false);
            }
        }

        public int get_current_amount()
        {
            return current_amount;
        }

        [System.NonSerialized]
        private int current_amount;

        [System.Serializable]
        public class InternalAchievementCallDescription
        {
            public string title_string = "";
            public int amount;

            [System.NonSerialized]
            public bool achievement_checked;
        }

    }


	public void game_center_authenticated(bool successful)
	{
	}


	private void load_game_center_achievements(UnityEngine.SocialPlatforms.IAchievement[] achievements)
	{
	}


	void report_achievements_to_game_center()
	{
	}


    public void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            report_achievements_to_game_center();
        }
    }

    /// <summary>
    /// Goes through the pause handler, so quitting takes the same path as pausing.
    /// </summary>
    public void OnApplicationQuit()
    {
        OnApplicationPause( true );
    }
}
