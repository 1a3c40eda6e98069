// Stand-in for Sage 50 Accounts' Sage Data Objects COM library (SageDataObject300). The real one
// needs the Windows host program, which can't be had here. It holds only what LanriTec's
// SAGEIntegrator and SDOHelper call: a workspace connects to a company folder, and each post's
// Update numbers it and appends it as one line to ledger.txt in that folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace SageDataObject300
{
    public class SDOEngine
    {
        public Workspaces Workspaces { get; } = new Workspaces();
    }

    public class Workspaces
    {
        public WorkSpace Add(object name)
        {
            return new WorkSpace();
        }
    }

    public class WorkSpace
    {
        private string companyPath;

        public void Connect(string dataPath, string userName, string password, object name)
        {
            if (!Directory.Exists(dataPath))
            {
                throw new DirectoryNotFoundException("No Sage company data found at " + dataPath);
            }
            companyPath = dataPath;
        }

        public void Disconnect()
        {
            companyPath = null;
        }

        public object CreateObject(string objectName)
        {
            if (companyPath == null)
            {
                throw new InvalidOperationException("The workspace is not connected.");
            }
            if (objectName == "SopPost")
            {
                return new SopPost(companyPath);
            }
            if (objectName == "InvoicePost")
            {
                return new InvoicePost(companyPath);
            }
            if (objectName == "TransactionPost")
            {
                return new TransactionPost(companyPath);
            }
            throw new ArgumentException("Unknown object: " + objectName);
        }
    }

    // The type values that SAGEIntegrator writes into a post's header.
    public enum DocumentType
    {
        Quote = 1,
        CreditNote = 2,
        PurchasePayment = 3
    }

    public class Field
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class Fields
    {
        private List<Field> fields = new List<Field>();

        public Field Item(object name)
        {
            foreach (Field field in fields)
            {
                if (field.Name == (string)name)
                {
                    return field;
                }
            }
            Field newField = new Field() { Name = (string)name };
            fields.Add(newField);
            return newField;
        }

        public override string ToString()
        {
            List<string> pairs = new List<string>();
            foreach (Field field in fields)
            {
                pairs.Add(field.Name + "=" + field.Value);
            }
            return String.Join("; ", pairs);
        }
    }

    public class Record
    {
        public Fields Fields { get; } = new Fields();
    }

    public class Items
    {
        internal List<Record> Records { get; } = new List<Record>();

        public Record Add()
        {
            Record record = new Record();
            Records.Add(record);
            return record;
        }
    }

    public abstract class Post
    {
        private string companyPath;
        private string numberField;

        protected Post(string companyPath, string numberField)
        {
            this.companyPath = companyPath;
            this.numberField = numberField;
        }

        public Record Header { get; } = new Record();
        public Items Items { get; } = new Items();

        // Numbers the post after the last one of its kind in the ledger, then appends it there.
        public bool Update()
        {
            string ledgerPath = Path.Combine(companyPath, "ledger.txt");
            string kind = GetType().Name;
            int number = 1;
            if (File.Exists(ledgerPath))
            {
                foreach (string line in File.ReadAllLines(ledgerPath))
                {
                    if (line.StartsWith(kind + " | "))
                    {
                        number = number + 1;
                    }
                }
            }
            Header.Fields.Item(numberField).Value = number;
            string entry = kind + " | " + Header.Fields;
            foreach (Record item in Items.Records)
            {
                entry = entry + " | " + item.Fields;
            }
            File.AppendAllText(ledgerPath, entry + Environment.NewLine);
            // This always returns true here; the real Sage Data Objects Update returns false when
            // a post is rejected, which this stub never does.
            return true;
        }
    }

    public class SopPost : Post
    {
        public SopPost(string companyPath) : base(companyPath, "ORDER_NUMBER") { }
    }

    public class InvoicePost : Post
    {
        public InvoicePost(string companyPath) : base(companyPath, "INVOICE_NUMBER") { }
    }

    public class TransactionPost : Post
    {
        public TransactionPost(string companyPath) : base(companyPath, "UNIQUE_REF") { }
    }
}
