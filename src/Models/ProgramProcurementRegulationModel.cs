namespace Migration.Models
{
    /// <summary>
    /// Regulation text and notes attached to a program that is referenced by Id only.
    /// </summary>
    public class ProgramProcurementRegulationModel : GenericIdModel<int>
    {
        public string Regulation { get; set; }
        public GenericIdModel<int> ProgramModel { get; set; }
        public string Notes { get; set; }
    }
}
