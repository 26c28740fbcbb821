"""Stand-in for the partner's HTTP API (addLeads and LeadStatus), which can't be reached from here.

Serves on 127.0.0.1:8081 and keeps the leads it was sent in memory while it runs.
"""
import json
from http.server import BaseHTTPRequestHandler, HTTPServer

leads = {}


class Partner(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        try:
            request = json.loads(body)
        except ValueError:
            request = None
        if self.path == "/UAT/partner/addLeads":
            self.add_leads(request)
        elif self.path == "/partner-uat/uat-external/lead-status/LeadStatus":
            self.lead_status(request)
        else:
            self.reply(404, {"error": "no such path"})

    def add_leads(self, request):
        if not isinstance(request, list) or not request:
            return self.reply(400, {"error": "the body must be a non-empty JSON array of leads"})
        if any(not isinstance(lead, dict) or not lead.get("telesmartLeadID") for lead in request):
            return self.reply(400, {"error": "every lead needs a telesmartLeadID"})
        added = []
        for lead in request:
            vendor_lead_id = str(len(leads) + 1)
            leads[vendor_lead_id] = dict(lead)
            added.append({"telesmartLeadID": lead["telesmartLeadID"], "vendor_lead_id": vendor_lead_id})
        self.reply(200, added, "200_")

    def lead_status(self, request):
        if not isinstance(request, dict) or request.get("vendor_lead_id") not in leads:
            return self.reply(404, {"error": "no lead has that vendor_lead_id"})
        leads[request["vendor_lead_id"]]["status"] = request.get("status")
        self.reply(200, {key: request.get(key) for key in ("vendor_lead_id", "bank_lead_id", "status")}, "200_")

    def reply(self, status, value, prefix=""):
        data = (prefix + json.dumps(value, separators=(",", ":"))).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


HTTPServer(("127.0.0.1", 8081), Partner).serve_forever()
