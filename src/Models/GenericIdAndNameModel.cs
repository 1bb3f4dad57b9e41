namespace Migration.Models
{
    /// <summary>
    /// Extends GenericIdModel with a string Name and is the base of most lookup models here.
    /// </summary>
    public class GenericIdAndNameModel<TId> : GenericIdModel<TId>
    {
        public string Name { get; set; }
    }
}
