/*
 * Runs the built program end to end as a separate mono process, against a private temp tree
 * holding bin, Company and Exports folders. Each test writes CSV exports, runs one or more
 * commands, then checks where each file was moved, the Results.txt or Error.txt note beside it,
 * and the lines Post.Update appended to Company/ledger.txt. The constructor copies the binaries
 * and makes the Success and Failed folders. Run rewrites Program.exe.config on every call, so each
 * run sees this test's folders and its chosen company folder. Dispose deletes the whole tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace LanriTec.Tests
{
    // Each test runs the built program as users do, "mono Program.exe ARGS" with MONO_IOMAP=all,
    // from its own copy in a fresh temp folder whose Program.exe.config points at temp folders.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, and the Guid gives each instance its own
        /// folder, so tests share no ledger or exports.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "LanriTecTests", Guid.NewGuid().ToString("N"));
        private readonly string bin;
        private readonly string exports;

        public ProgramTests()
        {
            bin = Path.Combine(root, "bin");
            exports = Path.Combine(root, "Exports");
            Directory.CreateDirectory(bin);
            Directory.CreateDirectory(Path.Combine(root, "Company"));
            // Only executables and libraries are copied; Run writes the config file each time.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                if (file.EndsWith(".exe") || file.EndsWith(".dll"))
                {
                    File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
                }
            }
            foreach (string kind in new string[] { "Orders", "Quotes", "CreditRequests" })
            {
                Directory.CreateDirectory(Folder(kind, "Success"));
                Directory.CreateDirectory(Folder(kind, "Failed"));
            }
        }

        public void Dispose()
        {
            // Recursive delete, which also removes the ledger and every moved file.
            Directory.Delete(root, true);
        }

        private string Folder(string kind, string outcome)
        {
            return Path.Combine(exports, kind, outcome);
        }

        private string Ledger()
        {
            // Throws FileNotFoundException if nothing was posted, because the ledger is created by
            // the first Post.Update.
            return File.ReadAllText(Path.Combine(root, "Company", "ledger.txt"));
        }

        private void Export(string fileName, string csv)
        {
            File.WriteAllText(Path.Combine(exports, fileName), csv);
        }

        /// <summary>
        /// The input is written and then stdin is closed, so any later read by the program sees end
        /// of input instead of blocking. Passing "Missing" as companyFolder points at a folder that
        /// doesn't exist, which makes WorkSpace.Connect throw DirectoryNotFoundException.
        /// </summary>
        private string Run(string args, string input = "\n", string companyFolder = "Company")
        {
            string settings = Setting("companyPath", Path.Combine(root, companyFolder)) + Setting("workSpaceName", "Tests")
                + Setting("username", "manager") + Setting("password", "") + Setting("orderExportsDirectory", exports);
            foreach (string kind in new string[] { "Orders", "Quotes", "CreditRequests", "PurchasePayment" })
            {
                settings += Setting("successFolderLocation" + kind, Folder(kind, "Success")) + Setting("failedFolderLocation" + kind, Folder(kind, "Failed"));
            }
            File.WriteAllText(Path.Combine(bin, "Program.exe.config"), "<configuration><appSettings>" + settings + "</appSettings></configuration>");
            // The exe path is quoted because temp paths may contain spaces.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "Program.exe") + "\" " + args);
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            // Makes Mono resolve paths without regard to letter case or backslashes.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(input);
                process.StandardInput.Close();
                // All output is read before WaitForExit, so a full output pipe cannot leave both
                // processes waiting on each other.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private static string Setting(string key, string value)
        {
            // One appSettings entry; values are inserted without XML escaping.
            return "<add key=\"" + key + "\" value=\"" + value + "\" />";
        }

        [Fact]
        public void NoArgumentShowsThePromptAndRunsTheTypedCommand()
        {
            // With no argument the program prompts. "payments" answers the prompt, and the extra
            // newline is sent after it.
            string output = Run("", "payments\n\n");

            Assert.Contains("payments - Submits form completed as Purchase payments", output);
            Assert.Contains("There are no payments to import.", output);
        }

        [Fact]
        public void UnknownArgumentListsTheOptions()
        {
            // Matches the program's own wording exactly.
            string output = Run("bogus");

            Assert.Contains("No valid agrument submitted", output);
            Assert.Contains("Avaible options", output);
        }

        [Fact]
        public void OrdersPostsGoodFilesAndFailsFilesWithoutAnAccount()
        {
            // File 1 has two data rows, so it gets two items. TelrenixOrderNumber has no prefix,
            // so it reaches the note but not the post. File 2 lacks Header-ACCOUNT_REF, and file 3
            // has a header line but no data rows.
            Export("Exported order 1.csv", "TelrenixOrderNumber,Header-ACCOUNT_REF,Header-NOTES_2,Item-STOCK_CODE,Item-QTY_ORDER\nT1,ACME01,Order 1,WID-1,2\nT1,ACME01,Order 1,GAD-2,1\n");
            Export("Exported order 2.csv", "Header-NOTES_2,Item-STOCK_CODE\nOrder 2,WID-1\n");
            Export("Exported order 3.csv", "Header-ACCOUNT_REF,Item-STOCK_CODE\n");

            Run("orders");

            Assert.Contains("Order 1 imported in to Sage as Order number: 1 at Customer: ACME01", File.ReadAllText(Path.Combine(Folder("Orders", "Success"), "Exported order 1.csvResults.txt")));
            Assert.True(File.Exists(Path.Combine(Folder("Orders", "Success"), "Exported order 1.csv")));
            // Header fields appear in column order, then ORDER_NUMBER, which Update adds last;
            // each item follows after " | ". The number is 1 because the ledger was empty.
            Assert.Contains("SopPost | ACCOUNT_REF=ACME01; NOTES_2=Order 1; ORDER_NUMBER=1 | STOCK_CODE=WID-1; QTY_ORDER=2 | STOCK_CODE=GAD-2; QTY_ORDER=1", Ledger());
            foreach (string fileName in new string[] { "Exported order 2.csv", "Exported order 3.csv" })
            {
                Assert.Contains("Header-ACCOUNT_REF", File.ReadAllText(Path.Combine(Folder("Orders", "Failed"), fileName + "Error.txt")));
                Assert.True(File.Exists(Path.Combine(Folder("Orders", "Failed"), fileName)));
            }
            // A second file with the same name is sent to Failed again, and that file must then
            // hold the new content, so the earlier failed copy is replaced.
            Export("Exported order 2.csv", "Header-NOTES_2,Item-STOCK_CODE\nOrder 2 again,WID-1\n");
            Run("orders");
            Assert.Contains("Order 2 again", File.ReadAllText(Path.Combine(Folder("Orders", "Failed"), "Exported order 2.csv")));
            Assert.Empty(Directory.GetFiles(exports));
        }

        [Fact]
        public void OrdersDebugPrintsTheOrderToMyfile()
        {
            Export("Exported order 1.csv", "Header-ACCOUNT_REF,Item-STOCK_CODE\nACME01,WID-1\n");

            Run("orders debug");

            // The program's base folder is bin, so myfile.txt is written there.
            Assert.Equal("Header\nACCOUNT_REF: ACME01\nItem 1\nSTOCK_CODE: WID-1\n", File.ReadAllText(Path.Combine(bin, "myfile.txt")));
        }

        /// <summary>
        /// Each row gives the command, the export file, its CSV, the kind folder its result goes
        /// to, the expected note and the ledger line. Both invoice commands report under Orders.
        /// Every number is 1 because each test starts with an empty ledger.
        /// </summary>
        [Theory]
        [InlineData("quotes", "Exported quote 7.csv", "Header-ACCOUNT_REF,Header-NOTES_2,Item-STOCK_CODE\nACME01,Q-7,WID-1\n", "Quotes",
            "Q-7 imported in to Sage as Quote number: 1 at Customer: ACME01", "SopPost | ACCOUNT_REF=ACME01; NOTES_2=Q-7; ORDER_TYPE=Quote; ORDER_NUMBER=1 | STOCK_CODE=WID-1")]
        [InlineData("invoices", "Exported Invoice 8.csv", "Header-ACCOUNT_REF,Header-NOTES_2,Item-STOCK_CODE\nACME01,INV-8,WID-1\n", "Orders",
            "INV-8 imported in to Sage as Invoice number: 1 at Customer: ACME01", "InvoicePost | ACCOUNT_REF=ACME01; NOTES_2=INV-8; INVOICE_NUMBER=1 | STOCK_CODE=WID-1")]
        [InlineData("creditrequests", "Exported credit request 9.csv", "TelrenixOrderNumber,Header-ACCOUNT_REF,Item-STOCK_CODE\nCR-9,ACME01,WID-1\n", "CreditRequests",
            "CR-9 imported in to Sage as Credit number: 1 at Customer: ACME01", "InvoicePost | ACCOUNT_REF=ACME01; INVOICE_TYPE_CODE=CreditNote; INVOICE_NUMBER=1 | STOCK_CODE=WID-1")]
        [InlineData("ordersOLD", "Exported order 201.csv", "ACCOUNT_REF,TelrenixOrderNumber,STOCK_CODE,QTY_ORDER,UNIT_PRICE\nACME02,T201,WID-1,4,9.50\n", "Orders",
            "T201 imported in to Sage as Order number: 1 at Customer: ACME02", "SopPost | ACCOUNT_REF=ACME02; CUST_ORDER_NUMBER=T201; ORDER_NUMBER=1 | STOCK_CODE=WID-1; QTY_ORDER=4; UNIT_PRICE=9.50")]
        [InlineData("quotesOLD", "Exported quote 202.csv", "ACCOUNT_REF,Notes2,STOCK_CODE,DESCRIPTION\nACME02,Quote 202,WID-1,Widget\n", "Quotes",
            "Quote 202 imported in to Sage as Quote number: 1 at Customer: ACME02", "SopPost | ACCOUNT_REF=ACME02; NOTES_2=Quote 202; ORDER_TYPE=Quote; ORDER_NUMBER=1 | STOCK_CODE=WID-1; DESCRIPTION=Widget")]
        [InlineData("invoicesOLD", "Exported Invoice 203.csv", "ACCOUNT_REF,Invoice ID,STOCK_CODE\nACME02,INV203,WID-1\n", "Orders",
            "INV203 imported in to Sage as Invoice number: 1 at Customer: ACME02", "InvoicePost | ACCOUNT_REF=ACME02; CUST_ORDER_NUMBER=INV203; INVOICE_NUMBER=1 | STOCK_CODE=WID-1")]
        [InlineData("payments", "Purchase Payment 5.csv", "ID,ACCOUNT_REF,NET_AMOUNT,TAX_CODE,DETAILS\nPF-5,SUPP01,120.00,T1,Chairs\n", "PurchasePayment",
            "PF-5 imported in to Sage as Purchase Payments number: 1 at Customer: SUPP01", "TransactionPost | ACCOUNT_REF=SUPP01; REFERENCE=PF-5; TYPE=PurchasePayment; UNIQUE_REF=1 | NET_AMOUNT=120.00; TAX_CODE=T1; DETAILS=Chairs")]
        public void CommandPostsItsFile(string command, string fileName, string csv, string kind, string note, string ledgerLine)
        {
            Export(fileName, csv);

            Run(command);

            Assert.Contains(note, File.ReadAllText(Path.Combine(Folder(kind, "Success"), fileName + "Results.txt")));
            Assert.True(File.Exists(Path.Combine(Folder(kind, "Success"), fileName)));
            Assert.Contains(ledgerLine, Ledger());
        }

        [Fact]
        public void AllPostsEveryOldKindAndPayments()
        {
            // All four files use the older column layouts, which is what "all" runs, together with
            // payments.
            Export("Exported order 1.csv", "ACCOUNT_REF,TelrenixOrderNumber,STOCK_CODE\nACME01,T1,WID-1\n");
            Export("Exported Invoice 2.csv", "ACCOUNT_REF,Invoice ID,STOCK_CODE\nACME01,INV2,WID-1\n");
            Export("Exported quote 3.csv", "ACCOUNT_REF,Notes2,STOCK_CODE\nACME01,Quote 3,WID-1\n");
            Export("Purchase Payment 4.csv", "ID,ACCOUNT_REF,NET_AMOUNT\nPF-4,SUPP01,10.00\n");

            Run("all");

            Assert.Contains("as Order number: 1", File.ReadAllText(Path.Combine(Folder("Orders", "Success"), "Exported order 1.csvResults.txt")));
            Assert.Contains("as Invoice number: 1", File.ReadAllText(Path.Combine(Folder("Orders", "Success"), "Exported Invoice 2.csvResults.txt")));
            // Quote number 2, because Update numbers by counting ledger lines that start with
            // "SopPost | ", and the order already posted one; the invoice is an InvoicePost and
            // starts again at 1.
            Assert.Contains("as Quote number: 2", File.ReadAllText(Path.Combine(Folder("Quotes", "Success"), "Exported quote 3.csvResults.txt")));
            Assert.Contains("as Purchase Payments number: 1", File.ReadAllText(Path.Combine(Folder("PurchasePayment", "Success"), "Purchase Payment 4.csvResults.txt")));
            Assert.Empty(Directory.GetFiles(exports));
        }

        [Fact]
        public void ConnectionErrorMovesTheFileToFailed()
        {
            Export("Purchase Payment 4.csv", "ID,ACCOUNT_REF,NET_AMOUNT\nPF-4,SUPP01,10.00\n");
            Export("Exported order 5.csv", "Header-ACCOUNT_REF,Item-STOCK_CODE\nACME01,WID-1\n");

            // The company folder doesn't exist, so connecting fails. The order file is exported
            // again after the second run has moved it, so the third run checks a repeat failure
            // for a name already in Failed.
            Run("payments", "\n", "Missing");
            Run("orders", "\n", "Missing");
            Export("Exported order 5.csv", "Header-ACCOUNT_REF,Item-STOCK_CODE\nACME01,WID-1\n");
            Run("orders", "\n", "Missing");

            Assert.Contains("SDO Generated the Following Error", File.ReadAllText(Path.Combine(Folder("PurchasePayment", "Failed"), "Purchase Payment 4.csvError.txt")));
            Assert.True(File.Exists(Path.Combine(Folder("PurchasePayment", "Failed"), "Purchase Payment 4.csv")));
            Assert.Contains("SDO Generated the Following Error", File.ReadAllText(Path.Combine(Folder("Orders", "Failed"), "Exported order 5.csvError.txt")));
            Assert.True(File.Exists(Path.Combine(Folder("Orders", "Failed"), "Exported order 5.csv")));
            Assert.Empty(Directory.GetFiles(exports));
        }

        [Fact]
        public void QuoteAndCreditRequestFailuresStayInTheirOwnFailedFolders()
        {
            // With the Success folders gone, the success path cannot move the file after posting.
            // The file and its Error.txt must then land in that kind's own Failed folder.
            Directory.Delete(Folder("Quotes", "Success"));
            Directory.Delete(Folder("CreditRequests", "Success"));
            Export("Exported quote 1.csv", "Header-ACCOUNT_REF,Item-STOCK_CODE\nACME01,WID-1\n");
            Export("Exported credit request 2.csv", "Header-ACCOUNT_REF,Item-STOCK_CODE\nACME01,WID-1\n");

            Run("quotes");
            Run("creditrequests");

            Assert.True(File.Exists(Path.Combine(Folder("Quotes", "Failed"), "Exported quote 1.csv")));
            Assert.True(File.Exists(Path.Combine(Folder("Quotes", "Failed"), "Exported quote 1.csvError.txt")));
            Assert.True(File.Exists(Path.Combine(Folder("CreditRequests", "Failed"), "Exported credit request 2.csv")));
            Assert.True(File.Exists(Path.Combine(Folder("CreditRequests", "Failed"), "Exported credit request 2.csvError.txt")));
        }
    }
}
