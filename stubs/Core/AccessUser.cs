// Stand-in for the Welririx framework (the product's host, not to be had here): the signed-in user.
// Every licence check answers no; the employee ID comes from the setting Welririx.EmployeeID.
using System.Configuration;
using Welririx.Core.Business;

namespace Welririx.Core.AccessControl
{
    public interface IAccessUser
    {
        Employee Employee { get; }
        bool HasLicense(string p_sLicense);
        bool HasPurchasedServerLicense(string p_sLicense);
    }

    public class Employee
    {
        public string EmployeeID { get; set; }
    }

    public class AccessUser : IAccessUser
    {
        private readonly Employee m_Employee = new Employee
        {
            EmployeeID = ConfigurationManager.AppSettings["Welririx.EmployeeID"] ?? NullDefault.StringDefault
        };

        public Employee Employee
        {
            get { return m_Employee; }
        }

        public bool HasLicense(string p_sLicense)
        {
            return false;
        }

        public bool HasPurchasedServerLicense(string p_sLicense)
        {
            return false;
        }
    }
}
