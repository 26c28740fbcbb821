/*
 * Holds one policy-status update for a lead as a plain data object with only auto-properties and
 * no logic. Every field is a string, including amounts, commission, terms and the update time, so
 * callers must format numbers and dates themselves before filling it.
 */
namespace PrideTix
{
    public class Request
    {
        public string agent_code { get; set; }
        public string agent_name { get; set; }
        public string agent_phone { get; set; }
        public string bank_lead_id { get; set; }
        public string branch_code { get; set; }
        public string description { get; set; }
        public string policy_amt { get; set; }
        public string policy_commission { get; set; }
        public string policy_name { get; set; }
        public string policy_number { get; set; }
        public string policy_payment_term { get; set; }
        public string policy_premium { get; set; }
        public string policy_term { get; set; }
        public string product_pitched { get; set; }
        public string status { get; set; }
        public string updated_date_time { get; set; }
        public string vendor_lead_id { get; set; }

    }
}
