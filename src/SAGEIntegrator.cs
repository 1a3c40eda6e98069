/*
 * Builds unposted Sage Data Objects posts (sales orders, quotes, invoices, credit notes and
 * purchase payments) from a CSV that has been parsed into a map from column name to that column's
 * values, one per data row. Each public builder chooses a post type, a map from CSV columns to
 * Sage fields and an optional type field, then hands all of it to CreatePost, which does the field
 * writing. Column maps come either from the fixed dictionaries below, for older exports, or from
 * "Header-" and "Item-" prefixed column names, for newer ones. Connect must succeed before any
 * builder runs, because CreatePost asks the workspace for the new post object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SageDataObject300;

namespace LanriTec
{
    // Holds the Sage Data Objects session and builds the posts that Program's importers update.
    // Each builder clears ErrorsImporting, fills a new post from the CSV's columns and returns it
    // unposted; Program calls Update only when ErrorsImporting is "".
    public class SAGEIntegrator
    {
        // The fixed columns of the older exports, each with the Sage field it fills.
        private static readonly Dictionary<string, string> OldHeaderColumns = new Dictionary<string, string>()
        {
            { "ACCOUNT_REF", "ACCOUNT_REF" },
            { "TelrenixOrderNumber", "CUST_ORDER_NUMBER" },
            { "Invoice ID", "CUST_ORDER_NUMBER" },
            { "Notes2", "NOTES_2" }
        };
        /// <summary>
        /// Item fields of the older exports, each read once per data row.
        /// </summary>
        private static readonly Dictionary<string, string> OldItemColumns = new Dictionary<string, string>()
        {
            { "STOCK_CODE", "STOCK_CODE" },
            { "DESCRIPTION", "DESCRIPTION" },
            { "QTY_ORDER", "QTY_ORDER" },
            { "UNIT_PRICE", "UNIT_PRICE" }
        };
        /// <summary>
        /// Header fields of purchase payment exports; the CSV's "ID" column fills the Sage
        /// REFERENCE field.
        /// </summary>
        private static readonly Dictionary<string, string> PaymentHeaderColumns = new Dictionary<string, string>()
        {
            { "ACCOUNT_REF", "ACCOUNT_REF" },
            { "ID", "REFERENCE" }
        };
        private static readonly Dictionary<string, string> PaymentItemColumns = new Dictionary<string, string>()
        {
            { "NET_AMOUNT", "NET_AMOUNT" },
            { "TAX_CODE", "TAX_CODE" },
            { "DETAILS", "DETAILS" }
        };

        /// <summary>
        /// One engine per integrator, which holds at most one workspace.
        /// </summary>
        private SDOEngine sdoEngine = new SDOEngine();
        private WorkSpace workSpace;

        public string WorkSpaceName { get; set; }
        public string CompanyPath { get; set; }
        public bool IsConnected { get; private set; }
        public string ErrorsImporting { get; private set; } = "";

        public void Connect(string workSpaceName, string username, string password)
        {
            // The workspace is added only on the first Connect, so a later Connect reuses it under
            // the name it was first given.
            if (workSpace == null)
            {
                workSpace = sdoEngine.Workspaces.Add(workSpaceName);
            }
            // CompanyPath must already be set. If Connect throws, IsConnected stays false.
            workSpace.Connect(CompanyPath, username, password, workSpaceName);
            IsConnected = true;
        }

        public void Disconnect()
        {
            // A second call, or a call before Connect, does nothing.
            if (IsConnected)
            {
                workSpace.Disconnect();
                IsConnected = false;
            }
        }

        // The last argument has no caller that passes true, and no behaviour.
        public SopPost CreateNewOrderBasic(Dictionary<string, List<string>> dict, bool printout, bool reserved)
        {
            // Newer exports name each field by its column, and the account column
            // Header-ACCOUNT_REF is itself among the header columns, so ACCOUNT_REF is written
            // too.
            return CreatePost("SopPost", dict, "Header-ACCOUNT_REF", PrefixedColumns(dict, "Header-"), PrefixedColumns(dict, "Item-"), printout);
        }

        public SopPost CreateNewQuoteBasic(Dictionary<string, List<string>> dict, bool printout)
        {
            // A quote is a SopPost whose ORDER_TYPE is set to DocumentType.Quote.
            return CreatePost("SopPost", dict, "Header-ACCOUNT_REF", PrefixedColumns(dict, "Header-"), PrefixedColumns(dict, "Item-"), printout, "ORDER_TYPE", DocumentType.Quote);
        }

        // The last argument has no caller that passes true, and no behaviour.
        public InvoicePost CreateNewInvoiceBasic(Dictionary<string, List<string>> dict, bool printout, bool reserved)
        {
            return CreatePost("InvoicePost", dict, "Header-ACCOUNT_REF", PrefixedColumns(dict, "Header-"), PrefixedColumns(dict, "Item-"), printout);
        }

        public InvoicePost CreateNewCreditNoteBasic(Dictionary<string, List<string>> dict, bool printout)
        {
            // A credit note is an InvoicePost whose INVOICE_TYPE_CODE is set to
            // DocumentType.CreditNote.
            return CreatePost("InvoicePost", dict, "Header-ACCOUNT_REF", PrefixedColumns(dict, "Header-"), PrefixedColumns(dict, "Item-"), printout, "INVOICE_TYPE_CODE", DocumentType.CreditNote);
        }

        public SopPost CreateNewOrder(Dictionary<string, List<string>> dict, bool printout)
        {
            // Older exports use the fixed column maps and a plain ACCOUNT_REF column.
            return CreatePost("SopPost", dict, "ACCOUNT_REF", OldHeaderColumns, OldItemColumns, printout);
        }

        public SopPost CreateNewQuote(Dictionary<string, List<string>> dict)
        {
            return CreatePost("SopPost", dict, "ACCOUNT_REF", OldHeaderColumns, OldItemColumns, false, "ORDER_TYPE", DocumentType.Quote);
        }

        public InvoicePost CreateNewInvoice(Dictionary<string, List<string>> dict)
        {
            return CreatePost("InvoicePost", dict, "ACCOUNT_REF", OldHeaderColumns, OldItemColumns, false);
        }

        public TransactionPost CreateNewPurchaseRecord(Dictionary<string, List<string>> dict)
        {
            // A purchase payment is a TransactionPost whose TYPE is set to
            // DocumentType.PurchasePayment, with one item per row holding amount, tax code and
            // details.
            return CreatePost("TransactionPost", dict, "ACCOUNT_REF", PaymentHeaderColumns, PaymentItemColumns, false, "TYPE", DocumentType.PurchasePayment);
        }

        public string GetPurchasePaymentUNIQUE_REF(TransactionPost post)
        {
            // CreatePost never writes UNIQUE_REF, so this returns only what the post's own update
            // put there.
            return SDOHelper.Read(post.Header, "UNIQUE_REF").ToString();
        }

        // "Header-FIELD" and "Item-FIELD" columns, each with the FIELD it fills.
        private static Dictionary<string, string> PrefixedColumns(Dictionary<string, List<string>> dict, string prefix)
        {
            // The match is case-sensitive. For example, keys "Header-ACCOUNT_REF",
            // "Item-STOCK_CODE" and "TelrenixOrderNumber" with the prefix "Header-" give only
            // {"Header-ACCOUNT_REF": "ACCOUNT_REF"}.
            Dictionary<string, string> columns = new Dictionary<string, string>();
            foreach (string column in dict.Keys)
            {
                if (column.StartsWith(prefix))
                {
                    columns[column] = column.Substring(prefix.Length);
                }
            }
            return columns;
        }

        // Header fields come from the first data row, and each data row gives one item. Absent
        // columns are skipped; an absent account column is an import error.
        private dynamic CreatePost(string objectName, Dictionary<string, List<string>> dict, string accountColumn,
            Dictionary<string, string> headerColumns, Dictionary<string, string> itemColumns, bool printout,
            string typeField = null, DocumentType typeValue = 0)
        {
            // Cleared first, so an error from an earlier file never carries over to this one.
            ErrorsImporting = "";
            // Created before the account check, so the error path still returns a post. It is
            // never filled, and the caller tells it apart only by ErrorsImporting.
            dynamic post = workSpace.CreateObject(objectName);
            if (!dict.ContainsKey(accountColumn))
            {
                ErrorsImporting = "The file has no " + accountColumn + " column, so it has no account to post to.";
                return post;
            }
            // Text of every field written, saved to myfile.txt when printout is true.
            StringBuilder written = new StringBuilder("Header\n");
            // Fields are written in the map's enumeration order. In the older map,
            // TelrenixOrderNumber and Invoice ID both fill CUST_ORDER_NUMBER.
            foreach (KeyValuePair<string, string> column in headerColumns)
            {
                if (dict.ContainsKey(column.Key))
                {
                    // Header values come from row 0, so each present header column must hold at
                    // least one value, or the indexer throws.
                    SDOHelper.Write(post.Header, column.Value, dict[column.Key][0]);
                    written.Append(column.Value + ": " + dict[column.Key][0] + "\n");
                }
            }
            if (typeField != null)
            {
                // The enum value is written as is, and the log shows its name, e.g. "ORDER_TYPE:
                // Quote".
                SDOHelper.Write(post.Header, typeField, typeValue);
                written.Append(typeField + ": " + typeValue + "\n");
            }
            // The account column sets the row count. Every other present item column is indexed by
            // the same row, so a shorter list throws ArgumentOutOfRangeException. Two data rows
            // give "Item 1" and "Item 2".
            for (int row = 0; row < dict[accountColumn].Count; row++)
            {
                dynamic item = null;
                foreach (KeyValuePair<string, string> column in itemColumns)
                {
                    if (dict.ContainsKey(column.Key))
                    {
                        // An item is added only when the row has at least one present item column,
                        // so a file with no item columns gives a post with no items.
                        if (item == null)
                        {
                            item = post.Items.Add();
                            written.Append("Item " + (row + 1) + "\n");
                        }
                        SDOHelper.Write(item, column.Value, dict[column.Key][row]);
                        written.Append(column.Value + ": " + dict[column.Key][row] + "\n");
                    }
                }
            }
            if (printout)
            {
                // Overwrites myfile.txt in the program's base folder on each call. For one row
                // with ACME01 and WID-1 it holds "Header\nACCOUNT_REF: ACME01\nItem 1\nSTOCK_CODE:
                // WID-1\n".
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "myfile.txt"), written.ToString());
            }
            return post;
        }
    }
}
