/*
 * Price range with an encoded label and a numeric currency code. GetInterval turns the bounds into
 * text, with a localized free word when both are zero, and GetCurrency builds the prefix of
 * "from"/"to" text and a currency symbol that goes before the amount.
 */
using GuidedToursApp.Data;

namespace TravelGuideApp.Model
{
    public class PriceInterval : Interval
	{
		private string label;
		public string PriceFree { get { return VResources.Get("placeholder_price_free"); } }

        public int CurrencyCode { get; set; }
		public string Label { 
			get { return label ?? (label = GuidedToursApp.Utils.Crypt.Decode(LabelC)); }
		}

		public string LabelC { get; set; }

        public PriceInterval()
        {
        }

		/// <summary>
		/// The checks run in order and a later match overwrites an earlier result. Examples: A=0,
		/// B=0 gives the free text; A=10, B=20 gives "10 – 20"; A=10, B=0 gives "10"; A=0, B=15
		/// gives "15".
		/// </summary>
		public override string GetInterval(string separator)
        {
			if (AName == null)
            	AName = A.ToString();

			if (BName == null)
				BName = B.ToString();
			
			var retvalue = string.Empty;
			
			if (A == 0)
			{
				if (B == unset || B == 0)
					retvalue = PriceFree;
			}
			if (A > 0)
			{
				if (B == unset || B == 0 || A == B)
					retvalue = AName;
				if (B > A)
					retvalue = AName + separator + BName;
			}
			if (B > 0)
            {
				if (A == unset || A == 0)
					retvalue = BName;
			}

			return retvalue;
		}

        /// <summary>
        /// For A=10, B=0 with code 978 this gives the "from" text then "€"; for A=0, B=15 it gives
        /// the "to" text.
        /// </summary>
        public string GetCurrency()
        {
            var currency = string.Empty;

            if (A == 0 && B == 0)
                return currency;
                
            if (A > 0)
            {
				if (B == unset || B == 0)
                    currency += IntervalFrom;
            }
            if (B > 0)
            {
				if (A == unset || A == 0)
					currency += IntervalTo;
			}

			switch (CurrencyCode)
			{
				case 949:
					currency += "₺";
					break;
				case 840:
					currency += "$";
					break;
				case 978:
					currency += "€";
					break;
				// Unknown codes add no symbol, leaving just any "from"/"to" text.
				default:
					break;
			}

			return currency;
		}
	}
}
