/*
 * Reads a run ID from the console and fetches custom report 20 from the Exigo web service for that
 * run. For each report row with a positive Total, it asks the service for that customer's
 * real-time commissions and checks the bonus mix against a few rules. Each broken rule is stored
 * as a message and customer ID in a shared two-row array, whose used length is tracked by a shared
 * counter. After all rows are done, the array is written to an Excel workbook on the desktop,
 * named after the last period ID seen. Exceptions are printed rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CommissionReview.com.exigo.api;
using Excel = Microsoft.Office.Interop.Excel;

namespace CommissionReview
{
    internal static class Module1
    {
        /// <summary>
        /// Count of discrepancies stored so far and the column of results the next one goes into;
        /// results always has r + 1 columns, so column r is the free slot.
        /// </summary>
        private static int r = 0;
        /// <summary>
        /// Period ID of the last PeriodType 5 commission seen by analyzebonus, used only to name
        /// the saved workbook; it stays null if none was seen, which gives the file name
        /// "Period__CommissionReview.xlsx".
        /// </summary>
        private static string pID;
        /// <summary>
        /// Row 0 holds discrepancy messages and row 1 the matching customer IDs, one column per
        /// discrepancy; it starts with the single free column that r = 0 points to.
        /// </summary>
        private static string[,] results = new string[2, 1];

        /// <summary>
        /// Runs the main thread in a single-threaded COM apartment, the thread from which the Excel
        /// automation in WriteResultsToWorkbook is later called.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            findallpaidIDs();
        }

        /// <summary>
        /// Drives the whole run: it sends the report request, scans the rows, checks each paid
        /// customer, then writes the workbook. Any exception that escapes, including one from the
        /// workbook step, ends here with only its message printed.
        /// </summary>
        private static void findallpaidIDs()
        {
            try
            {
                // Instantiate web service
                ExigoApi exigoapi = new ExigoApi();

                // Instantiate the ApiAuthentication class
                ApiAuthentication apiAuthentication = new ApiAuthentication();

                // Pass your login information to the ApiAuthentication object
                apiAuthentication.LoginName = "YOUR_LOGIN_NAME";
                apiAuthentication.Password = "YOUR_PASSWORD";
                apiAuthentication.Company = "YOUR_COMPANY";

                // Set the authentication header
                exigoapi.ApiAuthenticationValue = apiAuthentication;

                GetCustomReportRequest gcrequest = new GetCustomReportRequest();

                // Assign your ReportID being called
                gcrequest.ReportID = 20;

                List<ParameterRequest> parameters = new List<ParameterRequest>();

                // add Parameter for runID
                ParameterRequest RUNID = new ParameterRequest();
                // The run ID is passed on exactly as typed, with no checks, as the RUNID parameter
                // value.
                RUNID.ParameterName = "RUNID";
                Console.WriteLine("Please Enter RUNID:");
                string runidvar = Console.ReadLine();
                Console.WriteLine("Thanks :) One sec while I do some analysis!");
                RUNID.Value = runidvar;
                parameters.Add(RUNID);

                // add Parameter for currency
                ParameterRequest CURRENCY = new ParameterRequest();
                CURRENCY.ParameterName = "CURRENCY";
                CURRENCY.Value = "usd";
                parameters.Add(CURRENCY);

                gcrequest.Parameters = parameters.ToArray();

                // The response's ReportData is a DataSet, and every table in it is scanned below.
                GetCustomReportResponse response = exigoapi.GetCustomReport(gcrequest);

                // cID and cusType are declared outside the loops, so they keep their values from
                // one row to the next until overwritten.
                string cID = null;
                string cusType = null;
                string totalamt;

                foreach (DataTable datatab in response.ReportData.Tables)
                {
                    foreach (DataRow dbtablerow in datatab.Rows)
                    {
                        // Columns are read in table order, so ID and CustType must come before
                        // Total for the current row's values to be used when Total is reached;
                        // otherwise the previous row's values, or null on the first row, go to
                        // analyzebonus.
                        foreach (DataColumn dbtablecolumn in datatab.Columns)
                        {
                            if (dbtablecolumn.ToString() == "ID")
                            {
                                cID = dbtablerow[dbtablecolumn].ToString();
                            }
                            else if (dbtablecolumn.ToString() == "CustType")
                            {
                                cusType = dbtablerow[dbtablecolumn].ToString();
                            }
                            else if (dbtablecolumn.ToString() == "Total")
                            {
                                if (!Convert.IsDBNull(dbtablerow[dbtablecolumn]))
                                {
                                    // Only strictly positive totals count as paid: "0" or "-5.00"
                                    // is skipped, while "12.50" prints the row and triggers the
                                    // check.
                                    if (Convert.ToDouble(dbtablerow[dbtablecolumn].ToString()) > 0)
                                    {
                                        totalamt = dbtablerow[dbtablecolumn].ToString();
                                        // The header line is printed again before every paid row.
                                        Console.WriteLine("{0,-20} {1,-10} {2,-10}", "ID", "CustType", "Total");
                                        Console.WriteLine("{0,-20} {1,-10} {2,-10}", cID, cusType, totalamt);
                                        analyzebonus(cID, cusType);
                                    }
                                }
                            }
                        }
                    }
                }

                // Runs after all tables are scanned, so the workbook holds every discrepancy from
                // this run, named with whatever period ID analyzebonus stored last.
                WriteResultsToWorkbook(pID);
                Console.WriteLine("Press Any Key Quit");
                Console.ReadLine();
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Fetches real-time commissions for one customer and, for each PeriodType 5 commission,
        /// checks three rules on its bonuses, appending one results column per rule broken.
        /// Exceptions are printed and swallowed, so the caller goes on to the next row.
        /// </summary>
        private static void analyzebonus(string cID, string cusType)
        {
            string bonustype;
            int bonusCount;
            bool FOB;
            bool give50;
            bool gold_rush;

            string outputStatement = "";
            string outputStatement1 = "";
            string outputStatement2 = "";

            try
            {
                // Instantiate web service
                ExigoApi exigoapi = new ExigoApi();

                // Instantiate the ApiAuthentication class
                ApiAuthentication apiAuthentication = new ApiAuthentication();

                // Pass your login information to the ApiAuthentication object
                apiAuthentication.LoginName = "YOUR_LOGIN_NAME";
                apiAuthentication.Password = "YOUR_PASSWORD";
                apiAuthentication.Company = "YOUR_COMPANY";

                // Set the authentication header
                exigoapi.ApiAuthenticationValue = apiAuthentication;

                GetRealTimeCommissionsRequest request = new GetRealTimeCommissionsRequest();
                // A null cID converts to 0, and a non-numeric one throws FormatException, which is
                // caught below.
                request.CustomerID = Convert.ToInt32(cID);

                // To execute any call, use the client, then call it like other WSDL based objects.
                GetRealTimeCommissionsResponse response = exigoapi.GetRealTimeCommissions(request);

                foreach (CommissionResponse commresponse in response.Commissions)
                {
                    // Only commissions with PeriodType 5 are checked; every one of them also
                    // overwrites pID.
                    if (5 == commresponse.PeriodType)
                    {
                        Console.WriteLine("CustomerID: {0}", commresponse.CustomerID);
                        Console.WriteLine("PeriodType: {0}", commresponse.PeriodType);
                        Console.WriteLine("PeriodID: {0}", commresponse.PeriodID);
                        pID = Convert.ToString(commresponse.PeriodID);

                        Console.WriteLine("PeriodDescription: {0}", commresponse.PeriodDescription);
                        Console.WriteLine("CurrencyCode: {0}", commresponse.CurrencyCode);
                        Console.WriteLine("CommissionTotal: {0}", commresponse.CommissionTotal);

                        // Flags, count and messages are reset per commission, so each commission
                        // is judged only on its own bonuses.
                        bonusCount = 0;
                        gold_rush = false;
                        FOB = false;
                        give50 = false;
                        outputStatement = "";
                        outputStatement1 = "";
                        outputStatement2 = "";
                        foreach (CommissionBonusResponse commbonusresponse in commresponse.Bonuses)
                        {
                            Console.WriteLine("Description: {0}", commbonusresponse.Description);
                            Console.WriteLine("Amount: {0}", commbonusresponse.Amount);
                            Console.WriteLine("BonusID: {0}", commbonusresponse.BonusID);

                            bonustype = commbonusresponse.Description;

                            // Both of these checks write outputStatement, so if both match across
                            // a commission's bonuses, only the later message is kept.
                            if ((cusType == "Professional") && (bonustype == "First Order Bonus"))
                            {
                                Console.WriteLine("First Order Bonus Paid to Professional !");
                                outputStatement = "First Order Bonus Paid to Professional !";
                            }
                            if ((cusType != "Professional") && (bonustype == "Professional First Order Bonus"))
                            {
                                Console.WriteLine("Professional First Order Bonus Paid to Non-Professional !");
                                outputStatement = "Professional First Order Bonus Paid to Non-Professional";
                            }

                            // Gold Rush Bonus with no first order bonus
                            if ((bonustype == "Gold Rush Promotion") && commbonusresponse.Amount > decimal.Zero)
                            {
                                // Gold Rush counts only when its amount is above zero; a
                                // zero-amount Gold Rush line does not trigger the rule below.
                                gold_rush = true;
                            }

                            if ((bonustype == "Professional First Order Bonus") || (bonustype == "First Order Bonus"))
                            {
                                FOB = true;
                            }

                            // Give50 Bonus with a Downline
                            if (bonustype == "Give 50 - Get 50")
                            {
                                give50 = true;
                            }

                            // Fee and tax withholding lines are not counted; for example, Give 50
                            // - Get 50 plus a Fee gives bonusCount 1, while adding a First Order
                            // Bonus makes it 2.
                            if (bonustype != "Fee" && bonustype != "Weekly Tax Withholding")
                            {
                                bonusCount = bonusCount + 1;
                            }
                        }

                        if (gold_rush && !FOB)
                        {
                            Console.WriteLine("Gold Rush Bonus is not valid!");
                            outputStatement1 = "Gold Rush Promo Does not Have FO or PFO Bonus";
                        }

                        // The count includes the Give 50 - Get 50 line itself, so a threshold of 2
                        // means at least one other counted bonus is required.
                        if (give50 && bonusCount < 2)
                        {
                            Console.WriteLine("Give 50 Get 50 is not valid");
                            outputStatement2 = "G50G50 Does not have 1 other Bonus";
                        }

                        // Each message takes column r, then r moves on and the array grows so
                        // column r is free again; starting at r = 0 with two messages, columns 0
                        // and 1 are filled, r ends at 2, and results has 3 columns.
                        if (outputStatement != "")
                        {
                            results[0, r] = outputStatement;
                            results[1, r] = cID;
                            Console.WriteLine("Display Errors:" + results[0, r] + " - " + results[1, r]);
                            r = r + 1;
                            ResizeResults(r + 1);
                        }
                        if (outputStatement1 != "")
                        {
                            results[0, r] = outputStatement1;
                            results[1, r] = cID;
                            Console.WriteLine("Display Errors:" + results[0, r] + " - " + results[1, r]);
                            r = r + 1;
                            ResizeResults(r + 1);
                        }
                        if (outputStatement2 != "")
                        {
                            results[0, r] = outputStatement2;
                            results[1, r] = cID;
                            Console.WriteLine("Display Errors:" + results[0, r] + " - " + results[1, r]);
                            r = r + 1;
                            ResizeResults(r + 1);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Replaces results with a 2 x columnCount array that keeps the first min(old, new) columns
        /// of both rows; added columns start null, and a smaller count drops columns from the end.
        /// </summary>
        private static void ResizeResults(int columnCount)
        {
            string[,] resized = new string[2, columnCount];
            int keep = Math.Min(results.GetLength(1), columnCount);
            for (int row = 0; row < 2; row++)
            {
                for (int col = 0; col < keep; col++)
                {
                    resized[row, col] = results[row, col];
                }
            }
            results = resized;
        }

        /// <summary>
        /// Writes a header row and one row per results column, then saves the workbook to the
        /// desktop. The finally block closes the workbooks and quits Excel even if filling or
        /// saving throws, and that exception still goes up to findallpaidIDs.
        /// </summary>
        private static void WriteResultsToWorkbook(string pID)
        {
            Excel.Application excelApplication = new Excel.Application();
            // Excel is shown while the sheet is filled in; Quit below closes it after saving, or after
            // an error while filling or saving.
            excelApplication.Visible = true;
            try
            {
                Excel.Workbook newWorkBook = excelApplication.Workbooks.Add();
                Excel.Worksheet worksheet = newWorkBook.Sheets[1] as Excel.Worksheet;

                // Write in headers
                ((Excel.Range)worksheet.Cells[1, "A"]).Value = "Discrepancy Type";
                ((Excel.Range)worksheet.Cells[1, "B"]).Value = "CustomerID";

                int excelRow = 2;
                // The loop runs through index r, the free slot, so the last row written holds
                // nulls and shows blank; with no discrepancies, only that blank row follows the
                // header.
                for (int i = 0; i <= r; i++)
                {
                    ((Excel.Range)worksheet.Cells[excelRow, "A"]).Value = results[0, i];
                    ((Excel.Range)worksheet.Cells[excelRow, "B"]).Value = results[1, i];
                    excelRow = excelRow + 1;
                }

                // With alerts off, SaveAs replaces an existing file of the same name without
                // prompting.
                excelApplication.DisplayAlerts = false;
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                // For pID "123" the path is the desktop folder plus
                // "Period_123_CommissionReview.xlsx"; Type.Missing leaves the other optional COM
                // parameters at their defaults.
                newWorkBook.SaveAs(desktopPath + "\\Period_" + pID + "_CommissionReview.xlsx",
                                   Type.Missing,
                                   Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                   Excel.XlSaveAsAccessMode.xlNoChange,
                                   Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            finally
            {
                excelApplication.Workbooks.Close();
                excelApplication.Quit();
            }
        }
    }
}
