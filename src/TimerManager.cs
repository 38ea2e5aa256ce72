using System;
using System.Collections.Generic;

namespace CoreTech
{
	/// <summary>
	/// Named wall-clock timers. A persisted timer is kept in SaveSystem (its end time under its id,
	/// and the list of ids), so init after a restart brings it back.
	/// </summary>
	public static class TimerManager
	{
		private const string SAVE_PREFIX = "TimerManager::";
		private const string IDS_KEY = SAVE_PREFIX + "ids";

		private static Dictionary<string, DateTime> s_end_times = new Dictionary<string, DateTime>();

		public static void init()
		{
			s_end_times.Clear();
			foreach (string id in SaveSystem.GetString(IDS_KEY, string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries))
			{
				long ticks;
				if (long.TryParse(SaveSystem.GetString(SAVE_PREFIX + id, string.Empty), out ticks))
				{
					s_end_times[id] = new DateTime(ticks, DateTimeKind.Utc);
				}
			}
		}

		/// <summary>
		/// Callers pass local (DateTime.Now) or UTC ends; both are kept as UTC.
		/// </summary>
		public static void add_date_timer(string id, DateTime end, bool persist)
		{
			s_end_times[id] = end.ToUniversalTime();
			if (persist)
			{
				SaveSystem.SetString(SAVE_PREFIX + id, s_end_times[id].Ticks.ToString());
				save_ids(id, true);
			}
		}

		/// <summary>
		/// Zero or less once the timer has ended or when no timer has this id.
		/// </summary>
		public static TimeSpan get_time_remaining(string id)
		{
			DateTime end;
			return s_end_times.TryGetValue(id, out end) ? end - DateTime.UtcNow : TimeSpan.Zero;
		}

		public static void clear_timer(string id)
		{
			s_end_times.Remove(id);
			save_ids(id, false);
		}

		private static void save_ids(string id, bool add)
		{
			List<string> ids = new List<string>(SaveSystem.GetString(IDS_KEY, string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries));
			ids.Remove(id);
			if (add)
			{
				ids.Add(id);
			}
			SaveSystem.SetString(IDS_KEY, string.Join("\n", ids));
		}
	}
}
