using System;

namespace Migration.Models
{
    /// <summary>
    /// Audit fields for subclasses: DateCreated is a required DateTime, while DateModified may stay
    /// null.
    /// </summary>
    public class BaseInfo
    {
        public DateTime DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public string CreatedByKey { get; set; }
        public string ModifiedByKey { get; set; }
    }
}
