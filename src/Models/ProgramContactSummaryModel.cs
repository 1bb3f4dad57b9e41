namespace Migration.Models
{
    /// <summary>
    /// Links a program, a contact and a contact type, each referenced only by an integer Id.
    /// </summary>
    public class ProgramContactSummaryModel
    {
        public GenericIdModel<int> ProgramModel { get; set; }
        public GenericIdModel<int> Contact { get; set; }
        public GenericIdModel<int> ContactType { get; set; }

    }
}
