/*
 * Copies records from an older schema into a SQL Server database through Dapper: users, contacts,
 * addresses, countries, master-data rows, programs with their many child rows, folder trees,
 * document rows and program affiliations. Most steps first look the row up by the source id kept
 * in an oldId or ProjId column and insert only when nothing is found. A rerun therefore mostly
 * fills gaps rather than duplicating rows. Values are written into SQL text: RefineSqlString
 * doubles quotes inside literals, and RefineQuery turns empty slots and empty literals into null.
 * Lookups that other rows point to (countries, addresses, contacts, users) must be loaded before
 * the rows that reference them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Dapper;
using Migration.Helpers;
using Microsoft.Extensions.Configuration;
using Migration.Models;
using System.Data.SqlClient;
using Migration.Models.Program;

namespace Migration.DataBase
{
    /// <summary>
    /// Holds only configuration and a log path; each public method opens its own connection, and
    /// private helpers reuse the connection passed in.
    /// </summary>
    public class TargetData
    {
        /// <summary>
        /// Log lines are appended to logs.txt in the application base directory; each writer opens
        /// the file in append mode and closes it when done.
        /// </summary>
        string logfile = string.Format("{0}\\logs.txt", AppDomain.CurrentDomain.BaseDirectory);
        public TargetData(IConfigurationRoot configuration)
        {
            Configuration = configuration;
        }

        public IConfigurationRoot Configuration { get; }

        /// <summary>
        /// Each read builds a new, unopened SqlConnection from the target:connection setting, so
        /// every caller owns the instance and disposes it through using.
        /// </summary>
        public IDbConnection Connection
        {
            get { return new SqlConnection(Configuration["target:connection"]); }
        }

        /// <summary>
        /// Lists the source ProjId of each program already marked complete; the bool interpolates
        /// as 'True', which SQL Server converts to bit 1.
        /// </summary>
        public IList<int> GetOldProgramIds()
        {
            using (IDbConnection dbConnection = Connection)
            {
                dbConnection.Open();
                return dbConnection.Query<int>($"select ProjId from programs  where IsComplete='{true}'").AsList();
            }
        }

        /// <summary>
        /// Re-imports only the folder tree and document rows for a program that already exists,
        /// matched by its source ProjId.
        /// </summary>
        public int InsertDocsAndFolder(ProgramModel program)
        {
            using (IDbConnection dbConnection = Connection)
            {
                dbConnection.Open();
                // ExecuteScalar<int> yields 0 when no row matches, so with no matching program the
                // folder rows are written with Program_Id 0.
                int programId = ExecuteScalar<int>($"select id from Programs where ProjId={program.Id}", dbConnection);
                InsertDocsAndFolder(program.Folder, programId, dbConnection);
                dbConnection.Close();
                return programId;
            }
        }

        /// <summary>
        /// Uploads documents one at a time: each pass runs the configured query for the next
        /// document, fetches the file content from the source by its old id, uploads it and stores
        /// the returned url on the target row.
        /// </summary>
        public void MoveDocs(SourceData source, S3Bucket bucket, bool isTestRun)
        {
            using (IDbConnection connection = Connection)
            {
                using (StreamWriter writer = new StreamWriter(logfile, true))
                    for (int i = 1; ; i++)
                    {
                        // The query is read from configuration on every pass, and a missing
                        // setting throws before anything is uploaded.
                        var doctTypeQuery = Configuration["source:selects:docsToMove"];
                        if (string.IsNullOrEmpty(doctTypeQuery)) throw new Exception("config.json does not have 'source:selects:docsToMove'");
                        // QuerySingleOrDefault throws if the query returns more than one row, so
                        // the configured query must yield at most one document. The connection is
                        // never opened here; Dapper opens and closes a closed connection around
                        // each call.
                        var doc = connection.QuerySingleOrDefault<DocumentModel>(doctTypeQuery);
                        writer.WriteLine($"doc found with id {doc?.Id}");

                        // The loop ends only when the query returns no row, so the configured
                        // query must stop returning a document once its url has been written. In a
                        // test run the check at i = 2 stops after exactly one upload.
                        if (doc == null || isTestRun && i > 1)
                        {
                            Console.WriteLine("Uploading done");
                            break;
                        }
                        // The target row supplies the key and the id; the content comes from the
                        // source record found by OldId.
                        DocumentModel document = source.GetDocByOldId(doc.OldId);
                        writer.WriteLine($"doc fetched with oldid {doc.OldId}");

                        // Example: Id 12, Name "spec", DocType "pdf" gives the key "12_spec.pdf".
                        string fileName = $"{doc.Id}_{doc.Name}.{doc.DocType}";
                        writer.WriteLine($"doc key ={fileName}");

                        var url = bucket.Upload(document, fileName);
                        // This parameterized update is what takes the document out of the
                        // configured query's next result, letting the loop advance.
                        ExcecuteQuery("Update documents set url=@url where id=@id", new { url, id = doc.Id }, connection);
                    }
                connection.Close();
            }
        }

        /// <summary>
        /// Imports one program and, unless onlyDocs is set, all its child rows, then marks it
        /// complete. The flag is written last, so a run that throws part way leaves the program
        /// incomplete and the next call resumes with the same id.
        /// </summary>
        public int Insert(ProgramModel project, bool skipdocs, bool onlyDocs = false)
        {
            int Id = 0;
            using (IDbConnection connection = Connection)
            {
                string programQuery = $"select id from Programs where ProjId={project.Id}";
                connection.Open();


                // int? keeps "no program yet" (null) apart from a real id.
                int? id = ExecuteScalar<int?>(programQuery, connection);
                if (id.HasValue)
                {
                    // A program already marked complete is returned untouched, so repeat runs skip
                    // it entirely.
                    bool isCompleted = ExecuteScalar<int>($"select isComplete from programs where id={id}", connection) != 0;
                    if (isCompleted) return id ?? 0;
                }


                // Lookup queries for the reference tables; each maps a display name from the
                // source to an id in the target.
                var phase = "select id from ProgramPhaseTypes where name=@name";
                var corpCage = "select id from CageCodes where name=@name";
                var corpLocation = "select id from CorporateLocations where name=@name";
                var corpDunsId = "select id from CorporateDunses where name=@name";
                var competition = "select id from Competitions where name=@name";
                var role = "select id from Roles where name=@name";
                var contracting = "select id from ContractOrderings where name=@name";
                var awardingBias = "select id from AwardBasis where name=@name";
                
                // An existing but incomplete program keeps its id and skips the insert, going
                // straight to the child steps.
                if (id.HasValue) Id = id ?? 0;
                else
                {
                    // Ids are read as strings so they can be written straight into the SQL; a
                    // missing name gives null, which becomes the literal null below.
                    string phaseId = ExecuteScalar<string>(phase, new { name = project.Phase }, connection);
                    string corpLocationId = ExecuteScalar<string>(corpLocation, new { name = project.CorporateLocation }, connection);
                    string corpDonsId = ExecuteScalar<string>(corpDunsId, new { name = project.CorporateDuns }, connection);
                    string compeditionId = ExecuteScalar<string>(competition, new { name = project.Competition }, connection);
                    string corpCageId = ExecuteScalar<string>(corpCage, new { name = project.CageCode }, connection);
                    string roleId = ExecuteScalar<string>(role, new { name = project.Role }, connection);
                    string contractingId = ExecuteScalar<string>(contracting, new { name = project.ContractOrdering }, connection);
                    string awardingBiasId = ExecuteScalar<string>(awardingBias, new { name = project.AwardBasis }, connection);

                    // These three ids have no ?? fallback: a null interpolates as nothing and
                    // RefineQuery later fills the empty slot with null.
                    string modifiedById = GetUserIdByUniqKey(project.ModifiedByKey, connection);
                    string createById = GetUserIdByUniqKey(project.CreatedByKey, connection);
                    int? contactId = GetContactId(project.PaymentOfficeKey, connection);

                    // Quotes in every string property are doubled in place, after the name lookups
                    // above, because those use parameters and need the raw text. Each call doubles
                    // again, so a model must pass through this only once.
                    foreach (PropertyInfo pinfo in project.GetType().GetProperties().Where(p => p.PropertyType.Name.ToLower().Equals("string")))
                    {
                        pinfo.SetValue(project, RefineSqlString(pinfo.GetValue(project)?.ToString()));
                    }
                    // Dates are written in the current culture's default text form. A null value
                    // gives '', which RefineQuery turns into null, and IsActive is written as the
                    // inverse of IsClosed ('True' or 'False'). SCOPE_IDENTITY returns the new
                    // row's id.
                    var query = "INSERT INTO [dbo].[Programs] ([Name],ProjId ,[IsActive],[AwardDate],[DateModified],[DateCreated],[ResponsibilityCenter],[SpecialBillingProvisions],[AuthorizedUsers],[OriginalEstimatedLifeCycleContractValue],[DisabledOn],[LetterContractNumber],[ShowCauseCureNotice],[Actions],[RfpNumber],[ContractIdNumber],[CurrentTermExpiryDate],[NextNoticeDueBy],[ExerciseRequired],[MaxTermStartDate],[MaxTermEndDate],[BasePeriodStartDate],[BasePeriodEndDate],[ProgramNumber],[SubContractNumber],[ShowCauseCureNoticeDate],[PrimeContractNumber],[CorporateLocation_Id],[CorporateDuns_Id],[Competition_Id],[CageCode_Id],[Role_id],[ContractOrdering_Id],[ProgramPhaseType_Id],[AwardBasis_Id],CreatedBy_Id,ModifiedBy_Id,PaymentOffice_Id)" +
                        $"VALUES('{project.Name}',{project.Id},'{!project.IsClosed}','{project.AwardDate}','{project.DateModified}','{project.DateCreated}','{project.ResponsibilityCenter}','{project.SpecialBillingProvisions}'" +
                        $",'{project.AuthrizedUsers}',{project.OriginalEstimatedLifeCycleContractValue ?? "null"},'{project.DisabledOn}'," +
                        $"'{project.LetterContractNumber}','{project.ShowCauseCoreNotice}','{project.Actions}','{project.RfpNumber}','{project.ContractIdNumber}'" +
                        $",'{project.CurrentTermExpiryDate}','{project.NextNoticeDueBy}','{project.ExerciseRequired}','{project.MaxTermStartDate}','{project.MaxTermEndDate}'," +
                        $"'{project.BasePeriodStartDate}','{project.BasePeriodEndDate}','{project.ProgramNumber}','{project.SubContractNumber}'," +
                        $"'{project.ShowCauseCoreNoticeDate}','{project.PrimeContractNumber}',{corpLocationId ?? "null"},{corpDonsId ?? "null"},{compeditionId ?? "null"}," +
                        $"{corpCageId ?? "null"},{roleId ?? "null"},{contractingId ?? "null"},{phaseId ?? "null"},{awardingBiasId ?? "null"},{createById},{modifiedById},{contactId});SELECT CAST(SCOPE_IDENTITY() as int)";

                    // Example: if the last three ids are all null the text ends "5,,,)";
                    // RefineQuery turns it into "5,null,null,null)".
                    query = RefineQuery(query);
                    Id = ExecuteScalar<int>(query, connection);
                }
                // Child steps run even for an existing program, and most of them look for the row
                // before inserting, so an interrupted import can be finished.
                if (!onlyDocs)
                {
                    InsertServiceOffrings(project, connection, Id);
                    InsertProgramContractTypes(project, connection, Id);
                    InsertPerformancePlaces(project, connection, Id);
                    InsertProcurmentRegulations(project, connection, Id);
                    InsertOptionPeriods(project, Id, connection);

                    InsertContractMods(project, connection, Id);
                    InsertOrders(project.Orders, Id, connection);

                    InsertTermAndConditions(project, Id, connection);
                    InsertProgramContacts(project, Id, connection);
                    InsertHistories(project, Id, connection);
                    InsertProgramOwners(project, Id, connection);
                    // skipdocs only matters in the full import; with onlyDocs set the folder tree
                    // is always processed.
                    if (project.Folder != null && !skipdocs) InsertDocsAndFolder(project.Folder, Id, connection);
                }
                else
                {
                    if (project.Folder != null) InsertDocsAndFolder(project.Folder, Id, connection);
                }
                string updateCompletedQuery = $"update programs set isComplete='{true}' where id={Id}";
                ExcecuteQuery(updateCompletedQuery, connection);
                connection.Close();
            }

            return Id;
        }

        /// <summary>
        /// Rewrites an assembled INSERT so that empty values become SQL null: an empty slot left by
        /// a null interpolation and an empty quoted literal both turn into null.
        /// </summary>
        string RefineQuery(string query)
        {
            // Only a whole empty literal becomes null, so text that starts with a quote stays.
            query = Regex.Replace(query, @"\(''(?=[,)])", "(null");
            // Covers a first value that interpolated to nothing, e.g. "values(,'x')" becomes
            // "values(null,'x')".
            query = query.Replace("( ,", "(null,");
            query = query.Replace("(,", "(null,");
            // Example: "'a','',5" becomes "'a',null,5" and "'b','')" becomes "'b',null)".
            query = Regex.Replace(query, @",''(?=[,)])", ",null");
            // A loop is needed because Replace does not overlap matches: ",,," becomes ",null,,"
            // after one pass and ",null,null," after the next.
            while (query.Contains(",,") || query.Contains(",)"))
            {
                query = query.Replace(",,", ",null,");
                query = query.Replace(",)", ",null)");
                query = query.Replace("(,", ",null)");
            }
            return query;
        }

        /// <summary>
        /// Links each contact of the program with its contact type; contacts not yet in the target
        /// are skipped, and existing links are not added again.
        /// </summary>
        void InsertProgramContacts(ProgramModel program, int programId, IDbConnection connection)
        {
            foreach (ProgramContactModel contact in program.Contacts)
            {
                int? contactId = GetContactId(contact.ContactKey, connection);
                // The contact must already exist in the target, so contacts have to be imported
                // before programs.
                if (contactId == null) continue;
                int contactTypeId = GetContactType(contact.ContactType, connection);
                var query = $"select id from ProgramContacts where program_id={programId} and Contact_Id={contactId}  and ContactType_Id={contactTypeId}";
                if (ExecuteScalar<int?>(query, connection) == null)
                {
                    var insertQuery = $"INSERT INTO [dbo].[ProgramContacts] ([Program_Id] ,[Contact_Id] ,[ContactType_Id]) VALUES({programId},{contactId},{contactTypeId})";
                    insertQuery = RefineQuery(insertQuery);
                    ExcecuteQuery(insertQuery, connection);
                }
            }
        }

        /// <summary>
        /// Finds a contact type by name and creates it when absent, so unknown types from the
        /// source are added as they appear.
        /// </summary>
        int GetContactType(string name, IDbConnection connection)
        {
            int id = ExecuteScalar<int>("select id from contactTypes where name=@name", new { name = name ?? string.Empty }, connection);
            // ExecuteScalar<int> gives 0 for no match; the insert then returns the new id through
            // SCOPE_IDENTITY.
            if (id == 0)
            {
                string query = "Insert into contacttypes(name) values(@name);SELECT CAST(SCOPE_IDENTITY() as int)";
                id = ExecuteScalar<int>(query, new { name = string.IsNullOrEmpty(name) ? null : name }, connection);
            }
            return id;
        }

        /// <summary>
        /// Writes the top folder of a program, linked by Program_Id, then hands its subfolders and
        /// documents to the recursive helpers, which link by ParentId or Folder_Id instead.
        /// </summary>
        void InsertDocsAndFolder(ProgramFolderModel folder, int programId, IDbConnection connection)
        {
            if (folder == null) return;
            int parentId = 0;
            // The folder is matched by its source id, so an existing folder is reused as the
            // parent rather than inserted again.
            var folderQuery = $"select id from programFolders where oldId={folder.Id}";
            parentId = ExecuteScalar<int>(folderQuery, connection);
            if (parentId == 0)
            {
                folder.Name = RefineSqlString(folder.Name);
                string query =
                    $"insert into programfolders ([Name] ,[Program_Id],[DateCreated] ,[DateModified],oldId) values('{folder.Name}',{programId},'{folder.DateCreated}','{folder.DateModified}',{folder.Id});SELECT CAST(SCOPE_IDENTITY() as int)";
                // Null dates leave '' literals, which RefineQuery turns into null.
                query = RefineQuery(query);
                parentId = ExecuteScalar<int>(query, connection);
            }
            // GetFolderIds runs inside the filter, once per child, opening its own connection and
            // reading every folder oldId. A child already present is skipped together with its
            // whole subtree.
            if (folder.Folders != null)
                foreach (ProgramFolderModel child in folder.Folders.Where(d => !GetFolderIds().Contains(d.Id)))
                {
                    InsertDocsAndFolders(child, connection, parentId, programId);
                }
            if (folder.Documents != null)
                foreach (DocumentModel doc in folder.Documents.Where(d => !GetDocs().Contains(d.Id)))
                {
                    InsertDocs(doc, parentId, programId, connection);
                }
        }

        /// <summary>
        /// Returns the source id of every document row in the target; used to skip documents
        /// already imported.
        /// </summary>
        public IList<int> GetDocs()
        {
            using (var connection = Connection)
            {
                connection.Open();
                return connection.Query<int>("select oldId from documents").AsList();
            }
        }
        /// <summary>
        /// Returns the source id of every folder row in the target; used to skip folders already
        /// imported.
        /// </summary>
        public IList<int> GetFolderIds()
        {
            using (var connection = Connection)
            {
                connection.Open();
                return connection.Query<int>("select oldId from programFolders").AsList();
            }
        }

        /// <summary>
        /// Recursive step for subfolders: inserts the folder under parentId unless its source id
        /// exists, then does the same for its children and documents with this folder as parent.
        /// </summary>
        void InsertDocsAndFolders(ProgramFolderModel folder, IDbConnection connection, int parentId, int programId)
        {
            int Id = 0;
            var folderQuery = $"select id from programFolders where oldId={folder.Id}";
            Id = ExecuteScalar<int>(folderQuery, connection);
            if (Id == 0)
            {
                folder.Name = RefineSqlString(folder.Name);
                string query =
                    $"insert into programfolders ([Name] ,[ParentId],[DateCreated] ,[DateModified],oldId) values('{folder.Name}',{parentId},'{folder.DateCreated}','{folder.DateModified}',{folder.Id});SELECT CAST(SCOPE_IDENTITY() as int)";
                query = RefineQuery(query);
                Id = ExecuteScalar<int>(query, connection);
            }
            if (folder.Folders != null)
                foreach (ProgramFolderModel child in folder.Folders.Where(d => !GetFolderIds().Contains(d.Id)))
                {
                    InsertDocsAndFolders(child, connection, Id, programId);
                }
            if (folder.Documents != null)
                foreach (DocumentModel doc in folder.Documents.Where(d => !GetDocs().Contains(d.Id)))
                {
                    InsertDocs(doc, Id, programId, connection);
                }
        }

        /// <summary>
        /// Adds one document row. The name and type are doubled for quotes in place, and the
        /// creator is resolved by source user key, becoming null when the user is absent.
        /// </summary>
        void InsertDocs(DocumentModel doc, int folderId, int programId, IDbConnection connection)
        {
            doc.Name = RefineSqlString(doc.Name);
            doc.DocType = RefineSqlString(doc.DocType);
            // Converts bytes to kilobytes, e.g. 2048 bytes gives 2.
            doc.SizeInKb = Math.Round(doc.SizeInByte / 1024);
            string userId = GetUserIdByUniqKey(doc.CreatedByKey, connection);
            // The Url column starts as a path that carries the document's source id; MoveDocs
            // later writes the upload result into url.
            string query =
                "insert into documents ([Name] ,[Url] ,[DocType] ,[SizeInKb] ,[Folder_Id] ,[Program_Id] ,[DateCreated],CreatedById,oldId) " +
                $"values('{doc.Name}','/api/legacy?oldId={doc.Id}','{doc.DocType}','{doc.SizeInKb}',{folderId},{programId},'{doc.DateCreated}',{userId},{doc.Id})";
            query = RefineQuery(query);
            ExcecuteQuery(query, connection);
        }

        /// <summary>
        /// Adds owner assignments. An owner whose user is not in the target is logged and skipped,
        /// and an identical user, program and role row is not added twice.
        /// </summary>
        void InsertProgramOwners(ProgramModel project, int programId, IDbConnection connection)
        {
            foreach (ProgramOwnerModel owner in project.Owners)
            {
                string userId = GetUserIdByUniqKey(owner.UserUniqKey, connection);
                if (userId == null) { using (StreamWriter writer = new StreamWriter(logfile, true)) { writer.WriteLine($"User not found inserting project owners projid={project.Id},userid={owner.UserUniqKey}"); } continue; }
                // An unknown role name yields 0, which is written as the role id.
                int roleId = ExecuteScalar<int>("select id from ProgramRoles where name=@name", new { name = owner.Role }, connection);
                string query = $"select id from ProgramOwners where  program_id={programId} and User_Id={userId} and ProgramRole_Id={roleId}";
                if (ExecuteScalar<int?>(query, connection).HasValue) continue;
                // An owner is active exactly when it has no UnAssignedOn date; a null UnAssignedOn
                // gives '', which becomes null.
                var insertQuery = "INSERT INTO [dbo].[ProgramOwners] ([User_Id] ,[Program_Id] ,[ProgramRole_Id] ,[AssignedOn] ,[UnAssignedOn] ,[IsActive]) VALUES " +
                                  $"({userId},{programId},{roleId},'{owner.AssignedOn}','{owner.UnAssignedOn}','{!owner.UnAssignedOn.HasValue}')";
                insertQuery = RefineQuery(insertQuery);
                ExcecuteQuery(insertQuery, connection);

            }
        }

        /// <summary>
        /// Adds history entries, treating a row with the same date, program and description as
        /// already present.
        /// </summary>
        void InsertHistories(ProgramModel project, int programId, IDbConnection connection)
        {
            foreach (ProgramHistoryModel hist in project.Histories)
            {
                // Doubled before the lookup, because both the lookup and the insert put the
                // description inside a quoted literal.
                hist.Discription = RefineSqlString(hist.Discription);
                string query = $"select id from ProgramHistories where DateCreated='{hist.DateCreated}'  and Program_Id ={programId} and Discription='{hist.Discription}'";
                if (ExecuteScalar<int>(query, connection) == 0)
                {
                    string createByid = GetUserIdByUniqKey(hist.CreatedByKey, connection);
                    string modifiedId = GetUserIdByUniqKey(hist.ModifiedByKey, connection);
                    var insertQuery = "INSERT INTO [dbo].[ProgramHistories] ([Discription] ,[DateCreated] ,[DateModified] ,[CreatedBy_Id] ,[ModifiedBy_Id] ,[Program_Id]) " +
                                      $"VALUES('{hist.Discription}','{hist.DateCreated}','{hist.DateModified}',{createByid},{modifiedId},{programId})";
                    insertQuery = RefineQuery(insertQuery);
                    ExcecuteQuery(insertQuery, connection);
                }
            }
        }

        /// <summary>
        /// Adds option periods; one with the same number and start date on the same program counts
        /// as already present.
        /// </summary>
        void InsertOptionPeriods(ProgramModel project, int newId, IDbConnection connection)
        {
            foreach (OptionPeriodModel option in project.OptionPeriods)
            {
                var query = $"select id from OptionPeriods where number='{option.Number}' and program_id={newId} and startDate='{option.StartDate}'";
                if (ExecuteScalar<int?>(query, connection) == null)
                {
                    var insertQuery = $"insert into OptionPeriods (number,startDate,endDate,Program_Id) values('{option.Number}','{option.StartDate}','{option.EndDate}',{newId})";
                    insertQuery = RefineQuery(insertQuery);
                    ExcecuteQuery(insertQuery, connection);
                }
            }
        }

        /// <summary>
        /// Adds every term and condition without looking for existing rows. The term is found by
        /// name, and an unknown term leaves an empty slot that RefineQuery turns into null.
        /// </summary>
        void InsertTermAndConditions(ProgramModel project, int programId, IDbConnection connection)
        {
            foreach (TermAndConditionModel condition in project.TermAndConditions)
            {
                condition.Description = RefineSqlString(condition.Description);
                int? termId = ExecuteScalar<int?>("select id from terms where name=@name", new { name = condition.Term }, connection);
                string insertQuery = "INSERT INTO [dbo].[TermAndConditions] ([Term_Id] ,[Date] ,[Description] ,[Program_Id]) " +
                                     $" values({termId},'{condition.Date}','{condition.Description}',{programId})";
                // Example: a null term gives "values(,'...'" and becomes "values(null,'...'".
                insertQuery = RefineQuery(insertQuery);
                ExcecuteQuery(insertQuery, connection);
            }
        }

        /// <summary>
        /// Links the program to contract types found by name; blank names, unknown types and
        /// existing links are skipped.
        /// </summary>
        void InsertProgramContractTypes(ProgramModel project, IDbConnection connection, int newId)
        {
            foreach (ContractTypeModel contract in project.ContractTypes)
            {
                if (!string.IsNullOrEmpty(contract.Name))
                {
                    var query = "Select id from ContractTypes where name=@name";
                    var id = ExecuteScalar<int?>(query, new { name = contract.Name }, connection);
                    // The int? read gives null for no row; 0 is excluded as well.
                    if (id != 0 && id != null)
                    {
                        var existsQuery = $"Select Programs_Id from ProgramContractTypes where Programs_Id={newId} and ContractTypes_Id={id}";
                        var exists = ExecuteScalar<int?>(existsQuery, connection);
                        if (exists == null)
                        {
                            var insertQuery = $"insert into ProgramContractTypes (Programs_Id,ContractTypes_Id) values ({newId},{id})";
                            insertQuery = RefineQuery(insertQuery);
                            ExcecuteQuery(insertQuery, connection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links the program to places of performance found by name; blank names, unknown places
        /// and existing links are skipped.
        /// </summary>
        void InsertPerformancePlaces(ProgramModel project, IDbConnection connection, int newId)
        {
            foreach (PerformancePlaceModel place in project.PerformancePlaces)
            {
                if (!string.IsNullOrEmpty(place.Name))
                {
                    place.Name = RefineSqlString(place.Name);
                    // ExecuteScalar<int> makes the value 0 rather than null when no place matches,
                    // so only the 0 test below matters.
                    int? id = ExecuteScalar<int>($"Select id from PerformancePlaces where name='{place.Name}'", connection);
                    if (id != 0)
                    {
                        string query = $"Select Programs_Id from ProgramPlaceOfPerformances where Programs_Id={newId} and PerformancePlaces_Id={id}";
                        var exists = ExecuteScalar<int?>(query, connection);
                        if (exists == null)
                        {
                            string insertQuery = $"insert into ProgramPlaceOfPerformances (Programs_Id,PerformancePlaces_Id) values ({newId},{id})";
                            insertQuery = RefineQuery(insertQuery);
                            ExcecuteQuery(insertQuery, connection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links the program to procurement regulations found by name and carries over the notes;
        /// unknown regulations and existing links are skipped.
        /// </summary>
        void InsertProcurmentRegulations(ProgramModel project, IDbConnection connection, int newId)
        {
            foreach (ProgramProcurementRegulationModel regulation in project.ProcurmentRegulations)
            {
                if (!string.IsNullOrEmpty(regulation.Regulation))
                {
                    regulation.Regulation = RefineSqlString(regulation.Regulation);
                    regulation.Notes = RefineSqlString(regulation.Notes);
                    // The regulation name was doubled just above because it is placed inside a
                    // quoted literal here.
                    int id = ExecuteScalar<int>($"Select id from Regulations where name='{regulation.Regulation}'", connection);
                    if (id != 0)
                    {
                        string query = $"Select Id from ProgramProcurementRegulations where Program_Id={newId} and Regulation_Id={id}";
                        var exists = ExecuteScalar<int?>(query, connection);
                        if (exists == null)
                        {
                            string insertQuery = $"insert into ProgramProcurementRegulations (Program_Id,Regulation_Id,notes) values ({newId},{id},'{regulation.Notes}')";
                            insertQuery = RefineQuery(insertQuery);
                            ExcecuteQuery(insertQuery, connection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links the program to service offerings found by name; unknown offerings (id 0) and
        /// existing links are skipped.
        /// </summary>
        void InsertServiceOffrings(ProgramModel project, IDbConnection connection, int newId)
        {
            foreach (ServiceOfferingModel offring in project.ServiceOfferings)
            {
                offring.Name = RefineSqlString(offring.Name);
                int id = ExecuteScalar<int>($"Select id from ServiceOfferings where name='{offring.Name}'", connection);
                if (id != 0)
                {
                    string query = $"Select Programs_Id from ProgramServiceOfferings where Programs_Id={newId} and ServiceOfferings_Id={id}";
                    var exists = ExecuteScalar<int?>(query, connection);
                    if (exists == null)
                    {
                        string insertQuery = $"insert into ProgramServiceOfferings (Programs_Id,ServiceOfferings_Id) values ({newId},{id})";
                        insertQuery = RefineQuery(insertQuery);
                        ExcecuteQuery(insertQuery, connection);
                    }
                }
            }
        }

        /// <summary>
        /// Adds contract modifications keyed by program and modification number, then links each to
        /// its change-made entries. An existing modification is reused so that its links can still
        /// be completed.
        /// </summary>
        void InsertContractMods(ProgramModel project, IDbConnection connection, int projectId)
        {
            foreach (Models.ProjectModel.ContractModModel contract in project.ContractMods)
            {
                #region Refine Query

                // All string properties are doubled in place before any of them is written into
                // the queries below.
                foreach (PropertyInfo pinfo in contract.GetType().GetProperties().Where(p => p.PropertyType.Name.ToLower().Equals("string")))
                {
                    pinfo.SetValue(contract, RefineSqlString(pinfo.GetValue(contract)?.ToString()));
                }
                #endregion

                // An unknown change type gives null; it is written as '' and RefineQuery turns it
                // into null.
                int? changetypeId =
                    ExecuteScalar<int?>($"Select id from ChangeTypes where name='{contract.ChangeType}'", connection);
                int contractmodId = 0;
                var contractmodIdQuery = $"Select id from ContractMods where Program_Id={projectId} and ContractModNumber='{contract.ContractModNumber}'";
                if (ExecuteScalar<int?>(contractmodIdQuery, connection) == null)
                {
                    var query = $"insert into ContractMods (Program_Id,ContractModNumber,Comments,EffectiveDate,ChangeType_Id) values ({projectId},'{contract.ContractModNumber}','{contract.Comments}','{contract.EffectiveDate}','{changetypeId}');SELECT CAST(SCOPE_IDENTITY() as int)";
                    query = RefineQuery(query);
                    contractmodId = ExecuteScalar<int>(query, connection);
                }
                else
                {
                    // The same lookup is run again to fetch the id of the modification already
                    // present.
                    contractmodId = ExecuteScalar<int>(contractmodIdQuery, connection);
                }
                if (contract.ChangeMades != null)
                {
                    foreach (ChangeMadeModel change in contract.ChangeMades)
                    {
                        // Change-made entries not found by name are skipped rather than created.
                        int? changemadeId = ExecuteScalar<int?>("select id from changemades where name=@name", new { name = change.Name }, connection);
                        if (changemadeId == null) continue;
                        var exits = ExecuteScalar<int?>($"select ContractMods_Id from ContractModChangeMades where ContractMods_Id={contractmodId} and ChangeMades_Id={changemadeId}", connection);
                        if (exits == null)
                            ExcecuteQuery($"Insert into ContractModChangeMades(ContractMods_Id,ChangeMades_Id) values({contractmodId},{changemadeId})", connection);
                    }
                }
            }
        }

        /// <summary>
        /// Runs a scalar query and returns Dapper's value converted to T, which is default(T) when
        /// there is no row. On failure the query text goes to ViewHelper.ShowError and the
        /// exception is rethrown with its stack intact.
        /// </summary>
        T ExecuteScalar<T>(string query, IDbConnection connection)
        {
            try
            {
                return connection.ExecuteScalar<T>(query);
            }
            catch (Exception)
            {
                ViewHelper.ShowError(query);
                throw;
            }
        }

        /// <summary>
        /// Parameterized version of the scalar helper, with the same error path.
        /// </summary>
        T ExecuteScalar<T>(string query, object param, IDbConnection connection)
        {
            try
            {
                return connection.ExecuteScalar<T>(query, param);
            }
            catch (Exception)
            {
                ViewHelper.ShowError(query);
                throw;
            }
        }

        /// <summary>
        /// Runs a non-query statement; a failure reports the query through ViewHelper.ShowError and
        /// rethrows.
        /// </summary>
        void ExcecuteQuery(string query, IDbConnection connection)
        {
            try
            {
                connection.Execute(query);
            }
            catch (Exception)
            {
                ViewHelper.ShowError(query);
                throw;
            }
        }

        /// <summary>
        /// Parameterized version of the statement helper, with the same error path.
        /// </summary>
        void ExcecuteQuery(string query, object param, IDbConnection connection)
        {
            try
            {
                connection.Execute(query, param);
            }
            catch (Exception)
            {
                ViewHelper.ShowError(query);
                throw;
            }
        }

        /// <summary>
        /// Recreates links between programs from their source ProjIds. Both programs and the
        /// affiliation type must already exist, otherwise the pair is logged and skipped.
        /// </summary>
        public void Insert(List<AffiliatedProgramModel> data)
        {
            using (IDbConnection connection = Connection)
            {
                connection.Open();
                foreach (var item in data)
                {

                    // All three lookups use ExecuteScalar<int>, so a missing row shows up as 0.
                    int typeId = ExecuteScalar<int>("select id from AffiliationTypes where name=@name", new { name = item.AffiliationType }, connection);
                    int leftProgramId = ExecuteScalar<int>($"select id from programs where projid={item.ProjId}", connection);
                    int rightProgramId = ExecuteScalar<int>($"select id from programs where projid={item.AffiliatedProjId}", connection);
                    // Programs must be imported before affiliations, since both sides are resolved
                    // through the programs table.
                    if (leftProgramId != 0 && rightProgramId != 0 && typeId != 0)
                    {
                        var exists = $"select program_id from AffiliatedPrograms where program_id={leftProgramId} and AffilatedProgram_Id = {rightProgramId}   and AffiliationType_Id={typeId}";
                        if (ExecuteScalar<int?>(exists, connection) == null)
                        {
                            var query = "INSERT INTO [dbo].[AffiliatedPrograms]([Program_Id],[AffilatedProgram_Id],[AffiliationType_Id])VALUES(" +
                                         $"{leftProgramId},{rightProgramId},{typeId})";
                            query = RefineQuery(query);
                            ExcecuteQuery(query, connection);
                        }
                    }
                    else
                    {
                        // The writer is opened only for the failing item and closed straight after
                        // its line.
                        using (StreamWriter writer = new StreamWriter(logfile, true))
                        {
                            writer.WriteLine(
                            $"Unable to move proj relation(validation failed) leftProjId={item.ProjId}   rightProjId={item.AffiliatedProjId}  relationType={item.AffiliationType}");
                        }
                    }
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Loads simple lookup rows into the table named by each item's Entity. Each item is
        /// checked by name, and by tree position when it has one, and only missing rows are
        /// inserted.
        /// </summary>
        public void Insert(List<MasterDataModel> data)
        {
            using (IDbConnection connection = Connection)
            {
                connection.Open();
                foreach (var item in data)
                {
                    // A failure on one item is logged with its stack trace and the loop moves on
                    // to the next item.
                    try
                    {
                        // Every string property, Entity included, is doubled in place before it is
                        // written into the SQL.
                        foreach (PropertyInfo pinfo in item.GetType().GetProperties().Where(p => p.PropertyType.Name.ToLower().Equals("string")))
                        {
                            pinfo.SetValue(item, RefineSqlString(pinfo.GetValue(item)?.ToString()));
                        }

                        // Three row shapes: with a tree position, Name, IsActive and TreePosition
                        // are written; with no IsActive value, only Name; otherwise Name and
                        // IsActive.
                        if (!string.IsNullOrEmpty(item.TreePosition))
                        {
                            // These queries skip RefineQuery, so an empty value is stored as an
                            // empty string.
                            string exsits = $"select id from {item.Entity} where name='{item.Name}' and treeposition='{item.TreePosition}'";
                            if (ExecuteScalar<int?>(exsits, connection) == null)
                            {
                                string query =
                                $"insert into {item.Entity} (Name,IsActive,TreePosition) values('{item.Name}','{item.IsActive}','{item.TreePosition}')";
                                ExcecuteQuery(query, connection);
                            }
                        }
                        else if (!item.IsActive.HasValue)
                        {
                            string exists = $"select id from {item.Entity} where name='{item.Name}'";
                            if (ExecuteScalar<int?>(exists, connection) == null)
                            {
                                string query = $"insert into {item.Entity} (Name) values('{item.Name}')";
                                ExcecuteQuery(query, connection);
                            }

                        }
                        else
                        {
                            string exists = $"select id from {item.Entity} where name='{item.Name}'";
                            if (ExecuteScalar<int?>(exists, connection) == null)
                            {
                                string query = $"insert into {item.Entity} (Name,isActive) values('{item.Name}','{item.IsActive}')";
                                ExcecuteQuery(query, connection);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        using (StreamWriter writer = new StreamWriter(logfile, true))
                        {
                            writer.WriteLine(ex.Message);
                            writer.WriteLine(ex.StackTrace);
                        }
                    }
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Imports users whose source id is not yet in the target, giving each the "Legal" user
        /// type and a contact.
        /// </summary>
        public void Insert(List<UserModel> data)
        {
            using (IDbConnection connection = Connection)
            {
                connection.Open();
                // The existing oldIds are read once, so users already present are filtered out
                // without one query each.
                var insertdones = connection.Query<int>("select oldid from users").AsList();
                foreach (var item in data.Where(d => !insertdones.Contains(d.Id)))
                {
                    // select * returns the first column of the first row, so any match gives a
                    // non-null value and the user is skipped.
                    int? Id = ExecuteScalar<int?>($"select * from users where oldId={item.Id}", connection);
                    if (Id == null)
                    {
                        string createdBy = GetUserIdByUniqKey(item.CreatedByKey, connection);
                        string modifiedBy = GetUserIdByUniqKey(item.ModifiedByKey, connection);
                        // Looked up on every user; only the first call can create the type.
                        int userType = GetUserType("Legal", connection);

                        // When the user's contact is not in the target, a bare person contact
                        // (TypeId 'P') with only the user's dates is created and its new id is
                        // used.
                        int contactId = GetContactId(item.ContactKey, connection) ?? CreateContact(new ContactModel() { TypeId = 'P', DateModified = item.DateModified, DateCreated = item.DateCreated }, connection);
                        // Only the user name is doubled; the other values are written as they
                        // arrive.
                        item.UserName = RefineSqlString(item.UserName);

                        var insertQuery = "INSERT INTO [dbo].[Users] ([UserName] ,[Password] ,[DateModified] ,[DateCreated] ,[CreatedBy_Id] ,[ModifiedBy_Id],OldId,[UserType_Id] ,[IsActive] ,Contact_Id) " +
                                          $"VALUES('{item.UserName}','{item.Password}','{item.DateModified}','{item.DateCreated}'," +
                                          $"{createdBy},{modifiedBy},{item.Id},{userType},'{item.IsActive}'" +
                                          $",{contactId})";
                        insertQuery = RefineQuery(insertQuery);

                        ExcecuteQuery(insertQuery, connection);
                    }
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Imports contacts whose source id is not yet present, checking again by id before
        /// creating each one.
        /// </summary>
        public void Insert(List<ContactModel> data)
        {
            using (IDbConnection connection = Connection)
            {
                connection.Open();
                // Read once, so already imported contacts are filtered out in memory.
                var exitingcontacts = connection.Query<int>("select oldid from contacts").AsList();
                foreach (var item in data.Where(d => !exitingcontacts.Contains(d.Id)))
                {
                    int? Id = GetContactId(item.Id, connection);

                    if (Id == null)
                    {
                        CreateContact(item, connection);
                    }
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Inserts one contact and returns its new id. The address and the parent company are
        /// resolved by source id at insert time.
        /// </summary>
        int CreateContact(ContactModel item, IDbConnection connection)
        {
            // User keys are resolved before the string properties are doubled, since the lookup
            // passes the raw key as a parameter.
            string createdBy = GetUserIdByUniqKey(item.CreatedByKey, connection);
            string modifiedBy = GetUserIdByUniqKey(item.ModifiedByKey, connection);
            // Doubles quotes in every string property of the item in place.
            foreach (PropertyInfo pinfo in item.GetType().GetProperties().Where(p => p.PropertyType.Name.ToLower().Equals("string")))
            {
                pinfo.SetValue(item, RefineSqlString(pinfo.GetValue(item)?.ToString()));
            }

            // Addresses must be imported first; a missing address gives null, written as '' and
            // then turned into null by RefineQuery.
            int? addressId = GetAddressByOldId(item.AddressKey, connection);
            // The company is itself a contact, so it links only when it was inserted before this
            // contact; otherwise Company_id is null.
            int? companyId = ExecuteScalar<int?>($"Select id from contacts where oldid='{item.CompanyKey}'", connection);
            // IsEnabled is always written as 1.
            var insertQuery = "INSERT INTO [dbo].[Contacts] ([FirstName]  ,[Phone] ,[Email] ,[Address_Id] ,[DateModified] ,[DateCreated] ,[CreatedBy_Id] " +
                              ",[ModifiedBy_Id] ,[IsEnabled] ,[Category] ,[Name] ,[MiddleName] ,[Fax] ,[Company_id] ,[NumberString] ,[SsOrTaxNumberString] ,[TypeId] ,[OldId]) " +
                              $"VALUES('{item.FirstName}','{item.Phone}','{item.Email}','{addressId}','{item.DateModified}','{item.DateCreated}',{createdBy},{modifiedBy}" +
                              $",1,'{item.Category}','{item.Name}','{item.MiddleName}','{item.Fax}',{companyId},'{item.NumberString}','{item.SsOrTaxNumberString}','{item.TypeId}','{item.Id}');SELECT CAST(SCOPE_IDENTITY() as int)";
            insertQuery = RefineQuery(insertQuery);
            int result = ExecuteScalar<int>(insertQuery, connection);
            return result;
        }

        /// <summary>
        /// Adds countries whose source id is not yet present, doubling quotes in the name first.
        /// </summary>
        public void InsertCountries(List<GenericIdAndNameModel<int>> data)
        {
            using (IDbConnection connection = Connection)
            {
                connection.Open();
                foreach (var item in data)
                {
                    foreach (PropertyInfo pinfo in item.GetType().GetProperties().Where(p => p.PropertyType.Name.ToLower().Equals("string")))
                    {
                        pinfo.SetValue(item, RefineSqlString(pinfo.GetValue(item)?.ToString()));
                    }

                    if (ExecuteScalar<int?>($"Select id from countries where oldid={item.Id}", connection) ==
                        null)
                    {
                        var insertQuery =
                            "INSERT INTO [dbo].[Countries] ([Name] ,[OldId]) " +
                            $"VALUES('{item.Name}',{item.Id})";
                        insertQuery = RefineQuery(insertQuery);
                        ExcecuteQuery(insertQuery, connection);
                    }
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Imports addresses whose source id is not yet present; countries must be loaded first so
        /// Country_Id can be resolved.
        /// </summary>
        public void InsertAddress(List<AddressModel> data)
        {
            using (IDbConnection connection = Connection)
            {
                connection.Open();
                var exitingcontacts = connection.Query<int>("select oldid from addresses").AsList();
                foreach (var item in data.Where(d => !exitingcontacts.Contains(d.Id)))
                {
                    // An unknown country gives null, which leaves an empty slot that RefineQuery
                    // turns into null.
                    int? countryid = ExecuteScalar<int?>($"Select id from countries where oldid={item.CountryKey}",
                        connection);
                    int? Id = GetAddressByOldId(item.Id, connection);
                    if (Id == null)
                    {
                        // Strings are doubled only when the address is actually inserted, so a
                        // skipped item is left unchanged.
                        foreach (PropertyInfo pinfo in item.GetType().GetProperties().Where(p => p.PropertyType.Name.ToLower().Equals("string")))
                        {
                            pinfo.SetValue(item, RefineSqlString(pinfo.GetValue(item)?.ToString()));
                        }

                        // ContactKey is written unquoted; a null value leaves an empty slot that
                        // becomes null.
                        var insertQuery = "INSERT INTO [dbo].[Addresses] ([City] ,[PostalCode] ,[State] ,[Street] " +
                                          $",[oldId] ,[Country_Id] ,[oldContactId]) VALUES ('{item.City}','{item.PostalCode}','{item.State}'" +
                                          $",'{item.Street}',{item.Id},{countryid},{item.ContactKey})";
                        insertQuery = RefineQuery(insertQuery);
                        ExcecuteQuery(insertQuery, connection);
                    }
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Links an order to its accounting-manager contacts. The caller supplies the open
        /// connection; unknown contacts and existing links are skipped.
        /// </summary>
        public void InsertOrderAcountMangers(OrderModel order, int orderId, IDbConnection connection)
        {
            foreach (ContactKeyModel item in order.AccountingManagers)
            {
                int? contactid = GetContactId(item.ContactKey, connection);
                if (contactid != null && contactid != 0)
                {
                    // The link is checked by both ids so a rerun does not add it twice.
                    string query =
                        $"select AccountingManagers_Id from  OrderAccountManagers where AccountingManagers_Id={contactid} and AccountManagerOrders_Id= {orderId}";
                    int? exists = ExecuteScalar<int?>(query, connection);
                    if (exists == null)
                    {
                        var insertQuery = "INSERT INTO [dbo].[OrderAccountManagers] ([AccountManagerOrders_Id] ,[AccountingManagers_Id]) VALUES (" +
                                          $"{orderId},{contactid})";
                        ExcecuteQuery(insertQuery, connection);
                    }
                }
            }
        }

        /// <summary>
        /// Links an order to its contracting-officer contacts, with the same skip rules as the
        /// account managers.
        /// </summary>
        public void InsertOrderContractingOfficers(OrderModel order, int orderId, IDbConnection connection)
        {
            foreach (ContactKeyModel item in order.ContractOfficiers)
            {
                int? contactid = GetContactId(item.ContactKey, connection);
                if (contactid != null && contactid != 0)
                {
                    string query =
                        $"select ContractingOfficers_Id from  OrderContractingOfficers where ContractingOfficers_Id={contactid} and ContractingOfficerOrders_Id={orderId}";
                    int? exists = ExecuteScalar<int?>(query, connection);
                    if (exists == null)
                    {
                        var insertQuery = "INSERT INTO [dbo].[OrderContractingOfficers] ([ContractingOfficerOrders_Id] ,[ContractingOfficers_Id]) VALUES (" +
                                          $"{orderId},{contactid})";
                        ExcecuteQuery(insertQuery, connection);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a source contact id to the target id, or null when that contact was not imported.
        /// </summary>
        int? GetContactId(int oldId, IDbConnection connection)
        {
            return ExecuteScalar<int?>($"select id from contacts where oldId='{oldId}'", connection);
        }

        /// <summary>
        /// Maps a source address id to the target id, or null when absent.
        /// </summary>
        int? GetAddressByOldId(int oldId, IDbConnection connection)
        {
            return ExecuteScalar<int?>($"select id from addresses where oldId='{oldId}'", connection);
        }

        /// <summary>
        /// Doubles every single quote so the text can sit inside a '...' literal, e.g. O'Neil
        /// becomes O''Neil. Null stays null.
        /// </summary>
        string RefineSqlString(string text)
        {
            return text?.Replace("'", "''");
        }

        #region Private

        /// <summary>
        /// Finds a user type by name, creating it when absent. Haswritepermission is true only for
        /// "legal", compared without case, so "Legal" gets True.
        /// </summary>
        int GetUserType(string name, IDbConnection connection)
        {
            int id = ExecuteScalar<int>($"select id from userTypes where name='{name}'", connection);
            if (id == 0)
            {
                string query =
                    $"Insert into usertypes(name,Haswritepermission) values('{name}','{string.Equals(name, "legal", StringComparison.OrdinalIgnoreCase)}');SELECT CAST(SCOPE_IDENTITY() as int)";
                query = RefineQuery(query);
                // SingleOrDefault gives 0 if the insert returns no id.
                id = connection.Query<int>(query).SingleOrDefault();
            }
            return id;
        }

        /// <summary>
        /// Returns the target user id as text, or null when no user has that source key; a null key
        /// is searched as an empty string.
        /// </summary>
        string GetUserIdByUniqKey(string key, IDbConnection connection)
        {
            return ExecuteScalar<string>("select id from users where oldId=@key", new { key = key ?? string.Empty }, connection);
        }

        /// <summary>
        /// Imports the program's orders keyed by ProjId, then their modifications, contracting
        /// officers and account managers. Existing orders are reused so their child rows can still
        /// be filled in.
        /// </summary>
        void InsertOrders(List<OrderModel> orders, int programId, IDbConnection connection)
        {
            foreach (OrderModel order in orders)
            {
                #region Refine

                // All string properties of the order are doubled in place before use in the SQL
                // text.
                foreach (PropertyInfo pinfo in order.GetType().GetProperties().Where(p => p.PropertyType.Name.ToLower().Equals("string")))
                {
                    pinfo.SetValue(order, RefineSqlString(pinfo.GetValue(order)?.ToString()));
                }

                #endregion
                var query = $"select id from orders where ProjId={order.Id}";
                int Id = ExecuteScalar<int>(query, connection);
                // ExecuteScalar<int> gives 0 when the order is not yet present.
                if (Id == 0)
                {
                    int? paymentId = GetContactId(order.PaymentOffice, connection);
                    int? contractAdmin = GetContactId(order.ContractAdmin, connection);
                    int? contractAdminBack = GetContactId(order.ContractAdminBackup, connection);
                    int? customerId = GetContactId(order.Customer, connection);
                    // select * returns the first column, taken here as the id.
                    string orderTypeQuery = $"select * from ordertypes where name='{order.OrderType}'";
                    string orderTypeId = ExecuteScalar<string>(orderTypeQuery, connection);
                    string scopeTypeQuery = $"select * from orderscopes where name='{order.OrderScope}'";
                    string scopeTypeId = ExecuteScalar<string>(scopeTypeQuery, connection);
                    string modifiedBy = GetUserIdByUniqKey(order.ModifiedByKey, connection);
                    string createdBy = GetUserIdByUniqKey(order.CreatedByKey, connection);
                    // Null contact and user ids leave empty slots, and null dates and amounts
                    // leave '' literals; RefineQuery turns both into null.
                    var insertQuery =
                        "INSERT INTO [dbo].[Orders] ([OrderNo] ,ProjId,[RespCenter] ,[EffactiveDate] ,[PopFrom] ,[PopTo] ,[Description] ,[DateCreated] ,[DateModified] ,[PerposalDate] ,[LimitofFundsPercent] ,[LimitofFundsAmount] ,[LimitofFundsNotification] ,SecurityRequirements,SecurityRequirementNotes,[IsActive],[OrderType_Id]  ,[Scope_Id],ContractAdmin_Id,ContractAdminBackup_Id,PaymentOffice_Id,Customer_Id ,[Program_Id],CreatedBy_Id,ModifiedBy_Id) " +
                        $"values ('{order.OrderNo}',{order.Id},'{order.RespCenter}','{order.EffactiveDate}','{order.PopFrom}','{order.PopTo}','{order.Description}'," +
                        $"'{order.DateCreated}','{order.DateModified}','{order.PerposalDate}','{order.LimitofFundsPercent}','{order.LimitofFundsAmount}'," +
                        $"'{order.LimitofFundsNotification}','{order.SecurityRequirements}','{order.SecurityRequirementsNotes}'" +
                        $",'{order.IsActive}',{orderTypeId ?? "null"},{scopeTypeId ?? "null"},{contractAdmin},{contractAdminBack},{paymentId},{customerId}" +
                        $",{programId},{createdBy},{modifiedBy});SELECT CAST(SCOPE_IDENTITY() as int)";
                    insertQuery = RefineQuery(insertQuery);
                    Id = ExecuteScalar<int>(insertQuery, connection);

                }
                // Each child list is processed only when present, and for new and existing orders
                // alike.
                if (order.OrderModifications != null)
                    InsertOrderModifications(order.OrderModifications, Id, connection);
                if (order.ContractOfficiers != null)
                    InsertOrderContractingOfficers(order, Id, connection);
                if (order.AccountingManagers != null)
                    InsertOrderAcountMangers(order, Id, connection);
            }
        }

        /// <summary>
        /// Imports modifications of one order keyed by ProjId, then links each to its change-made
        /// entries, reusing a modification that already exists.
        /// </summary>
        void InsertOrderModifications(IList<OrderModificationModel> modifications, int orderId, IDbConnection connection)
        {
            foreach (OrderModificationModel modification in modifications)
            {
                #region Refine

                foreach (PropertyInfo pinfo in modification.GetType().GetProperties().Where(p => p.PropertyType.Name.ToLower().Equals("string")))
                {
                    pinfo.SetValue(modification, RefineSqlString(pinfo.GetValue(modification)?.ToString()));
                }

                #endregion
                // The modification's source id is matched against ProjId.
                var query = $"select id from OrderModifications where ProjId={modification.Id}";
                int Id = ExecuteScalar<int>(query, connection);
                if (Id == 0)
                {
                    string orderTypeQuery = $"select id from ordertypes where name='{modification.OrderType}'";
                    string orderTypeId = ExecuteScalar<string>(orderTypeQuery, connection);
                    string scopeTypeQuery = $"select id from orderscopes where name='{modification.OrderScope}'";
                    string scopeTypeId = ExecuteScalar<string>(scopeTypeQuery, connection);
                    string modifiedBy = GetUserIdByUniqKey(modification.ModifiedByKey, connection);
                    string createdBy = GetUserIdByUniqKey(modification.CreatedByKey, connection);
                    // Unknown order type, scope or change type names give null; the first two are
                    // written as null and the last leaves an empty slot that RefineQuery fills.
                    int? changeTypeid = ExecuteScalar<int?>($"select id from changeTypes where name='{modification.ChangeType}'", connection);

                    var insertQuery = "INSERT INTO [dbo].[OrderModifications] ([ModificationNo] ,ProjId,[EffactiveDate] ,[PopFrom] ,[PopTo] ,[ObligatedAmount] ,[ObligatedAmountAdjustmentType] ,[FixedPriceAmount] ,[FixedPriceAmountAdjustmentType] ,[CostAmount] ,[CostAmountAdjustmentType] ,[FeeAmount] ,[FeeAmountAdjustmentType] ,[DateCreated] ,[CreatedById] ,[OrderType_Id] ,[Scope_Id] ,[Order_Id] ,[DateModified] ,[ModifiedById] ,[PerposalDate] ,[IsActive] ,[ChangeType_Id]) VALUES" +
                                      $" ('{modification.ModificationNo}',{modification.Id},'{modification.EffactiveDate}','{modification.PopFrom}','{modification.PopTo}','{modification.ObligatedAmount}','{modification.ObligatedAmountAdjustmentType}'," +
                                      $"'{modification.FixedPriceAmount}','{modification.FixedPriceAmountAdjustmentType}','{modification.CostAmount}','{modification.CostAmountAdjustmentType}'" +
                                      $",'{modification.FeeAmount}','{modification.FeeAmountAdjustmentType}','{modification.DateCreated}',{createdBy ?? "null"},{orderTypeId ?? "null"},{scopeTypeId ?? "null"}" +
                                      $",{orderId},'{modification.DateModified}'" +
                                      $",{modifiedBy},'{modification.PerposalDate}','{modification.IsActive}',{changeTypeid});SELECT CAST(SCOPE_IDENTITY() as int)";
                    insertQuery = RefineQuery(insertQuery);
                    Id = ExecuteScalar<int>(insertQuery, connection);

                }
                if (modification.ChangeMades != null)
                {
                    foreach (ChangeMadeModel change in modification.ChangeMades)
                    {
                        // Unknown change-made names give 0 and are skipped.
                        int changamadeId = ExecuteScalar<int>("select id from changemades where name=@name", new { name = change.Name }, connection);
                        if (changamadeId == 0) continue;
                        // This insert calls connection.Execute directly, so a failure here does
                        // not go through ViewHelper.ShowError.
                        int? exits = ExecuteScalar<int?>($"select OrderModifications_Id from OrderModificationChangeMades where OrderModifications_Id={Id} and ChangeMades_Id={changamadeId}", connection);
                        if (exits == null)
                            connection.Execute($"Insert into OrderModificationChangeMades(OrderModifications_Id,ChangeMades_Id) values({Id},{changamadeId})");
                    }
                }
            }
        }

        #endregion
    }
}
