/*
 * Handles one peg's response to a ball. When a collider tagged "Ball" leaves it, the peg shows a
 * multiplier pop-up and a score pop-up, plays its collision effects, then counts the hit and swaps
 * to a more broken material. When the hit count reaches the threshold, turn_off_peggle hands the
 * peg to the PeggleManager singleton, which removes it from the board and calls destroy. destroy
 * fires the destroyed callbacks, then either resets the hit state and returns the object to its
 * pool or destroys it. init should run before any hits so that the id, the pool and the score
 * colour in use are set.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PeggleBase : MonoBehaviour
{
    /// <summary>
    /// One collision effect and where it spawns: at the contact point, offset by the prefab's local
    /// position, or parented to the peg itself.
    /// </summary>
    [System.Serializable]
    protected class CollisionDescriptions
    {
        public enum SpawnPoint
        {
            COLLISION_CENTER,
            PEGGLE
        };
        public SpawnPoint m_spawn_point;
        public GameObject m_collision_fx_prefab;
    }

    #region Fields

    [SerializeField]
    protected CollisionDescriptions[] m_collision_fx_prefabs;
    [SerializeField]
    protected GameObject m_peg_disappear_effect;
    [SerializeField]
    protected float m_multiplier_addition = 0;
    [SerializeField]
    protected int m_score_value = 100;
    [SerializeField]
    protected PopUpManager.FontColors m_score_font_color = PopUpManager.FontColors.BLUE;
    /// <summary>
    /// Colour actually used for score pop-ups. init and set_peggle_score_text_color set it, falling
    /// back to m_score_font_color when they are given NONE.
    /// </summary>
    protected PopUpManager.FontColors m_score_font_color_used;
    [SerializeField]
    protected int m_final_hit_score_value = 200;
    [SerializeField]
    protected bool m_display_score_on_hit = true;
    [SerializeField]
    protected int m_hits_to_disappear = 1;
    /// <summary>
    /// Counts hits taken, from zero. It is reset only when the peg goes back to a pool.
    /// </summary>
    private int m_hits_so_far = 0;
    [SerializeField]
    protected bool m_is_destructible = true;
    [SerializeField]
    private SoundItemPaplinko.SoundEnum m_hit_sound = SoundItemPaplinko.SoundEnum.SOUND_PEGGLE_HIT;
    [SerializeField]
    private SoundItemPaplinko.SoundEnum m_indestructible_hit_sound = SoundItemPaplinko.SoundEnum.SOUND_PEGGLE_HIT;
    [SerializeField]
    private SoundItemPaplinko.SoundEnum m_loop_sound = SoundItemPaplinko.SoundEnum.SOUND_NONE;


    /// <summary>
    /// Slot id on the board, 255 until init runs. init casts with an unchecked byte cast, so an id
    /// of 300 is stored as 44.
    /// </summary>
    private byte m_peggle_id = 255;

    /// <summary>
    /// Set by the special-peg subclass. Special pegs keep their own material instead of the
    /// indestructible or broken materials.
    /// </summary>
    protected bool m_special_peg = false;
    /// <summary>
    /// Stops turn_off_peggle from running twice for the same peg. destroy clears it when the peg is
    /// pooled.
    /// </summary>
    protected bool m_destroyed = false;

    /// <summary>
    /// Replaced only when init receives a non-null pool, so a re-initialised peg keeps an earlier
    /// pool if it is given none.
    /// </summary>
    private GameObjectPool m_pool;

    /// <summary>
    /// Destroyed callbacks are multicast (+=) and dropped on pool return. The hit callback holds a
    /// single delegate, and each register call replaces it.
    /// </summary>
    private GameBase.NoArgumentDelegate m_peggle_destroyed_delegate;
    private GameBase.NoArgumentDelegate m_peggle_hit_delegate;

    #endregion

    #region Set Up

    public virtual void init(int peggle_id, PopUpManager.FontColors font_color, GameObjectPool pool)
    {
        m_peggle_id = (byte)peggle_id;
        if (pool)
        {
            m_pool = pool;
        }

        // Plain indestructible pegs take the manager's shared indestructible material. Assigning
        // sharedMaterial changes the renderer's material slot without creating a per-object copy.
        if (!m_special_peg && !m_is_destructible)
        {
            PeggleManager peggleManager = PeggleManager.get_instance();
            if (peggleManager)
            {
                GetComponent<Renderer>().sharedMaterial = peggleManager.get_indestructable_material();
            }
        }

        // For example, passing NONE keeps the inspector colour, and passing ORANGE overrides it.
        m_score_font_color_used = font_color == PopUpManager.FontColors.NONE ? m_score_font_color : font_color;

        // The looping sound starts here and is stopped in destroy. Both steps need the sound
        // manager to exist.
        if (m_loop_sound != SoundItemPaplinko.SoundEnum.SOUND_NONE && SoundManagerPaplinko.get_instance() != null)
        {
            SoundManagerPaplinko.get_instance().play_sound(m_loop_sound);
        }
    }
    #endregion

    #region Collision Logic

    /// <summary>
    /// Scoring happens when the ball separates, not on first contact. bounce_left is true when the
    /// peg's x is less than the ball's x. The manager-wide hit delegate fires before the peg's own,
    /// and both fire even when the ball has no PaplinkoBallBase.
    /// </summary>
    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Ball"))
        {
            PaplinkoBallBase paplinko_ball = collision.gameObject.GetComponent<PaplinkoBallBase>();
            if (paplinko_ball)
            {
                do_ball_collision(collision.transform.position, (gameObject.transform.position.x < collision.gameObject.transform.position.x), paplinko_ball);
            }

            PeggleManager peggle_manager = PeggleManager.get_instance();
            if (peggle_manager)
            {
                peggle_manager.call_peggle_hit_delegate();
            }
            if (m_peggle_hit_delegate != null)
            {
                m_peggle_hit_delegate();
            }
        }
    }

    /// <summary>
    /// Does nothing without a ball. Pop-ups need both the game singleton and the UI singleton, but
    /// the effects and the hit logic run without them.
    /// </summary>
    public void do_ball_collision(Vector3 position, bool bounce_left, PaplinkoBallBase paplinko_ball)
    {
        if (paplinko_ball)
        {
            //Display the value given
            GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
            GameUIManagerPaplinko ui_paplinko = GameUIManagerPaplinko.get_instance_paplinko();
            if (game_paplinko && ui_paplinko)
            {
                //Score Multipliers
                if (get_score_multiplier() > 0)
                {
                    // The multiplier pop-up flies to the multiplier display, and pop_up_complete
                    // refreshes that display when it arrives.
                    game_paplinko.add_to_score_multiplier(get_score_multiplier(), false);
                    PopUpDescriptions.PopUpMotions bounce_direction;
                    if (bounce_left)
                    {
                        bounce_direction = PopUpDescriptions.PopUpMotions.BOUNCE_BOTTOM_LEFT;
                    }
                    else
                    {
                        bounce_direction = PopUpDescriptions.PopUpMotions.BOUNCE_BOTTOM_RIGHT;
                    }
                    ui_paplinko.display_text_pop_up("x " + get_score_multiplier().ToString("0.00"), PopUpManager.FontColors.ORANGE, gameObject.transform.position, bounce_direction, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, PopUpDescriptions.DestinationLocations.MULTIPLIER, pop_up_complete);
                }
                //Score Values
                if (get_score_value() > 0 && m_display_score_on_hit)
                {
                    float total_value;
                    // Uses the count from before do_hit_logic increments it. With
                    // m_hits_to_disappear 3, hits at counts 0 and 1 score m_score_value and the
                    // hit at count 2 scores m_final_hit_score_value. Indestructible pegs always
                    // score the regular value.
                    if (m_is_destructible && m_hits_so_far == m_hits_to_disappear - 1)
                    {
                        total_value = game_paplinko.get_multiplied_score(m_final_hit_score_value);
                    }
                    else
                    {
                        total_value = game_paplinko.get_multiplied_score(get_score_value());
                    }
                    if (paplinko_ball)
                    {
                        paplinko_ball.register_points_earned(total_value);
                    }
                    PopUpDescriptions.PopUpMotions bounce_direction;
                    if (bounce_left)
                    {
                        bounce_direction = PopUpDescriptions.PopUpMotions.BOUNCE_TOP_LEFT;
                    }
                    else
                    {
                        bounce_direction = PopUpDescriptions.PopUpMotions.BOUNCE_TOP_RIGHT;
                    }
                    // The pop-up shows the floored value, while the ball is credited with the
                    // unfloored float.
                    ui_paplinko.display_text_pop_up(string.Empty + Mathf.FloorToInt(total_value), m_score_font_color_used, gameObject.transform.position, bounce_direction);
                }
            }

            //Default Peggle Collision FX
            if (gameObject.activeInHierarchy)
            {
                for (int i = 0; i < m_collision_fx_prefabs.Length; ++i)
                {
                    if (m_collision_fx_prefabs[i].m_spawn_point == CollisionDescriptions.SpawnPoint.COLLISION_CENTER)
                    {
                        ParticleSystemManager.play_one_shot_effect_static(m_collision_fx_prefabs[i].m_collision_fx_prefab, position + m_collision_fx_prefabs[i].m_collision_fx_prefab.transform.localPosition, null);
                    }
                    else
                    {
                        ParticleSystemManager.play_one_shot_effect_static(m_collision_fx_prefabs[i].m_collision_fx_prefab, m_collision_fx_prefabs[i].m_collision_fx_prefab.transform.localPosition, transform);
                    }
                }
            }
            do_hit_logic(paplinko_ball);
        }
    }

    private void pop_up_complete()
    {
        GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
        if (game_paplinko != null)
        {
            game_paplinko.update_multiplier_display();
        }
    }

    #endregion

    public byte get_peggle_id()
    {
        return m_peggle_id;
    }

    #region Turn On/ Off Logic

    /// <summary>
    /// Override point for subclasses. The default only applies the base damage logic.
    /// </summary>
    protected virtual void do_hit_logic(PaplinkoBallBase paplinko_ball)
    {
        do_hit_logic_base(paplinko_ball);
    }

    /// <summary>
    /// Indestructible pegs ignore hits entirely. For ordinary pegs, the material index is the hit
    /// count before this hit, clamped by the manager, so the first hit picks entry 0.
    /// </summary>
    protected void do_hit_logic_base(PaplinkoBallBase paplinko_ball)
    {
        if (m_is_destructible)
        {
            if (!m_special_peg)
            {
                //Swap shader colors
                PeggleManager peggleManager = PeggleManager.get_instance();
                if (peggleManager)
                {
                    Material brokenPegMaterial = peggleManager.get_broken_material_at_hit_number(m_hits_so_far);
                    if (brokenPegMaterial)
                    {
                        GetComponent<Renderer>().sharedMaterial = brokenPegMaterial;
                    }
                }
            }

            //Check enough hits to disappear
            if (++m_hits_so_far >= m_hits_to_disappear)
            {
                turn_off_peggle();
            }
        }
    }

    /// <summary>
    /// Without a manager nothing happens and the peg stays. m_destroyed is set before
    /// destroy_peggle_base, because that call leads to destroy, which clears the flag again for
    /// pooled pegs.
    /// </summary>
    protected virtual void turn_off_peggle()
    {
        if (m_is_destructible && !m_destroyed)
        {
            PeggleManager peggleManager = PeggleManager.get_instance();
            if (peggleManager)
            {
                if (m_peg_disappear_effect)
                {
                    ParticleSystemManager.play_one_shot_effect_static(m_peg_disappear_effect, transform.localPosition, transform.parent);
                }

                m_destroyed = true;
                peggleManager.destroy_peggle_base(this);
            }
        }
    }

    #endregion

    public void set_peggle_score_text_color(PopUpManager.FontColors new_color)
    {
        if (new_color != PopUpManager.FontColors.NONE)
        {
            m_score_font_color_used = new_color;
        }
        else
        {
            m_score_font_color_used = m_score_font_color;
        }
    }

    /// <summary>
    /// Callbacks accumulate until destroy runs. For pooled pegs they are cleared after firing.
    /// </summary>
    public void register_peggle_destroyed_callback(GameBase.NoArgumentDelegate peggle_destroyed_callback)
    {
        m_peggle_destroyed_delegate += peggle_destroyed_callback;
    }

    public void register_peggle_hit_callback(GameBase.NoArgumentDelegate peggle_hit_callback)
    {
        m_peggle_hit_delegate = peggle_hit_callback;
    }

    /// <summary>
    /// Callbacks fire before the pool reset, so they still see the peg's current state. A pooled
    /// peg goes back with zero hits, the material for hit 0 and no destroyed callbacks, although
    /// its hit callback is kept. A peg without a pool is destroyed outright.
    /// </summary>
    public void destroy()
    {
        if (m_loop_sound != SoundItemPaplinko.SoundEnum.SOUND_NONE && SoundManagerPaplinko.get_instance() != null)
        {
            SoundManagerPaplinko.get_instance().stop_sound(m_loop_sound);
        }

        if (m_peggle_destroyed_delegate != null)
        {
            m_peggle_destroyed_delegate();
        }

        if (m_pool)
        {
            m_hits_so_far = 0;
            m_destroyed = false;
            m_peggle_destroyed_delegate = null;

            PeggleManager peggleManager = PeggleManager.get_instance();
            if (peggleManager)
            {
                Material healthyPegMaterial = peggleManager.get_broken_material_at_hit_number(m_hits_so_far);
                if (healthyPegMaterial)
                {
                    GetComponent<Renderer>().sharedMaterial = healthyPegMaterial;
                }
            }

            m_pool.return_object(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    #region Accessors

    public int get_hits_until_destruction()
    {
        return m_hits_to_disappear;
    }

    public int get_score_value()
    {
        return m_score_value;
    }

    public float get_score_multiplier()
    {
        return m_multiplier_addition;
    }

    /// <summary>
    /// Indestructible pegs can use a separate hit sound.
    /// </summary>
    public SoundItemPaplinko.SoundEnum get_hit_sound()
    {
        if (m_is_destructible)
        {
            return m_hit_sound;
        }

        return m_indestructible_hit_sound;
    }

    public bool is_special_peg()
    {
        return m_special_peg;
    }

    public bool is_destructible_peggle()
    {
        return m_is_destructible;
    }

    public void set_destructible_peggle(bool destructible)
    {
        m_is_destructible = destructible;
    }
    #endregion
}
