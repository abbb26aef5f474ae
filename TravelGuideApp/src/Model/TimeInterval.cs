/*
 * Opening-hours range whose bounds are hours with fractional minutes, shown as clock times. Every
 * call rebuilds AName and BName from the bounds, then applies the same unset-bound rules as
 * Interval. The calls without a type always use 24-hour form; only GetInterval(int) or
 * GetInterval(string, int) gives 12-hour form.
 */
namespace TravelGuideApp.Model
{
    public class TimeInterval : Interval
	{
		public static readonly int TYPE_12 = 1;
        public static readonly int TYPE_24 = 2;

        public static int defaultType = TYPE_24;
        /// <summary>
        /// Shared by all instances; when false, whole hours drop the ":00" part.
        /// </summary>
        public static bool showZeros = true;

        private static readonly string TIME_AM = "am";
        private static readonly string TIME_PM = "pm";

        public static string separatorTime = ":";

		public TimeInterval(float a, float b, bool isClosed)
            : base(a, b, isClosed)
        {
        }

        public override string GetInterval()
        {
			return GetInterval(separator, TYPE_24);
        }

		public override string GetInterval(string separator)
        {
			return GetInterval(separator, TYPE_24);
        }

		public string GetInterval(int type)
        {
			return GetInterval(separator, type);
		}

		/// <summary>
		/// Overwrites any names given through SetNames, so labels set before this call don't reach
		/// the output.
		/// </summary>
		public string GetInterval(string separator, int type)
		{
            AName = ConvertTime(A, type);
            BName = ConvertTime(B, type);

			var retValue = "";

			if (A == B && A != unset)
            {
				retValue += AName;
			}
            else if (A == unset && B != unset)
            {
				retValue += IntervalTo + BName;
            }
            else if (B == unset && A != unset)
            {
				retValue += IntervalFrom + AName;
            }
			else if (A != B)
			{
				retValue += AName + separator + BName;
			}

			return retValue;
        }

		/// <summary>
		/// Example: 13.75 in 12-hour form gives hour 1 and minute 45, so "1:45pm"; in 24-hour form
		/// 9.0 gives "9:00" while showZeros is true.
		/// </summary>
		private string ConvertTime(float time, int type)
		{
			string msg;
			int hh = (int)time;
			// Fractions become minutes, rounded: 9.5 gives 9:30 and 9.25 gives 9:15.
			int mm = (int)System.Math.Round((time % 1) * 60);

			if (type == TYPE_12)
			{
				// Twelve-hour form subtracts 12 above 12 and shows hour 0 as 12, so 12.5 shows
				// "12:30pm" and 0.5 shows "12:30am".
				hh = (hh > 12) ? hh - 12 : (hh == 0) ? 12 : hh;
			}

			msg = $"{hh}";

			if (mm > 0 || showZeros)
			{
				msg += $"{separatorTime}{((mm < 10) ? "0" + mm : mm.ToString())}";
			}

			if (type == TYPE_12)
			{
				msg += ((time >= 12) ? TIME_PM : TIME_AM);
			}
  
		    return msg;
		}
		        
	}
}
