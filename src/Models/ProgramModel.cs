/*
 * Carries one program through the migration. Main takes the scalar fields from the program list,
 * sets each list property from its own per-program source query, and then either prints the object
 * as JSON or passes it to the insert. Lists stay null until assigned, and Folder stays null when
 * docs are skipped. It inherits BaseInfo yet redeclares DateCreated and DateModified as nullable,
 * hiding the base members of the same name.
 */
using Migration.Models.Program;
using Migration.Models.ProjectModel;
using System;
using System.Collections.Generic;

namespace Migration.Models
{
    public class ProgramModel : BaseInfo
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public string ProgramNumber { get; set; }
        public string Phase { get; set; }
        public string RfpNumber { get; set; }
        public string LetterContractNumber { get; set; }
        public string ContractIdNumber { get; set; }
        public string PrimeContractNumber { get; set; }
        public string SubContractNumber { get; set; }
        public string Role { get; set; }
        public bool IsClosed { get; set; }
        public string Competition { get; set; }
        public string AwardBasis { get; set; }
        public string CorporateLocation { get; set; }
        public string CorporateDuns { get; set; }
        public string CageCode { get; set; }
        public DateTime? CurrentTermExpiryDate { get; set; }
        public DateTime? NextNoticeDueBy { get; set; }
        public string ExerciseRequired { get; set; }
        public DateTime? AwardDate { get; set; }
        public DateTime? MaxTermStartDate { get; set; }
        public DateTime? MaxTermEndDate { get; set; }
        public DateTime? BasePeriodStartDate { get; set; }
        public DateTime? BasePeriodEndDate { get; set; }
        public string ResponsibilityCenter { get; set; }
        public string SpecialBillingProvisions { get; set; }
        public string AuthrizedUsers { get; set; }
        /// <summary>
        /// The original value is text while the current one is a nullable decimal, so the two
        /// cannot be compared directly.
        /// </summary>
        public string OriginalEstimatedLifeCycleContractValue { get; set; }
        public decimal? CurrentObligatedFunds { get; set; }
        public decimal? CurrentEstimatedLifeCycleContractValue { get; set; }
        public string ContractOrdering { get; set; }
        /// <summary>
        /// These three fields match ShowCauseCoreNoticeModel field for field, less its ProgramId.
        /// </summary>
        public bool? ShowCauseCoreNotice { get; set; }
        public DateTime? ShowCauseCoreNoticeDate { get; set; }
        public string Actions { get; set; }
        /// <summary>
        /// The new keyword is absent, but these still hide BaseInfo's DateCreated and DateModified
        /// for code typed as ProgramModel.
        /// </summary>
        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public DateTime? DisabledOn { get; set; }
        public IList<AffiliatedProgramModel> AffiliatedPrograms { get; set; }
        public IList<ContractTypeModel> ContractTypes { get; set; }
        public IList<PerformancePlaceModel> PerformancePlaces { get; set; }
        public IList<ContractModModel> ContractMods { get; set; }
        public IList<ProgramHistoryModel> Histories { get; set; }
        public IList<ServiceOfferingModel> ServiceOfferings { get; set; }
        public IList<TermAndConditionModel> TermAndConditions { get; set; }
        public IList<OptionPeriodModel> OptionPeriods { get; set; }
        public List<OrderModel> Orders { get; set; }
        public int PaymentOfficeKey { get; set; }
        public IList<ProgramProcurementRegulationModel> ProcurmentRegulations { get; set; }
        public IList<ProgramOwnerModel> Owners { get; set; }
        public IList<ProgramContactModel> Contacts { get; set; }
        /// <summary>
        /// Root of the folder tree. Main fills it from GetFolders unless skipDocs is set, and the
        /// docs-only path inserts it only when it is non-null.
        /// </summary>
        public ProgramFolderModel Folder { get; set; }

        /// <summary>
        /// A separate int from Folder, so it reads 0 until assigned.
        /// </summary>
        public int FolderId { get; set; }
    }
}
