/*
 * Plain data for one address: an integer Id, CountryKey and ContactKey alongside free-text city,
 * street, state and postal code.
 */
namespace Migration.Models
{
    public class AddressModel
    {
        public int Id { get; set; }
        public int CountryKey { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
        public string State { get; set; }
        public int ContactKey { get; set; }
        public string PostalCode { get; set; }

    }
}
