/*
 * Switches the background among a serialized list of entries. Each entry has a material, loaded
 * once from Resources under "Backgrounds/" plus its name and then cached, which is applied to the
 * background and header renderers. Each entry also has prefabs that are instantiated while it is
 * active and destroyed when it is switched away. m_current_background_index is -1 when the default
 * material is shown. Each switch saves the index, but only after load_instance_data has run.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour {

    [SerializeField]
    GameObject m_background_object;

    [SerializeField]
    GameObject m_background_header_object;

    [SerializeField]
    Material m_default_background_material;

    [SerializeField]
    Background[] m_backgrounds;

    [System.Serializable]
    class Background
    {
        public GameObject[] background_prefabs = new GameObject[1];
        public string background_name = "";
        public Material background_material;
        /// <summary>
        /// Set after the first Resources load so later switches reuse background_material.
        /// </summary>
        bool m_image_is_loaded = false;

        public bool ImageLoaded
        {
            get
            {
                return m_image_is_loaded;
            }
            set
            {
                m_image_is_loaded = value;
            }
        }

        [System.NonSerialized]
        public GameObject[] instantiated_background_prefabs;
    }

    static BackgroundManager s_instance = null;
    /// <summary>
    /// Each Awake replaces the static instance, so the last one to wake is returned by
    /// get_instance.
    /// </summary>
    public void Awake()
    {
        s_instance = this;
    }

    public static BackgroundManager get_instance()
    {
        return s_instance;
    }

    /// <summary>
    /// Repeating the current index does nothing. An index that fails the range check, or points at
    /// a null entry, leaves both the background and the saved value unchanged. -1 destroys the
    /// current prefabs and restores the default material on both renderers.
    /// </summary>
    public void switch_background(int index)
    {
        if (index != m_current_background_index)
        {
            if (index != -1)
            {
                if ( MathHelper.within(index, 0, m_backgrounds.Length) && m_backgrounds[index] != null)
                {
                    destroy_background();

                    set_up_background(index);
                }
            }

            else
            {
                destroy_background();

                m_current_background_index = -1;

                if ( m_background_object )
                {
                    m_background_object.GetComponent<Renderer>().material = m_default_background_material;
                }

                if ( m_background_header_object )
                {
                    m_background_header_object.GetComponent<Renderer>().material = m_default_background_material;
                }
            }

            save_instance_data( GameBase.get_scene_number_static() );
        }
    }

    /// <summary>
    /// Expects the previous background's prefabs to have been destroyed already. Records index as
    /// current at the end.
    /// </summary>
    public void set_up_background(int index)
    {
        Background background = m_backgrounds[index];

        background.instantiated_background_prefabs = new GameObject[background.background_prefabs.Length];

        if ( m_background_object )
        {
            if(background.ImageLoaded == false)
            {
                Material loaded_material = Resources.Load ("Backgrounds/"+background.background_name) as Material;	
                
                background.background_material = loaded_material;
                
                m_background_object.GetComponent<Renderer>().material = background.background_material;
                
                background.ImageLoaded = true;
            }

            else
            {
                m_background_object.GetComponent<Renderer>().material = background.background_material;
            }
        }


        if ( m_background_header_object )
        {
            m_background_header_object.GetComponent<Renderer>().material = background.background_material;
        }

        int prefab_index = 0;

        foreach( GameObject prefab in background.background_prefabs)
        {
            background.instantiated_background_prefabs[prefab_index] = Instantiate(prefab);

            prefab_index++;
        }

        m_current_background_index = index;
    }

    /// <summary>
    /// Leaves m_current_background_index unchanged; callers set it afterwards.
    /// </summary>
    public void destroy_background()
    {
        if (m_current_background_index != -1)
        {
            Background background = m_backgrounds[m_current_background_index];

            foreach (GameObject instantiated_background_prefab in background.instantiated_background_prefabs)
            {
                Destroy(instantiated_background_prefab);
            }

            background.instantiated_background_prefabs = null;
        }
    }

    private int m_current_background_index = -1;

    public int get_current_index()
    {
        return m_current_background_index;
    }

    bool m_has_loaded = false;

    public void save_instance_data(int scene)
    {
        if( m_has_loaded )
        {
            SaveSystem.SetInt("BkgM::curr", m_current_background_index);
        }
    }

    public void load_instance_data(int scene)
    {
        // Falls back to the current index when nothing is saved, which makes the switch a no-op.
        // m_has_loaded is set only afterwards, so this switch does not save.
        int current_background = SaveSystem.GetInt("BkgM::curr", m_current_background_index);

        switch_background(current_background);

        m_has_loaded = true;
    }
}
