namespace Migration.Models
{
    /// <summary>
    /// Contact record with BaseInfo audit fields. AddressKey is an int while CompanyKey is a
    /// string. TypeId is a single char, so it reads '\0' until set, and the tax and number fields
    /// are kept as text.
    /// </summary>
    public class ContactModel : BaseInfo
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public int AddressKey { get; set; }
        public string Fax { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string CompanyKey { get; set; }
        public char TypeId { get; set; }
        public string SsOrTaxNumberString { get; set; }
        public string NumberString { get; set; }
    }
}
