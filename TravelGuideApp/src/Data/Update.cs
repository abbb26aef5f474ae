using System.Collections.Generic;

namespace TravelGuideApp.Data
{
    /// <summary>
    /// Downloaded event listings. Each row holds the values in the column order of the matching
    /// INSERT in Database.UpdateContent.
    /// </summary>
    public class Update
    {
        public List<object[]> Events { get; set; }
        public List<object[]> Dates  { get; set; }
    }
}
