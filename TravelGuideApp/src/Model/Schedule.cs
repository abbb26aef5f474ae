namespace TravelGuideApp.Model
{
    /// <summary>
    /// One opening-hours row of a spot: months, weekdays and hours as numbers, 9999 for an unset
    /// end, each range with its "closed" flag.
    /// </summary>
    public class Schedule
    {
        public float  MStart  { get; set; }
        public float  MEnd    { get; set; }
        public float  WStart  { get; set; }
        public float  WEnd    { get; set; }
        public float  TStart  { get; set; }
        public float  TEnd    { get; set; }
        public bool   MOff    { get; set; }
        public bool   WOff    { get; set; }
        public bool   TOff    { get; set; }
        public string Comment { get; set; }
    }
}
