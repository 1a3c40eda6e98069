/*
 * Reads a CSV file into one list of values per column, and finds export files in a work folder by
 * wildcard pattern. GetDictOfLists takes the first record as the header, then appends each later
 * row's fields to the list under their header, so every list holds its column's values in row
 * order. The purchase payment, quote, credit request and invoice finders only pass their own
 * default pattern to GetNewOrderFileNames, which searches the top folder alone and returns full
 * paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CsvHelper;
using System.Configuration;
using System.Globalization;


namespace LanriTec
{
    public class IntegrationHelper
    {

        public static Dictionary<string,List<string>> GetDictOfLists(string fileLocation)
        {
            Dictionary<string, List<string>> columnDict = new Dictionary<string, List<string>>();
                       
            using (StreamReader streamReader = new StreamReader(fileLocation))
            {
                using (CsvReader csvReader = new CsvReader(streamReader, CultureInfo.InvariantCulture))
                {
                    csvReader.Configuration.Delimiter = ",";
                    // The first Read must come before ReadHeader, or there is no record to take
                    // the header from.
                    csvReader.Read();
                    csvReader.ReadHeader();
                    string[] headerRecord = csvReader.Context.HeaderRecord;
                    int numCols = headerRecord.Length;

                    // With a header and no data rows this loop never runs and the dictionary comes
                    // back empty, because lists are created only when the first value arrives.
                    while (csvReader.Read())
                    {
                        string[] row = new string[numCols];
                        int i = 0;
                        foreach (string header in headerRecord)
                        {
                            row[i] = csvReader.GetField<string>(header);
                            // Duplicate header names share one key, so that list gets one value
                            // per occurrence in each row.
                            if (columnDict.ContainsKey(header))
                            {
                                columnDict[header].Add(row[i]);
                            }
                            else
                            {
                                columnDict[header] = new List<string>() { row[i] };
                            }
                            i++;
                        }
                    }

                }
            }

            return columnDict;
        }

        public static List<String> GetNewOrderFileNames(string workDirectory,string namePattern = "Exported order*.csv")
        {
            DirectoryInfo d = new DirectoryInfo(workDirectory);
            List<string> orderFileNames = new List<string>();
            string[] files = Directory.GetFiles(workDirectory, namePattern, SearchOption.TopDirectoryOnly);
            // No match gives an empty list, not null.
            if (files.Length == 0)
            {
                
                return orderFileNames;
            }
            else
            {
                // Matches the same pattern in the same folder without subfolders, so the result is
                // full paths of the top-level files found, separated with backslashes as the
                // importers expect.
                FileInfo[] Files = d.GetFiles(namePattern);
                foreach (FileInfo file in Files)
                {
                    // On a platform whose separator is '/', a path such as /data/Exported order
                    // 1.csv becomes \data\Exported order 1.csv; on Windows the path is unchanged.
                    orderFileNames.Add(file.FullName.Replace(Path.DirectorySeparatorChar, '\\'));
                }
                return orderFileNames;
            }
        }

        public static List<String> GetNewPurchasePaymentFileNames(string workDirectory, string namePattern = "Purchase Payment*.csv")
        {
            // Same search and path form as order files, with only the default pattern differing.
            return GetNewOrderFileNames(workDirectory, namePattern);
        }

        public static List<String> GetNewQuoteFileNames(string workDirectory, string namePattern = "Exported quote*.csv")
        {
            return GetNewOrderFileNames(workDirectory, namePattern);
        }

        public static List<String> GetNewCreditRequestFileNames(string workDirectory, string namePattern = "Exported credit request*.csv")
        {
            return GetNewOrderFileNames(workDirectory, namePattern);
        }

        public static List<String> GetNewInvoiceFileNames(string workDirectory, string namePattern = "Exported Invoice*.csv")
        {
            return GetNewOrderFileNames(workDirectory, namePattern);
        }

        
    }
}
