/*
 * Range of two float bounds with a closed flag and optional display names, formatted as text. The
 * value 9999 in unset marks a missing bound, giving "to B" or "from A" forms. PriceInterval and
 * TimeInterval override the formatting.
 */
using System;
using System.Globalization;
using GuidedToursApp.Data;

namespace TravelGuideApp.Model
{
    public class Interval
    {
		protected static float unset = 9999f;
		protected static string separator = "\u00A0–\u00A0";

		public string IntervalTo { get { return VResources.Get("placeholder_to"); } }
		public string IntervalFrom { get { return VResources.Get("placeholder_from"); } }
		
		public Interval()
		{
		}

		public Interval(int a, int b, bool isClosed)
		{
			A = a;
            B = b;
			IsClosed = isClosed;
		}

        public Interval(float a, float b, bool isClosed)
        {
            A = a;
            B = b;
            IsClosed = isClosed;
        }

		public float A { get; set; }
        public float B { get; set; }

		public void SetNames(string aName, string bName)
		{
			this.aName = aName;
			this.bName = bName;
		}

		private string aName;
		public string AName 
		{
			// Without a name set, the bound's own number is shown.
			get { return aName ?? A.ToString(); }
			set { aName = value; }
		}

		private string bName;
		public string BName
		{
			get { return bName ?? B.ToString(); }
			set { bName = value; }
		}

		public bool IsClosed { get; protected set; }

		public virtual string GetInterval()
		{
			return GetInterval(separator);
		}

		/// <summary>
		/// Missing names are filled from the numbers and stored, so later changes to A or B keep
		/// the old text until SetNames runs. Example: A=3, B=5 gives "3 – 5"; A=unset, B=5 gives
		/// the "to" text plus "5"; both unset gives an empty string.
		/// </summary>
		public virtual string GetInterval(string separator)
		{
			if (aName == null)
				aName = A.ToString();

			if (bName == null)
				bName = B.ToString();

            var retValue = "";
			
            if (A == B && A != unset)
            {
				retValue += aName;
            }
            else if (A == unset && B != unset)
            {
				retValue += IntervalTo + bName;
            }
            else if (B == unset && A != unset)
			{
				retValue += IntervalFrom + aName;
			}
			else if (A != B)
			{
				retValue += aName + separator + bName;
			}

			return retValue;
		}

		/// <summary>
		/// Invariant culture keeps '.' as the decimal mark, so 3.5 splits into "3" and "5", and 3
		/// gives one part.
		/// </summary>
		public string [] AStr
		{
			get { return A.ToString(CultureInfo.InvariantCulture).Split(new char[]{'.'}); }
		}

		public string[] BStr
		{
			get { return B.ToString(CultureInfo.InvariantCulture).Split(new char[]{'.'}); }
		}

		/// <summary>
		/// Only the bounds count; IsClosed and names are ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
            return (obj is Interval) ? A == ((Interval)obj).A && B == ((Interval)obj).B : base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return ((int)A) ^ ((int)B);
		}
	}
}
