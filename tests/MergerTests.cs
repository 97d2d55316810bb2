/*
 * Runs the merger end to end. Each test builds a fresh temp folder holding a workbook whose four
 * sheets carry "old" at row 9, column 9, plus two CSVs. It then invokes the program's Main there
 * and reopens the saved workbook to check it. The cell at (9,9) shows whether a sheet was cleared,
 * since no CSV row reaches it.
 */
using System;
using System.IO;
using System.Reflection;
using ClosedXML.Excel;
using Xunit;

namespace HGLAMerger.Tests
{
    public class MergerTests
    {
        const string DetailedSheet = "1.Paste hgla detailed.csv here!";
        const string SummarySheet = "2. Paste hgla_summary.csv here!";
        const string NodeForcePosSheet = "4. Paste hgla_nodePositions.csv";

        /// <summary>
        /// Each test gets a new class instance and so its own random folder, which keeps tests from
        /// sharing files.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// Lays out a results folder: a workbook whose sheets hold old contents, and the CSVs named.
        /// </summary>
        public MergerTests()
        {
            Directory.CreateDirectory(_folder);
            using (var workbook = new XLWorkbook())
            {
                foreach (string name in new[] { DetailedSheet, SummarySheet, "3. Plots", NodeForcePosSheet })
                {
                    workbook.AddWorksheet(name).Cell(9, 9).Value = "old";
                }
                workbook.SaveAs(Path.Combine(_folder, "hgla_analysis.xlsm"));
            }
            File.WriteAllText(Path.Combine(_folder, "hgla_detailed.csv"), "case,force\nA1,-1.5e3\n");
            File.WriteAllText(Path.Combine(_folder, "hgla_summary.csv"), "total,42\n");
        }

        int RunMain()
        {
            // Main is given no arguments, so the folder reaches it only as the current directory.
            Environment.CurrentDirectory = _folder;
            // Main is not public, so it is found by reflection, and the int cast expects it to
            // return the exit code.
            MethodInfo main = Assembly.Load("HGLAMerger").GetType("HGLAMerger.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            return (int)main.Invoke(null, new object[] { new string[0] });
        }

        IXLWorkbook OpenWorkbook()
        {
            return new XLWorkbook(Path.Combine(_folder, "hgla_analysis.xlsm"));
        }

        [Fact]
        public void MergesEachCsvIntoItsSheetReplacingOldCells()
        {
            File.WriteAllText(Path.Combine(_folder, "hgla_nodeForcePositions.csv"), "node,7\n");

            Assert.Equal(0, RunMain());

            using (IXLWorkbook workbook = OpenWorkbook())
            {
                IXLWorksheet detailed = workbook.Worksheet(DetailedSheet);
                Assert.Equal("force", detailed.Cell(1, 2).Value);
                // "-1.5e3" must land as the number -1500, which the invariant-culture Float parse
                // allows.
                Assert.Equal(-1500.0, detailed.Cell(2, 2).Value);
                // Row 9 lies beyond both CSV rows, so an empty cell there proves the sheet was
                // cleared before writing.
                Assert.True(detailed.Cell(9, 9).IsEmpty());
                Assert.Equal(42.0, workbook.Worksheet(SummarySheet).Cell(1, 2).Value);
                Assert.Equal(7.0, workbook.Worksheet(NodeForcePosSheet).Cell(1, 2).Value);
                // No CSV targets the plots sheet, so its old contents must survive.
                Assert.Equal("old", workbook.Worksheet("3. Plots").Cell(9, 9).Value);
            }
        }

        [Fact]
        public void LeavesNodeForcePosSheetWhenItsCsvIsAbsent()
        {
            Assert.Equal(0, RunMain());

            using (IXLWorkbook workbook = OpenWorkbook())
            {
                Assert.Equal("old", workbook.Worksheet(NodeForcePosSheet).Cell(9, 9).Value);
                Assert.Equal(42.0, workbook.Worksheet(SummarySheet).Cell(1, 2).Value);
            }
        }

        [Fact]
        public void FailsWithoutTouchingWorkbookWhenRequiredInputIsMissing()
        {
            File.Delete(Path.Combine(_folder, "hgla_summary.csv"));

            // Exit code 1 is expected, and the check below requires that no sheet was cleared.
            Assert.Equal(1, RunMain());

            using (IXLWorkbook workbook = OpenWorkbook())
            {
                Assert.Equal("old", workbook.Worksheet(DetailedSheet).Cell(9, 9).Value);
            }
        }
    }
}
