using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using TravelGuideApp.Data;
using GuidedToursApp.Data;

namespace TravelGuideApp.Model
{
	/// <summary>
	/// Builds display lines for a spot: up to two date ranges with their hours, and a price list.
	/// </summary>
	public class InfoBuilder
	{
		private const int TEXT_WIDTH = 100;

		public string Date { get; private set; } = null;
		public string Time { get; private set; } = null;

		public string DateAlt { get; private set; } = null;
		public string TimeAlt { get; private set; } = null;

		public string Price { get; private set; } = null;

		//
		// Factory to assemble info strings
		//
		public static async Task<InfoBuilder> Build(int ID)
		{
			var instance = new InfoBuilder();

			// Any failure leaves the remaining fields null or partly filled; pricing is skipped if
			// the schedule throws.
			try
			{
				await instance.GetSchedule(ID);
				await instance.GetPricing(ID);
			}
			catch (Exception)
			{
			}

            return instance;
		}

		//
		// Assemble time intervals from the database
		//
		protected async Task GetSchedule(int id)
		{
			var spot = await Database.Instance.GetScheduleAsync(id);
            if (spot.Count > 0)
            {
                var time = new List<List<String>>();
				spot.ForEach(m =>
				{

					// Generate date intervals and check for uniqueness in this context
					// If we have more than 2 date intervals just ignore the rest
                    var dates = new Interval(m.MStart, m.MEnd, m.MOff);
					string date = "";
                    if (dates.GetInterval() .Length > 0)
                    {
						string [] names = new string[]{"", ""};
						// A fractional month such as 5.2 splits into "5" and "2", adding the
						// "placeholder_month_add_2" prefix before the month name.
						if (dates.AStr.Length > 1)
						{
							names[0] += VResources.Get("placeholder_month_add_" + dates.AStr[1]);
							names[0] += VResources.Get("placeholder_month_" + dates.AStr[0]).ToUpper();
						}
						else
							names[0] += VResources.Get("placeholder_month_" + ((int)dates.A).ToString()).ToUpper();
						
						if (dates.BStr.Length > 1)
						{
							names[1] += VResources.Get("placeholder_month_add_" + dates.BStr[1]);
							names[1] += VResources.Get("placeholder_month_" + dates.BStr[0]).ToUpper();
						}
						else
							names[1] += VResources.Get("placeholder_month_" + ((int)dates.B).ToString()).ToUpper();

						dates.SetNames (names [0], names [1]);
						
                        if (!dates.IsClosed)
                        {
                            date = dates.GetInterval();
						}
                        else
                        {
							date = String.Format(VResources.Get("placeholder_schedule_closed"), dates.GetInterval());
                        }
                    }
                    // Once the first date is set, a row with a different date starts a fresh line
                    // list so its hours are not mixed with the first range.
                    if (!string.IsNullOrEmpty(Date) && string.IsNullOrEmpty(DateAlt) && Date != date)
                        time = new List<List<String>>();

					// Generate week days intervals
                    var weekDays = new Interval(m.WStart, m.WEnd, m.WOff);
					// Generate time intervals
                    var slots = new TimeInterval(m.TStart, m.TEnd, m.TOff);
					// Collect lines for data accordant to opening hours of this spot
					// i.e. date and week days, time and comment
                    var raw = new List<string>();

                    if (weekDays.GetInterval().Length > 0)
                    {
						weekDays.SetNames(VResources.Get("placeholder_weekday_" + ((int)weekDays.A)),
									      VResources.Get("placeholder_weekday_" + ((int)weekDays.B)));
                        if (!weekDays.IsClosed)
                        {
                            raw.Add(weekDays.GetInterval().ToUpper());
                        }
					}

                    if (slots.GetInterval().Length > 0)
                    {
                        if (!slots.IsClosed)
                        {
                            raw.Add(slots.GetInterval(TimeInterval.TYPE_24));
                        }
                        else
                        {
	                        // A closed slot after open weekdays goes on its own line, e.g. "MON –
	                        // FRI" then "closed 12:00 – 13:00".
	                        if (weekDays.GetInterval().Length > 0 && !weekDays.IsClosed)
	                        { 
								// since we need additional string for closed slots we put it on a next line
		                        // just for better look
	                            time.Add(raw);
	                            raw = new List<string>();
                            }
							raw.Add(string.Format(VResources.Get("placeholder_schedule_closed"), slots.GetInterval(TimeInterval.TYPE_24)));
                        }
					}

                    if (weekDays.GetInterval().Length > 0 && weekDays.IsClosed)
                    {
                        if (slots.GetInterval().Length > 0)
                        {
                            // since we need additional string for closed week days we put it on a next line
                            // just for better look
                            time.Add(raw);
                            raw = new List<string>();
						}
						raw.Add(String.Format(VResources.Get("placeholder_schedule_closed"), weekDays.GetInterval().ToUpper()));
                    }

                    // "9999" marks a comment as unset, the same marker value the intervals use.
                    if (m.Comment != null && !m.Comment.Equals("9999"))
                    {
                        if (slots.GetInterval().Length > 0 || weekDays.GetInterval().Length > 0)
                        { 
                            // since we need additional string for comments we put it on a next line
                            // just for better look
                            time.Add(raw);
                            raw = new List<string>();
                        }
						raw.Add(m.Comment);
                    }

                    time.Add(raw);

					// Rows sharing the first date rebuild Time from all lines collected so far; a
					// third distinct date is ignored.
					if (string.IsNullOrEmpty(Date))
					{
						Date = date;
						Time = MakeRaw(time);
					}
					else
					{
						if (Date == date)
						{
							Time = MakeRaw(time);
						}
						else
						{
							if (string.IsNullOrEmpty(DateAlt) && Date != date)
							{
								DateAlt = date;
								TimeAlt = MakeRaw(time);
							}
							else
							{
								if (DateAlt == date)
								{
									TimeAlt = MakeRaw(time);
								}
							}
						}
					}

				});
			}
		}

		//
		// Assemble pricing intervals from the database
		//
		protected async Task GetPricing(int id)
		{
            var price = new List<List<String>>();
            var spot = await Database.Instance.GetPriceListAsync(id);
			if (spot.Count > 0)
			{
				foreach (var item in spot)
				{
					var raw = new List<string>();
					// Do length check to avoid spamming lines with descriptions
					if (item.Label.Length <= TEXT_WIDTH)
					{
						if (!item.Label.Equals("9999"))
						{
							raw.Add(item.Label.ToLower());
						}
						if (item.GetInterval().Length > 0)
						{
							// The no-break space keeps the currency sign on the same line as the
							// amount.
							raw.Add(item.GetCurrency() + "\u00A0" + item.GetInterval());
						}
						price.Add(raw);
					}
				}
			}
			// With no price rows Price becomes an empty string, not null.
			Price = MakeRaw(price);
		}

		//
		// Array2D content to string
		//
		private string MakeRaw(List<List<string>> array)
		{
			// Joins inner lists with narrow spaced bullets and outer lists with newlines, e.g.
			// [[a,b],[c]] gives "a • b\nc".
			string result = "", line = "";

			if (array != null && array.Count > 0)
			{
                array.ForEach(l => { 
					result += (result.Length > 0) ? "\n" : ""; line = "";
						l.ForEach (i => { 
							line += (line.Length > 0)	? "\u202F•\u202F" : "";
							line += i;
						}
					);
					result += line;
				}
			);
			}
			return result;
		}
	}
}
