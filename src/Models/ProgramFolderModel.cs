using System;
using System.Collections.Generic;

namespace Migration.Models
{
    /// <summary>
    /// Folder tree node: Folders holds child folders of the same type and Documents holds its
    /// files. ProgramModel names the owning program by Id only, and ParentKey is a string.
    /// </summary>
    public class ProgramFolderModel : GenericIdAndNameModel<int>
    {
        public GenericIdModel<int> ProgramModel { get; set; }
        public IList<ProgramFolderModel> Folders { get; set; }
        public IList<DocumentModel> Documents { get; set; }
        public string ParentKey { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
    }
}
