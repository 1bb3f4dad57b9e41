/*
 * Each test builds a StandIn, runs the migration through StandIn.Main with a configuration from
 * db.Config, and checks the text the run returns and row counts read through db.Count. The flags
 * passed to Config choose the mode: all programs or one, execute or only print, skipDocs, and
 * onlyDocs. Some tests run Main twice on the same StandIn, so what a second run skips or adds is
 * tested against what the first left behind. The error test edits the configuration's JSON before
 * the run to remove a query the run needs.
 */
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Migration.Tests
{
    public class MainTests
    {
        /// <summary>
        /// These tables must each get at least one row from a full run. The rerun test adds further
        /// tables whose counts must also stay the same.
        /// </summary>
        static readonly string[] Attributes =
        {
            "ProgramContacts", "ProgramContractTypes", "ProgramServiceOfferings", "ContractMods", "ContractModChangeMades",
            "ProgramPlaceOfPerformances", "OptionPeriods", "TermAndConditions", "ProgramOwners", "ProgramHistories", "Orders",
            "OrderModifications", "OrderModificationChangeMades", "OrderContractingOfficers", "OrderAccountManagers",
            "ProgramProcurementRegulations"
        };

        [Fact]
        public void InsertRunMigratesMasterDataProgramsDocumentsAndRelations()
        {
            var db = new StandIn();
            // An owner, a contact and changes whose user, contact or name the target does not have are skipped.
            using (var source = new SqlConnection(db.Source))
                source.Execute("INSERT INTO ProgramOwners (ProgramId, UserUniqKey, Role) VALUES (3, '9', 'Program Manager');" +
                    "INSERT INTO ProgramContacts (ProgramId, ContactType, ContactKey) VALUES (3, 'Customer', 9);" +
                    "INSERT INTO ContractModChanges (ContractModId, Name) VALUES (1, 'Unknown');" +
                    "INSERT INTO OrderModificationChanges (OrderModificationId, Name) VALUES (1, 'Unknown')");
            // all and execute together make the run process and insert every program instead of
            // only printing the first.
            string output = StandIn.Main(db.Config(all: true, execute: true));

            Assert.Contains("1. going to process all programs", output);
            Assert.Contains("2. going to insert programs", output);
            Assert.Contains("inserting project id:2 name:O'Neil Logistics", output);
            Assert.DoesNotContain("ERROR", output);
            // The doubled quote is SQL's escape for an apostrophe, so this asks for a name holding
            // both an apostrophe and a non-ASCII letter.
            Assert.Equal(1, db.Count("select count(*) from Countries where Name='Côte d''Ivoire'"));
            Assert.Equal(2, db.Count("select count(*) from Addresses"));
            // Contact 2 must point at the copy of contact 1 as its company, which shows that
            // company links are remapped from old ids to the new ones.
            Assert.Equal(1, db.Count("select count(*) from Contacts c join Contacts company on c.Company_Id=company.Id where c.OldId=2 and company.OldId=1"));
            Assert.Equal(3, db.Count("select count(*) from Users u join Contacts c on u.Contact_Id=c.Id"));
            Assert.Equal(1, db.Count("select count(*) from UserTypes where Name='Legal' and HasWritePermission='True'"));
            Assert.Equal(2, db.Count("select count(*) from ProgramPhaseTypes"));
            Assert.Equal(3, db.Count("select count(*) from Programs where IsComplete='True'"));
            Assert.Equal(1, db.Count("select count(*) from Programs p join ProgramPhaseTypes t on p.ProgramPhaseType_Id=t.Id where p.ProjId=1 and t.Name='Execution'"));
            foreach (var table in Attributes)
                Assert.True(db.Count($"select count(*) from {table}") > 0, table);
            // No link row may name a ChangeMades id that does not exist, so the 'Unknown' changes
            // inserted above were dropped instead of being linked to a missing row.
            Assert.Equal(0, db.Count("select count(*) from OrderModificationChangeMades where ChangeMades_Id not in (select Id from ChangeMades)"));
            Assert.Equal(4, db.Count("select count(*) from ProgramFolders"));
            Assert.Equal(1, db.Count("select count(*) from ProgramFolders child join ProgramFolders parent on child.ParentId=parent.Id where child.Name='Signed' and parent.Name='Contracts'"));
            Assert.Equal(4, db.Count("select count(*) from Documents where Url like '/api/legacy?oldId=%'"));
            Assert.Equal(1, db.Count("select count(*) from AffiliatedPrograms a join Programs p on a.Program_Id=p.Id where p.ProjId=2"));
            Assert.Equal(1, db.Count("select count(*) from Orders o join Contacts a on o.ContractAdmin_Id=a.Id join Contacts b on o.ContractAdminBackup_Id=b.Id where a.OldId=2 and b.OldId=3"));
            // The active and unassigned owners are told apart by UnAssignedOn and IsActive
            // together. The owner with user '9' added above must not appear among them.
            Assert.Equal(2, db.Count("select count(*) from ProgramOwners where UnAssignedOn is null and IsActive='True'"));
            Assert.Equal(1, db.Count("select count(*) from ProgramOwners where UnAssignedOn is not null and IsActive='False'"));
        }

        [Fact]
        public void RerunInsertsNothingTwice()
        {
            var db = new StandIn();
            var config = db.Config(all: true, execute: true);
            StandIn.Main(config);
            var tables = Attributes.Concat(new[] { "Programs", "Contacts", "Users", "Countries", "Addresses", "ProgramFolders", "Documents", "AffiliatedPrograms", "ServiceOfferings" }).ToArray();
            // Counts are taken after the first run so that the second run can be compared table by
            // table.
            var before = tables.Select(t => db.Count($"select count(*) from {t}")).ToArray();

            string output = StandIn.Main(config);

            // No 'inserting project' line means programs already in the target are recognised and
            // passed over.
            Assert.DoesNotContain("inserting project", output);
            Assert.Equal(before, tables.Select(t => db.Count($"select count(*) from {t}")).ToArray());
        }

        [Fact]
        public void DefaultRunPrintsTheFirstProgramAndInsertsNothing()
        {
            var db = new StandIn();
            string output = StandIn.Main(db.Config());

            // With no flags the run announces single-program, no-insert mode, prints program 1 as
            // JSON and writes nothing.
            Assert.Contains("1. only one program will be processed", output);
            Assert.Contains("2. programs will NOT be inserted", output);
            Assert.Contains("Program Id: 1", output);
            Assert.Contains("\"Name\": \"Alpha Support Services\"", output);
            Assert.DoesNotContain("Program Id: 2", output);
            Assert.Equal(0, db.Count("select count(*) from Programs"));
            Assert.Equal(0, db.Count("select count(*) from Contacts"));

            // Nor are relations, even between programs that the target holds.
            using (var target = new SqlConnection(db.Target))
                target.Execute("insert into AffiliationTypes (Name) values ('Follow-on'); insert into Programs (Name, ProjId, IsComplete) values ('Alpha', 1, 'False'), ('Beta', 2, 'False')");
            // Even with both programs and an affiliation type present in the target, a run without
            // execute adds no affiliation.
            Assert.Contains("Program Id: 1", StandIn.Main(db.Config()));
            Assert.Equal(0, db.Count("select count(*) from AffiliatedPrograms"));
        }

        [Fact]
        public void TrialRunInsertsOnlyTheFirstProgramNotYetMigrated()
        {
            var db = new StandIn();
            var config = db.Config(execute: true);

            // Without all, each executing run inserts only the next program not yet in the target:
            // program 1 now, program 2 on the second run.
            Assert.Contains("inserting project id:1 name:Alpha Support Services", StandIn.Main(config));
            Assert.Equal(1, db.Count("select count(*) from Programs"));

            string output = StandIn.Main(config);
            Assert.Contains("inserting project id:2 ", output);
            Assert.DoesNotContain("inserting project id:3 ", output);
            Assert.Equal(2, db.Count("select count(*) from Programs where IsComplete='True'"));
        }

        [Fact]
        public void SkipDocsInsertsNoFoldersOrDocuments()
        {
            var db = new StandIn();
            StandIn.Main(db.Config(all: true, execute: true, skipDocs: true));

            Assert.Equal(3, db.Count("select count(*) from Programs where IsComplete='True'"));
            Assert.Equal(0, db.Count("select count(*) from ProgramFolders"));
            Assert.Equal(0, db.Count("select count(*) from Documents"));
        }

        [Fact]
        public void OnlyDocsInsertsFoldersAndDocumentsOfProgramsWithAFolder()
        {
            var db = new StandIn();
            // Programs are copied first without documents, so the docs-only run below has programs
            // to attach folders to.
            StandIn.Main(db.Config(all: true, execute: true, skipDocs: true));

            string output = StandIn.Main(db.Config(onlyDocs: true));

            // Program 3 has no folder, so it is reported and skipped while the others still get
            // their folders and documents.
            Assert.Contains("no folder found for program 3", output);
            Assert.Equal(4, db.Count("select count(*) from ProgramFolders"));
            Assert.Equal(3, db.Count("select count(*) from Documents d join Programs p on d.Program_Id=p.Id where p.ProjId=1"));
            Assert.Equal(1, db.Count("select count(*) from Documents d join Programs p on d.Program_Id=p.Id where p.ProjId=2"));
        }

        [Fact]
        public void ErrorsAreShownAndTheRunEnds()
        {
            var db = new StandIn();
            // Each key is read before the next one in the run, which goes on further every time.
            foreach (var key in new[] { "Teco:byProgramId", "OrderModifications:byOrderId", "projectRelation" })
            {
                var config = db.Config(all: true, execute: true);
                var selects = (JObject)config["source"]["selects"];
                (key.Contains(":") ? (JObject)selects[key.Split(':')[0]] : selects).Remove(key.Split(':').Last());
                string message = StandIn.Main(config);
                // The run reports the error and stops, so the closing 'Everything Done' line is
                // never printed.
                Assert.Contains("ERROR Occured", message);
                Assert.Contains($"config.json does not have 'source:selects:{key}'", message);
                Assert.DoesNotContain("Everything Done", message);
            }

            // Count is used here only to run the DROP, and its result is ignored.
            db.Count("drop table Countries");
            string output = StandIn.Main(db.Config(all: true, execute: true));
            // The error output carries both the query that failed and the database's own message.
            Assert.Contains("query=Select id from countries where oldid=1", output);
            Assert.Contains("no such table: countries", output);
        }
    }
}
