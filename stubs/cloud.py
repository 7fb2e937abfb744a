#!/usr/bin/env python3
# Stand-in for the vendor's cloud, for tests and tries on this machine (127.0.0.1 only).
# python3 stubs/cloud.py PORT FOLDER EMAIL:PASSWORD... prints its address (PORT 0: a free port).
# POST /token gives a listed account a new token; any other POST (/images?name=N) stores the
# body as FOLDER/N for a token that it gave.
import json, os, sys, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

folder, accounts, tokens = sys.argv[2], dict(a.split(":", 1) for a in sys.argv[3:]), set()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        url = urlparse(self.path)
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if url.path == "/token":
            form = {key: values[0] for key, values in parse_qs(body.decode()).items()}
            if "email" not in form or accounts.get(form["email"]) != form.get("password"):
                return self.answer(401, {"error": "refused"})
            token = uuid.uuid4().hex
            tokens.add(token)
            return self.answer(200, {"token": token})
        if self.headers.get("Authorization", "").removeprefix("Bearer ") not in tokens:
            return self.answer(401, {"error": "not signed in"})
        name = os.path.basename(parse_qs(url.query)["name"][0])
        with open(os.path.join(folder, name), "wb") as f:
            f.write(body)
        self.answer(200, {"name": name, "bytes": len(body)})

    def answer(self, status, content):
        data = json.dumps(content).encode()
        self.send_response(status)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
print("http://127.0.0.1:%d" % server.server_port, flush=True)
server.serve_forever()
