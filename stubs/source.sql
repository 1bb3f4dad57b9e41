-- Source database for the SQL Server stand-in (SQLite): the tables that the queries under
-- source:selects in src/config.json read, with a small sample. stubs/start loads it into the
-- database "source" when that is new.
CREATE TABLE LookUps (Id INTEGER PRIMARY KEY, Entity NVARCHAR(100), Name NVARCHAR(200), TreePosition NVARCHAR(50), IsActive BIT);
CREATE TABLE AffiliationTypes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE ProjPhaseTypes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE ProgramOwnerTypes (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE Countries (Id INTEGER PRIMARY KEY, Name NVARCHAR(200));
CREATE TABLE Addresses (Id INTEGER PRIMARY KEY, ContactKey INT, CountryKey INT, City NVARCHAR(200), Street NVARCHAR(400),
  State NVARCHAR(100), PostalCode NVARCHAR(50));
CREATE TABLE Contacts (Id INTEGER PRIMARY KEY, FirstName NVARCHAR(200), MiddleName NVARCHAR(200), Name NVARCHAR(200),
  Phone NVARCHAR(50), Email NVARCHAR(200), Fax NVARCHAR(50), Category NVARCHAR(100), CompanyKey NVARCHAR(20), TypeId NCHAR(1),
  AddressKey INT, SsOrTaxNumberString NVARCHAR(100), NumberString NVARCHAR(100), DateCreated DATETIME, DateModified DATETIME,
  CreatedByKey NVARCHAR(20), ModifiedByKey NVARCHAR(20));
CREATE TABLE Users (Id INTEGER PRIMARY KEY, UserName NVARCHAR(200), LastName NVARCHAR(200), Password NVARCHAR(200),
  UserType NVARCHAR(50), IsActive BIT, ContactKey INT, DateCreated DATETIME, DateModified DATETIME, CreatedByKey NVARCHAR(20),
  ModifiedByKey NVARCHAR(20));
CREATE TABLE Programs (Id INTEGER PRIMARY KEY, Name NVARCHAR(400), ProgramNumber NVARCHAR(100), Phase NVARCHAR(200),
  RfpNumber NVARCHAR(100), LetterContractNumber NVARCHAR(100), ContractIdNumber NVARCHAR(100), PrimeContractNumber NVARCHAR(100),
  SubContractNumber NVARCHAR(100), Role NVARCHAR(200), IsClosed BIT, Competition NVARCHAR(200), AwardBasis NVARCHAR(200),
  CorporateLocation NVARCHAR(200), CorporateDuns NVARCHAR(200), CageCode NVARCHAR(200), CurrentTermExpiryDate DATETIME,
  NextNoticeDueBy DATETIME, ExerciseRequired NVARCHAR(100), AwardDate DATETIME, MaxTermStartDate DATETIME, MaxTermEndDate DATETIME,
  BasePeriodStartDate DATETIME, BasePeriodEndDate DATETIME, ResponsibilityCenter NVARCHAR(200), SpecialBillingProvisions NVARCHAR(4000),
  AuthrizedUsers NVARCHAR(4000), OriginalEstimatedLifeCycleContractValue NVARCHAR(50), ContractOrdering NVARCHAR(200),
  ShowCauseCoreNotice BIT, ShowCauseCoreNoticeDate DATETIME, Actions NVARCHAR(4000), DateCreated DATETIME, DateModified DATETIME,
  DisabledOn DATETIME, PaymentOfficeKey INT, FolderId INT, CreatedByKey NVARCHAR(20), ModifiedByKey NVARCHAR(20));
CREATE TABLE ProgramContacts (ProgramId INT, ContactType NVARCHAR(100), ContactKey INT);
CREATE TABLE ProgramContractTypes (ProgramId INT, Name NVARCHAR(200));
CREATE TABLE ProgramServiceOfferings (ProgramId INT, Name NVARCHAR(200));
CREATE TABLE ProgramPerformancePlaces (ProgramId INT, Name NVARCHAR(200));
CREATE TABLE OptionPeriods (Id INTEGER PRIMARY KEY, ProgramId INT, Number NVARCHAR(50), StartDate DATETIME, EndDate DATETIME);
CREATE TABLE TermsAndConditions (Id INTEGER PRIMARY KEY, ProgramId INT, Term NVARCHAR(200), Date DATETIME, Description NVARCHAR(4000));
CREATE TABLE ProgramOwners (Id INTEGER PRIMARY KEY, ProgramId INT, UserUniqKey NVARCHAR(20), Role NVARCHAR(200),
  AssignedOn DATETIME, UnAssignedOn DATETIME);
CREATE TABLE ProgramHistories (Id INTEGER PRIMARY KEY, ProgramId INT, Discription NVARCHAR(4000), DateCreated DATETIME,
  DateModified DATETIME, CreatedByKey NVARCHAR(20), ModifiedByKey NVARCHAR(20));
CREATE TABLE ProgramRegulations (Id INTEGER PRIMARY KEY, ProgramId INT, Regulation NVARCHAR(200), Notes NVARCHAR(4000));
CREATE TABLE ContractMods (Id INTEGER PRIMARY KEY, ProgramId INT, ContractModNumber NVARCHAR(100), EffectiveDate DATETIME,
  Comments NVARCHAR(4000), ChangeType NVARCHAR(200));
CREATE TABLE ContractModChanges (ContractModId INT, Name NVARCHAR(200));
CREATE TABLE Orders (Id INTEGER PRIMARY KEY, ProgramId INT, OrderNo NVARCHAR(100), RespCenter NVARCHAR(100), EffactiveDate DATETIME,
  PopFrom DATETIME, PopTo DATETIME, PerposalDate DATETIME, OrderScope NVARCHAR(200), OrderType NVARCHAR(200),
  Description NVARCHAR(4000), LimitofFundsPercent DECIMAL(18,2), LimitofFundsAmount DECIMAL(18,2),
  LimitofFundsNotification DATETIME, ContractAdmin INT, ContractAdminBackup INT, IsActive BIT, PaymentOffice INT, Customer INT,
  SecurityRequirements BIT, SecurityRequirementsNotes NVARCHAR(4000), DateCreated DATETIME, DateModified DATETIME,
  CreatedByKey NVARCHAR(20), ModifiedByKey NVARCHAR(20));
CREATE TABLE OrderContacts (OrderId INT, Role NVARCHAR(50), ContactKey INT);
CREATE TABLE OrderModifications (Id INTEGER PRIMARY KEY, OrderId INT, ModificationNo NVARCHAR(100), EffactiveDate DATETIME,
  PopFrom DATETIME, PopTo DATETIME, ObligatedAmount DECIMAL(18,2), ObligatedAmountAdjustmentType NVARCHAR(50),
  FixedPriceAmount DECIMAL(18,2), FixedPriceAmountAdjustmentType NVARCHAR(50), CostAmount DECIMAL(18,2),
  CostAmountAdjustmentType NVARCHAR(50), FeeAmount DECIMAL(18,2), FeeAmountAdjustmentType NVARCHAR(50), PerposalDate DATETIME,
  IsActive BIT, ChangeType NVARCHAR(200), OrderType NVARCHAR(200), OrderScope NVARCHAR(200), DateCreated DATETIME,
  DateModified DATETIME, CreatedByKey NVARCHAR(20), ModifiedByKey NVARCHAR(20));
CREATE TABLE OrderModificationChanges (OrderModificationId INT, Name NVARCHAR(200));
CREATE TABLE ProjectRelations (Id INTEGER PRIMARY KEY, ProjId NVARCHAR(20), AffiliatedProjId NVARCHAR(20), AffiliationType NVARCHAR(200));
CREATE TABLE Folders (Id INTEGER PRIMARY KEY, ParentId INT, Name NVARCHAR(400), DateCreated DATETIME, DateModified DATETIME);
CREATE TABLE Documents (Id INTEGER PRIMARY KEY, FolderId INT, Name NVARCHAR(400), DocType NVARCHAR(50), SizeInByte DECIMAL(18,0),
  DateCreated DATETIME, DateModified DATETIME, CreatedByKey NVARCHAR(20), Data VARBINARY);

INSERT INTO LookUps (Entity, Name, TreePosition, IsActive) VALUES
  ('CageCodes', '1ABC5', NULL, NULL), ('CorporateLocations', 'Arlington', NULL, NULL),
  ('CorporateDunses', '123456789', NULL, NULL), ('Competitions', 'Full and Open', NULL, NULL),
  ('Roles', 'Prime', NULL, NULL), ('Roles', 'Sub', NULL, NULL), ('ContractOrderings', 'IDIQ', NULL, NULL),
  ('AwardBasis', 'Best Value', NULL, NULL), ('ContactTypes', 'Customer', NULL, NULL), ('ContactTypes', 'Technical', NULL, NULL),
  ('OrderTypes', 'Task Order', NULL, NULL), ('OrderScopes', 'Full', NULL, NULL), ('ChangeTypes', 'Administrative', NULL, NULL),
  ('ChangeTypes', 'Funding', NULL, NULL), ('ChangeMades', 'Scope', NULL, NULL), ('ChangeMades', 'Price', NULL, NULL),
  ('Terms', 'Data Rights', NULL, NULL), ('Regulations', 'FAR', NULL, NULL), ('Regulations', 'DFARS', NULL, NULL),
  ('ServiceOfferings', 'Engineering', '1', 1), ('ServiceOfferings', 'Training', '2', 1),
  ('PerformancePlaces', 'Remote', NULL, 1), ('PerformancePlaces', 'On Site', NULL, 1),
  ('ContractTypes', 'Fixed Price', NULL, 1), ('ContractTypes', 'Cost Plus', NULL, 0);
INSERT INTO AffiliationTypes (Name) VALUES ('Follow-on');
INSERT INTO ProjPhaseTypes (Name) VALUES ('Execution'), ('Closeout');
INSERT INTO ProgramOwnerTypes (Name) VALUES ('Program Manager'), ('Contracts Manager');

INSERT INTO Countries (Id, Name) VALUES (1, 'United States'), (2, 'Côte d''Ivoire');
INSERT INTO Addresses (Id, ContactKey, CountryKey, City, Street, State, PostalCode) VALUES
  (1, 1, 1, 'Arlington', '100 Main St', 'VA', '22201'), (2, 2, 2, 'Abidjan', '12 Rue du Port', NULL, NULL);
INSERT INTO Contacts (Id, FirstName, MiddleName, Name, Phone, Email, Fax, Category, CompanyKey, TypeId, AddressKey,
  SsOrTaxNumberString, NumberString, DateCreated, DateModified, CreatedByKey, ModifiedByKey) VALUES
  (1, NULL, NULL, 'Acme Corp', '703-555-0100', 'info@acme.example', NULL, 'Company', NULL, 'C', 1, '12-3456789', 'C-1',
   '2020-01-06 09:00:00', NULL, NULL, NULL),
  (2, 'Jane', 'Q', 'Doe', '703-555-0101', 'jane@acme.example', NULL, 'Person', '1', 'P', 2, NULL, 'P-2',
   '2020-01-07 09:00:00', '2021-05-01 10:30:00', NULL, NULL),
  (3, 'John', NULL, 'Roe', '703-555-0102', 'john@agency.example', NULL, 'Person', NULL, 'P', 0, NULL, 'P-3',
   '2020-01-08 09:00:00', NULL, NULL, NULL),
  (4, NULL, NULL, 'Finance Office', NULL, 'finance@agency.example', '703-555-0199', 'Company', NULL, 'C', 0, NULL, 'C-4',
   '2020-01-09 09:00:00', NULL, NULL, NULL);
INSERT INTO Users (Id, UserName, LastName, Password, UserType, IsActive, ContactKey, DateCreated, DateModified, CreatedByKey,
  ModifiedByKey) VALUES
  (1, 'jdoe', 'Doe', 'x1', 'Legal', 1, 2, '2020-02-01 08:00:00', NULL, NULL, NULL),
  (2, 'jroe', 'Roe', 'x2', 'Legal', 1, 3, '2020-02-02 08:00:00', NULL, '1', NULL),
  (3, 'admin', NULL, 'x3', 'Legal', 0, 0, '2020-02-03 08:00:00', NULL, '1', '1');

INSERT INTO Programs (Id, Name, ProgramNumber, Phase, RfpNumber, LetterContractNumber, ContractIdNumber, PrimeContractNumber,
  SubContractNumber, Role, IsClosed, Competition, AwardBasis, CorporateLocation, CorporateDuns, CageCode, CurrentTermExpiryDate,
  NextNoticeDueBy, ExerciseRequired, AwardDate, MaxTermStartDate, MaxTermEndDate, BasePeriodStartDate, BasePeriodEndDate,
  ResponsibilityCenter, SpecialBillingProvisions, AuthrizedUsers, OriginalEstimatedLifeCycleContractValue, ContractOrdering,
  ShowCauseCoreNotice, ShowCauseCoreNoticeDate, Actions, DateCreated, DateModified, DisabledOn, PaymentOfficeKey, FolderId,
  CreatedByKey, ModifiedByKey) VALUES
  (1, 'Alpha Support Services', 'PN-001', 'Execution', 'RFP-17', NULL, 'W91-17-C-0001', 'W91-17-C-0001', NULL, 'Prime', 0,
   'Full and Open', 'Best Value', 'Arlington', '123456789', '1ABC5', '2026-09-30 00:00:00', '2026-06-30 00:00:00', 'Yes',
   '2017-10-01 00:00:00', '2017-10-01 00:00:00', '2027-09-30 00:00:00', '2017-10-01 00:00:00', '2018-09-30 00:00:00',
   'RC-100', 'Monthly', 'All staff', '1250000.50', 'IDIQ', 0, NULL, NULL, '2017-09-15 12:00:00', '2024-01-10 15:45:00', NULL,
   4, 1, '1', '2'),
  (2, 'O''Neil Logistics', 'PN-002', 'Closeout', NULL, NULL, 'W91-19-C-0002', NULL, 'SUB-2', 'Sub', 1,
   'Full and Open', NULL, NULL, NULL, NULL, NULL, NULL, NULL,
   '2019-03-01 00:00:00', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, '2023-11-01 00:00:00', 'Cure notice answered',
   '2019-02-01 12:00:00', NULL, NULL, 0, 4, '2', NULL),
  (3, 'Gamma Research', 'PN-003', 'Execution', NULL, 'LC-3', NULL, NULL, NULL, 'Prime', 0, NULL, NULL, NULL, NULL, NULL,
   NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL,
   '2022-05-05 12:00:00', NULL, NULL, 0, NULL, '1', NULL);
INSERT INTO ProgramContacts (ProgramId, ContactType, ContactKey) VALUES (1, 'Customer', 1), (1, 'Technical', 3), (2, 'Customer', 2);
INSERT INTO ProgramContractTypes (ProgramId, Name) VALUES (1, 'Fixed Price'), (1, 'Cost Plus'), (2, 'Fixed Price');
INSERT INTO ProgramServiceOfferings (ProgramId, Name) VALUES (1, 'Engineering'), (2, 'Training');
INSERT INTO ProgramPerformancePlaces (ProgramId, Name) VALUES (1, 'Remote'), (1, 'On Site');
INSERT INTO OptionPeriods (ProgramId, Number, StartDate, EndDate) VALUES
  (1, 'OP1', '2018-10-01 00:00:00', '2019-09-30 00:00:00'), (1, 'OP2', '2019-10-01 00:00:00', '2020-09-30 00:00:00');
INSERT INTO TermsAndConditions (ProgramId, Term, Date, Description) VALUES
  (1, 'Data Rights', '2017-10-01 00:00:00', 'Government purpose rights');
INSERT INTO ProgramOwners (ProgramId, UserUniqKey, Role, AssignedOn, UnAssignedOn) VALUES
  (1, '1', 'Program Manager', '2020-03-01 00:00:00', NULL),
  (1, '2', 'Contracts Manager', '2018-01-01 00:00:00', '2019-12-31 00:00:00'),
  (2, '2', 'Program Manager', '2019-03-01 00:00:00', NULL);
INSERT INTO ProgramHistories (ProgramId, Discription, DateCreated, DateModified, CreatedByKey, ModifiedByKey) VALUES
  (1, 'Program awarded', '2017-10-01 09:00:00', NULL, '1', NULL),
  (2, 'Program closed', '2023-12-01 09:00:00', NULL, '2', NULL);
INSERT INTO ProgramRegulations (ProgramId, Regulation, Notes) VALUES (1, 'FAR', 'Part 15'), (1, 'DFARS', '252.204-7012');
INSERT INTO ContractMods (Id, ProgramId, ContractModNumber, EffectiveDate, Comments, ChangeType) VALUES
  (1, 1, 'P00001', '2018-03-01 00:00:00', 'Adds option periods', 'Administrative');
INSERT INTO ContractModChanges (ContractModId, Name) VALUES (1, 'Scope'), (1, 'Price');
INSERT INTO Orders (Id, ProgramId, OrderNo, RespCenter, EffactiveDate, PopFrom, PopTo, PerposalDate, OrderScope, OrderType,
  Description, LimitofFundsPercent, LimitofFundsAmount, LimitofFundsNotification, ContractAdmin, ContractAdminBackup, IsActive,
  PaymentOffice, Customer, SecurityRequirements, SecurityRequirementsNotes, DateCreated, DateModified, CreatedByKey,
  ModifiedByKey) VALUES
  (1, 1, 'TO-001', 'RC-100', '2018-01-15 00:00:00', '2018-02-01 00:00:00', '2019-01-31 00:00:00', '2017-12-01 00:00:00',
   'Full', 'Task Order', 'First task order', 75.5, 100000.25, '2018-12-01 00:00:00', 2, 3, 1, 4, 1, 1, 'Secret',
   '2018-01-10 10:00:00', NULL, '1', NULL);
INSERT INTO OrderContacts (OrderId, Role, ContactKey) VALUES (1, 'ContractingOfficer', 3), (1, 'AccountingManager', 2);
INSERT INTO OrderModifications (Id, OrderId, ModificationNo, EffactiveDate, PopFrom, PopTo, ObligatedAmount,
  ObligatedAmountAdjustmentType, FixedPriceAmount, FixedPriceAmountAdjustmentType, CostAmount, CostAmountAdjustmentType,
  FeeAmount, FeeAmountAdjustmentType, PerposalDate, IsActive, ChangeType, OrderType, OrderScope, DateCreated, DateModified,
  CreatedByKey, ModifiedByKey) VALUES
  (1, 1, 'M001', '2018-06-01 00:00:00', NULL, NULL, 5000, 'Increase', NULL, NULL, 2500.75, 'Increase', NULL, NULL, NULL, 1,
   'Funding', 'Task Order', 'Full', '2018-05-20 10:00:00', NULL, '2', NULL);
INSERT INTO OrderModificationChanges (OrderModificationId, Name) VALUES (1, 'Price');
INSERT INTO ProjectRelations (ProjId, AffiliatedProjId, AffiliationType) VALUES ('2', '1', 'Follow-on');
INSERT INTO Folders (Id, ParentId, Name, DateCreated, DateModified) VALUES
  (1, NULL, 'Alpha', '2017-10-01 09:00:00', NULL), (2, 1, 'Contracts', '2017-10-02 09:00:00', NULL),
  (3, 2, 'Signed', '2017-10-03 09:00:00', NULL), (4, NULL, 'Beta', '2019-03-01 09:00:00', NULL);
INSERT INTO Documents (Id, FolderId, Name, DocType, SizeInByte, DateCreated, DateModified, CreatedByKey, Data) VALUES
  (1, 1, 'charter', 'txt', 2048, '2017-10-01 10:00:00', '2017-10-01 10:00:00', '1', X'416C70686120636861727465720A'),
  (2, 2, 'award', 'pdf', 4096, '2017-10-02 10:00:00', '2017-10-02 10:00:00', '1', X'255044462D312E340A25E2E3CFD30A'),
  (3, 3, 'award signed', 'pdf', 1024, '2017-10-03 10:00:00', '2017-10-03 10:00:00', '2', X'255044462D312E350A00FF10'),
  (4, 4, 'closeout notes', 'txt', 512, '2023-11-01 10:00:00', '2023-11-01 10:00:00', '2', X'4265746120636C6F73656F7574');
