using System.Collections.Generic;

namespace Migration.Models
{
    /// <summary>
    /// Two program lists, LastCreated and LastUpdated; both stay null until assigned.
    /// </summary>
    public class DashboardModel
    {
        public IList<ProgramModel> LastCreated { get; set; }
        public IList<ProgramModel> LastUpdated { get; set; }
    }
}
