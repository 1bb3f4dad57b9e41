using System;

namespace Migration.Models
{
    /// <summary>
    /// Term text with a description and an optional date; the integer Id is inherited.
    /// </summary>
    public class TermAndConditionModel : GenericIdModel<int>
    {
        public string Description { get; set; }
        public DateTime? Date { get; set; }
        public string Term { get; set; }
    }
}
