using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Xunit;

namespace CommissionReview.Tests
{
    // One run of the built program under mono, with a HOME of its own, on run 1 of data.xml
    // served by the web service's stand-in; the stand-in is stopped once the run has ended.
    public class ReviewRun
    {
        /// <summary>
        /// Each pair is a discrepancy text and the customer ID it belongs to. They are in the order
        /// the program must print and write them, and two tests compare against this exact order.
        /// </summary>
        public static readonly string[][] Findings =
        {
            new[] { "First Order Bonus Paid to Professional !", "1" },
            new[] { "Professional First Order Bonus Paid to Non-Professional", "3" },
            new[] { "Gold Rush Promo Does not Have FO or PFO Bonus", "5" },
            new[] { "G50G50 Does not have 1 other Bonus", "6" },
        };

        /// <summary>
        /// Field initializers run before the constructor body, so the folder exists before either
        /// process starts and is the same one the tests read.
        /// </summary>
        public readonly string Desktop = NewDesktop();
        public readonly string Output;

        public ReviewRun()
        {
            using (Process server = Start("ExigoApiStandIn.exe data.xml", Desktop))
            {
                server.StandardOutput.ReadLine();
                try
                {
                    Output = RunProgram("1", Desktop);
                }
                finally
                {
                    server.Kill();
                }
            }
        }

        public static string NewDesktop()
        {
            // The random parent folder becomes HOME in Start, so every call gives a run its own
            // home with an empty Desktop inside.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Desktop")).FullName;
        }

        public static string RunProgram(string runID, string desktop)
        {
            using (Process program = Start("CommissionReview.exe", desktop))
            {
                program.StandardInput.WriteLine(runID);
                // Closing input after the single run ID means any further read by the program gets
                // end of input instead of blocking.
                program.StandardInput.Close();
                // Output is read to the end before WaitForExit, so the program cannot stall on a
                // full output pipe while the test waits for it to exit.
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                return output;
            }
        }

        private static Process Start(string arguments, string desktop)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", arguments)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["HOME"] = Path.GetDirectoryName(desktop);
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(start);
        }
    }

    public class ReviewTests : IClassFixture<ReviewRun>
    {
        private readonly ReviewRun run;

        public ReviewTests(ReviewRun run)
        {
            this.run = run;
        }

        [Fact]
        public void PaidCustomersOfTheRunArePrintedAndZeroOrEmptyTotalsPassedOver()
        {
            // Matches summary lines made of an ID, one more word and a number of digits and dots.
            // The expected list keeps data order, including the non-numeric X9.
            string[] printed = Regex.Matches(run.Output, @"^(\S+) +\S+ +[\d.]+ *$", RegexOptions.Multiline)
                .Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "X9", "6" }, printed);
        }

        [Fact]
        public void PeriodType5CommissionsOfAPaidCustomerArePrintedWithTheirFindings()
        {
            // The block must appear unbroken, so the field order, the finding line and the Display
            // Errors line after it are all checked together.
            Assert.Contains("CustomerID: 1\nPeriodType: 5\nPeriodID: 42\nPeriodDescription: W42\nCurrencyCode: usd\n" +
                            "CommissionTotal: 10\nDescription: First Order Bonus\nAmount: 10\nBonusID: 1\n" +
                            "First Order Bonus Paid to Professional !\n" +
                            "Display Errors:First Order Bonus Paid to Professional ! - 1\n", run.Output);
            Assert.DoesNotContain("PeriodType: 1", run.Output);
        }

        [Fact]
        public void EachFindingIsRecordedForTheCustomerThatEarnsItAndNoOther()
        {
            // Each line is rebuilt as "text - customer" and must equal Findings in count and
            // order, so a duplicate or an extra customer fails.
            string[] recorded = Regex.Matches(run.Output, "^Display Errors:(.*) - (.*)$", RegexOptions.Multiline)
                .Cast<Match>().Select(m => m.Groups[1].Value + " - " + m.Groups[2].Value).ToArray();
            Assert.Equal(ReviewRun.Findings.Select(f => f[0] + " - " + f[1]), recorded);
        }

        [Fact]
        public void WorkbookOnTheDesktopHoldsTheHeadersAndOneRowPerFinding()
        {
            using (XLWorkbook workbook = new XLWorkbook(Path.Combine(run.Desktop, "Period_42_CommissionReview.xlsx")))
            {
                IXLWorksheet sheet = workbook.Worksheet(1);
                Assert.Equal("Discrepancy Type", sheet.Cell(1, "A").GetString());
                Assert.Equal("CustomerID", sheet.Cell(1, "B").GetString());
                // Rows 2 to 5 under the header must hold the four findings, and the empty row 6
                // proves nothing more was written.
                Assert.Equal(ReviewRun.Findings, Enumerable.Range(2, 4).Select(row =>
                    new[] { sheet.Cell(row, "A").GetString(), sheet.Cell(row, "B").GetString() }));
                Assert.True(sheet.Row(6).IsEmpty());
            }
        }

        [Fact]
        public void NonNumericCustomerIdPrintsAnErrorAndTheNextCustomerIsStillReviewed()
        {
            string fromX9 = run.Output.Substring(run.Output.IndexOf("X9 "));
            // The line right after X9's summary must be the error, and customer 6 must still
            // follow it.
            Assert.StartsWith("Error: ", fromX9.Split('\n')[1]);
            Assert.Contains("CustomerID: 6", fromX9);
        }

        [Fact]
        public void WithNoWebServiceListeningTheProgramPrintsAnError()
        {
            Assert.Contains("Error: ", ReviewRun.RunProgram("1", ReviewRun.NewDesktop()));
        }
    }
}
