using System;
using System.Collections.Generic;

namespace Migration.Models
{
    /// <summary>
    /// One change to an order. Each money amount is paired with a string giving its adjustment
    /// type, and the change type and the list of changes made are kept. Audit fields come from
    /// BaseInfo without being redeclared.
    /// </summary>
    public class OrderModificationModel : BaseInfo
    {
        public int Id { get; set; }
        public string ModificationNo { get; set; }
        public string RepsCenter { get; set; }
        public DateTime? EffactiveDate { get; set; }
        public DateTime? PopFrom { get; set; }
        public DateTime? PopTo { get; set; }
        public decimal? ObligatedAmount { get; set; }
        public string ObligatedAmountAdjustmentType { get; set; }
        public decimal? FixedPriceAmount { get; set; }
        public string FixedPriceAmountAdjustmentType { get; set; }
        public decimal? CostAmount { get; set; }
        public string CostAmountAdjustmentType { get; set; }
        public decimal? FeeAmount { get; set; }
        public string FeeAmountAdjustmentType { get; set; }
        public decimal? TotalAmount { get; set; }
        public string Description { get; set; }
        public DateTime? PerposalDate { get; set; }
        /// <summary>
        /// Starts true for each new instance.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public string ChangeType { get; set; }
        public IList<ChangeMadeModel> ChangeMades { get; set; }
        public string OrderType { get; set; }
        public string OrderScope { get; set; }
        /// <summary>
        /// Only the parent order's Id is carried, not the full OrderModel.
        /// </summary>
        public GenericIdModel<int> Order { get; set; }
    }
}
