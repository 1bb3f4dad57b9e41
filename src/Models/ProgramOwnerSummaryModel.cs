namespace Migration.Models
{
    /// <summary>
    /// Links a program, a user and a program role, each referenced only by an integer Id.
    /// </summary>
    public class ProgramOwnerSummaryModel
    {
        public GenericIdModel<int> ProgramModel { get; set; }
        public GenericIdModel<int> User { get; set; }
        public GenericIdModel<int> ProgramRole { get; set; }

    }
}
