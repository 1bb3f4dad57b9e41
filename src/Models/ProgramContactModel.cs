namespace Migration.Models
{
    /// <summary>
    /// Pairs a contact type name with an integer contact key; ProgramModel.Contacts holds these.
    /// </summary>
    public class ProgramContactModel
    {
        public string ContactType { get; set; }
        public int ContactKey { get; set; }
    }
}
