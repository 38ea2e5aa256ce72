/*
 * Drives on-screen pop-ups, either text messages drawn from a pool of TextMesh objects or
 * arbitrary game objects, by moving each one through up to two configured curve motions in a
 * coroutine and then returning it to the pool or destroying it. init must run first: it builds
 * lookup tables of font materials, destination objects and curve descriptions indexed by enum
 * values, and it creates the text pool. Display calls resolve each requested motion into a curve
 * and an optional destination object, then hand the object to move_to_destination. Queued pop-ups
 * share one active slot, m_active_popup_object: while it is held, later queued requests wait in
 * m_popup_queue, and when the active one ends or is destroyed, check_popup_queue starts the next
 * one. A shared pause flag freezes motion and hides the children of the message parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopUpManager : MonoBehaviour
{
	/// <summary>
	/// Signature for listeners told which object finished its motions; they are called before the
	/// object's complete delegate runs and before it is destroyed or handed back.
	/// </summary>
	public delegate void PopupObjectDestroyed(GameObject obj);
	public event PopupObjectDestroyed m_popup_object_destroyed;

    /// <summary>
    /// Values index m_font_materials, so SIZE is the number of real colours; NONE is -1 and is not
    /// an index into that array.
    /// </summary>
    public enum FontColors
	{
		NONE = -1,
		WHITE,
		YELLOW,
		ORANGE,
		GREEN,
		BLUE,
		
		SIZE
	}

	public enum PopUpEvent
	{
		None = -1,
		High_Score,
		Prize_Line_Complete,
		Puzzle_Complete,
		Item_Unlock,
		Achievement_Unlock,
		Prize_Time,
		Mission_Completed,
		Level_Up,
	}

	[Serializable]
	private class FontDescriptions
	{
		public FontColors font_color = FontColors.NONE;
		public Material font_material = null;
	}

	/// <summary>
	/// Serialized pairing of a PopUpEvent with the prefab to show for it, plus long_popup and
	/// skip_to_front_of_queue flags.
	/// </summary>
	[Serializable]
	public class EventPopUp
	{
		public PopUpManager.PopUpEvent popup_event;
		public GameObject popup_prefab;
		public bool long_popup;
		public bool skip_to_front_of_queue;
	}

	/// <summary>
	/// Holds every argument of a deferred queued display_game_object_pop_up call, so that
	/// check_popup_queue can replay the call once the active slot frees up.
	/// </summary>
	[Serializable]
	public class PopupInfo
	{
		public GameObject popup_object;
		public PopUpDescriptions.PopUpMotions first_curve;
		public PopUpDescriptions.DestinationLocations first_destination;
		public PopUpDescriptions.PopUpMotions second_curve;
		public PopUpDescriptions.DestinationLocations second_destination;
		public Func<GameObject, bool> destroy_delegate;
		public Action complete_delegate;
		public SoundItemPaplinko.SoundEnum popup_sound = SoundItemPaplinko.SoundEnum.SOUND_NONE;
	}

	[SerializeField] private TextMesh m_text_mesh_prefab;
	
	[SerializeField] private GameObject m_message_parent;
	
	[SerializeField] private GameObject m_pooled_text_mesh_parent;
	
	[SerializeField] private PopUpDescriptions.DestinationDescription[] m_destinations;
	[SerializeField] private PopUpDescriptions.PopUpMotionDescription[] m_pop_up_motion_descriptions;
	[SerializeField] private FontDescriptions[] m_font_color_descriptions;
	/// <summary>
	/// Indexed by (int)FontColors and filled in init; a colour with no description keeps a null
	/// entry.
	/// </summary>
	private Material[] m_font_materials;

	private List<PopupInfo> m_popup_queue = new List<PopupInfo>();

	/// <summary>
	/// Occupied only by queued pop-ups. While it is non-null, new queued requests are deferred.
	/// pause_popup_queue fills it with a placeholder object to hold the queue.
	/// </summary>
	private GameObject m_active_popup_object;

	private Action m_popup_queue_empty;

	private GameObject[] m_destination_array = new GameObject[(int)PopUpDescriptions.DestinationLocations.SIZE];
	/// <summary>
	/// Non-GOTO motions are stored at their own motion index, while GOTO_DESTINATION curves are
	/// stored at the GOTO index plus the destination index, which is why the table has
	/// DestinationLocations.SIZE extra slots. For example, if GOTO_DESTINATION were 2 and the
	/// destination 3, the curve would sit in slot 5.
	/// </summary>
	private PopUpDescriptions.CurveDescription[] m_curve_descriptions = new PopUpDescriptions.CurveDescription[(int)PopUpDescriptions.PopUpMotions.SIZE + (int)PopUpDescriptions.DestinationLocations.SIZE];

	private GameObjectPool m_text_pop_up_pool;
	
	private bool m_pop_up_manager_paused = false;
	
	
	#region Init
	/// <summary>
	/// Must run before any display call, because every lookup table and the text pool are created
	/// here.
	/// </summary>
	public void init()
	{
		// set up font materials
		m_font_materials = new Material[(int)FontColors.SIZE];
		for(int opt_count = 0; opt_count < m_font_color_descriptions.Length; ++opt_count)
		{
			// If two descriptions share a colour, the later one overwrites the earlier.
			m_font_materials[(int)(m_font_color_descriptions[opt_count].font_color)] = m_font_color_descriptions[opt_count].font_material;
		}
		
		// fill out the destination array
		foreach(PopUpDescriptions.DestinationDescription location in m_destinations)
		{
			// Only locations that pass the range check against 0 and SIZE are stored, so a bad
			// enum value never indexes the array.
			if(MathHelper.within((int)(location.m_location_description), 0, (int)(PopUpDescriptions.DestinationLocations.SIZE)))
			{
				m_destination_array[(int)(location.m_location_description)] = location.m_destination_location;
			}
		}
		
		// fill out curve options
		foreach(PopUpDescriptions.PopUpMotionDescription motion in m_pop_up_motion_descriptions)
		{
			// Delegates are set up for every description, including ones the range checks below
			// reject.
			motion.curve_motion.set_up_delegates();
			
			if(MathHelper.within((int)(motion.motion_type), 0, (int)(PopUpDescriptions.PopUpMotions.SIZE)))
			{
				if(motion.motion_type == PopUpDescriptions.PopUpMotions.GOTO_DESTINATION)
				{
					// need to know the destination to set up
					if(MathHelper.within((int)(motion.destination_if_applicable), 0, (int)(PopUpDescriptions.DestinationLocations.SIZE)))
					{
						m_curve_descriptions[(int)(motion.motion_type) + (int)(motion.destination_if_applicable)] = motion.curve_motion;
					}
				}
				else
				{
					m_curve_descriptions[(int)(motion.motion_type)] = motion.curve_motion;
				}
			}
		}
		
		// set up the text mesh obj pool
		m_text_pop_up_pool = (GameObjectPool)gameObject.AddComponent(typeof(GameObjectPool));
		// The pool is a component added to this object; text pop-ups take objects from it and
		// return_text_mesh_to_pool puts them back.
		m_text_pop_up_pool.init(30, 30, m_text_mesh_prefab, m_pooled_text_mesh_parent.transform);
	}
	#endregion
	
	#region Public Functions
	/// <summary>
	/// Sets the flag that move_to_destination reads to freeze its clock, and toggles the renderers
	/// and colliders of the message parent's children and grandchildren. Anything nested deeper is
	/// left alone.
	/// </summary>
	public void pause_hide_pop_ups(bool pause)
	{
		m_pop_up_manager_paused = pause;

		// turn off children of messages
		if(m_message_parent)
		{
			foreach(Transform child in m_message_parent.transform)
			{
				child.GetComponent<Renderer>().enabled = !pause;

				if(child.GetComponent<Collider>())
				{
					child.GetComponent<Collider>().enabled = !pause;
				}

				foreach(Transform t in child)
				{
					t.GetComponent<Renderer>().enabled = !pause;

					if(t.GetComponent<Collider>())
					{
						t.GetComponent<Collider>().enabled = !pause;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Takes a pooled TextMesh, sets its text, material, parent and position, then plays it
	/// unqueued. It passes return_text_mesh_to_pool as the destroy delegate, so the object goes
	/// back to the pool instead of being destroyed. Nothing happens unless a text prefab is
	/// assigned.
	/// </summary>
	public void display_text_pop_up(string display_message, PopUpManager.FontColors color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_curve_type, PopUpDescriptions.DestinationLocations first_destination, PopUpDescriptions.PopUpMotions second_curve_type, PopUpDescriptions.DestinationLocations second_destination, Action complete_delegate)
	{
		if(m_text_mesh_prefab)
		{
			// grab an object from the pool (creates new if necessary)
			TextMesh new_text_mesh = m_text_pop_up_pool.get_component<TextMesh>();
			
			new_text_mesh.text = display_message;
			new_text_mesh.GetComponent<Renderer>().enabled = true;

			// assign rendering stuff (material, layer)
			if(m_font_materials[(int)(color)])
			{
				new_text_mesh.GetComponent<Renderer>().sharedMaterial = m_font_materials[(int)(color)];
			}
			
			if(m_message_parent)
			{
				new_text_mesh.transform.parent = m_message_parent.transform;
			}
			
			new_text_mesh.transform.position = initial_position;
			
			// display game object up
			display_game_object_pop_up(
				                    new_text_mesh.gameObject
			,                       first_curve_type
			,                       first_destination
			,                       second_curve_type
			,                       second_destination
			,                       return_text_mesh_to_pool
			,                       complete_delegate
			,                       SoundItemPaplinko.SoundEnum.SOUND_NONE
			,                       false // queued popup
			,                       false); // skip to front of queue
		}
	}

	/// <summary>
	/// Returning false tells move_to_destination not to Destroy the object, since the pool owns it
	/// again. The scale is reset because curves scale relative to the scale an object has when a
	/// motion starts.
	/// </summary>
	public bool return_text_mesh_to_pool(GameObject text_mesh)
	{
		text_mesh.transform.localScale = Vector3.one;
		m_text_pop_up_pool.return_object(text_mesh);
		return false;
	}

	/// <summary>
	/// When queued is true and another queued pop-up is active, all arguments are stored and the
	/// call returns; skip_to_front_of_queue puts the entry at the head instead of the tail.
	/// Otherwise a queued call claims the active slot. Unqueued calls ignore the slot entirely and
	/// play at once, alongside whatever is running.
	/// </summary>
	public void display_game_object_pop_up(GameObject display_object, PopUpDescriptions.PopUpMotions first_curve_type, PopUpDescriptions.DestinationLocations first_destination, PopUpDescriptions.PopUpMotions second_curve_type, PopUpDescriptions.DestinationLocations second_destination, Func<GameObject, bool> specific_popup_object_destroyed, Action complete_delegate, SoundItemPaplinko.SoundEnum popup_sound, bool queued, bool skip_to_front_of_queue)
	{
		if (queued)
		{
			if (m_active_popup_object != null)
			{
				PopupInfo new_popup_info = new PopupInfo();
                new_popup_info.popup_object = display_object;
                new_popup_info.first_curve = first_curve_type;
                new_popup_info.first_destination = first_destination;
                new_popup_info.second_curve = second_curve_type;
                new_popup_info.second_destination = second_destination;
                new_popup_info.destroy_delegate = specific_popup_object_destroyed;
                new_popup_info.complete_delegate = complete_delegate;
                new_popup_info.popup_sound = popup_sound;

                // The object stays hidden until check_popup_queue reactivates it.
                display_object.SetActive(false);

                if (!skip_to_front_of_queue)
                {
				    m_popup_queue.Add(new_popup_info);
                }
                else
                {
                    m_popup_queue.Insert(0, new_popup_info);
                }
                return;
			}
			else
			{
				m_active_popup_object = display_object;
			}
		}

		if(display_object)
		{
            // Parenting under the message parent lets pause_hide_pop_ups reach the object.
            display_object.transform.parent = m_message_parent.transform;

            GameObject[] needed_destinations = new GameObject[2];
            PopUpDescriptions.CurveDescription[] needed_curves = new PopUpDescriptions.CurveDescription[2];
				
            // Each of the two motion slots is resolved separately. A motion outside the valid
            // range leaves its slot null, and move_to_destination stops at the first null curve,
            // so a valid first motion with an out-of-range second one plays just one motion.
            for(int i = 0; i < 2; ++i)
            {
                PopUpDescriptions.PopUpMotions needed_motion = (i == 0) ? first_curve_type : second_curve_type;
                PopUpDescriptions.DestinationLocations needed_destination = (i == 0) ? first_destination : second_destination;
					
                if(MathHelper.within((int)(needed_motion), 0, (int)(PopUpDescriptions.PopUpMotions.SIZE)))
                {
                    if(needed_motion == PopUpDescriptions.PopUpMotions.GOTO_DESTINATION)
                    {
                        // need to know the destination if applicable
                        if(MathHelper.within((int)(needed_destination), 0, (int)(PopUpDescriptions.DestinationLocations.SIZE)))
                        {
                            needed_curves[i] = m_curve_descriptions[(int)(needed_motion) + (int)(needed_destination)];
                            needed_destinations[i] = m_destination_array[(int)(needed_destination)]; // could be null if destination not set up, or invalid
                        }
                        else
                        {
                            // invalid destination... remove object and exit
                            Destroy(display_object);
                            return;
                        }
                    }
                    else
                    {
                        // Only GOTO_DESTINATION needs a target object; other curves move by their
                        // own configured displacement.
                        needed_curves[i] = m_curve_descriptions[(int)(needed_motion)];
                        needed_destinations[i] = null;
                    }
                }
            }

            // Play the sound
            if(popup_sound != SoundItemPaplinko.SoundEnum.SOUND_NONE)
            {
                SoundManagerPaplinko.play_sound_static(popup_sound);
            }

            // this object will handle motion to destination
            StartCoroutine(move_to_destination(display_object, 
                                                needed_curves, 
                                                needed_destinations, 
                                                specific_popup_object_destroyed,
                                                complete_delegate));
        }
	}
	
	public void register_popup_object_destroyed_delegate(PopupObjectDestroyed popup_object_destroyed)
	{
		m_popup_object_destroyed += popup_object_destroyed;
	}
	
	public void unregister_popup_object_destroyed_delegate(PopupObjectDestroyed popup_object_destroyed)
	{
		m_popup_object_destroyed -= popup_object_destroyed;
	}
	#endregion
	
	#region Coroutines
	/// <summary>
	/// Runs each curve in turn. Position is the start position plus the curve's offset at a
	/// parameter from 0 to 1, and scale is the start scale times the curve's scale factor. Each
	/// motion is snapped to its end, followed by an optional wait. After the last motion it
	/// notifies listeners, runs the complete delegate, frees the queue slot and starts the next
	/// queued pop-up, and finally destroys the object unless the destroy delegate returns false.
	/// </summary>
	private IEnumerator move_to_destination(GameObject target, PopUpDescriptions.CurveDescription[] curves, GameObject[] destinations, Func<GameObject, bool> should_destroy_after_delegate_logic, Action complete_delegate)
	{
		if(!target)
		{
			yield break;
		}
	
		// An object that starts while the manager is paused may have been parented after
		// pause_hide_pop_ups ran, so it and its direct children are hidden here.
		if(m_pop_up_manager_paused && target.GetComponent<Renderer>().enabled)
		{
			target.GetComponent<Renderer>().enabled = !m_pop_up_manager_paused;
			
			foreach(Transform child in target.transform)
			{
				if(child.GetComponent<Renderer>())
				{
					child.GetComponent<Renderer>().enabled = !m_pop_up_manager_paused;
				}
			}
		}
		
		// go through all of our motions
		int motion_count = 0;
		while(motion_count < curves.Length && curves[motion_count] != null && target != null)
		{
			// Each motion starts from wherever the previous one left the object.
			Vector3 initial_position = target.transform.position;
			Vector3 initial_scale = target.transform.localScale;
			
			// set destination delta if applicable
			if(destinations[motion_count] != null)
			{
				// A destination curve gets its displacement from the destination's position at the
				// moment this motion begins.
				curves[motion_count].set_displacement(destinations[motion_count].transform.position - initial_position);
			}
			
			// init and get any significant details back
			PopUpDescriptions.CurveDescription.CurveDetails curve_details = curves[motion_count].init();
			
			// This converts seconds into a parameter rate. For example, a 0.5 s motion gives 2, so
			// the parameter grows by 2 × deltaTime per frame and reaches 1 after about half a
			// second.
			float inverse_travel_time = 1 / curves[motion_count].get_time_for_motion();
	
			float current_time = 0;
			while(current_time < 1)
			{
				if(!m_pop_up_manager_paused)
				{
					if (!target)
					{
						break;
					}
					// update position and scale based on the current state of the curve
					target.transform.position = initial_position + curves[motion_count].get_position_at_parameter(current_time, curve_details);
					target.transform.localScale = initial_scale * curves[motion_count].get_end_scale_of_motion(current_time);
				}
				
				yield return new WaitForEndOfFrame();
			
				// While paused the parameter grows by zero, so the motion resumes from the same
				// point when unpaused.
				current_time += (m_pop_up_manager_paused ? 0f : Time.deltaTime) * inverse_travel_time;
			}

			if (!target)
			{
				break;
			}
			// The loop exits with the last sampled parameter still below 1, so the object is
			// placed exactly at the curve's end here.
			target.transform.position = initial_position + curves[motion_count].get_position_at_parameter(1.0f, curve_details);
			target.transform.localScale = initial_scale * curves[motion_count].get_end_scale_of_motion(1.0f);
		
			// check if we need to wait
			if(curves[motion_count].get_wait_after_completion() > 0)
			{
				// This wait runs on Unity's scaled time and does not check the manager's pause
				// flag.
				yield return new WaitForSeconds(curves[motion_count].get_wait_after_completion());
			}
		
			++motion_count;
		}
		
		if(target != null && m_popup_object_destroyed != null)
		{
			// The event is only raised when something has registered for it.
			m_popup_object_destroyed(target);
		}
		
		// all motions completed if we made it here... perform complete delegate if we have one
		if(complete_delegate != null)
		{
			complete_delegate();
		}
		
		// Only a queued pop-up can match the slot. Clearing it and draining the queue here starts
		// the next pop-up before this object is destroyed.
		if(m_active_popup_object == target)
		{
			m_active_popup_object = null;
			check_popup_queue();
		}
		
		// destroy the game object
		if(should_destroy_after_delegate_logic == null || should_destroy_after_delegate_logic(target))
		{
			Destroy(target);
		}
	}
	#endregion
	
	// finds the curve description set up for the given motion type
	public PopUpDescriptions.CurveDescription get_curve_description(PopUpDescriptions.PopUpMotions motion_type)
	{
		// Linear search that returns the first description whose type matches. For
		// GOTO_DESTINATION this ignores the destination, and it returns null when nothing matches.
		foreach(PopUpDescriptions.PopUpMotionDescription motion in m_pop_up_motion_descriptions)
		{
			if(motion.motion_type == motion_type)
			{
				return motion.curve_motion;
			}
		}

		// failed to find
		return null;
	}
	
	// Helper function to show any queued popups
	private void check_popup_queue()
	{
		// Takes entries from the head and skips any whose object was destroyed while waiting,
		// until one is shown. That entry is replayed with queued set to true, so it claims the
		// slot the caller has just cleared; the break leaves the rest waiting.
		while(m_popup_queue.Count > 0)
		{
			PopupInfo popup = m_popup_queue[0];
			m_popup_queue.RemoveAt(0);

            // sanity check... check if object was destroyed while in popup queue
            if(popup.popup_object == null)
            {
                continue;
            }

            popup.popup_object.SetActive(true);

            display_game_object_pop_up(popup.popup_object, popup.first_curve, popup.first_destination, popup.second_curve, popup.second_destination, popup.destroy_delegate, popup.complete_delegate, popup.popup_sound, true, false);
			
			break;
			
		}

		// Listeners fire whenever the queue is empty after this check, including right after the
		// last entry has just started. For example, with one waiting entry, it is shown, the count
		// drops to 0, and the listeners run.
		if (m_popup_queue_empty != null && m_popup_queue.Count <= 0)
		{
			m_popup_queue_empty();
		}
	}

	/// <summary>
	/// Pausing fills the active slot with an empty placeholder so queued requests keep waiting.
	/// Unpausing clears the slot and shows the next waiting entry.
	/// </summary>
	public void pause_popup_queue(bool pause)
	{
		if (pause)
		{
			m_active_popup_object = new GameObject();
		}
		else
		{
			m_active_popup_object = null;
			check_popup_queue();
		}
	}

	/// <summary>
	/// Acts only when the object given is the current active queued pop-up. Its coroutine later
	/// finds the destroyed target and leaves the motion loop early.
	/// </summary>
	public void destroy_active_popup(GameObject popup)
	{
		// if the active popup object is destroyed, we init the next asap.
		if(popup != null && m_active_popup_object == popup)
		{
			// The slot is cleared at once, because Destroy only takes effect at the end of the frame.
			Destroy(m_active_popup_object);
			m_active_popup_object = null;
			check_popup_queue();
		}
	}

	/// <summary>
	/// These listeners are called by check_popup_queue when no entries remain.
	/// </summary>
	public void add_popup_queue_empty_delegate(Action queue_empty)
	{
		m_popup_queue_empty += queue_empty;
	}

	public void remove_popup_queue_empty_delegate(Action queue_empty)
	{
		m_popup_queue_empty -= queue_empty;
	}
}
