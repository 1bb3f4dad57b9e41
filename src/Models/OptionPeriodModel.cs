using System;

namespace Migration.Models
{
    /// <summary>
    /// Option period with a text Number and optional start and end dates; the integer Id is
    /// inherited.
    /// </summary>
    public class OptionPeriodModel : GenericIdModel<int>
    {
        public string Number { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
