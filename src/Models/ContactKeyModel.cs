namespace Migration.Models
{
    /// <summary>
    /// Wraps one integer ContactKey; OrderModel keeps lists of these for two sets of contacts.
    /// </summary>
    public class ContactKeyModel
    {
        public int ContactKey { get; set; }
    }
}
