namespace Migration.Models.Program
{
    /// <summary>
    /// History entry holding a Discription text together with the BaseInfo audit fields.
    /// </summary>
    public class ProgramHistoryModel : BaseInfo
    {
        public string Discription { get; set; }
    }
}
