// Stand-in for the Welririx framework (the product's host, not to be had here): its database, here
// one System.Data DataSet file named by the setting Welririx.DataFile. Rows are matched in code.
using System;
using System.Configuration;
using System.Data;
using System.IO;

namespace Welririx.Core
{
    public static class DataStore
    {
        private static readonly object s_Lock = new object();
        private static string s_sFilePath;

        public static string FilePath
        {
            get
            {
                return s_sFilePath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    ConfigurationManager.AppSettings["Welririx.DataFile"] ?? "App_Data/Welririx.xml");
            }
            set { s_sFilePath = value; }
        }

        public static DataSet Load()
        {
            lock (s_Lock)
            {
                DataSet lData = new DataSet();
                lData.ReadXml(FilePath);
                return lData;
            }
        }

        public static void Save(DataSet p_Data)
        {
            lock (s_Lock)
            {
                p_Data.WriteXml(FilePath);
            }
        }

        /// <summary>
        /// One more than the highest key in the column, so a new row never takes a key in use.
        /// </summary>
        public static int NextKey(DataTable p_Table, string p_sColumn)
        {
            int liKey = 0;
            foreach (DataRow lRow in p_Table.Rows)
            {
                liKey = Math.Max(liKey, Converter.CastToInt(lRow[p_sColumn]));
            }
            return liKey + 1;
        }
    }
}
