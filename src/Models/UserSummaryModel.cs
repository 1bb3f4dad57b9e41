namespace Migration.Models
{
    /// <summary>
    /// User name, email and names with an inherited Id; unlike UserModel it has no Password,
    /// UserType or IsActive.
    /// </summary>
    public class UserSummaryModel : GenericIdModel<int>
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string UserName { get; set; }
    }
}
