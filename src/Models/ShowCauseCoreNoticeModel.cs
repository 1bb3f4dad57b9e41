using System;

namespace Migration.Models
{
    /// <summary>
    /// The show-cause notice fields of one program keyed by ProgramId, with a nullable flag and
    /// date.
    /// </summary>
    public class ShowCauseCoreNoticeModel
    {
        public int ProgramId { get; set; }
        public bool? ShowCauseCoreNotice { get; set; }
        public DateTime? ShowCauseCoreNoticeDate { get; set; }
        public string Actions { get; set; }
    }
}
