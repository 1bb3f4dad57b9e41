namespace Migration.Models
{
    /// <summary>
    /// Holds only an Id of type TType; summary models use it alone to refer to another record by
    /// id.
    /// </summary>
    public class GenericIdModel<TType>
    {
        public TType Id { get; set; }
    }
}
