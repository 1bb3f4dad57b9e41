using System;

namespace Migration.Models
{
    /// <summary>
    /// Document record that can carry the file both as raw Data bytes and as a Url, with sizes in
    /// kilobytes and bytes kept as decimals. DateCreated and DateModified are not nullable, so
    /// unset values read as DateTime.MinValue.
    /// </summary>
    public class DocumentModel : GenericIdAndNameModel<int>
    {
        public string Url { get; set; }
        public string Body { get; set; }
        public string DocType { get; set; }
        public decimal SizeInKb { get; set; }
        public decimal SizeInByte { get; set; }
        public byte[] Data { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public string CreatedByKey { get; set; }
        public string TypeId { get; set; }
        public string FolderName { get; set; }
        public int OldId { get; set; }
    }
}
