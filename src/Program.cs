/*
 * Imports sales orders, quotes, invoices, credit requests and purchase payments into Sage from
 * files found in one configured export folder, choosing the kind by the first command-line
 * argument. Main reads settings and builds one shared SAGEIntegrator, then runImports calls one of
 * several local functions. Each function lists matching files, turns each file into a dictionary
 * of lists, builds a Sage object, calls Update on it and then moves the file to a success or
 * failed folder with a text note. The local functions share the integrator, its connection state,
 * the debug flag and the two failedFile variables, which tell each catch block which file to move.
 * Any exception that escapes is written to a time-stamped error file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace LanriTec {
    class Program {
        static void Main(string[] arguments) 
        {
            // Read before the try block so that the outer catch can still use it. It reads the
            // same key as orderExportsDirectory, so top-level error notes are written into the
            // export folder itself.
            string errorFolderLocation = ConfigurationManager.AppSettings.Get("orderExportsDirectory");
            try
            {
                string companyPath = ConfigurationManager.AppSettings.Get("companyPath");
                string workSpaceName = ConfigurationManager.AppSettings.Get("workSpaceName");
                string orderExportsDirectory = ConfigurationManager.AppSettings.Get("orderExportsDirectory");
                // The credit request, quote, purchase payment and invoice folders are all the
                // order export folder. Only the file name patterns passed to the IntegrationHelper
                // listing methods tell the kinds of export apart.
                string creditRequestExportsDirectory = orderExportsDirectory;
                string quoteExportsDirectory = orderExportsDirectory;
                string purchasePaymentExportsDirectory = orderExportsDirectory;
                string invoiceExportsDirectory = orderExportsDirectory;
                // These credentials are passed unchanged to every Connect call below, once for
                // each processed file, because each loop disconnects after each file.
                string username = ConfigurationManager.AppSettings.Get("username");
                string password = ConfigurationManager.AppSettings.Get("password");
                string successFolderLocationCreditRequests = ConfigurationManager.AppSettings.Get("successFolderLocationCreditRequests");
                string failedFolderLocationCreditRequests = ConfigurationManager.AppSettings.Get("failedFolderLocationCreditRequests");
                string successFolderLocationOrders = ConfigurationManager.AppSettings.Get("successFolderLocationOrders");
                string failedFolderLocationOrders = ConfigurationManager.AppSettings.Get("failedFolderLocationOrders");
                string successFolderLocationQuotes = ConfigurationManager.AppSettings.Get("successFolderLocationQuotes");
                string failedFolderLocationQuotes = ConfigurationManager.AppSettings.Get("failedFolderLocationQuotes");
                string successFolderLocationPurchasePayment = ConfigurationManager.AppSettings.Get("successFolderLocationPurchasePayment");
                string failedFolderLocationPurchasePayment = ConfigurationManager.AppSettings.Get("failedFolderLocationPurchasePayment");
                // These two are shared by every local function through closure capture. Each loop
                // sets them to the current file before it connects or parses, and its catch block
                // uses them to name the error note and to choose which file to move into the
                // failed folder.
                string failedFileLocation = "";
                string failedFileName = "";
                // One integrator serves every import kind. WorkSpaceName and CompanyPath are set
                // here before any Connect call, and its IsConnected and ErrorsImporting state is
                // read by whichever local function runs next.
                SAGEIntegrator sageIntegrator = new SAGEIntegrator();
                sageIntegrator.WorkSpaceName = workSpaceName;
                sageIntegrator.CompanyPath = companyPath;
                // Only the two purchase payment folders are created on start-up. The order, credit
                // request and quote success and failed folders are used exactly as configured, so
                // File.Move and File.WriteAllText into them need those directories to exist
                // already.
                if (!Directory.Exists(successFolderLocationPurchasePayment)) {
                    Directory.CreateDirectory(successFolderLocationPurchasePayment);
                }
                if (!Directory.Exists(failedFolderLocationPurchasePayment)) {
                    Directory.CreateDirectory(failedFolderLocationPurchasePayment);
                }
                // Captured by the local functions and passed on as the printout argument of the
                // "Basic" submitters. Once an argument sets it to true, it stays true for any
                // later runImports call in the same process, such as one started again from
                // printHelp.
                bool debug = false;


                // Handles "Exported order*.csv" files with CreateNewOrder. For each file it
                // connects if needed, parses the file, creates an SopPost and posts it with Update
                // only when ErrorsImporting is empty. It then moves the file to the order success
                // folder, with a results note, or to the failed folder, with an error note, and
                // disconnects. An exception stops the rest of the batch, and the catch moves the
                // current file to the failed folder.
                void submitOrderToSage() {
                    // An empty list only prints a message, so running with no waiting files never
                    // connects to Sage.
                    List<string> newFiles = IntegrationHelper.GetNewOrderFileNames(orderExportsDirectory, "Exported order*.csv");
                    if (newFiles.Count > 0) 
                    {
                        // The try wraps the whole foreach, not each file. After an exception, the
                        // files that come after the current one in the list are not touched and
                        // stay in the export folder, where they still match the pattern on the
                        // next run.
                        try 
                        {
                            foreach (var file in newFiles) 
                            {
                                // The file name is the last backslash-separated segment of the
                                // path, so "C:\exports\Exported order 7.csv" gives "Exported order
                                // 7.csv". This name is used for the moved file and for its note.
                                string[] filePathTokens = file.Split('\\');
                                string fileName = filePathTokens[filePathTokens.Length - 1];
                                // These are set before connecting and parsing. If any of that,
                                // creating or posting throws, the catch block moves this file and
                                // not the previous one.
                                failedFileName = fileName;
                                failedFileLocation = file;
                                // The check is needed on each pass because every iteration ends
                                // with Disconnect, so the second and later files reconnect with
                                // the same workspace and credentials.
                                if (!sageIntegrator.IsConnected) 
                                {
                                    sageIntegrator.Connect(workSpaceName, username, password);
                                }
                                string docType = "Order";
                                // The code reads a column by taking element [0] of the list under
                                // that key, so only the first value stored under a key is used for
                                // the IDs shown in the note.
                                Dictionary<string, List<string>> dict = IntegrationHelper.GetDictOfLists(file);
                                SageDataObject300.SopPost newOrder;
                                newOrder = sageIntegrator.CreateNewOrder(dict, false); //the created Sage Order object
                                bool done = false;
                                int newOrderSageNumber = 0;
                                string TelrenixOrderID = "";
                                string customerID = "";
                                // Update runs only when the create call left ErrorsImporting
                                // empty. Any text there leaves done false and sends the file down
                                // the failed branch, with that text as its error note.
                                if (sageIntegrator.ErrorsImporting.Equals(""))
                                {
                                    done = newOrder.Update();
                                }
                                if (done)
                                {
                                    // The order number and account reference are read from the
                                    // header only after Update returned true, so the note reports
                                    // the values Sage holds for the posted order.
                                    newOrderSageNumber = SDOHelper.Read(newOrder.Header, "ORDER_NUMBER");
                                    customerID = SDOHelper.Read(newOrder.Header, "ACCOUNT_REF");
                                    // When the dictionary has no TelrenixOrderNumber key, the note
                                    // shows the literal word "Null" in place of the external ID,
                                    // so a missing column does not stop a posted order from being
                                    // reported.
                                    if (dict.ContainsKey("TelrenixOrderNumber"))
                                    {
                                        TelrenixOrderID = dict["TelrenixOrderNumber"][0];
                                    }
                                    else
                                    {
                                        TelrenixOrderID = "Null";
                                    }
                                    string output = sageIntegrator.ErrorsImporting;
                                    string targetFilename = fileName;
                                    // When the name is already taken in the success folder, a
                                    // counter is put before ".csv". For example, if "Exported
                                    // order 7.csv" and "Exported order 7_1.csv" both exist, i goes
                                    // 1, then 2, and the file becomes "Exported order 7_2.csv".
                                    // Replace changes every ".csv" in the name, not only the last
                                    // one.
                                    if (File.Exists(successFolderLocationOrders + "\\" + targetFilename))
                                    {
                                        int i = 1;
                                        targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        while (File.Exists(successFolderLocationOrders + "\\" + targetFilename))
                                        {
                                            i = i + 1;
                                            targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        }
                                    }
                                    // The results note takes the suffixed name, so a second file
                                    // with the same name keeps the earlier note.
                                    string resultsPath = successFolderLocationOrders + "\\" + targetFilename + "Results.txt";
                                    // The same message goes to the console and to the results
                                    // note. It starts with ErrorsImporting, read again after
                                    // Update, followed by the external ID, the document type, the
                                    // Sage number and the account reference.
                                    Console.WriteLine(output + "\n The following " + TelrenixOrderID + " imported in to Sage as " + docType + " number: " + newOrderSageNumber + " at Customer: " + customerID);
                                    File.WriteAllText(resultsPath, output + "\n The following " + TelrenixOrderID + " imported in to Sage as " + docType + " number: " + newOrderSageNumber + " at Customer: " + customerID);
                                    // The note is written before the move. If the move throws, the
                                    // note stays in the success folder while the catch block moves
                                    // the source file into the failed folder.
                                    File.Move(file, successFolderLocationOrders + "\\" + targetFilename);
                                    // Cleared once the file has left the export folder, so the two
                                    // shared variables no longer point at a file that has been
                                    // moved.
                                    failedFileName = "";
                                    failedFileLocation = "";
                                }
                                else
                                {
                                    // Failure branch, reached when ErrorsImporting was not empty
                                    // or when Update returned false. The file goes to the failed
                                    // order folder under its own name, without a counter.
                                    string output = sageIntegrator.ErrorsImporting;
                                    if (output.Equals(""))
                                    {
                                        // Only an empty ErrorsImporting needs this text. In this
                                        // branch done is always false, so the message ends with
                                        // "Error message: False".
                                        output = "An error occurred when posting the Order data to Sage. Error message: " + done.ToString();
                                    }
                                    // The note name is the full file name plus "Error.txt", for
                                    // example "Exported order 7.csvError.txt". WriteAllText
                                    // replaces an earlier note with the same name.
                                    string errorPath = failedFolderLocationOrders + "\\" + fileName + "Error.txt";
                                    Console.WriteLine(output);
                                    File.WriteAllText(errorPath, output );
                                    // As for payments, a file with this name already in the
                                    // failed folder is replaced, so the move cannot collide.
                                    if (File.Exists(failedFolderLocationOrders + "\\" + fileName))
                                    {
                                        File.Delete(failedFolderLocationOrders + "\\" + fileName);
                                    }
                                    File.Move(file, failedFolderLocationOrders + "\\" + fileName);
                                }
                                // Disconnecting after each file means a file that fails does not
                                // leave the session open while the next file is handled. It is
                                // also why the IsConnected check near the top of the loop
                                // reconnects.
                                sageIntegrator.Disconnect();
                            }

                        }
                        catch (Exception ex) 
                        {
                            // The disconnect attempt has its own try and catch, so a failed
                            // Disconnect is only printed. The error note and the file move below
                            // still run.
                            try 
                            {
                                sageIntegrator.Disconnect();
                                Console.WriteLine("Disconnected successfully");
                            }
                            catch (Exception e) 
                            {
                                string output2 = "Attempted disconnect to ensure user does not remain logged in, but it failed:\n\n" + e.ToString();
                                Console.WriteLine(output2);
                            }
                            Console.WriteLine(ex);
                            // The error note and the moved file take failedFileName, which the
                            // loop set for the file being processed when the exception was thrown.
                            string output = "SDO Generated the Following Error while adding a Sales Order: \n\n" + ex.ToString();
                            File.WriteAllText(failedFolderLocationOrders + "\\" + failedFileName + "Error.txt", output);
                            if (File.Exists(failedFolderLocationOrders + "\\" + failedFileName))
                            {
                                File.Delete(failedFolderLocationOrders + "\\" + failedFileName);
                            }
                            // Any same-named file in the failed folder was deleted just above, so
                            // this move of the current source file does not hit an existing
                            // target.
                            File.Move(failedFileLocation, failedFolderLocationOrders + "\\" + failedFileName);
                        }
                    }
                    else 
                    {
                        Console.WriteLine("There are no orders to import.");
                    }
                }
                // Runs the same per-file steps as the order import for "Exported credit
                // request*.csv" files, but builds an InvoicePost with CreateNewCreditNoteBasic. It
                // reads INVOICE_NUMBER for the note and uses the credit request success and failed
                // folders. As in the order import, one exception ends the loop and the catch block
                // moves only the current file.
                void submitCreditRequestToSage()
                {
                    List<string> newFiles = IntegrationHelper.GetNewCreditRequestFileNames(creditRequestExportsDirectory, "Exported credit request*.csv");
                    if (newFiles.Count > 0)
                    {
                        try
                        {
                            foreach (var file in newFiles)
                            {
                                string[] filePathTokens = file.Split('\\');
                                string fileName = filePathTokens[filePathTokens.Length - 1];
                                failedFileName = fileName;
                                // Set before Connect and before parsing, so a failure in either of
                                // these is charged to this file and not to the one before it.
                                failedFileLocation = file;
                                if (!sageIntegrator.IsConnected)
                                {
                                    sageIntegrator.Connect(workSpaceName, username, password);
                                }
                                string docType = "Credit";
                                Dictionary<string, List<string>> dict = IntegrationHelper.GetDictOfLists(file);
                                SageDataObject300.InvoicePost newCreditInvoice;
                                // The returned credit note object is only held in memory. Nothing
                                // is posted until Update runs below, and Update is called only
                                // when ErrorsImporting stayed empty.
                                newCreditInvoice = sageIntegrator.CreateNewCreditNoteBasic(dict, false);
                                bool done = false;
                                int newCreditSageNumber = 0;
                                string TelrenixOrderID = "";
                                string customerID = "";
                                if (sageIntegrator.ErrorsImporting.Equals(""))
                                {
                                    done = newCreditInvoice.Update();
                                }
                                if (done) 
                                {
                                    // A credit note is read by INVOICE_NUMBER, not by
                                    // ORDER_NUMBER, because it is an InvoicePost and not an
                                    // SopPost.
                                    newCreditSageNumber = SDOHelper.Read(newCreditInvoice.Header, "INVOICE_NUMBER");
                                    customerID = SDOHelper.Read(newCreditInvoice.Header, "ACCOUNT_REF");
                                    if (dict.ContainsKey("TelrenixOrderNumber"))
                                    {
                                        TelrenixOrderID = dict["TelrenixOrderNumber"][0];
                                    }
                                    else
                                    {
                                        TelrenixOrderID = "Null";
                                    }
                                    string output = sageIntegrator.ErrorsImporting;
                                    string targetFilename = fileName;
                                    // The same counter suffix as for orders is used, checked
                                    // against the credit request success folder only. For example,
                                    // an existing "Exported credit request 3.csv" makes the next
                                    // one "Exported credit request 3_1.csv".
                                    if (File.Exists(successFolderLocationCreditRequests + "\\" + targetFilename))
                                    {
                                        int i = 1;
                                        targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        while (File.Exists(successFolderLocationCreditRequests + "\\" + targetFilename))
                                        {
                                            i = i + 1;
                                            targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        }
                                    }
                                    string resultsPath = successFolderLocationCreditRequests + "\\" + targetFilename + "Results.txt";
                                    Console.WriteLine(output + "\n The following " + TelrenixOrderID + " imported in to Sage as " + docType + " number: " + newCreditSageNumber + " at Customer: " + customerID);
                                    File.WriteAllText(resultsPath, output + "\n The following " + TelrenixOrderID + " imported in to Sage as " + docType + " number: " + newCreditSageNumber + " at Customer: " + customerID);
                                    File.Move(file, successFolderLocationCreditRequests + "\\" + targetFilename);
                                    // Cleared only on success. The failed branch leaves them set,
                                    // and the next iteration overwrites them before any step that
                                    // could throw.
                                    failedFileName = "";
                                    failedFileLocation = "";
                                }
                                else
                                {
                                    string output = sageIntegrator.ErrorsImporting;
                                    if (output.Equals(""))
                                    {
                                        output = "An error occurred when posting the Order data to Sage. Error message: " + done.ToString();
                                    }
                                    string errorPath = failedFolderLocationCreditRequests + "\\" + fileName + "Error.txt";
                                    Console.WriteLine(output);
                                    File.WriteAllText(errorPath, output);
                                    if (File.Exists(failedFolderLocationCreditRequests + "\\" + fileName))
                                    {
                                        File.Delete(failedFolderLocationCreditRequests + "\\" + fileName);
                                    }
                                    File.Move(file, failedFolderLocationCreditRequests + "\\" + fileName);
                                }
                                // Ends the session for this file. The next file in the list
                                // reconnects through the IsConnected check at the top of the loop.
                                sageIntegrator.Disconnect();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Same recovery as in the order import: try to disconnect, print both
                            // exceptions, then write the note and move the current file into the
                            // credit request failed folder.
                            try
                            {
                                sageIntegrator.Disconnect();
                                Console.WriteLine("Disconnected successfully");
                            }
                            catch (Exception e)
                            {
                                string output2 = "Attempted disconnect to ensure user does not remain logged in, but it failed:\n\n" + e.ToString();
                                Console.WriteLine(output2);
                            }
                            Console.WriteLine(ex);
                            // The note holds the full exception text, including the stack trace
                            // from ToString, so the cause can be read from the failed folder
                            // alone.
                            string output = "SDO Generated the Following Error while adding a Credit Request: \n\n" + ex.ToString();
                            File.WriteAllText(failedFolderLocationCreditRequests + "\\" + failedFileName + "Error.txt", output);
                            if (File.Exists(failedFolderLocationCreditRequests + "\\" + failedFileName))
                            {
                                File.Delete(failedFolderLocationCreditRequests + "\\" + failedFileName);
                            }
                            // The source comes from failedFileLocation, set at the top of the
                            // iteration, and the target from failedFileName, set for the same
                            // file.
                            File.Move(failedFileLocation, failedFolderLocationCreditRequests + "\\" + failedFileName);
                        }
                    }
                    else
                    {
                        Console.WriteLine("There are no credit requests to import.");
                    }
                }
                // Handles "Exported Invoice*.csv" files with CreateNewInvoice. Both the results
                // and the error notes go to the order success and failed folders, not to separate
                // invoice folders. The success note ends with every dictionary key and its values,
                // and the failedFile variables are cleared after either branch instead of only
                // after success.
                void submitInvoiceToSage() {
                    List<string> newFiles = IntegrationHelper.GetNewInvoiceFileNames(invoiceExportsDirectory, "Exported Invoice*.csv");
                    if (newFiles.Count > 0) 
                    {
                        try 
                        {
                            foreach (var file in newFiles) 
                            {
                                string[] filePathTokens = file.Split('\\');
                                string fileName = filePathTokens[filePathTokens.Length - 1];
                                failedFileName = fileName;
                                failedFileLocation = file;
                                if (!sageIntegrator.IsConnected) 
                                {
                                    sageIntegrator.Connect(workSpaceName, username, password);
                                }
                                Dictionary<string, List<string>> dict = IntegrationHelper.GetDictOfLists(file);
                                string docType = "Invoice";
                                // The invoice object is built from the parsed dictionary. Any
                                // problem found while building it is read from ErrorsImporting in
                                // the next step.
                                SageDataObject300.InvoicePost newInvoice = sageIntegrator.CreateNewInvoice(dict); // Creates an Invoice in Memory
                                bool done = false;
                                if (sageIntegrator.ErrorsImporting.Equals(""))
                                {
                                    done = newInvoice.Update(); //Only tries to update the invoice, if the invoice creation didn't get any erros
                                }

                                if (done) 
                                {
                                    string output = sageIntegrator.ErrorsImporting;
                                    string targetFilename = fileName;
                                    // Invoices share the order success folder, so a name clash can
                                    // be with an order file as well as with another invoice, and
                                    // the counter suffix accounts for both.
                                    if (File.Exists(successFolderLocationOrders + "\\" + targetFilename))
                                    {
                                        int i = 1;
                                        targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        while (File.Exists(successFolderLocationOrders + "\\" + targetFilename))
                                        {
                                            i = i + 1;
                                            targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        }
                                    }
                                    // The account reference is read from the posted invoice
                                    // header, not from the dictionary.
                                    string customerID = SDOHelper.Read(newInvoice.Header, "ACCOUNT_REF");
                                    string TelrenixName = "";
                                    // The display name is the first Notes2 value when that key
                                    // exists and the value is not empty, and the first "Invoice
                                    // ID" value otherwise. If both are missing, the indexer throws
                                    // after the invoice was posted, and the catch block moves the
                                    // file to the failed folder.
                                    if (dict.ContainsKey("Notes2") && dict["Notes2"][0] != "")
                                    {
                                        TelrenixName = dict["Notes2"][0];
                                    }
                                    else 
                                    {
                                        TelrenixName = dict["Invoice ID"][0];
                                    }
                                    string resultsPath = successFolderLocationOrders + "\\" + targetFilename + "Results.txt";
                                    // The invoice number read from the header is turned into a
                                    // string with ToString here. The order paths add the number to
                                    // the message directly instead.
                                    string invoiceSageNumber = SDOHelper.Read(newInvoice.Header, "INVOICE_NUMBER").ToString();
                                    // The note ends with each CSV column and its values, one
                                    // column a line.
                                    string dictText = "";
                                    // Each pair adds a new line with the key, ": " and the values
                                    // joined by ", ". For example, a key "Qty" holding "2" and "5"
                                    // adds "\nQty: 2, 5". The order follows the dictionary's
                                    // enumeration order.
                                    foreach (var pair in dict)
                                    {
                                        dictText += "\n" + pair.Key + ": " + String.Join(", ", pair.Value);
                                    }
                                    Console.WriteLine(output + "\n The following " + TelrenixName + " imported in to Sage as " + docType + " number: " + invoiceSageNumber + " at Customer: " + customerID + dictText);
                                    File.WriteAllText(resultsPath, output + "\n The following " + TelrenixName + " imported in to Sage as " + docType + " number: " + invoiceSageNumber + " at Customer: " + customerID + dictText);
                                    File.Move(file, successFolderLocationOrders + "\\" + targetFilename);
                                }
                                else
                                {
                                    string output = sageIntegrator.ErrorsImporting;
                                    if (output.Equals(""))
                                    {
                                        output = "An error occurred when posting the Invoice data to Sage. Error message: " + done.ToString();
                                    }
                                    // Failed invoices also go to the failed order folder, so an
                                    // invoice and an order with the same file name would replace
                                    // each other's failed file and note there.
                                    string errorPath = failedFolderLocationOrders + "\\" + fileName + "Error.txt";
                                    Console.WriteLine(output);
                                    File.WriteAllText(errorPath, output);
                                    if (File.Exists(failedFolderLocationOrders + "\\" + fileName))
                                    {
                                        File.Delete(failedFolderLocationOrders + "\\" + fileName);
                                    }
                                    File.Move(file, failedFolderLocationOrders + "\\" + fileName);
                                }
                                // Cleared after both branches, so after any fully handled file the
                                // shared variables point at nothing until the next iteration sets
                                // them.
                                failedFileName = "";
                                failedFileLocation = "";
                                sageIntegrator.Disconnect();

                            }

                        }
                        catch (Exception ex) 
                        {
                            try 
                            {
                                sageIntegrator.Disconnect();
                                Console.WriteLine("Disconnected successfully");
                            }
                            catch (Exception e) 
                            {
                                string output2 = "Attempted disconnect to ensure user does not remain logged in, but it failed:\n\n" + e.ToString();
                                Console.WriteLine(output2);
                            }
                            Console.WriteLine(ex);
                            // Unlike the other catch blocks, this one moves the file first and
                            // writes the note afterwards. A failed move therefore stops before any
                            // note is written.
                            string output = "SDO Generated the Following Error while adding an Invoice: \n\n" + ex.ToString();
                            string errorPath = failedFolderLocationOrders + "\\" + failedFileName + "Error.txt";
                            if (File.Exists(failedFolderLocationOrders + "\\" + failedFileName))
                            {
                                File.Delete(failedFolderLocationOrders + "\\" + failedFileName);
                            }
                            File.Move(failedFileLocation, failedFolderLocationOrders + "\\" + failedFileName);
                            File.WriteAllText(errorPath, output );
                        }
                    }
                    else 
                    {
                        Console.WriteLine("There are no invoices to import.");
                    }
                }
                // Handles "Exported quote*.csv" files with CreateNewQuote, using the quote success
                // and failed folders. The note takes the quote number from ORDER_NUMBER, since a
                // quote is posted as an SopPost, and takes its display name from the first Notes2
                // value.
                void submitQuotesToSage() {
                    List<string> newFiles = IntegrationHelper.GetNewQuoteFileNames(quoteExportsDirectory, "Exported quote*.csv");
                    if (newFiles.Count > 0) 
                    {
                        try 
                        {
                            foreach (var file in newFiles) 
                            {
                                string[] filePathTokens = file.Split('\\');
                                string fileName = filePathTokens[filePathTokens.Length - 1];
                                failedFileName = fileName;
                                failedFileLocation = file;
                                if (!sageIntegrator.IsConnected) 
                                {
                                    sageIntegrator.Connect(workSpaceName, username, password);
                                }

                                Dictionary<string, List<string>> dict = IntegrationHelper.GetDictOfLists(file);
                                string docType = "Quote";
                                // CreateNewQuote takes only the dictionary. The "Basic" quote path
                                // further down also passes the printout flag.
                                SageDataObject300.SopPost newQuote = sageIntegrator.CreateNewQuote(dict); //Create new Quote in Memory
                                bool done = false;
                                if (sageIntegrator.ErrorsImporting.Equals(""))
                                {
                                    done = newQuote.Update(); //Post the new quote to Sage
                                }

                                if (done) 
                                {
                                    string output = sageIntegrator.ErrorsImporting;
                                    string targetFilename = fileName;
                                    if (File.Exists(successFolderLocationQuotes + "\\" + targetFilename))
                                    {
                                        int i = 1;
                                        targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        while (File.Exists(successFolderLocationQuotes + "\\" + targetFilename))
                                        {
                                            i = i + 1;
                                            targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        }
                                    }
                                    string customerID = SDOHelper.Read(newQuote.Header, "ACCOUNT_REF");
                                    // This read needs a Notes2 key. If the key is missing, the
                                    // indexer throws after the quote was posted, and the catch
                                    // block moves the file to the failed quote folder.
                                    string TelrenixName = dict["Notes2"][0];
                                    string resultsPath = successFolderLocationQuotes + "\\" + targetFilename + "Results.txt";
                                    // A quote is read by ORDER_NUMBER, the same header field the
                                    // order paths use, because both are SopPost objects.
                                    int newQuoteSageNumber = SDOHelper.Read(newQuote.Header, "ORDER_NUMBER");
                                    Console.WriteLine(output + "\n The following " + TelrenixName + " imported in to Sage as " + docType + " number: " + newQuoteSageNumber.ToString() + " at Customer: " + customerID);
                                    File.WriteAllText(resultsPath, output + "\n The following " + TelrenixName + " imported in to Sage as " + docType + " number: " + newQuoteSageNumber.ToString() + " at Customer: " + customerID);
                                    File.Move(file, successFolderLocationQuotes + "\\" + targetFilename);
                                    failedFileName = "";
                                    failedFileLocation = "";
                                }
                                else
                                {
                                    string output = sageIntegrator.ErrorsImporting;
                                    if (output.Equals(""))
                                    {
                                        output = "An error occurred when posting the Quote data to Sage. Error message: " + done.ToString();
                                    }
                                    string errorPath = failedFolderLocationQuotes + "\\" + fileName + "Error.txt";
                                    Console.WriteLine(output);
                                    File.WriteAllText(errorPath, output);
                                    if (File.Exists(failedFolderLocationQuotes + "\\" + fileName))
                                    {
                                        File.Delete(failedFolderLocationQuotes + "\\" + fileName);
                                    }
                                    File.Move(file, failedFolderLocationQuotes + "\\" + fileName);
                                }
                                // Same per-file disconnect as the other loops, so the next quote
                                // file reconnects first.
                                sageIntegrator.Disconnect();
                            }

                        }
                        catch (Exception ex) 
                        {
                            try 
                            {
                                sageIntegrator.Disconnect();
                                Console.WriteLine("Disconnected successfully");
                            }
                            catch (Exception e) 
                            {
                                string output2 = "Attempted disconnect to ensure user does not remain logged in, but it failed:\n\n" + e.ToString();
                                Console.WriteLine(output2);
                            }
                            Console.WriteLine(ex);
                            string output = "SDO Generated the Following Error while adding a Quote: \n\n" + ex.ToString();
                            File.WriteAllText(failedFolderLocationQuotes + "\\" + failedFileName + "Error.txt", output);
                            if (File.Exists(failedFolderLocationQuotes + "\\" + failedFileName))
                            {
                                File.Delete(failedFolderLocationQuotes + "\\" + failedFileName);
                            }
                            File.Move(failedFileLocation, failedFolderLocationQuotes + "\\" + failedFileName);
                        }
                    }
                    else 
                    {
                        Console.WriteLine("There are no quotes to import.");
                    }
                }
                // Handles "Purchase Payment*.csv" files with CreateNewPurchaseRecord, using the
                // payment success and failed folders that Main creates on start-up. It gets the
                // reference it reports from GetPurchasePaymentUNIQUE_REF on the posted
                // transaction, and takes the account and ID from the dictionary instead of from a
                // header. The catch block prints the source and target of its move.
                void submitPaymentsToSage()
                {
                    List<string> newFiles = IntegrationHelper.GetNewPurchasePaymentFileNames(purchasePaymentExportsDirectory, "Purchase Payment*.csv");
                    if (newFiles.Count > 0)
                    {
                        try
                        {
                            foreach (var file in newFiles)
                            {
                                // The full path is printed before any work, so the console shows
                                // which file was being handled when a later step fails.
                                Console.WriteLine("Found file:" + file);                               
                                string docType = "Purchase Payments";
                                string[] filePathTokens = file.Split('\\');
                                string fileName = filePathTokens[filePathTokens.Length - 1];
                                failedFileName = fileName;
                                failedFileLocation = file;
                                // The file is parsed before any connection here, unlike the order
                                // paths. A parse failure reaches the catch block while still
                                // disconnected, and the catch still tries Disconnect before it
                                // moves the file.
                                Dictionary<string, List<string>> dict = IntegrationHelper.GetDictOfLists(file);
                                if (!sageIntegrator.IsConnected)
                                {
                                    sageIntegrator.Connect(workSpaceName, username, password);
                                }
                                // The transaction is built in memory and posted only by Update
                                // below, and only when ErrorsImporting is empty.
                                SageDataObject300.TransactionPost newTransaction = sageIntegrator.CreateNewPurchaseRecord(dict); //Create new transaction in Memory
                                bool done = false;
                                if (sageIntegrator.ErrorsImporting.Equals(""))
                                {
                                    done = newTransaction.Update(); //Post the new Payment to Sage
                                }
                                if (done)
                                {
                                    // The reference is taken only after Update succeeded, because
                                    // it is read from the posted transaction object.
                                    string PurchasePaymentUNIQUE_REF = sageIntegrator.GetPurchasePaymentUNIQUE_REF(newTransaction);
                                    string output = sageIntegrator.ErrorsImporting;
                                    string targetFilename = fileName;
                                    if (File.Exists(successFolderLocationPurchasePayment + "\\" + targetFilename))
                                    {
                                        int i = 1;
                                        targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        while (File.Exists(successFolderLocationPurchasePayment + "\\" + targetFilename))
                                        {
                                            i = i + 1;
                                            targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        }
                                    }
                                    // Both values come straight from the dictionary, from the
                                    // first ACCOUNT_REF and ID entries. Either key missing makes
                                    // the indexer throw after posting, and the catch block then
                                    // moves the file to the failed payment folder.
                                    string customerID = dict["ACCOUNT_REF"][0];
                                    string TelrenixName = dict["ID"][0];
                                    string resultsPath = successFolderLocationPurchasePayment + "\\" + targetFilename + "Results.txt";
                                    Console.WriteLine(output + "\n The following Telrenix Payment form:" + TelrenixName + " imported in to Sage as " + docType + " number: " + PurchasePaymentUNIQUE_REF + " at Customer: " + customerID);
                                    File.WriteAllText(resultsPath, output + "\n The following Telrenix Payment form:" + TelrenixName + " imported in to Sage as " + docType + " number: " + PurchasePaymentUNIQUE_REF + " at Customer: " + customerID);
                                    File.Move(file, successFolderLocationPurchasePayment + "\\" + targetFilename);
                                }
                                else
                                {
                                    string output = sageIntegrator.ErrorsImporting;
                                    if (output.Equals(""))
                                    {
                                        output = "An error occurred when posting the Purchase Payment data to Sage. Error message: " + done.ToString();
                                    }
                                    // The error note sits next to the failed file, named like
                                    // "Purchase Payment 4.csvError.txt", and replaces any earlier
                                    // note with that name.
                                    string errorPath = failedFolderLocationPurchasePayment + "\\" + fileName + "Error.txt";
                                    Console.WriteLine(output);
                                    File.WriteAllText(errorPath, output);
                                    string filePath = failedFolderLocationPurchasePayment + "\\" + fileName;
                                    // A failed payment replaces any same-named file already in
                                    // the failed folder, so the move cannot collide.
                                    if (File.Exists(filePath))
                                    {
                                        File.Delete(filePath);
                                    }
                                    File.Move(file, filePath);
                                }
                                sageIntegrator.Disconnect();
                            }

                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                sageIntegrator.Disconnect();
                                Console.WriteLine("Disconnected successfully");
                            }
                            catch (Exception e)
                            {
                                string output2 = "Attempted disconnect to ensure user does not remain logged in, but it failed:\n\n" + e.ToString();
                                Console.WriteLine(output2);
                            }
                            Console.WriteLine(ex);
                            string output = "SDO Generated the Following Error while adding a Payment: \n\n" + ex.ToString();
                            File.WriteAllText(failedFolderLocationPurchasePayment + "\\" + failedFileName + "Error.txt", output);
                            // The target is built once and reused for the existence check, the
                            // console message and the move, so all three refer to the same path.
                            string newPath= failedFolderLocationPurchasePayment + "\\" + failedFileName;
                            if (File.Exists(newPath))
                            {
                                File.Delete(newPath);
                            }
                            Console.WriteLine("Moved file from: " + failedFileLocation + " to: " + newPath);
                            File.Move(failedFileLocation, newPath);
                        }
                    }
                    else
                    {
                        Console.WriteLine("There are no payments to import.");
                    }
                }
                // The order import used for the "orders" argument. It calls CreateNewOrderBasic
                // with the printout flag and takes the display ID from the first "Header-NOTES_2"
                // value, or "not aviable" if that key is missing. Otherwise its connect, post,
                // note and move steps and its folders are the same as in submitOrderToSage.
                void submitOrderBasicToSage(bool printout)
                {
                    List<string> newFiles = IntegrationHelper.GetNewOrderFileNames(orderExportsDirectory, "Exported order*.csv");
                    if (newFiles.Count > 0)
                    {
                        try
                        {
                            foreach (var file in newFiles)
                            {
                                // failedFileLocation and failedFileName are set before
                                // connecting, so a connection failure still lets the catch move
                                // this file.
                                failedFileLocation = file;
                                string[] filePathTokens = file.Split('\\');
                                string fileName = filePathTokens[filePathTokens.Length - 1];
                                failedFileName = fileName;
                                if (!sageIntegrator.IsConnected)
                                {
                                    sageIntegrator.Connect(workSpaceName, username, password);
                                }
                                string docType = "Order";
                                Dictionary<string, List<string>> dict = IntegrationHelper.GetDictOfLists(file);
                                SageDataObject300.SopPost newOrder;
                                // printout comes from runImports, where it is true only when a
                                // second argument equal to "debug" was given in this or an earlier
                                // call.
                                newOrder = sageIntegrator.CreateNewOrderBasic(dict, printout,false); //the created Sage Order object
                                bool done = false;
                                int newOrderSageNumber = 0;
                                string TelrenixOrderID = "";
                                string customerID = "";
                                if (sageIntegrator.ErrorsImporting.Equals(""))
                                {
                                    done = newOrder.Update();
                                }
                                if (done)
                                {
                                    newOrderSageNumber = SDOHelper.Read(newOrder.Header, "ORDER_NUMBER");
                                    customerID = SDOHelper.Read(newOrder.Header, "ACCOUNT_REF");
                                    // This path reads the "Header-NOTES_2" key instead of
                                    // TelrenixOrderNumber, so the dictionary built for this order
                                    // import is read with different key names from the older order
                                    // path.
                                    if (dict.ContainsKey("Header-NOTES_2"))
                                    {
                                        TelrenixOrderID = dict["Header-NOTES_2"][0];
                                    }
                                    else
                                    {
                                        TelrenixOrderID = "not aviable";
                                    }
                                    string output = sageIntegrator.ErrorsImporting;
                                    string targetFilename = fileName;
                                    if (File.Exists(successFolderLocationOrders + "\\" + targetFilename))
                                    {
                                        int i = 1;
                                        targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        while (File.Exists(successFolderLocationOrders + "\\" + targetFilename))
                                        {
                                            i = i + 1;
                                            targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        }
                                    }
                                    string resultsPath = successFolderLocationOrders + "\\" + targetFilename + "Results.txt";
                                    Console.WriteLine(output + "\n The following " + TelrenixOrderID + " imported in to Sage as " + docType + " number: " + newOrderSageNumber + " at Customer: " + customerID);
                                    File.WriteAllText(resultsPath, output + "\n The following " + TelrenixOrderID + " imported in to Sage as " + docType + " number: " + newOrderSageNumber + " at Customer: " + customerID);
                                    File.Move(file, successFolderLocationOrders + "\\" + targetFilename);
                                    failedFileName = "";
                                    failedFileLocation = "";
                                }
                                else
                                {
                                    string output = sageIntegrator.ErrorsImporting;
                                    if (output.Equals(""))
                                    {
                                        output = "An error occurred when posting the Order data to Sage. Error message: " + done.ToString();
                                    }
                                    string errorPath = failedFolderLocationOrders + "\\" + fileName + "Error.txt";
                                    Console.WriteLine(output);
                                    File.WriteAllText(errorPath, output);
                                    if (File.Exists(failedFolderLocationOrders + "\\" + fileName))
                                    {
                                        File.Delete(failedFolderLocationOrders + "\\" + fileName);
                                    }
                                    File.Move(file, failedFolderLocationOrders + "\\" + fileName);
                                }
                                // Each order file gets its own session, and the IsConnected check
                                // at the top of the loop reconnects for the next one.
                                sageIntegrator.Disconnect();
                            }

                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                sageIntegrator.Disconnect();
                                Console.WriteLine("Disconnected successfully");
                            }
                            catch (Exception e)
                            {
                                string output2 = "Attempted disconnect to ensure user does not remain logged in, but it failed:\n\n" + e.ToString();
                                Console.WriteLine(output2);
                            }
                            Console.WriteLine(ex);
                            string output = "SDO Generated the Following Error while adding a Sales Order: \n\n" + ex.ToString();
                            File.WriteAllText(failedFolderLocationOrders + "\\" + failedFileName + "Error.txt", output);
                            if (File.Exists(failedFolderLocationOrders + "\\" + failedFileName))
                            {
                                File.Delete(failedFolderLocationOrders + "\\" + failedFileName);
                            }
                            File.Move(failedFileLocation, failedFolderLocationOrders + "\\" + failedFileName);
                        }
                    }
                    else
                    {
                        Console.WriteLine("There are no orders to import.");
                    }
                }
                // The quote import used for the "quotes" argument. It calls CreateNewQuoteBasic
                // with the printout flag, and its note falls back to "not aviable" when
                // "Header-NOTES_2" is missing instead of throwing, as the older quote path does on
                // a missing Notes2. It uses the quote folders.
                void submitQuotesBasicToSage(bool printout)
                {
                    List<string> newFiles = IntegrationHelper.GetNewQuoteFileNames(quoteExportsDirectory, "Exported quote*.csv");
                    if (newFiles.Count > 0)
                    {
                        try
                        {
                            foreach (var file in newFiles)
                            {
                                string[] filePathTokens = file.Split('\\');
                                string fileName = filePathTokens[filePathTokens.Length - 1];
                                failedFileName = fileName;
                                failedFileLocation = file;
                                if (!sageIntegrator.IsConnected)
                                {
                                    sageIntegrator.Connect(workSpaceName, username, password);
                                }

                                Dictionary<string, List<string>> dict = IntegrationHelper.GetDictOfLists(file);
                                string docType = "Quote";
                                // The printout flag is forwarded to the quote builder. Whether it
                                // writes anything is decided inside CreateNewQuoteBasic.
                                SageDataObject300.SopPost newQuote = sageIntegrator.CreateNewQuoteBasic(dict, printout); //Create new Quote in Memory
                                bool done = false;
                                if (sageIntegrator.ErrorsImporting.Equals(""))
                                {
                                    done = newQuote.Update(); //Post the new quote to Sage
                                }

                                if (done)
                                {
                                    string output = sageIntegrator.ErrorsImporting;
                                    string targetFilename = fileName;
                                    if (File.Exists(successFolderLocationQuotes + "\\" + targetFilename))
                                    {
                                        int i = 1;
                                        targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        while (File.Exists(successFolderLocationQuotes + "\\" + targetFilename))
                                        {
                                            i = i + 1;
                                            targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        }
                                    }
                                    string customerID = SDOHelper.Read(newQuote.Header, "ACCOUNT_REF");
                                    string TelrenixName = "";
                                    // Checking the key before reading it means a posted quote
                                    // without this column still gets a results note and goes to
                                    // the success folder.
                                    if (dict.ContainsKey("Header-NOTES_2"))
                                    {
                                        TelrenixName = dict["Header-NOTES_2"][0];
                                    }
                                    else
                                    {
                                        TelrenixName = "not aviable";
                                    }
                                    string resultsPath = successFolderLocationQuotes + "\\" + targetFilename + "Results.txt";
                                    int newQuoteSageNumber = SDOHelper.Read(newQuote.Header, "ORDER_NUMBER");
                                    Console.WriteLine(output + "\n The following " + TelrenixName + " imported in to Sage as " + docType + " number: " + newQuoteSageNumber.ToString() + " at Customer: " + customerID);
                                    File.WriteAllText(resultsPath, output + "\n The following " + TelrenixName + " imported in to Sage as " + docType + " number: " + newQuoteSageNumber.ToString() + " at Customer: " + customerID);
                                    File.Move(file, successFolderLocationQuotes + "\\" + targetFilename);
                                    failedFileName = "";
                                    failedFileLocation = "";
                                }
                                else
                                {
                                    string output = sageIntegrator.ErrorsImporting;
                                    if (output.Equals(""))
                                    {
                                        output = "An error occurred when posting the Quote data to Sage. Error message: " + done.ToString();
                                    }
                                    string errorPath = failedFolderLocationQuotes + "\\" + fileName + "Error.txt";
                                    Console.WriteLine(output);
                                    File.WriteAllText(errorPath, output);
                                    if (File.Exists(failedFolderLocationQuotes + "\\" + fileName))
                                    {
                                        File.Delete(failedFolderLocationQuotes + "\\" + fileName);
                                    }
                                    File.Move(file, failedFolderLocationQuotes + "\\" + fileName);
                                }
                                sageIntegrator.Disconnect();
                            }

                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                sageIntegrator.Disconnect();
                                Console.WriteLine("Disconnected successfully");
                            }
                            catch (Exception e)
                            {
                                string output2 = "Attempted disconnect to ensure user does not remain logged in, but it failed:\n\n" + e.ToString();
                                Console.WriteLine(output2);
                            }
                            Console.WriteLine(ex);
                            string output = "SDO Generated the Following Error while adding a Quote: \n\n" + ex.ToString();
                            File.WriteAllText(failedFolderLocationQuotes + "\\" + failedFileName + "Error.txt", output);
                            if (File.Exists(failedFolderLocationQuotes + "\\" + failedFileName))
                            {
                                File.Delete(failedFolderLocationQuotes + "\\" + failedFileName);
                            }
                            File.Move(failedFileLocation, failedFolderLocationQuotes + "\\" + failedFileName);
                        }
                    }
                    else
                    {
                        Console.WriteLine("There are no quotes to import.");
                    }
                }
                // The invoice import used for the "invoices" argument. It calls
                // CreateNewInvoiceBasic with the printout flag, reads INVOICE_NUMBER and
                // "Header-NOTES_2" for the note, and uses the order success and failed folders.
                // Its catch block works out the file name again from failedFileLocation instead of
                // trusting failedFileName.
                void submitInvoiceBasicToSage(bool printout) //Performs a dictionary to Invoice post operation
                {
                    List<string> newFiles = IntegrationHelper.GetNewInvoiceFileNames(invoiceExportsDirectory, "Exported Invoice*.csv");
                    if (newFiles.Count > 0)
                    {
                        try
                        {
                            foreach (var file in newFiles)
                            {
                                // Only the path is recorded before connecting. failedFileName is
                                // set a few steps later, after parsing, so until then it may still
                                // hold the previous file's name.
                                failedFileLocation = file;
                                if (!sageIntegrator.IsConnected)
                                {
                                    sageIntegrator.Connect(workSpaceName, username, password);
                                }
                                string docType = "Invoice";
                                Dictionary<string, List<string>> dict = IntegrationHelper.GetDictOfLists(file);
                                string[] filePathTokens = file.Split('\\');
                                SageDataObject300.InvoicePost newInvoice;
                                string fileName = filePathTokens[filePathTokens.Length - 1];
                                // Set only after Connect and GetDictOfLists have succeeded. A
                                // failure in either of them leaves the older value here, which is
                                // why the catch block below does not use it.
                                failedFileName = fileName;
                                // The third argument is false on every call here. The printout
                                // flag is the one that comes from the command line.
                                newInvoice = sageIntegrator.CreateNewInvoiceBasic(dict, printout,false);
                                bool done = false;
                                int newInvoiceSageNumber = 0;
                                string TelrenixOrderID = "";
                                string customerID = "";
                                if (sageIntegrator.ErrorsImporting.Equals(""))
                                {
                                    done = newInvoice.Update();
                                }
                                if (done)
                                {
                                    newInvoiceSageNumber = SDOHelper.Read(newInvoice.Header, "INVOICE_NUMBER");
                                    customerID = SDOHelper.Read(newInvoice.Header, "ACCOUNT_REF");
                                    if (dict.ContainsKey("Header-NOTES_2"))
                                    { 
                                    TelrenixOrderID = dict["Header-NOTES_2"][0];
                                    }
                                    else
                                    {
                                    TelrenixOrderID = "not available";
                                    }
                                    string output = sageIntegrator.ErrorsImporting;
                                    string targetFilename = fileName;
                                    // Invoices posted by this path also go to the order success
                                    // folder, with the same counter suffix when a name already
                                    // exists there.
                                    if (File.Exists(successFolderLocationOrders + "\\" + targetFilename))
                                    {
                                        int i = 1;
                                        targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        while (File.Exists(successFolderLocationOrders + "\\" + targetFilename))
                                        {
                                            i = i + 1;
                                            targetFilename = fileName.Replace(".csv", "_" + Convert.ToString(i) + ".csv");
                                        }
                                    }
                                    string resultsPath = successFolderLocationOrders + "\\" + targetFilename + "Results.txt";
                                    Console.WriteLine(output + "\n The following " + TelrenixOrderID + " imported in to Sage as " + docType + " number: " + newInvoiceSageNumber + " at Customer: " + customerID);
                                    File.WriteAllText(resultsPath, output + "\n The following " + TelrenixOrderID + " imported in to Sage as " + docType + " number: " + newInvoiceSageNumber + " at Customer: " + customerID);
                                    File.Move(file, successFolderLocationOrders + "\\" + targetFilename);
                                }
                                else
                                {
                                    string output = sageIntegrator.ErrorsImporting;
                                    if (output.Equals(""))
                                    {
                                        output = "An error occurred when posting the Order data to Sage. Error message: " + done.ToString();
                                    }
                                    string errorPath = failedFolderLocationOrders + "\\" + fileName + "Error.txt";
                                    Console.WriteLine(output);
                                    File.WriteAllText(errorPath, output);
                                    if (File.Exists(failedFolderLocationOrders + "\\" + fileName))
                                    {
                                        File.Delete(failedFolderLocationOrders + "\\" + fileName);
                                    }
                                    File.Move(file, failedFolderLocationOrders + "\\" + fileName);
                                }
                                sageIntegrator.Disconnect();
                            }

                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                sageIntegrator.Disconnect();
                                Console.WriteLine("Disconnected successfully");
                            }
                            catch (Exception e)
                            {
                                string output2 = "Attempted disconnect to ensure user does not remain logged in, but it failed:\n\n" + e.ToString();
                                Console.WriteLine(output2);
                            }
                            Console.WriteLine(ex);
                            // The name is taken again from failedFileLocation, which is set first
                            // in each iteration, so a failure during Connect or parsing still
                            // names and moves the current file.
                            string[] filePathTokens = failedFileLocation.Split('\\');
                            string fileName = filePathTokens[filePathTokens.Length - 1];
                            string output = "SDO Generated the Following Error while adding a Sales Invoice: \n\n" + ex.ToString();
                            File.WriteAllText(failedFolderLocationOrders + "\\" + fileName + "Error.txt", output);
                            string newPath = failedFolderLocationOrders + "\\" + fileName;
                            // Console.Write adds no newline, so the next console output continues
                            // on the same line.
                            Console.Write("Moving file from:" + failedFileLocation + " failedFolderLocation: " + newPath);
                            if (File.Exists(newPath))
                            {
                                File.Delete(newPath);
                            }
                            File.Move(failedFileLocation, newPath);
                        }
                    }
                    else
                    {
                        Console.WriteLine("There are no invoices to import.");
                    }
                }
                // Dispatches on args[0] without regard to case, with an optional "debug" in
                // args[1] for the "orders", "invoices", "quotes" and "creditrequests" commands. No
                // arguments or an unknown command prints a message and falls back to printHelp's
                // prompt. keepWindowOpen is true only when called from printHelp, so runs started
                // from the command line exit without waiting.
                void runImports(string[] args, bool keepWindowOpen) {
                    if (args.Length > 0) //if the program is called with arguments
                    {
                        // The arguments are changed in place, so "/Orders /debug" becomes "Orders"
                        // and "debug" before the comparisons below.
                        for (int i = 0; i < args.Length; i++) {args[i]= args[i].TrimStart(new char[] {'/'});} //ramoving slash from the agument, due to inconsistnecy in passing agruments from Windows, some tends to pass slash and some don't
                        if (args[0].ToLower() == "h" || args[0].ToLower() == "help") {printHelp(); }     //else switches to the reapective inport function
                        else if (args[0].ToLower() == "all") {
                            submitOrderToSage();
                            submitCreditRequestToSage();
                            submitInvoiceToSage();
                            submitQuotesToSage();
                            submitPaymentsToSage();
                        }
                        else if (args[0].ToLower() == "ordersold") {submitOrderToSage();}
                        else if (args[0].ToLower() == "orders")
                        { 
                            // The length check guards args[1]. With only "orders" given, debug
                            // keeps its current value, which is false unless an earlier call in
                            // this process set it.
                            if (args.Length != 1 && args[1].ToLower() == "debug") {debug = true;}
                            Console.WriteLine("Basic order");                            
                            submitOrderBasicToSage(debug);
                        }
                        else if (args[0].ToLower() == "creditrequests")
                        { 
                            // debug may be set here, but submitCreditRequestToSage takes no flag,
                            // so the value only matters for later calls that pass it.
                            if (args.Length != 1 && args[1].ToLower() == "debug") { debug = true; }
                            Console.WriteLine("Credit Request");
                            submitCreditRequestToSage();
                        }
                        else if (args[0].ToLower() == "invoicesold") {
                            submitInvoiceToSage();
                        }
                        else if (args[0].ToLower() == "invoices")
                        {
                            // "invoices debug" sets the flag and passes it as printout to
                            // CreateNewInvoiceBasic through submitInvoiceBasicToSage.
                            if (args.Length != 1 && args[1].ToLower() == "debug") {debug = true;}
                            Console.WriteLine("trying to Submit as invoices"); 
                            submitInvoiceBasicToSage(debug);
                        }
                        else if (args[0].ToLower() == "quotesold") {submitQuotesToSage();}
                        else if (args[0].ToLower() == "quotes")
                        {
                            if (args.Length != 1 && args[1].ToLower() == "debug") {debug = true;}
                            submitQuotesBasicToSage(debug);
                        }
                        else if (args[0].ToLower() == "payments") {submitPaymentsToSage();}
                        else { Console.WriteLine("No valid agrument submitted"); printHelp(); }
                    }
                    else { Console.WriteLine("No agrument submitted");printHelp(); }                   
                    if (keepWindowOpen)//This piece here is to hold the Window open, should we choose to execute the SAGE conector by double clicking, depends on the keepWindowOpen boolean flag
                    {
                        Console.WriteLine("Press Enter to exit");
                        // Console.Read returns after one character. Pressing Enter is enough, and
                        // the process ends if nothing else follows.
                        Console.Read();
                    }
                }
                // Prints the options, reads one line and passes it to runImports with
                // keepWindowOpen set to true. An invalid line calls printHelp again through
                // runImports, so repeated prompts nest calls instead of looping. An empty or blank
                // line returns at once, and control goes back to the caller, which then finishes.
                void printHelp() //promts user to write in the agrument required for normal execution of the SAGE conector, used when the program is executed by double clicking, since no ageruments are passed 
                {
                    Console.WriteLine("Avaible options: ");
                    Console.WriteLine("invoices - like invoices but imporved, add second agument  /debug to print order submited in installation folder myfile.txt ");
                    Console.WriteLine("invoicesOLD - Submits Exported orders as Invoices, expected pattern: Exported order *.csv");
                    Console.WriteLine("orders - like orders but imporved, add second agument  /debug to print order submited in installation folder myfile.txt ");
                    Console.WriteLine("creditrequests - Submits Exported credit requests as negative Invoices, expected pattern: Exported credit request *.csv");
                    Console.WriteLine("ordersOLD - Submits Exported qoutes as Sales Orders type Quotes, expected pattern: Exported quote*.csv");
                    Console.WriteLine("quotes - like quotes but imporved add second agument  /debug to print order submited in installation folder myfile.txt  ");
                    Console.WriteLine("quotesOLD - Submits Exported orders as Sales Orders, expected pattern: Exported order *.csv");
                    Console.WriteLine("payments - Submits form completed as Purchase payments, expected pattern: Purchase Payment*.csv");
                    Console.WriteLine("all - Submits all of above NOTE:broken");
                    Console.WriteLine("Type in selected option followed by Enter or press Enter to close the program");
                    // The line typed here replaces the command-line arguments. For example,
                    // "invoices /debug" becomes the arguments that runImports trims and compares.
                    string input = Console.ReadLine();//choice select here     
                    // Blank input such as "   " trims to empty and returns without running
                    // anything. From the top-level call this ends the program.
                    if (String.IsNullOrEmpty(input.Trim()))
                    {
                        return;
                    }
                    // Splitting on a single space means "orders  debug", with two spaces, gives
                    // "orders", "" and "debug". args[1] is then empty, and the debug flag is not
                    // set.
                    string[] inputs = input.Split(' ');
                    Boolean KEEP_WINDOW_OPEN = true;
                    runImports(inputs, KEEP_WINDOW_OPEN); //runs execution based on desired operation
                    // runImports with keepWindowOpen already waited once for a key. This second
                    // Read makes the window wait once more before printHelp returns.
                    Console.Read();
                }

                // The top-level call passes false, so a run started with valid arguments exits
                // when its import finishes. A run with no arguments still waits on printHelp's
                // ReadLine.
                runImports(arguments, false);  //decision maker, will the sage execute further or just the input promt   will be shown

            }

            catch (Exception mainProgramThrown)
            {
                // Reached by anything not caught inside the import functions, such as an exception
                // thrown while their catch blocks move files, or a failure while reading settings
                // or creating the payment folders.
                Console.WriteLine(mainProgramThrown);
                // The same DateTime value serves both the readable date inside the note and the
                // file name, so the two cannot differ by a tick.
                DateTime d = DateTime.Now;
                string output = "At " + d.ToString("dddd, dd MMMM yyyy") + " ,the following error occured: \n" + mainProgramThrown.ToString();
                // The file name uses hyphens in the time part, for example "HH-mm", because a
                // colon is not allowed in Windows file names. Two failures in the same minute
                // write to the same file, and the later one overwrites it.
                File.WriteAllText(errorFolderLocation + "\\" + d.ToString("yyyy-MM-dd'T'HH-mm")+ "Error.txt", output);
            }
        }
    }
}
