// Stands in for the analytics SDK and its adapters (Leanplum, GC metrics). It sends nothing: the
// events tracked at or above Metrics.Instance.MetricsLevel are kept in Metrics.s_tracked_events,
// for the host to print and tests to read.
using System.Collections.Generic;
using System.Linq;

// Lowest to highest.
public enum MetricsLevel
{
	DEBUG,
	LOW,
	DEFAULT,
	Normal,
	menu,
	Powerup,
	BONUS,
	High,
	IMPORTANT,
	PRIORITY,
	EXPLICIT
}

public class MetricEventData
{
	public readonly string m_action;
	public readonly string m_category;
	public readonly string m_subcategory;
	public readonly Dictionary<string, string> m_data;
	public readonly float m_value;

	// Set when tracked.
	public MetricsLevel m_level;
	public Dictionary<string, string> m_global_data;

	public MetricEventData(string action, string category, string subcategory, Dictionary<string, string> data, float value = 0f)
	{
		m_action = action;
		m_category = category;
		m_subcategory = subcategory;
		m_data = data;
		m_value = value;
	}

	public MetricEventData(string action, string category, Dictionary<string, string> data, float value = 0f) : this(action, category, null, data, value)
	{
	}

	public MetricEventData(string action, Dictionary<string, string> data, float value = 0f) : this(action, null, null, data, value)
	{
	}

	public override string ToString()
	{
		string data = m_data == null ? string.Empty : string.Join(", ", m_data.Select(pair => pair.Key + "=" + pair.Value));
		return m_level + " " + m_action + "/" + m_category + "/" + m_subcategory + " " + m_value + " {" + data + "}";
	}
}

public class Metrics
{
	public static readonly List<MetricEventData> s_tracked_events = new List<MetricEventData>();

	private static readonly Dictionary<string, string> s_global_event_data = new Dictionary<string, string>();

	public static Metrics Instance { get; } = new Metrics();

	public MetricsLevel MetricsLevel { get; set; }

	// No adapters to start or to sample for: the events stay here.
	public static void initialize(string user_id, bool new_player, bool debug)
	{
	}

	public static void set_random_sampling_threshold(string adapter_name, float threshold)
	{
	}

	public static void add_global_event_data(string key, string value)
	{
		s_global_event_data[key] = value;
	}

	public static void track_event(MetricEventData event_data, MetricsLevel level)
	{
		if (level < Instance.MetricsLevel)
		{
			return;
		}

		event_data.m_level = level;
		event_data.m_global_data = new Dictionary<string, string>(s_global_event_data);
		s_tracked_events.Add(event_data);
	}
}

