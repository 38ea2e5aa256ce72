/// <summary>
/// The A/B-tested settings with their defaults. Times are in seconds unless named otherwise.
/// </summary>
public static class ABVariables
{
	// The placement names are the ones AdSystemForPaplinko.can_show_interstitial checks.
	public const string GAME_LAUNCH_PLACEMENT = "intro";
	public const string GAME_QUIT_PLACEMENT = "games_exit";
	public const string IDLE_PLACEMENT = "idle";
	public const string OUT_OF_BALLS_PLACEMENT = "out_of_balls";

	public static readonly ABVariable<int> STARTING_CONSUMABLES = new ABVariable<int>(30);
	/// <summary>
	/// A fixed read-only property rather than an ABVariable, so it has no default to carry; it is
	/// 60 against the offline 120.
	/// </summary>
	public static float OnlineRegenRate { get { return 60f; } }
	public static readonly ABVariable<float> OFFLINE_REGEN_RATE = new ABVariable<float>(120f);

	public static readonly ABVariable<int> DROP_POOL_MAX_SPAWNABLE = new ABVariable<int>(5);
	public static readonly ABVariable<float> DROP_POOL_REGEN_RATE_INITIAL_DELAY = new ABVariable<float>(2f);
	public static readonly ABVariable<float> DROP_POOL_REGEN_RATE_SECONDARY_DELAY = new ABVariable<float>(1f);

	public static readonly ABVariable<int> IDLE_INTERSTITIAL_TIME = new ABVariable<int>(60);
	public static readonly ABVariable<int> GLOBAL_FREQUENCY_CAP_LIMIT = new ABVariable<int>(4);
	/// <summary>
	/// Unlike the other times here, this value is read as minutes, so 60f is one hour.
	/// </summary>
	public static readonly ABVariable<float> GLOBAL_FREQUENCY_CAP_TIME = new ABVariable<float>(60f);	// minutes
	public static readonly ABVariable<float> GLOBAL_INTERSTITIAL_COOLDOWN = new ABVariable<float>(120f);
	public static readonly ABVariable<int> GLOBAL_INTERSTITIAL_MAX_PER_SESSION = new ABVariable<int>(3);

	public static readonly ABVariable<bool> FREE_BALLS_VIDEO_ENABLED = new ABVariable<bool>(true);
	public static readonly ABVariable<bool> OUT_OF_BALLS_VIDEO_ENABLED = new ABVariable<bool>(true);
	public static readonly ABVariable<int> FREE_BALLS_HIGHLIGHT_ACTIVATE_THRESHOLD = new ABVariable<int>(5);
	public static readonly ABVariable<int> FREE_BALLS_HIGHLIGHT_DEACTIVATE_THRESHOLD = new ABVariable<int>(10);
	public static readonly ABVariable<bool> DAILY_REWARD_VIDEO_DOUBLE_ENABLED = new ABVariable<bool>(true);
	public static readonly ABVariable<int> MYSTERY_BOX_DAILY_CAP = new ABVariable<int>(3);
	public static readonly ABVariable<bool> DEFAULT_TO_IAP_SHOP_SCREEN = new ABVariable<bool>(false);

	public static readonly ABVariable<bool> RATE_US_DONT_ASK_ENABLED = new ABVariable<bool>(true);
	public static readonly ABVariable<int> RATE_US_TIMES_TO_SHOW = new ABVariable<int>(3);
	public static readonly ABVariable<int> RATE_US_ACTIVATE_LEVEL = new ABVariable<int>(3);

	/// <summary>
	/// Fixed at DEFAULT by a read-only property, like OnlineRegenRate.
	/// </summary>
	public static MetricsLevel MetricsLevel { get { return MetricsLevel.DEFAULT; } }
	// Share of players whose events an adapter sends: 1 is all of them.
	public static readonly ABVariable<float> RANDOM_SAMPLING_THRESHOLD_LEANPLUM = new ABVariable<float>(1f);
	public static readonly ABVariable<float> RANDOM_SAMPLING_THRESHOLD_GCMETRICS = new ABVariable<float>(1f);

	/// <summary>
	/// Only these four exact strings return true; any other placement, including null, compares
	/// unequal to all of them and gives false.
	/// </summary>
	public static bool is_interstitial_placement_enabled(string placement)
	{
		return placement == GAME_LAUNCH_PLACEMENT || placement == GAME_QUIT_PLACEMENT || placement == IDLE_PLACEMENT || placement == OUT_OF_BALLS_PLACEMENT;
	}

	public static bool is_interstitial_placement_video_enabled(string placement)
	{
		// Returns false for every placement, whatever is passed.
		return false;
	}

	public static int get_interstitial_placement_min_level(string placement)
	{
		// Returns 0 for every placement, whatever is passed.
		return 0;
	}

	/// <summary>
	/// Balls or bucks granted by a variable IAP offer, by the offer's lookup key; 0 for an unknown key.
	/// </summary>
	public static int get_iap_reward_amount(string lookup_key)
	{
		// Matching is exact and case-sensitive: "balls_large" gives 500, while "Balls_Large" or a
		// null key matches no case and reaches the 0 below.
		switch (lookup_key)
		{
			case "balls_small": return 100;
			case "balls_large": return 500;
			case "bucks_small": return 10;
			case "bucks_large": return 60;
		}
		return 0;
	}

	public static bool get_iap_cooldown_enabled_at_start(string offer_name)
	{
		// Returns false for every offer name.
		return false;
	}

	/// <summary>
	/// Seconds before an offer can be bought again; 0 is no cooldown.
	/// </summary>
	public static float get_iap_cooldown(string offer_name)
	{
		// Every offer gets 0 here, which the summary above defines as no cooldown.
		return 0f;
	}
}
