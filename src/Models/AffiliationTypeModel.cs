namespace Migration.Models
{
    /// <summary>
    /// Adds nothing to GenericIdAndNameModel&lt;int&gt;, so it carries only an integer Id and a
    /// Name.
    /// </summary>
    public class AffiliationTypeModel : GenericIdAndNameModel<int>
    {
    }
}
