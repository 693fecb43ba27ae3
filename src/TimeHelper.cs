/*
 * Formats durations as strings. The spawn formatters take milliseconds, while PrettyPrintTime and
 * HoursMinutesSeconds take seconds, and each splits its value into parts with integer division and
 * remainders.
 */
using System;
using UnityEngine;

/// <summary>
/// Time helper. Used to translate seconds or parts of second into a more human readable format
/// </summary>
public static class TimeHelper
{
	/// <summary>
	/// The product is computed as an int, 1,200,000, before it is converted to float.
	/// </summary>
	public static float SPAWNINTERVAL = 300 * 4000;

	public static string GetFormattedTimeToSpawn(float ms)
	{
		// For example, 125400 rounds to 125 seconds, which splits into 2 minutes and 5 seconds and
		// gives 2:05. Minutes are not zero-padded.
		int seconds = Mathf.RoundToInt(ms / 1000);
		int secondsLeft = seconds % 60;
		int minutes = Mathf.RoundToInt(seconds / 60);
		
		string strMinutes = minutes.ToString();
		string strSeconds = secondsLeft.ToString();
		
		if(strSeconds.Length < 2)
		{
			strSeconds = "0" + strSeconds;
		}
		
		return strMinutes + ":" + strSeconds;
	}

	public static string GetFormattedTimeToSpawnHours(float ms)
	{
		int seconds = Mathf.RoundToInt(ms / 1000);
		int minutes =  Mathf.RoundToInt(seconds / 60) % 60;
		int hours = Mathf.RoundToInt(seconds / 60 / 60);

		// A value under one minute would print 0:00, so it is shown as 0:01 instead.
		if(minutes == 0 && hours == 0)
		{
			minutes = 1;
		}

		string strMinutes = minutes.ToString();
		string strHours = hours.ToString();
		
		if(strMinutes.Length < 2)
		{
			strMinutes = "0" + strMinutes;
		}
		
		return strHours + ":" + strMinutes;
	}

	public static string PrettyPrintTime(float ms)
	{
		// The argument is rounded straight to whole seconds, so 75.4 gives 01:15.
		int seconds = Mathf.RoundToInt(ms);		
		int secondsLeft = seconds % 60;
		int minutes = Mathf.RoundToInt(seconds / 60);

		string strMinutes = minutes.ToString();
		string strSeconds = secondsLeft.ToString();

		if(strMinutes.Length < 2)
		{
			strMinutes = "0" + strMinutes;
		}

		if(strSeconds.Length < 2)
		{
			strSeconds = "0" + strSeconds;
		}

		return strMinutes + ":" + strSeconds;
	}

	public static string HoursMinutesSeconds(float seconds)
	{
		// TimeSpan.Hours leaves out whole days, so 90000 seconds prints 01:00:00.
		TimeSpan t = TimeSpan.FromSeconds(seconds);
		string answer = string.Format("{0:D2}:{1:D2}:{2:D2}", 
		                              t.Hours, 
		                              t.Minutes, 
		                              t.Seconds);
		return answer;
	}

}
