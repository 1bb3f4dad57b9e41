-- Target database for the SQL Server stand-in (SQLite): the tables and columns that TargetData's
-- statements name. stubs/start loads it into the database "target" when that is new.
CREATE TABLE ProgramPhaseTypes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE CageCodes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE CorporateLocations (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE CorporateDunses (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE Competitions (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE Roles (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE ContractOrderings (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE AwardBasis (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE ContactTypes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE ProgramRoles (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE Terms (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE ContractTypes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200), IsActive BIT);
CREATE TABLE PerformancePlaces (Id INTEGER PRIMARY KEY, Name NVARCHAR(200), IsActive BIT);
CREATE TABLE Regulations (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE ServiceOfferings (Id INTEGER PRIMARY KEY, Name NVARCHAR(200), IsActive BIT, TreePosition NVARCHAR(50));
CREATE TABLE ChangeTypes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE ChangeMades (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE AffiliationTypes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE OrderTypes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE OrderScopes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE UserTypes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200), HasWritePermission BIT);

CREATE TABLE Countries (Id INTEGER PRIMARY KEY, Name NVARCHAR(200), OldId INT);
CREATE TABLE Addresses (Id INTEGER PRIMARY KEY, City NVARCHAR(200), PostalCode NVARCHAR(50), State NVARCHAR(100),
  Street NVARCHAR(400), OldId INT, Country_Id INT, OldContactId INT);
CREATE TABLE Contacts (Id INTEGER PRIMARY KEY, FirstName NVARCHAR(200), Phone NVARCHAR(50), Email NVARCHAR(200),
  Address_Id INT, DateModified DATETIME, DateCreated DATETIME, CreatedBy_Id INT, ModifiedBy_Id INT, IsEnabled BIT,
  Category NVARCHAR(100), Name NVARCHAR(200), MiddleName NVARCHAR(200), Fax NVARCHAR(50), Company_Id INT,
  NumberString NVARCHAR(100), SsOrTaxNumberString NVARCHAR(100), TypeId NCHAR(1), OldId INT);
CREATE TABLE Users (Id INTEGER PRIMARY KEY, UserName NVARCHAR(200), Password NVARCHAR(200), DateModified DATETIME,
  DateCreated DATETIME, CreatedBy_Id INT, ModifiedBy_Id INT, OldId INT, UserType_Id INT, IsActive BIT, Contact_Id INT);

CREATE TABLE Programs (Id INTEGER PRIMARY KEY, Name NVARCHAR(400), ProjId INT, IsActive BIT, AwardDate DATETIME,
  DateModified DATETIME, DateCreated DATETIME, ResponsibilityCenter NVARCHAR(200), SpecialBillingProvisions NVARCHAR(4000),
  AuthorizedUsers NVARCHAR(4000), OriginalEstimatedLifeCycleContractValue DECIMAL(18,2), DisabledOn DATETIME,
  LetterContractNumber NVARCHAR(100), ShowCauseCureNotice BIT, Actions NVARCHAR(4000), RfpNumber NVARCHAR(100),
  ContractIdNumber NVARCHAR(100), CurrentTermExpiryDate DATETIME, NextNoticeDueBy DATETIME, ExerciseRequired NVARCHAR(100),
  MaxTermStartDate DATETIME, MaxTermEndDate DATETIME, BasePeriodStartDate DATETIME, BasePeriodEndDate DATETIME,
  ProgramNumber NVARCHAR(100), SubContractNumber NVARCHAR(100), ShowCauseCureNoticeDate DATETIME,
  PrimeContractNumber NVARCHAR(100), CorporateLocation_Id INT, CorporateDuns_Id INT, Competition_Id INT, CageCode_Id INT,
  Role_Id INT, ContractOrdering_Id INT, ProgramPhaseType_Id INT, AwardBasis_Id INT, CreatedBy_Id INT, ModifiedBy_Id INT,
  PaymentOffice_Id INT, IsComplete BIT);
CREATE TABLE ProgramContacts (Id INTEGER PRIMARY KEY, Program_Id INT, Contact_Id INT, ContactType_Id INT);
CREATE TABLE ProgramContractTypes (Programs_Id INT, ContractTypes_Id INT);
CREATE TABLE ProgramServiceOfferings (Programs_Id INT, ServiceOfferings_Id INT);
CREATE TABLE ProgramPlaceOfPerformances (Programs_Id INT, PerformancePlaces_Id INT);
CREATE TABLE ProgramProcurementRegulations (Id INTEGER PRIMARY KEY, Program_Id INT, Regulation_Id INT, Notes NVARCHAR(4000));
CREATE TABLE OptionPeriods (Id INTEGER PRIMARY KEY, Number NVARCHAR(50), StartDate DATETIME, EndDate DATETIME, Program_Id INT);
CREATE TABLE TermAndConditions (Id INTEGER PRIMARY KEY, Term_Id INT, Date DATETIME, Description NVARCHAR(4000), Program_Id INT);
CREATE TABLE ProgramOwners (Id INTEGER PRIMARY KEY, User_Id INT, Program_Id INT, ProgramRole_Id INT, AssignedOn DATETIME,
  UnAssignedOn DATETIME, IsActive BIT);
CREATE TABLE ProgramHistories (Id INTEGER PRIMARY KEY, Discription NVARCHAR(4000), DateCreated DATETIME, DateModified DATETIME,
  CreatedBy_Id INT, ModifiedBy_Id INT, Program_Id INT);
CREATE TABLE ContractMods (Id INTEGER PRIMARY KEY, Program_Id INT, ContractModNumber NVARCHAR(100), Comments NVARCHAR(4000),
  EffectiveDate DATETIME, ChangeType_Id INT);
CREATE TABLE ContractModChangeMades (ContractMods_Id INT, ChangeMades_Id INT);
CREATE TABLE AffiliatedPrograms (Program_Id INT, AffilatedProgram_Id INT, AffiliationType_Id INT);

CREATE TABLE Orders (Id INTEGER PRIMARY KEY, OrderNo NVARCHAR(100), ProjId INT, RespCenter NVARCHAR(100), EffactiveDate DATETIME,
  PopFrom DATETIME, PopTo DATETIME, Description NVARCHAR(4000), DateCreated DATETIME, DateModified DATETIME, PerposalDate DATETIME,
  LimitofFundsPercent DECIMAL(18,2), LimitofFundsAmount DECIMAL(18,2), LimitofFundsNotification DATETIME,
  SecurityRequirements BIT, SecurityRequirementNotes NVARCHAR(4000), IsActive BIT, OrderType_Id INT, Scope_Id INT,
  ContractAdmin_Id INT, ContractAdminBackup_Id INT, PaymentOffice_Id INT, Customer_Id INT, Program_Id INT,
  CreatedBy_Id INT, ModifiedBy_Id INT);
CREATE TABLE OrderContractingOfficers (ContractingOfficerOrders_Id INT, ContractingOfficers_Id INT);
CREATE TABLE OrderAccountManagers (AccountManagerOrders_Id INT, AccountingManagers_Id INT);
CREATE TABLE OrderModifications (Id INTEGER PRIMARY KEY, ModificationNo NVARCHAR(100), ProjId INT, EffactiveDate DATETIME,
  PopFrom DATETIME, PopTo DATETIME, ObligatedAmount DECIMAL(18,2), ObligatedAmountAdjustmentType NVARCHAR(50),
  FixedPriceAmount DECIMAL(18,2), FixedPriceAmountAdjustmentType NVARCHAR(50), CostAmount DECIMAL(18,2),
  CostAmountAdjustmentType NVARCHAR(50), FeeAmount DECIMAL(18,2), FeeAmountAdjustmentType NVARCHAR(50), DateCreated DATETIME,
  CreatedById INT, OrderType_Id INT, Scope_Id INT, Order_Id INT, DateModified DATETIME, ModifiedById INT, PerposalDate DATETIME,
  IsActive BIT, ChangeType_Id INT);
CREATE TABLE OrderModificationChangeMades (OrderModifications_Id INT, ChangeMades_Id INT);

CREATE TABLE ProgramFolders (Id INTEGER PRIMARY KEY, Name NVARCHAR(400), Program_Id INT, ParentId INT, DateCreated DATETIME,
  DateModified DATETIME, OldId INT);
CREATE TABLE Documents (Id INTEGER PRIMARY KEY, Name NVARCHAR(400), Url NVARCHAR(2000), DocType NVARCHAR(50),
  SizeInKb DECIMAL(18,2), Folder_Id INT, Program_Id INT, DateCreated DATETIME, CreatedById INT, OldId INT);
