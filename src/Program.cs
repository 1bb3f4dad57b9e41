using Microsoft.Extensions.Configuration;
using Migration.DataBase;
using Migration.Helpers;
using Migration.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Migration
{
	public class Program
	{
		//
		// Main method is the entry point of the utility
		#region Main
		public static void Main(string[] args)
		{
			try
			{
				//
				// Extracting the configurable arg parameters from config.json
				#region Read configuration
				IConfigurationBuilder builder = new ConfigurationBuilder()
					.SetBasePath(Directory.GetCurrentDirectory())
					.AddJsonFile("config.json");

				var configuration = builder.Build();

				// all variable determines if every project is processed, or only the first
				bool all = Convert.ToBoolean(configuration["args:all"]);

				// execute variable determines if projects are inserted in contract manager database instead of only being analyzed
				bool execute = Convert.ToBoolean(configuration["args:execute"]);


				//skipDocs determines if migration script should skip downloading and uploading of docs
				bool skipDocs = Convert.ToBoolean(configuration["args:skipDocs"]);

				//onlyDocs determines if migration script should upload docs and folders, only
				bool onlyDocs = Convert.ToBoolean(configuration["args:onlyDocs"]);

				//uploadDocsOnly determines if migration script move docs from local to s3, only
				bool uploadDocsOnly = Convert.ToBoolean(configuration["args:uploadDocsOnly"]);

				bool isTestRun = Convert.ToBoolean(configuration["args:isTestRun"]);

				#endregion Read configuration

				// The banner takes the opposites: a test run unless all, an analysis unless execute.
				ViewHelper.ShowHelp(!all, !execute);

				SourceData sourceData = new SourceData(configuration);
				TargetData targetData = new TargetData(configuration);
				S3Bucket s3Bucket = new S3Bucket(configuration);


				// uploadDocsOnly takes precedence over onlyDocs and the full migration; when set,
				// nothing else runs.
				if (uploadDocsOnly)
				{
					targetData.MoveDocs(sourceData, s3Bucket, isTestRun);
					return;
				}

				// Docs-only mode skips programs with no folder and inserts only folders and
				// documents for the rest.
				if (onlyDocs)
				{
					var programs = sourceData.GetProgramsList();
					Console.WriteLine($"found {programs.Count()} projects");
					foreach (ProgramModel p in programs)
					{
						p.Folder = sourceData.GetFolders(p, "");
						if (p.Folder != null)
						{
							int id = targetData.InsertDocsAndFolder(p);
							Console.WriteLine($"inserted as project  document with id:{id}");
						}
						else
						{
							Console.WriteLine($"no folder found for program {p.Id}");
						}
					}
					// Waits for a key so the console stays open; this path returns before the
					// final ReadKey.
					Console.ReadKey();
					return;
				}


				// An insert run first migrates the master data that programs look up.
				if (execute)
				{
					targetData.Insert(sourceData.GetLookupData());
					targetData.InsertCountries(sourceData.GetCountries());
					targetData.InsertAddress(sourceData.GetAddresses());
					targetData.Insert(sourceData.GetContacts());
					targetData.Insert(sourceData.GetUsers());
				}

				Console.WriteLine($"getting projects ...");
				List<ProgramModel> sourcePrograms = sourceData.GetProgramsList();
				Console.WriteLine($"found {sourcePrograms.Count()} projects");
				int count = 0;

				// Programs whose id is already recorded in the target are left out, so a rerun
				// does not insert them again.
				IList<int> olds = targetData.GetOldProgramIds();
				foreach (ProgramModel p in sourcePrograms.Where(p => !olds.Contains(p.Id)))
				{
					count++;
					// Contacts use the special attribute query; every other attribute list goes
					// through the generic one with a source name.
					p.Contacts = sourceData.GetProgramAttributeListSpecial<ProgramContactModel>("ProgramContacts", p.Id);
					p.ContractTypes = sourceData.GetProgramAttributeList<ContractTypeModel>("ContractTypes", p.Id);
					p.ServiceOfferings = sourceData.GetProgramAttributeList<ServiceOfferingModel>("ServiceOfferings", p.Id);
					p.ContractMods = sourceData.GetContractMods(p.Id);
					p.PerformancePlaces = sourceData.GetProgramAttributeList<PerformancePlaceModel>("PerformancePlaces", p.Id);
					p.OptionPeriods = sourceData.GetProgramAttributeList<OptionPeriodModel>("OptionPeriods", p.Id);
					p.TermAndConditions = sourceData.GetProgramAttributeList<TermAndConditionModel>("Teco", p.Id);
					p.Owners = sourceData.GetProgramAttributeList<ProgramOwnerModel>("programOwners", p.Id);
					p.Histories = sourceData.GetProgramAttributeList<Models.Program.ProgramHistoryModel>("programHistories", p.Id);
					p.Orders = sourceData.GetOrders(p.Id);
					p.ProcurmentRegulations = sourceData.GetProgramAttributeList<ProgramProcurementRegulationModel>("ProcurmentRegulations", p.Id);
					// With skipDocs set, Folder stays null and no documents are read.
					if (!skipDocs)
						p.Folder = sourceData.GetFolders(p, "");
					// count is raised before this check, so the loop stops once the second
					// unmigrated program has been loaded; that program is never shown or inserted.
					if (!all && count > 1)
					{
						break;
					}

					// When execute is false, programs are only printed as JSON and nothing is
					// inserted.
					if (!execute)
					{
						//just analizing projects
						ViewHelper.ShowProgram(p);
					}
					else
					{
						Console.WriteLine($"inserting project id:{p.Id} name:{p.Name}");
						int id = targetData.Insert(p, skipDocs, false);
						Console.WriteLine($"inserted as project id:{id}");
					}

				}
				// Relations are read after the loop in every run that reaches it, and inserted only
				// when execute is set.
				var affiliated = sourceData.GetProjRelations();
				if (execute)
					targetData.Insert(affiliated);

				Console.WriteLine("Everything Done......");
			}
			catch (Exception ex)
			{
				ViewHelper.ShowError(ex);
			}
			Console.ReadKey();
		}


		#endregion Main
	}
}
