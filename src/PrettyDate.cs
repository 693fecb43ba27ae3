using UnityEngine;
using System;

/// <summary>
/// Pretty date. Convert a c# datetime into a nice string to represent these
/// types of dates: 2 seconds ago, 1 week ago... etc..
/// </summary>
public class PrettyDate : MonoBehaviour
{
	public static string Create(DateTime d) 
	{
		TimeSpan span = DateTime.Now.Subtract(d);
		int dayDiff = (int)span.TotalDays;
		int secDiff = (int)span.TotalSeconds;

		// Future dates and anything 31 or more days old return null, so callers must handle null.
		if (dayDiff < 0 || dayDiff >= 31) return null;

		if (dayDiff == 0) 
		{
			if (secDiff < 60) return "just now";
			if (secDiff < 120) return "1 minute ago";
			if (secDiff < 3600) return string.Format("{0} minutes ago",Mathf.Floor((float)secDiff / 60));
			if (secDiff < 7200) return  "1 hour ago";
			if (secDiff < 86400) return string.Format("{0} hours ago",Mathf.Floor((float)secDiff / 3600));
		}
		if (dayDiff == 1) return "yesterday";
		if (dayDiff < 7) return string.Format("{0} days ago", dayDiff);
		// Weeks round up: 8 days gives "2 weeks ago".
		if (dayDiff < 31) return string.Format("{0} weeks ago",Mathf.Ceil((float)dayDiff / 7));

		return null;
	}
}
