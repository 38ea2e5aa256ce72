/*
 * Sets Unity render-queue numbers on materials so that objects draw in a fixed order. The enum
 * values sit in Unity's Background (1000), Geometry (2000), Transparent (3000) and Overlay (4000)
 * ranges.
 */
using UnityEngine;

public class DepthManager : MonoBehaviour
{
	// To set depth: use material.renderQueue
	public enum DepthValues
	{
		DEPTH_BACKGROUND	= 1000,
		DEPTH_BACKGROUD_1	= 1001,
		DEPTH_BACKGROUD_2	= 1002,
		
		DEPTH_GEOMETRY 		= 2000,
		DEPTH_WATER			= 2001,
		DEPTH_ABOVE_WATER	= 2002,
		
		DEPTH_TRANSPARENT	= 3000,
		DEPTH_INGAME_UI		= 3010,
		DEPTH_INGAME_UI2	= 3011,
		DEPTH_INGAME_UI3	= 3012,
		DEPTH_UI0		= 3015,
		DEPTH_UI1		= 3020,
		DEPTH_UI1_5		= 3025,
		DEPTH_UI2 		= 3030,
		DEPTH_UI2_5		= 3035,
		DEPTH_UI3		= 3040,
		DEPTH_UI3_5		= 3045,
		DEPTH_UI4		= 3050,
		DEPTH_UI4_5		= 3055,
		DEPTH_UI5		= 3060,
		DEPTH_UI5_5		= 3065,
		DEPTH_UI6		= 3070,
		DEPTH_UI6_5		= 3075,
		DEPTH_UI7		= 3080,
		DEPTH_UI8		= 3085,
		DEPTH_UI9		= 3090,
		DEPTH_UI10		= 3095,
		
		DEPTH_OVERLAY 		= 4000,
		DEPTH_OVERLAY2		= 4010,
	};

	/// <summary>
	/// Recurses depth-first and adds one per hierarchy level. A root at DEPTH_UI2 (3030) gets 3030,
	/// its children 3031 and its grandchildren 3032, values that may fall between named entries.
	/// </summary>
	public static void set_children_depth_values( GameObject start_object, DepthValues start_depth )
	{
		setup_render_queue( start_object, start_depth );
		
		foreach ( Transform t in start_object.transform )
		{
			set_children_depth_values( t.gameObject, start_depth + 1 );
		}
	}
	public static void setup_render_queue( GameObject game_object, DepthValues depth_value )
	{
		if( game_object == true )
		{
			setup_render_queue( game_object.GetComponent<Renderer>(), depth_value );
		}
	}
	
	public static void setup_render_queue( Renderer renderer, DepthValues depth_value )
	{
		if( renderer == true )
		{
			// Reading renderer.material gives that renderer its own material instance, so
			// renderers that share a material are set separately.
			setup_render_queue( renderer.material, depth_value );
		}
	}
	
	public static void setup_render_queue( Material material, DepthValues depth_value )
	{
		if( material == true )
		{
			material.renderQueue = ( int )depth_value;
		}
	}
}
