namespace Migration.Models
{
    /// <summary>
    /// Named master-data entry with an entity, a tree position, and an IsActive flag that may be
    /// null.
    /// </summary>
    public class MasterDataModel
    {
        public string Name { get; set; }
        public string Entity { get; set; }
        public string TreePosition { get; set; }
        public bool? IsActive { get; set; }
    }
}
