using System;

namespace Migration.Models
{
    /// <summary>
    /// Owner assignment by user key and role; AssignedOn is required, UnAssignedOn is optional, and
    /// IsActive starts true.
    /// </summary>
    public class ProgramOwnerModel
    {
        public int Id { get; set; }
        public DateTime AssignedOn { get; set; }
        public DateTime? UnAssignedOn { get; set; }
        public bool IsActive { get; set; } = true;
        public string Role { get; set; }
        public string UserUniqKey { get; set; }
    }
}
