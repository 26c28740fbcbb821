using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using MySqlConnector;
using Xunit;

namespace PrideTix.Tests
{
    // Talks HTTP to the service as ./start leaves it (nginx, fastcgi-mono-server4, MariaDB and the
    // partner stand-in) and reads the log rows that each call leaves.
    public class ServiceTests
    {
        const string Service = "http://127.0.0.1:8080/Service1.svc/";
        const string AddLeadsUrl = "http://127.0.0.1:8081/UAT/partner/addLeads";
        const string LeadStatusUrl = "http://127.0.0.1:8081/partner-uat/uat-external/lead-status/LeadStatus";
        /// <summary>
        /// One client is shared by every test, and its async calls are blocked on with .Result.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        static HttpResponseMessage Post(string url, string json)
        {
            // No status check is made here, so error replies come back for the caller to assert
            // on.
            return client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).Result;
        }

        static string Body(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        // Checks the two newest log rows: the inbound call, then its forward to the partner.
        static void AssertLogged(string operation, string partnerUrl, string requestPart, string reply)
        {
            // The query returns newest first and each row is inserted at the front, so the order
            // flips: log ids 8 then 7 end up as [7, 8], making rows[0] the inbound call and
            // rows[1] the partner forward.
            var rows = new List<string[]>();
            using (var connection = new MySqlConnection("Server=127.0.0.1;Database=pridetix;User ID=pridetix;Password=pridetix"))
            {
                connection.Open();
                var command = new MySqlCommand("SELECT request_uri, request_message, response_message FROM ServiceLog ORDER BY log_id DESC LIMIT 2", connection);
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Insert(0, new[] { reader.GetString(0), reader.GetString(1), reader.GetString(2) });
            }
            // Only the path tail is compared, so the host part of the logged URI does not matter.
            Assert.EndsWith("/Service1.svc/" + operation, rows[0][0]);
            Assert.Equal(partnerUrl, rows[1][0]);
            // The service must forward the request body unchanged for both rows to match.
            Assert.Equal(rows[0][1], rows[1][1]);
            Assert.All(rows, row => Assert.Contains(requestPart, row[1]));
            Assert.All(rows, row => Assert.Equal(reply, row[2]));
        }

        static JsonElement AddLeads(params string[] ids)
        {
            // Two ids serialize to a JSON array of two objects, each with telesmartLeadID and
            // customerName.
            var response = Post(Service + "Leaddetails", JsonSerializer.Serialize(Array.ConvertAll(ids, id => new { telesmartLeadID = id, customerName = "Asha" })));
            Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
            string body = Body(response);
            // Only the first id is looked for in the logged requests.
            AssertLogged("Leaddetails", AddLeadsUrl, "\"telesmartLeadID\":\"" + ids[0] + "\"", body);
            return JsonDocument.Parse(body).RootElement;
        }

        [Fact]
        public void Leaddetails_relays_the_leads_and_logs_the_partner_reply()
        {
            string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString();
            JsonElement added = AddLeads(first, second);
            Assert.Equal(2, added.GetArrayLength());
            Assert.Equal(first, added[0].GetProperty("telesmartLeadID").GetString());
            Assert.Equal(second, added[1].GetProperty("telesmartLeadID").GetString());
        }

        [Fact]
        public void Leadstatus_relays_the_update_and_logs_the_partner_reply()
        {
            string bankLeadId = Guid.NewGuid().ToString();
            // The vendor id comes from the partner's reply to Leaddetails, so this lead exists
            // before its status is sent.
            string vendorLeadId = AddLeads(bankLeadId)[0].GetProperty("vendor_lead_id").GetString();
            string expected = JsonSerializer.Serialize(new { vendor_lead_id = vendorLeadId, bank_lead_id = bankLeadId, status = "Converted" });
            var response = Post(Service + "Leadstatus", expected);
            Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
            // The expected body is the request itself, because the partner's success reply here
            // echoes it.
            Assert.Equal(expected, Body(response));
            AssertLogged("Leadstatus", LeadStatusUrl, "\"bank_lead_id\":\"" + bankLeadId + "\"", expected);
        }

        [Theory]
        [InlineData("Leaddetails", AddLeadsUrl, "[]", "[]")]
        [InlineData("Leadstatus", LeadStatusUrl, "{\"vendor_lead_id\":\"unknown\"}", "\"vendor_lead_id\":\"unknown\"")]
        public void A_partner_error_status_gives_back_its_error_body_as_502(string operation, string partnerUrl, string json, string requestPart)
        {
            // Posting directly first confirms that this body makes the partner fail: an empty lead
            // array, or an unknown vendor id.
            var partner = Post(partnerUrl, json);
            Assert.False(partner.IsSuccessStatusCode);
            var response = Post(Service + operation, json);
            Assert.Equal(HttpStatusCode.BadGateway, response.StatusCode);
            string reply = Body(response);
            // The partner's error body must reach the caller unchanged.
            Assert.Equal(Body(partner), reply);
            AssertLogged(operation, partnerUrl, requestPart, reply);
        }

        [Fact]
        public void An_unreachable_partner_gives_back_the_connection_error_as_502()
        {
            // Walks up from the build output until it reaches the directory that holds the start
            // script.
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start"))) root = Path.GetDirectoryName(root);
            string pidFile = Path.Combine(root, ".run", "partner.pid");
            using (var partner = Process.GetProcessById(int.Parse(File.ReadAllText(pidFile))))
            {
                partner.Kill();
                partner.WaitForExit();
            }
            try
            {
                string id = Guid.NewGuid().ToString();
                // Built by hand, with no customerName.
                var response = Post(Service + "Leaddetails", "[{\"telesmartLeadID\":\"" + id + "\"}]");
                Assert.Equal(HttpStatusCode.BadGateway, response.StatusCode);
                string reply = Body(response);
                Assert.Contains("Connection refused", reply);
                AssertLogged("Leaddetails", AddLeadsUrl, id, reply);
            }
            finally
            {
                // Restarts the partner in the background and writes its new pid, so later tests
                // can find it.
                var start = new ProcessStartInfo("bash", new[] { "-c", "python3 stubs/partner.py >> .run/partner.log 2>&1 & echo $! > .run/partner.pid" }) { WorkingDirectory = root };
                Process.Start(start).WaitForExit();
                // Waits up to 50 × 100 ms, about 5 seconds, for port 8081 to accept; it does not
                // fail if it never does.
                for (int i = 0; i < 50 && !Connects(); i++) Thread.Sleep(100);
            }
        }

        static bool Connects()
        {
            // A refused connection shows up as SocketException.
            try { new TcpClient("127.0.0.1", 8081).Dispose(); return true; }
            catch (SocketException) { return false; }
        }
    }
}
