namespace Migration.Models
{
    /// <summary>
    /// Same shape as GenericIdAndNameModel&lt;int&gt;, but it declares its own Id and Name instead
    /// of inheriting them.
    /// </summary>
    public class ContractTypeModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
