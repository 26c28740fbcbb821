/*
 * Relays lead requests to a partner API and logs each exchange. Each operation serializes its
 * bound input back to JSON and writes two service-log entries, one for the inbound URL and one for
 * the partner URL. It then forwards the JSON to a partner endpoint read from app settings, stores
 * the partner's reply on both entries, and returns that reply as JSON text. A DAL, an APIRequest
 * and one Hashtable are created per call, and the Hashtable is cleared and refilled before each
 * stored-procedure call. Any exception becomes a 500 whose body is the exception message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.Script.Serialization;
using System.Text;
using System.ServiceModel.Web;
using System.ServiceModel.Channels;
using System.Collections;
using Microsoft.Win32;

namespace PrideTix
{
    public class Service1 : IService1
    {
        public Message leaddetails(List<Req1> leads)
        {
            string reqstring = string.Empty;
            string response = string.Empty;
            // A missing addLeadsUrl setting falls back to the built-in default endpoint.
            string url = System.Configuration.ConfigurationManager.AppSettings["addLeadsUrl"] ?? "https://leads-uat.example/UAT/partner/addLeads";
            APIRequest apiRequest = new APIRequest();
            Hashtable hashtable_parameters = new Hashtable();
            DAL dal = new DAL();
            try
            {
                // The logged and forwarded text is the serializer's output from the bound objects,
                // not the exact bytes the caller sent.
                reqstring = new JavaScriptSerializer().Serialize(leads);

                // Clearing is required because Hashtable.Add throws on a duplicate key, and every
                // call here reuses the same parameter names.
                hashtable_parameters.Clear();
                hashtable_parameters.Add("@RequestUri", HttpContext.Current.Request.Url.ToString());
                hashtable_parameters.Add("@RequestMessage", reqstring);
                // The returned value is passed later as @Id to SP_UpdateLogs, so the partner's
                // reply is attached to this inbound entry.
                int id = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hashtable_parameters);

                hashtable_parameters.Clear();
                hashtable_parameters.Add("@RequestUri", url);
                hashtable_parameters.Add("@RequestMessage", reqstring);
                // A second entry records the same body against the outbound partner URL.
                int insertedid = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hashtable_parameters);

                // The partner's reply comes back through the ref argument; a failed call (an error
                // status or no answer) is passed on as 502 with that reply as the body.
                if (!apiRequest.callApi(url, reqstring, ref response))
                    WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.BadGateway;

                // Every occurrence of "200_" is removed, not just a leading one; "200_{...}"
                // becomes "{...}".
                response = response.Replace("200_", "");

                hashtable_parameters.Clear();
                hashtable_parameters.Add("@Id", id);
                hashtable_parameters.Add("@ResMessage", response);
                // Both entries get the same cleaned reply. If any insert or update throws, the
                // catch returns 500, and entries already written keep whatever they hold.
                dal.execute_sprc("SP_UpdateLogs", hashtable_parameters);

                hashtable_parameters.Clear();
                hashtable_parameters.Add("@Id", insertedid);
                hashtable_parameters.Add("@ResMessage", response);
                dal.execute_sprc("SP_UpdateLogs", hashtable_parameters);

                // The status stays 200 unless the partner call failed and 502 was set above.
                return WebOperationContext.Current.CreateTextResponse(response, "application/json; charset=utf-8", Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // The body is the bare exception message, sent under the same JSON content type.
                response = ex.Message;
                WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.InternalServerError;
                return WebOperationContext.Current.CreateTextResponse(response, "application/json; charset=utf-8", Encoding.UTF8);
            }
        }

        /// <summary>
        /// Follows the same log, forward and update steps as leaddetails, but for a single status
        /// request.
        /// </summary>
        public Message leadstatus(Request request)
        {
            string reqstring = string.Empty;
            string response = string.Empty;
            // A missing leadStatusUrl setting falls back to the built-in default endpoint.
            string url = System.Configuration.ConfigurationManager.AppSettings["leadStatusUrl"] ?? "https://partner-api-uat.example/partner-uat/uat-external/lead-status/LeadStatus";
            APIRequest apiRequest = new APIRequest();
            Hashtable hashtable_parameters = new Hashtable();
            DAL dal = new DAL();
            try
            {
                // A single Request is serialized, so the forwarded body is a JSON object rather
                // than an array.
                reqstring = new JavaScriptSerializer().Serialize(request);

                hashtable_parameters.Clear();
                hashtable_parameters.Add("@RequestUri", HttpContext.Current.Request.Url.ToString());
                hashtable_parameters.Add("@RequestMessage", reqstring);
                int id = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hashtable_parameters);

                hashtable_parameters.Clear();
                hashtable_parameters.Add("@RequestUri", url);
                hashtable_parameters.Add("@RequestMessage", reqstring);
                int insertedid = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hashtable_parameters);

                // The reply arrives through the ref argument as in leaddetails, and a false result
                // turns the response into 502.
                if (!apiRequest.callApi(url, reqstring, ref response))
                    WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.BadGateway;

                // The same "200_" stripping applies before logging and returning.
                response = response.Replace("200_", "");

                hashtable_parameters.Clear();
                hashtable_parameters.Add("@Id", id);
                hashtable_parameters.Add("@ResMessage", response);
                dal.execute_sprc("SP_UpdateLogs", hashtable_parameters);

                hashtable_parameters.Clear();
                hashtable_parameters.Add("@Id", insertedid);
                hashtable_parameters.Add("@ResMessage", response);
                dal.execute_sprc("SP_UpdateLogs", hashtable_parameters);

                // The caller receives the partner's cleaned reply with whatever status was set
                // above.
                return WebOperationContext.Current.CreateTextResponse(response, "application/json; charset=utf-8", Encoding.UTF8);
            }
            catch (Exception ex)
            {
                response = ex.Message;
                WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.InternalServerError;
                return WebOperationContext.Current.CreateTextResponse(response, "application/json; charset=utf-8", Encoding.UTF8);
            }
        }
    }
}
