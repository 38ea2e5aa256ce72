// Stands in for the maker's cross-promotion SDK: the in-house banner and the store links per app type.
// No banner is drawn, so it is never touched.
using System;
using System.Collections.Generic;

public enum AppType
{
	AD_TYPE_BANNER,
	RATE
}

public static class InternalBanner
{
	public static event Action<AppType> OnTouchedBannerEvent;
}

public class URLData
{
	private static readonly Dictionary<AppType, string> URLS = new Dictionary<AppType, string>()
	{
		{ AppType.RATE, "market://details?id=com.dalratec.Paplinko" }
	};

	public static URLData Instance { get; } = new URLData();

	public string get_url_by_app_type(AppType app_type)
	{
		string url;
		return URLS.TryGetValue(app_type, out url) ? url : string.Empty;
	}
}
