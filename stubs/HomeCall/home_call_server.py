#!/usr/bin/env python3
"""Stand-in for the maker's licence / registration ("home call") web service; it refuses every call.

Not part of the product. The suite's WCF client of that service (HomeCaller and
ConnectionChecker: GetReg, Audit, SetContactInfo over BasicHttpBinding, SOAP 1.1) is pointed
at this address by a setting. Every POST gets HTTP 500 with a SOAP 1.1 Fault (faultcode
s:Client); every GET (ConnectionChecker's probe of the site) gets HTTP 403. So no licence,
lease or registration is ever granted: the free-version limits and the lease checks stay in force.

Start:  python3 stubs/HomeCall/home_call_server.py --port 6104   (--port 0 picks a free port)
Prints: Home-call stand-in listening on http://127.0.0.1:6104/   (flushed once listening)
Listens on 127.0.0.1 only.
"""
import argparse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

FAULT = """<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/"><s:Body><s:Fault>\
<faultcode>s:Client</faultcode><faultstring xml:lang="en-US">{}</faultstring>\
</s:Fault></s:Body></s:Envelope>"""


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def reply(self, status, ctype, text):
        body = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        self.reply(403, "text/plain; charset=utf-8", "Forbidden: the licence service stand-in refuses every call.\r\n")

    def do_POST(self):
        if self.headers.get("Transfer-Encoding", "").lower() == "chunked":
            while True:  # read the request to its end, so the client sees the answer, not a reset
                size = int(self.rfile.readline().split(b";")[0], 16)
                self.rfile.read(size + 2)
                if size == 0:
                    break
        else:
            self.rfile.read(int(self.headers.get("Content-Length") or 0))
        action = self.headers.get("SOAPAction", "").strip('"').rsplit("/", 1)[-1] or "call"
        text = "The licence service refuses every call (%s): this is a stand-in, no licence is granted." % action
        self.reply(500, "text/xml; charset=utf-8", FAULT.format(escape(text)))


def main():
    ap = argparse.ArgumentParser(description="Home-call (licence service) stand-in that refuses every call")
    ap.add_argument("--port", type=int, default=6104)
    port = ap.parse_args().port
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    server.daemon_threads = True
    print("Home-call stand-in listening on http://127.0.0.1:%d/" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
