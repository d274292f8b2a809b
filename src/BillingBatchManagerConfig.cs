using System;
using System.Collections;
using System.IO;
using System.Xml;
using Welririx.Core;

namespace Welririx.Billing
{
    /// <summary>
    /// The billing batch manager settings, in BillingBatchManager.config beside the application.
    /// </summary>
    internal static class BillingBatchManagerConfig
    {
        /// <summary>
        /// Fills the table with the settings under the node, by element name; a node that is not
        /// there leaves the table empty.
        /// </summary>
        public static Result Read(string p_sNode, ref Hashtable p_htConfigInfo)
        {
            XmlDocument lDocument = new XmlDocument { XmlResolver = null };
            lDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BillingBatchManager.config"));
            XmlElement lNode = lDocument.DocumentElement[p_sNode];
            if (lNode != null)
            {
                foreach (XmlNode lSetting in lNode.ChildNodes)
                {
                    if (lSetting is XmlElement)
                    {
                        p_htConfigInfo[lSetting.Name] = lSetting.InnerText.Trim();
                    }
                }
            }
            return Result.Success;
        }
    }
}
