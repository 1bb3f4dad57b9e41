namespace Migration.Models
{
    /// <summary>
    /// Refers to a program by Id and Name only; OrderModel uses it.
    /// </summary>
    public class ProgramSummaryModel : GenericIdAndNameModel<int>
    {

    }
}
