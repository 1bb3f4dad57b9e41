/*
 * Builds a fresh source database through StandIn, layers its connection string over the shipped
 * src/config.json, and checks SourceData.GetPrograms twice: with documents skipped, attribute
 * collections are filled and Folder stays null; with onlyDocs, attributes stay null and the folder
 * tree is loaded.
 */
using System.Linq;
using Microsoft.Extensions.Configuration;
using Migration.DataBase;
using Xunit;

namespace Migration.Tests
{
    public class SourceDataTests
    {
        [Fact]
        public void GetProgramsLoadsAttributesOrFoldersOnly()
        {
            var db = new StandIn();
            // The in-memory entry is added after the JSON file, so its source:connection overrides
            // the file's value.
            var config = new ConfigurationBuilder()
                .AddJsonFile(System.IO.Path.Combine(StandIn.Root, "src", "config.json"))
                .AddInMemoryCollection(new[] { new System.Collections.Generic.KeyValuePair<string, string>("source:connection", db.Source) })
                .Build();
            var source = new SourceData(config);

            var programs = source.GetPrograms(skipdocs: true);
            // Ids must come back in the order 1, 2, 3, so index 0 below is program 1.
            Assert.Equal(new[] { 1, 2, 3 }, programs.Select(p => p.Id));
            var alpha = programs[0];
            Assert.Null(alpha.Folder);
            Assert.Equal(new[] { "Customer", "Technical" }, alpha.Contacts.Select(c => c.ContactType));
            Assert.Equal(2, alpha.ContractTypes.Count);
            Assert.Equal(new[] { "Scope", "Price" }, alpha.ContractMods.Single().ChangeMades.Select(c => c.Name));
            Assert.Equal("Price", alpha.Orders.Single().OrderModifications.Single().ChangeMades.Single().Name);
            Assert.Equal(new[] { 3 }, alpha.Orders.Single().ContractOfficiers.Select(c => c.ContactKey));
            Assert.Equal(2, alpha.Owners.Count);
            Assert.Empty(programs[2].ProcurmentRegulations);

            programs = source.GetPrograms(skipdocs: false, onlyDocs: true);
            alpha = programs[0];
            Assert.Null(alpha.Contacts);
            Assert.Null(alpha.Orders);
            Assert.Equal("Alpha", alpha.Folder.Name);
            Assert.Equal("charter", alpha.Folder.Documents.Single().Name);
            // The signed document sits two folder levels below Alpha's root folder.
            var signed = alpha.Folder.Folders.Single().Folders.Single();
            Assert.Equal("Signed", signed.Name);
            Assert.Equal("award signed", signed.Documents.Single().Name);
            Assert.Equal("Beta", programs[1].Folder.Name);
            // Program 3 has no folder, so Folder stays null even when documents are loaded.
            Assert.Null(programs[2].Folder);
        }
    }
}
