/*
 * Declares the data that describes a pop-up's movement: which motion it uses, what curve shape it
 * follows and which destination it heads for. All of these are serializable so they can be filled
 * in the inspector. CurveDescription turns its settings into a path from the zero vector to its
 * displacement, so every position it returns is an offset from the start. Callers call
 * set_up_delegates, then init, then pass the CurveDetails from init to get_position_at_parameter
 * for each t from 0 to 1.
 */
using UnityEngine;
using System;

public abstract class PopUpDescriptions
{
    public enum PopUpMotions
    {
        /// <summary>
        /// NONE sits at -1, outside the indexed range, and SIZE comes last and equals the number of
        /// real motions, here 8.
        /// </summary>
        NONE = -1,
        BOUNCE_TOP_LEFT = 0,
        BOUNCE_TOP_RIGHT,
        BOUNCE_BOTTOM_LEFT,
        BOUNCE_BOTTOM_RIGHT,
        COLLECTABLE_COLLECTED,
        CURRENCY_COLLECTED,
        PRIZE_COLLECTED,
        GOTO_DESTINATION,
        SIZE
    }
    
    public enum MotionType
    {
        LINEAR = 0,
        QUADRATIC,
        CUBIC_SPLINE
    }
    
    public enum DestinationLocations
    {
        /// <summary>
        /// As with PopUpMotions, NONE is -1 and SIZE, here 16, counts the real locations.
        /// </summary>
        NONE = -1,
        CONSUMABLES = 0,
        CURRENCY,
        SCORE,
        MULTIPLIER,
        MENU_BUTTON,
        XP_BAR,
        CENTER,
        CENTER_NO_GROW,
        SCORE_NO_SHRINK,
        MULTIPLIER_NO_SHRINK,
        MENU_BUTTON_SHRINK,
        CENTER_LONG_WAIT,
        CENTER_EVENT,
        CENTER_EVENT_LONG_WAIT,
        CENTER_BACK,
        CENTER_SHORT_WAIT,
        SIZE
    };
    
    [System.Serializable]
    public class DestinationDescription
    {
        public DestinationLocations m_location_description;
        public GameObject m_destination_location;
    }
	

	[System.Serializable]
	public class PopUpMotionDescription
	{
		public PopUpMotions motion_type;
		public CurveDescription curve_motion;
		public DestinationLocations destination_if_applicable = DestinationLocations.NONE;
	}

    [System.Serializable]
    public class CurveDescription
    {
        [SerializeField] private float m_time_for_motion;

        [SerializeField] private MotionType m_motion_type;

        [SerializeField] private bool m_fixed_displacement;
        
        [SerializeField] private Vector3 m_displacement;
        
        /// <summary>
        /// Peak sideways bend for a quadratic curve, and the sideways offset of the first control
        /// point for a cubic one.
        /// </summary>
        [SerializeField] private float m_quad_cubic_curve_value;
        
        /// <summary>
        /// These are fractions of the way along the displacement where the two cubic control points
        /// sit; Vector3.Lerp clamps them to 0 through 1.
        /// </summary>
        [SerializeField] private float m_cubic_first_curve_max; 
        
        [SerializeField] private float m_cubic_second_curve_value; 
        
        [SerializeField] private float m_cubic_second_curve_max;

        [SerializeField] private float m_end_scale_of_motion = 0.5f;

        [SerializeField] private float m_wait_after_completion = 0.1f;
        
        public class CurveDetails
        {
            public Vector3[] b_spline_points;
            public Vector3 normal_vector;
            public Vector3 displacement;
        }

        private delegate Vector3 GetPositionDelegate(float i, CurveDetails curve_details);

        private GetPositionDelegate get_position_delegate;

        private CurveDetails m_curve_details;

        /// <summary>
        /// Four times m_quad_cubic_curve_value, set by init only for quadratic curves.
        /// </summary>
        private float quad_a;
        
        public bool uses_fixed_displacement()
        {
            return m_fixed_displacement;
        }

        public float get_time_for_motion()
        {
            return m_time_for_motion;
        }

        public float get_wait_after_completion()
        {
            return m_wait_after_completion;
        }

        public float get_end_scale_of_motion(float t)
        {    
            // Mathf.Lerp clamps t, so with the default end scale of 0.5, a t of 0.5 gives 0.75 and
            // any t past 1 gives 0.5.
            return Mathf.Lerp(1f, m_end_scale_of_motion, t);
        }

        /// <summary>
        /// Tells each curve what function to use to get a position based on a paramter
        /// </summary>
        public void set_up_delegates()
        {
            // An unlisted motion type leaves the delegate null, and then get_position_at_parameter
            // returns the zero vector.
            switch (m_motion_type)
            {
                case MotionType.LINEAR:
                    get_position_delegate = linear_get_position_at_parameter;
                    break;

                case MotionType.QUADRATIC:
                    get_position_delegate = quad_get_position_at_parameter;
                    break;

                case MotionType.CUBIC_SPLINE:
                    get_position_delegate = cubic_get_position_at_parameter;
                    break;

                default:
                    break;
            }
        }

        public CurveDetails init()
        {
            // With a fixed displacement the details built on the first call are reused, so later
            // set_displacement calls don't change a quadratic or cubic path.
            if(uses_fixed_displacement() && m_curve_details != null)
                return m_curve_details;

            CurveDetails curve_details = null;

            // A linear curve gets no details and init returns null, which works because the linear
            // getter reads m_displacement directly.
            switch (m_motion_type)
            {
                case PopUpDescriptions.MotionType.QUADRATIC:
                {
                    curve_details = new CurveDetails();

                    m_curve_details = curve_details;
                    curve_details.displacement = m_displacement;

                    Vector3 direction = Vector3.Normalize(m_displacement);

                    // The bend direction is perpendicular to the displacement in the XY plane: a
                    // displacement of (1,0,0) gives (0,1,0). A zero displacement normalizes to
                    // zero, which gives no bend.
                    curve_details.normal_vector = Vector3.Cross(direction, Vector3.back);

                    quad_a = m_quad_cubic_curve_value * 4;
                    break;
                }
                case PopUpDescriptions.MotionType.CUBIC_SPLINE:
                {
                    curve_details = new CurveDetails ();

                    m_curve_details = curve_details;

                    curve_details.displacement = m_displacement;

                    curve_details.b_spline_points = new Vector3[2];

                    Vector3 direction = Vector3.Normalize(m_displacement);
                    curve_details.normal_vector = Vector3.Cross(direction, Vector3.back);

                    // For a displacement of (10,0,0), a first max of 0.25 and a curve value of 2,
                    // the first control point is (2.5,2,0).
                    curve_details.b_spline_points[0] = Vector3.Lerp(Vector3.zero, m_displacement, m_cubic_first_curve_max) + (curve_details.normal_vector * m_quad_cubic_curve_value);
                    curve_details.b_spline_points[1] = Vector3.Lerp(Vector3.zero, m_displacement, m_cubic_second_curve_max) + (curve_details.normal_vector * m_cubic_second_curve_value);
                    break;
                }
            }

            return curve_details;
        }

        public void set_displacement(Vector3 displacement)
        {
            m_displacement = displacement;
        }

        /// <summary>
        /// Gets the actual position along the curve using the set function and the parameter
        /// </summary>
        /// <returns>the position of the curve at the given t value.</returns>
        /// <param name="t">The parameter passed in to figure out the position on the curve between 0 and 1</param>
        public Vector3 get_position_at_parameter(float t, CurveDetails curve_details)
        {
            if (get_position_delegate != null)
            {
                return get_position_delegate(t, curve_details);
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Gets the linear position at parameter.
        /// </summary>
        /// <returns>The linear position.</returns>
        /// <param name="t">An t[0,1]</param>
        /// <param name="curve_details">Curve details.</param>
        private Vector3 linear_get_position_at_parameter(float t, CurveDetails curve_details)
        {
            // Uses the current m_displacement rather than the details, so it follows
            // set_displacement even after init.
            return Vector3.Lerp(Vector3.zero, m_displacement, t);
        }

        /// <summary>
        /// Gets the quadratic position at parameter.
        /// </summary>
        /// <returns>The quadratic position.</returns>
        /// <param name="t">An t[0,1]</param>
        /// <param name="curve_details">Curve details.</param>
        private Vector3 quad_get_position_at_parameter(float t, CurveDetails curve_details)
        {
            // With c as the curve value, the offset is c - 4c(t-0.5)^2: it is 0 at t=0 and t=1 and
            // c at t=0.5, so the path bows out by c midway and still ends on the displacement.
            Vector3 curve_offset = (-quad_a * (float)System.Math.Pow(t - 0.5f, 2) + m_quad_cubic_curve_value) * curve_details.normal_vector;
            return Vector3.Lerp(Vector3.zero, curve_details.displacement, t) + curve_offset;
        }

        /// <summary>
        /// Gets the cubic position at parameter.
        /// </summary>
        /// <returns>The cubic position.</returns>
        /// <param name="t">An t[0,1]</param>
        /// <param name="curve_details">Curve details.</param>
        private Vector3 cubic_get_position_at_parameter(float t, CurveDetails curve_details)
        {
            // This is a cubic Bézier whose first point is the zero vector, whose control points
            // are the two b-spline points and whose last point is the displacement, so t=0 gives
            // zero and t=1 gives the displacement exactly. It reads the CurveDetails that a cubic
            // init returns.
            return (curve_details.b_spline_points[0] * 3f * (float)Math.Pow((1f - t), 2) * t) +
                (curve_details.b_spline_points[1] * 3f * ((1f - t)) * (float)Math.Pow(t,2)) +
                (curve_details.displacement * (float)Math.Pow(t,3));
        }
    }

    /// <summary>
    /// Being abstract with a protected constructor, the class can't be created directly and serves
    /// as a holder for the nested types.
    /// </summary>
    protected PopUpDescriptions()
    {
    }
}
