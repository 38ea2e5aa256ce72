/*
 * Sets the viewable area of the UIScrollList on the same GameObject from inspector tables. Awake
 * caches the list, replaces missing tables with empty arrays, then applies the entries for the
 * current platform. Width and height are handled separately but the same way. A platform entry is
 * applied first, and on aspect-based platforms a matching aspect-ratio entry then overwrites it.
 * If no entry matches, the value already on the list is kept.
 */
using UnityEngine;

public class ScrollViewResize : MonoBehaviour
{
    /// <summary>
    /// Each of these four pairs maps a platform or an aspect ratio to one width or height value.
    /// </summary>
    [System.Serializable]
    public class ViewableXPerPlatform
    {
        public Platform platform;
        public int x;

        public ViewableXPerPlatform(Platform _platform, int _x)
        {
            platform = _platform;
            x = _x;
        }
    }

    [System.Serializable]
    public class ViewableXPerAspectRatio
    {
        public MPTKAspectRatio aspectRatio;
        public int x;

        public ViewableXPerAspectRatio(MPTKAspectRatio _aspectRatio, int _x)
        {
            aspectRatio = _aspectRatio;
            x = _x;
        }
    }

    [System.Serializable]
    public class ViewableYPerPlatform
    {
        public Platform platform;
        public int y;

        public ViewableYPerPlatform(Platform _platform, int _y)
        {
            platform = _platform;
            y = _y;
        }
    }

    [System.Serializable]
    public class ViewableYPerAspectRatio
    {
        public MPTKAspectRatio aspectRatio;
        public int y;

        public ViewableYPerAspectRatio(MPTKAspectRatio _aspectRatio, int _y)
        {
            aspectRatio = _aspectRatio;
            y = _y;
        }
    }

    public Platform[] restrictPlatform;
	private UIScrollList scroll_list;
	public ViewableXPerPlatform[] viewableXPerPlatform;
	public ViewableXPerAspectRatio[] viewableXPerAspectRatio;
	public ViewableYPerPlatform[] viewableYPerPlatform;
	public ViewableYPerAspectRatio[] viewableYPerAspectRatio;

	void Awake()      
	{
		// This is cached first because both Apply methods write through it.
		scroll_list = gameObject.GetComponent<UIScrollList>();
		Init();
		ApplySpecifics(Platforms.platform);
	}

	public void Init()
	{
		// Null tables become empty arrays, so the later loops find nothing to match instead of
		// failing.
		if( viewableXPerPlatform == null ) viewableXPerPlatform = new ViewableXPerPlatform[0];
		if( viewableXPerAspectRatio == null ) viewableXPerAspectRatio = new ViewableXPerAspectRatio[0];
		if( viewableYPerPlatform == null ) viewableYPerPlatform = new ViewableYPerPlatform[0];
		if( viewableYPerAspectRatio == null ) viewableYPerAspectRatio = new ViewableYPerAspectRatio[0];
	}
    public void ApplySpecifics(Platform platform)
    {
        ApplySpecifics( platform, true );
    }
	public void ApplySpecifics(Platform platform, bool applyPlatformRestriction)
	{
        ApplyViewableX( platform );
        ApplyViewableY( platform );
    }

	public void ApplyViewableX( Platform platform )
	{
		if( viewableXPerPlatform != null )
		{
			// Only the first entry for the platform is used, and later duplicates are ignored.
			foreach( ViewableXPerPlatform platform_entry in viewableXPerPlatform )
			{
				if( platform == platform_entry.platform )
				{
					scroll_list.viewableArea.x = platform_entry.x;
					break;
				}
			}
		}
		// This runs after the platform pass, so a matching aspect-ratio entry wins. Example: a
		// platform entry x=400 and an aspect entry x=480 leave x at 480.
		if( Platforms.IsPlatformAspectBased( platform.ToString() ) && viewableXPerAspectRatio != null )
		{
			foreach( ViewableXPerAspectRatio aspect_entry in viewableXPerAspectRatio )
			{
				if( AspectRatios.GetAspectRatio() == aspect_entry.aspectRatio )
				{
					scroll_list.viewableArea.x = aspect_entry.x;
					break;
				}
			}
		}
	}

	public void ApplyViewableY( Platform platform )
	{
		// Same precedence as ApplyViewableX, applied to the height.
		if( viewableYPerPlatform != null )
		{
			foreach( ViewableYPerPlatform platform_entry in viewableYPerPlatform )
			{
				if( platform == platform_entry.platform )
				{
					scroll_list.viewableArea.y = platform_entry.y;
					break;
				}
			}
		}
		if( Platforms.IsPlatformAspectBased( platform.ToString() ) && viewableYPerAspectRatio != null )
		{
			foreach( ViewableYPerAspectRatio aspect_entry in viewableYPerAspectRatio )
			{
				if( AspectRatios.GetAspectRatio() == aspect_entry.aspectRatio )
				{
					scroll_list.viewableArea.y = aspect_entry.y;
					break;
				}
			}
		}
	}

}
