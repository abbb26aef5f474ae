/*
 * Collects timestamped marks in a static list shared by all callers, each line holding the
 * message, the time in Unix milliseconds and the time since the previous mark.
 */
using System;
using System.Collections.Generic;

namespace TravelGuideApp.Utils
{
    public class Diag
    {
		//
		// Utility class to watch time-stamps in one place
		//
		static long lastMark = 0;
		static List<string> messages = new List<string>();

		public static void Mark(string message)
		{
			// The first mark's difference is the full timestamp, since lastMark starts at zero.
			var diff = TimeStamp - lastMark;
			lastMark = TimeStamp;
			messages.Add($"{message},{TimeStamp},{diff}");
		}

		public static void Print()
		{
			var logger = "Diag.Print:\r\n";
			messages.ForEach(m => logger += m+"\r\n");
		}

		public static long TimeStamp {
			get { return DateTimeOffset.Now.ToUnixTimeMilliseconds(); }
		}
	}
}
