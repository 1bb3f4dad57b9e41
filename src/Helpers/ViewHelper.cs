/*
 * Writes all of the migrator's console output: error reports, a startup banner that describes the
 * run mode, each program dumped as indented JSON, and a header shown before an entity is inserted.
 * Every method is static and writes straight to Console. A shared separator helper frames the
 * errors and program dumps with a blank line, a dashed rule and another blank line. Main shows the
 * banner once, before any data is read, and calls ShowProgram for each program when execute is
 * off.
 */
using Migration.Models;
using Newtonsoft.Json;
using System;

namespace Migration.Helpers
{
    public class ViewHelper
    {
        #region errors

        private static void ShowSeprator()
        {
            Console.WriteLine("");
            Console.WriteLine("-------------------------------------------------------------------");
            Console.WriteLine("");
        }
        /// <summary>
        /// Prints only the exception's Message, so no stack trace or inner exception appears. Main
        /// sends any exception it catches here and then waits for a key.
        /// </summary>
        public static void ShowError(Exception ex)
        {
            ShowSeprator();
            Console.WriteLine("ERROR Occured");
            Console.WriteLine("");
            Console.WriteLine(ex.Message);
            ShowSeprator();
        }

        /// <summary>
        /// Prints the failing query text itself, framed by separators, rather than any exception
        /// detail.
        /// </summary>
        public static void ShowError(string query)
        {
            ShowSeprator();
            Console.WriteLine("ERROR Occured");
            Console.WriteLine("");
            Console.WriteLine($"query={query}");
            ShowSeprator();
        }

        #endregion errors

        #region  messages    



        /// <summary>
        /// The whole object graph is serialized, so nested lists, the folder tree and document
        /// bytes all print. Newtonsoft writes byte arrays as base64 and unassigned lists as null.
        /// </summary>
        public static void ShowProgram(ProgramModel program)
        {
            ShowSeprator();

            Console.WriteLine($"Program Id: {program.Id}");

            ShowSeprator();

            Console.WriteLine(JsonConvert.SerializeObject(program, Formatting.Indented));
        }

        /// <summary>
        /// Console.Clear wipes earlier output first. Both flags are negations: Main passes !all and
        /// !execute, so isTestRun true means only one program is processed, and isAnalysis true
        /// means nothing is inserted.
        /// </summary>
        public static void ShowHelp(bool isTestRun, bool isAnalysis)
        {

            Console.Clear();
            Console.WriteLine("-------------------------------------------------------------------");
            Console.WriteLine("                  Contract Manager Migrator                        ");
            Console.WriteLine("-------------------------------------------------------------------");
            Console.WriteLine("   this CLI utility migrates the fedral projects in team connect   ");
            Console.WriteLine("               to the programs in Contract Manager                 ");
            Console.WriteLine("-------------------------------------------------------------------");
            if (isTestRun)
            {
                Console.WriteLine("1. only one program will be processed");
                Console.WriteLine("-- to process all use the flag 'all'");
            }
            else
            {
                Console.WriteLine("1. going to process all programs");
            }
            if (isAnalysis)
            {
                Console.WriteLine("2. programs will NOT be inserted");
                Console.WriteLine("-- to insert use the flag 'execute'");
            }
            else
            {
                Console.WriteLine("2. going to insert programs");
            }
            Console.WriteLine("-------------------------------------------------------------------");
        }

        /// <summary>
        /// programName defaults to null, which interpolates as empty text. For example, entity
        /// "Orders" with id 5 prints "Inserting Orders for program( with id 5)".
        /// </summary>
        public static void ShowInsertHelp(string entity, int programId, string programName = null)
        {
            Console.WriteLine($"Inserting {entity} for program({programName} with id {programId})");
            Console.WriteLine("-------------------------------------------------------------------");
            Console.WriteLine();
        }

        #endregion messages
    }
}
