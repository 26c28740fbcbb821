/*
 * Holds one insurance lead as a plain data object: the bank-side lead ID and source, the employee
 * and branch that raised it, the customer's contact and address details, and the insurer and
 * products offered. Every field, including the date of birth and pincode, is a plain string with
 * no validation.
 */
namespace PrideTix
{
    public class Req1
    {
        public string module { get; set; }
        public string telesmartLeadID { get; set; }
        public string branchCode { get; set; }
        public string customerDOB { get; set; }
        public string employeeName { get; set; }
        public string gender { get; set; }
        public string source { get; set; }
        public string employeeCode { get; set; }
        public string subSource { get; set; }
        public string insuranceAvailableProducts { get; set; }
        public string customerName { get; set; }
        public string contactNumber { get; set; }
        public string emailId { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string pincode { get; set; }
        public string meeting { get; set; }
        public string insuranceProvider { get; set; }
        public string insuranceProducts { get; set; }
        public string insuranceType { get; set; }

    }
}
