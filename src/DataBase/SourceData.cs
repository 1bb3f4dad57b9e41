/*
 * Reads the source data from SQL Server with Dapper, using SQL text taken from configuration under
 * "source:selects". Most queries are format strings whose {0} is filled with an id, and the folder
 * and document queries also take {1} from idsToSkip. GetPrograms drives the main load: it fetches
 * all programs and runs more queries for each one. Depending on its flags these load only the
 * folder tree, or the attribute lists, contract mods and orders with or without the tree. Some
 * methods open their own connection, while others run on the static Connection that the
 * constructor creates and every instance shares.
 */
using Microsoft.Extensions.Configuration;
using Migration.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Dapper;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Migration.Models.Program;
using Migration.Models.ProjectModel;

namespace Migration.DataBase
{
    public class SourceData
    {
        public IConfigurationRoot Configuration { get; }
        /// <summary>
        /// Static and replaced by each new SourceData. Methods that query it rely on Dapper opening
        /// the closed connection for the call and closing it afterwards.
        /// </summary>
        public static IDbConnection Connection { get; set; }


        public SourceData(IConfigurationRoot configuration)
        {
            Configuration = configuration;
            Connection = new SqlConnection(Configuration["source:connection"]);

        }

        /// <summary>
        /// Joins four queries into one list in this order: general lookups, affiliation types,
        /// project phase types, then program owner types.
        /// </summary>
        public List<MasterDataModel> GetLookupData()
        {
            var lookUpData = new List<MasterDataModel>();
            using (IDbConnection db = new SqlConnection(Configuration["source:connection"]))
            {
                var lookUpQuery = Configuration["source:selects:lookUpData"];
                var affPartyQuery = Configuration["source:selects:affiliationTypes"];
                var projPhaseTypesQuery = Configuration["source:selects:projPhaseTypes"];
                var programOwnerTypesQuery = Configuration["source:selects:programOwnerTypes"];
                db.Open();
                lookUpData = db.Query<MasterDataModel>(lookUpQuery).AsList();
                var affPartyTypes = db.Query<MasterDataModel>(affPartyQuery);
                var projPhaseTypes = db.Query<MasterDataModel>(projPhaseTypesQuery);
                var programOwnerTypes = db.Query<MasterDataModel>(programOwnerTypesQuery);
                lookUpData.AddRange(affPartyTypes);
                lookUpData.AddRange(projPhaseTypes);
                lookUpData.AddRange(programOwnerTypes);
            }
            return lookUpData;

        }
         public List<UserModel> GetUsers()
        {
            using (IDbConnection db = new SqlConnection(Configuration["source:connection"]))
            {
                var query = Configuration["source:selects:users"];
                db.Open();
                return db.Query<UserModel>(query).AsList();
                
            }
         }

        /// <summary>
        /// Fills {0} of the configured query with oldId. Returns null when no row matches, and
        /// Dapper's QuerySingleOrDefault throws when more than one row does.
        /// </summary>
        public DocumentModel GetDocByOldId(int oldId)
        {
            using (IDbConnection db = new SqlConnection(Configuration["source:connection"]))
            {
                var query = Configuration["source:selects:documents:byOldId"];
                if (string.IsNullOrEmpty(query))
                {
                    throw new Exception("config.json does not have 'source:selects:documents:byOldId'");
                }

                var sql = string.Format(query, oldId);
                db.Open();
                var response = Connection.QuerySingleOrDefault<DocumentModel>(sql);
                return response;
            }
        }

        public List<ContactModel> GetContacts()
        {
            using (IDbConnection db = new SqlConnection(Configuration["source:connection"]))
            {
                var query = Configuration["source:selects:contacts"];
                db.Open();
                return db.Query<ContactModel>(query).AsList();

            }
        }
        public List<ProgramModel> GetProgramsList()
        {
            using (IDbConnection db = new SqlConnection(Configuration["source:connection"]))
            {
                var query = Configuration["source:selects:programs"];
                db.Open();
                return db.Query<ProgramModel>(query).AsList();
            }
        }


        /// <summary>
        /// There are three cases. When onlyDocs is true, only each program's folder tree is loaded
        /// and skipdocs is ignored. Otherwise all attribute collections are loaded, plus the folder
        /// tree unless skipdocs is true. Each program costs its own round of queries, and the tree
        /// adds about two more per folder.
        /// </summary>
        public List<ProgramModel> GetPrograms(bool skipdocs, bool onlyDocs = false)
        {
            var programsQuery = new List<ProgramModel>();
            using (IDbConnection db = new SqlConnection(Configuration["source:connection"]))
            {
                var query = Configuration["source:selects:programs"];
                db.Open();
                programsQuery = db.Query<ProgramModel>(query).AsList();

                foreach (var program in programsQuery)
                {
                    if (onlyDocs)
                    {
                        program.Folder = GetFolders(program);
                    }
                    else
                    {
                        // Contacts come from a list of queries, each expected to return at most
                        // one row.
                        program.Contacts = GetProgramAttributeListSpecial<ProgramContactModel>("ProgramContacts", program.Id);
                        program.ContractTypes = GetProgramAttributeList<ContractTypeModel>("ContractTypes", program.Id);
                        program.ServiceOfferings = GetProgramAttributeList<ServiceOfferingModel>("ServiceOfferings", program.Id);
                        program.ContractMods = GetContractMods(program.Id);
                        program.PerformancePlaces = GetProgramAttributeList<PerformancePlaceModel>("PerformancePlaces", program.Id);
                        program.OptionPeriods = GetProgramAttributeList<OptionPeriodModel>("OptionPeriods", program.Id);
                        // The attribute name selects the config section, so "Teco" reads
                        // "source:selects:Teco:byProgramId".
                        program.TermAndConditions = GetProgramAttributeList<TermAndConditionModel>("Teco", program.Id);
                        program.Owners = GetProgramAttributeList<ProgramOwnerModel>("programOwners", program.Id);
                        program.Histories = GetProgramAttributeList<ProgramHistoryModel>("programHistories", program.Id);
                        program.Orders = GetOrders(program.Id);
                        program.ProcurmentRegulations = GetProgramAttributeList<ProgramProcurementRegulationModel>("ProcurmentRegulations", program.Id);

                        if (!skipdocs) program.Folder = GetFolders(program);
                    }


                }
                return programsQuery;
            }
        }

        /// <summary>
        /// Each order costs further queries: its modifications with their change lists, then two
        /// contact lists from separate config keys, both mapped to ContactKeyModel.
        /// </summary>
        public List<OrderModel> GetOrders(int programId)
        {
            var orders = GetProgramAttributeList<OrderModel>("Orders", programId);
            foreach (var order in orders)
            {
                order.OrderModifications = GetOrderModification(order.Id);
                order.ContractOfficiers = GetOrderContacts<ContactKeyModel>(order.Id, "source:selects:Orders:ContractingOfficers:byOrderId");
                order.AccountingManagers = GetOrderContacts<ContactKeyModel>(order.Id, "source:selects:Orders:AccountingMangers:byOrderId");

            }
            return orders;
        }

        /// <summary>
        /// These take no format arguments and return every row the query yields.
        /// </summary>
        public List<AffiliatedProgramModel> GetProjRelations()
        {
            var query = Configuration["source:selects:projectRelation"];
            if (string.IsNullOrEmpty(query))
            {
                throw new Exception("config.json does not have 'source:selects:projectRelation'");
            }
            return Connection.Query<AffiliatedProgramModel>(query).AsList();
        }

        public List<GenericIdAndNameModel<int>> GetCountries()
        {
            var query = Configuration["source:selects:Countries"];
            if (string.IsNullOrEmpty(query))
            {
                throw new Exception("config.json does not have 'source:selects:countries'");
            }
            return Connection.Query<GenericIdAndNameModel<int>>(query).AsList();
        }
        public List<AddressModel> GetAddresses()
        {
            var query = Configuration["source:selects:addresses"];
            if (string.IsNullOrEmpty(query))
            {
                throw new Exception("config.json does not have 'source:selects:addresses'");
            }
            return Connection.Query<AddressModel>(query).AsList();
        }

        /// <summary>
        /// Loads one order's modifications, then runs one more query per modification for its
        /// ChangeMades. The second key is not checked like the first, so if it is missing,
        /// string.Format throws ArgumentNullException instead of the configuration message.
        /// </summary>
        public List<OrderModificationModel> GetOrderModification(int orderId)
        {
            var query = Configuration["source:selects:OrderModifications:byOrderId"];
            if (string.IsNullOrEmpty(query))
            {
                throw new Exception("config.json does not have 'source:selects:OrderModifications:byOrderId'");
            }
            var sql = string.Format(query, orderId);
            var mods = Connection.Query<OrderModificationModel>(sql).AsList();
            foreach (var change in mods)
            {
                var childModQuery = string.Format(Configuration["source:selects:OrderModifications:changeMades"], change.Id);

                var childs = Connection.Query<ChangeMadeModel>(childModQuery).AsList();
                change.ChangeMades = childs;
            }

            return mods;
        }

        /// <summary>
        /// The caller picks both the row type and the config key, and that key's query gets orderId
        /// as {0}.
        /// </summary>
        public List<T> GetOrderContacts<T>(int orderId, string configKey)
        {
            var query = Configuration[configKey];
            if (string.IsNullOrEmpty(query))
            {
                throw new Exception($"config.json does not have {configKey}");
            }
            var sql = string.Format(query, orderId);
            var contacts = Connection.Query<T>(sql).AsList();
            return contacts;
        }


        /// <summary>
        /// Returns the program's root folder with its whole subtree and documents. If FolderId
        /// matches no row it returns null and runs no child queries. idsToSkip goes verbatim into
        /// {1} of this query and of every nested folder and document query.
        /// </summary>
        public ProgramFolderModel GetFolders(ProgramModel program, string idsToSkip = "")
        {
            var query = Configuration["source:selects:programFolder:byId"];
            if (string.IsNullOrEmpty(query))
            {
                throw new Exception("config.json does not have 'source:selects:programFolder:byId'");
            }

            var sql = string.Format(query, program.FolderId, idsToSkip);

            var folder = Connection.QuerySingleOrDefault<ProgramFolderModel>(sql);

            if (folder == null)
                return null;

            // GetChildren already stores this list on folder.Folders, so this assigns the same
            // list again.
            folder.Folders = GetChildren(folder, idsToSkip);

            return folder;
        }

        /// <summary>
        /// Works depth first: subfolders are loaded and each one expanded before this folder's
        /// documents are read. For a root R with children A and B, and C under A, queries run in
        /// this order: subfolders of R, A and C, documents of C and A, subfolders of B, documents
        /// of B and R. Recursion ends only at folders with no subfolder rows, so it depends on the
        /// data forming a tree.
        /// </summary>
        List<ProgramFolderModel> GetChildren(ProgramFolderModel folder, string idsToSkip = "")
        {
            var subFoldersQuery = Configuration["source:selects:programFolder:subFolders"];
            if (string.IsNullOrEmpty(subFoldersQuery))
            {
                throw new Exception("config.json does not have 'source:selects:programFolder:subFolders'");
            }

            var subFoldersSql = string.Format(subFoldersQuery, folder.Id, idsToSkip);

            var subFolders = Connection.Query<ProgramFolderModel>(subFoldersSql).AsList();

            folder.Folders = subFolders;

            foreach (var subFolder in subFolders)
            {
                subFolder.Folders = GetChildren(subFolder, idsToSkip);
            }

            var docSqlQuery = Configuration["source:selects:documents:byFolderId"];
            if (string.IsNullOrEmpty(docSqlQuery))
            {
                throw new Exception("config.json does not have 'source:selects:documents:byFolderId'");
            }

            var docSql = string.Format(docSqlQuery, folder.Id, idsToSkip);

            var docs = Connection.Query<DocumentModel>(docSql).AsList();

            folder.Documents = docs;

            // Documents stay on the folder objects; only the subfolder list is returned.
            return subFolders;
        }

   

        /// <summary>
        /// Single-row form of GetProgramAttributeList: returns the default when no row matches, and
        /// Dapper throws when more than one does.
        /// </summary>
        public TModel GetProgramAttributeModel<TModel>(string attributeName, int programId)
        {
            var query = Configuration[$"source:selects:{attributeName}:byProgramId"];
            if (string.IsNullOrEmpty(query))
            {
                throw new Exception($"config.json does not have 'source:selects:{attributeName}:byProgramId'");
            }

            var sql = string.Format(query, programId);

            return Connection.QuerySingleOrDefault<TModel>(sql);
        }

        /// <summary>
        /// Same two-level load as GetOrderModification. Its change-made query is read from the
        /// ContractMods section without a presence check.
        /// </summary>
        public List<ContractModModel> GetContractMods(int programId)
        {
            var query = Configuration["source:selects:ContractMods:byProgramId"];
            if (string.IsNullOrEmpty(query))
            {
                throw new Exception("config.json does not have 'source:selects:ContractMods:byProgramId'");
            }
            var sql = string.Format(query, programId);
            var mods = Connection.Query<ContractModModel>(sql).AsList();
            foreach (var change in mods)
            {
                var childModQuery = string.Format(Configuration["source:selects:ContractMods:changeMades"], change.Id);

                var childs = Connection.Query<ChangeMadeModel>(childModQuery).AsList();
                change.ChangeMades = childs;
            }

            return mods;
        }

        /// <summary>
        /// An empty result gives an empty list; only a missing or empty config entry throws.
        /// </summary>
        public List<TModel> GetProgramAttributeList<TModel>(string attributeName, int programId)
        {
            var query = Configuration[$"source:selects:{attributeName}:byProgramId"];
            if (string.IsNullOrEmpty(query))
            {
                throw new Exception($"config.json does not have 'source:selects:{attributeName}:byProgramId'");
            }

            var sql = string.Format(query, programId);

            return Connection.Query<TModel>(sql).AsList();
        }

        /// <summary>
        /// Reads a config array instead of one string, such as entries 0, 1 and 2 under
        /// "source:selects:ProgramContacts:byProgramId". Each entry is formatted with programId and
        /// should return at most one row. Missing rows are skipped, so three queries with one empty
        /// result give a list of two. An empty or missing section throws.
        /// </summary>
        public List<TModel> GetProgramAttributeListSpecial<TModel>(string attributeName, int programId)
        {
            var list = new List<TModel>();
            var items = Configuration.GetSection($"source:selects:{attributeName}:byProgramId").GetChildren().AsList();
            if (items.Count == 0)
            {
                throw new Exception($"config.json does not have items in array 'source:selects:{attributeName}:byProgramId'");
            }
            foreach (var item in items)
            {
                var query = string.Format(item.Value, programId);
                var model = Connection.QuerySingleOrDefault<TModel>(query);
                if (model == null) continue;
                list.Add(model);
            }
            return list;
        }



    }

}
