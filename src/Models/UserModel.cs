namespace Migration.Models
{
    /// <summary>
    /// User account with BaseInfo audit fields; UserType is text, ContactKey is an int, and
    /// IsActive has no initializer, so it starts false.
    /// </summary>
    public class UserModel : BaseInfo
    {
        public int Id { get; set; }
        public string LastName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserType { get; set; }
        public bool IsActive { get; set; }
        public int ContactKey { get; set; }
    }
}
