using System;
using System.Collections.Generic;

namespace Migration.Models
{
    /// <summary>
    /// One order with its dates, cumulative money amounts, contact lists and modifications;
    /// ProgramModel.Orders holds these. It inherits BaseInfo but redeclares DateCreated and
    /// DateModified as nullable, which hides the base members, so code that sees an OrderModel and
    /// code that sees a BaseInfo read different properties.
    /// </summary>
    public class OrderModel : BaseInfo
    {
        public int Id { get; set; }
        public string OrderNo { get; set; }
        public string RespCenter { get; set; }
        public DateTime? EffactiveDate { get; set; }
        public DateTime? PopFrom { get; set; }
        public DateTime? PopTo { get; set; }
        public DateTime? PerposalDate { get; set; }
        public string OrderScope { get; set; }
        public string OrderType { get; set; }
        public decimal? ObligatedAmount { get; set; }
        public decimal? FixedPriceCommulative { get; set; }
        public decimal? CostCommulative { get; set; }
        public decimal? FeeCommulative { get; set; }
        public decimal? TotalCommulative { get; set; }
        public string Description { get; set; }
        public decimal? LimitofFundsPercent { get; set; }
        public decimal? LimitofFundsAmount { get; set; }
        public DateTime? LimitofFundsNotification { get; set; }
        /// <summary>
        /// ContractAdmin, ContractAdminBackup, PaymentOffice and Customer are plain ints, so an
        /// unset reference reads as 0 rather than null.
        /// </summary>
        public int ContractAdmin { get; set; }
        public int ContractAdminBackup { get; set; }
        /// <summary>
        /// Every new instance starts active unless something sets the flag false.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public int PaymentOffice { get; set; }
        public int Customer { get; set; }
        public bool? SecurityRequirements { get; set; }
        public string SecurityRequirementsNotes { get; set; }
        public DateTime? DateModified { get; set; }
        public DateTime? DateCreated { get; set; }
        /// <summary>
        /// Refers to the program by id and name only, not by a full ProgramModel.
        /// </summary>
        public ProgramSummaryModel ProgramModel { get; set; }
        public IList<OrderModificationModel> OrderModifications { get; set; }
        public List<ContactKeyModel> AccountingManagers { get; set; }
        public List<ContactKeyModel> ContractOfficiers { get; set; }
    }
}
