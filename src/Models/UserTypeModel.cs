namespace Migration.Models
{
    /// <summary>
    /// Named user type with an integer Id and a HasWritePermission flag that starts false.
    /// </summary>
    public class UserTypeModel : GenericIdAndNameModel<int>
    {
        public bool HasWritePermission { get; set; }
    }
}
