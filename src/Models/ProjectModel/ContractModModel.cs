using System;
using System.Collections.Generic;

namespace Migration.Models.ProjectModel
{
    /// <summary>
    /// Contract modification with a number, an optional effective date, comments and a change type
    /// string, plus a list of ChangeMadeModel entries that stays null until assigned.
    /// </summary>
    public class ContractModModel : GenericIdModel<int>
    {
        public string ContractModNumber { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public string Comments { get; set; }
        public string ChangeType { get; set; }
        public IList<ChangeMadeModel> ChangeMades { get; set; }
    }
}
