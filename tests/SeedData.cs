/*
 * Gives each test its own copy of the seed file and lets a test change single cells in it before
 * the code under test reads them. DataStore.FilePath is shared static state, so test
 * parallelization is off for the whole assembly.
 */
using System;
using System.Data;
using System.IO;
using Welririx.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Billing.Tests
{
    /// <summary>
    /// Points the in-process tests at a fresh copy of the seed data file.
    /// </summary>
    public static class SeedData
    {
        public static void Copy()
        {
            string lsPath = Path.Combine(Path.GetTempPath(), "welririx-billing-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Welririx.xml"), lsPath);
            DataStore.FilePath = lsPath;
        }

        public static void Edit(string p_sTable, string p_sKeyColumn, string p_sKey, string p_sColumn, string p_sValue)
        {
            DataSet lData = DataStore.Load();
            foreach (DataRow lRow in lData.Tables[p_sTable].Rows)
            {
                // Every row whose key matches is changed; if none match, nothing changes but the
                // data is still saved.
                if ((string)lRow[p_sKeyColumn] == p_sKey)
                {
                    lRow[p_sColumn] = p_sValue;
                }
            }
            DataStore.Save(lData);
        }
    }
}
