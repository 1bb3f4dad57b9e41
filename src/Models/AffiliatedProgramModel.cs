namespace Migration.Models
{
    /// <summary>
    /// Links two projects by their string ids and gives the affiliation type as text; the integer
    /// Id is inherited.
    /// </summary>
    public class AffiliatedProgramModel : GenericIdModel<int>
    {
        public string AffiliatedProjId { get; set; }
        public string ProjId { get; set; }
        public string AffiliationType { get; set; }
    }
}
