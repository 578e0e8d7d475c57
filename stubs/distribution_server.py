#!/usr/bin/env python3
# Stand-in for the vendor's distribution server, for trying MivoTro without it. Not the vendor's code.
# Serves the distribution list that DistributedProductInfoModel parses, built from index.txt,
# and the files under files/ that the list points to.
#   python3 stubs/distribution_server.py PORT
# Then set DistrServerURL to http://127.0.0.1:PORT/DriverUpdateInfo (see README.md).
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import quote, unquote, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
FILES = os.path.join(HERE, "files")


def distribution_list(base_url):
    """One section per entry of index.txt: [NameForDriverUpdate;OS;...], version, location and real size."""
    lines = []
    with open(os.path.join(HERE, "index.txt"), encoding="utf-8") as index:
        for row in index:
            row = row.strip()
            if not row or row.startswith("#"):
                continue
            name, version, file_name = (field.strip() for field in row.split("|"))
            lines += [
                "[%s]" % name,
                "DriverVersion=%s" % version,
                "DriverLocation=%s/files/%s" % (base_url, quote(file_name)),
                "DriverSize=%d" % os.path.getsize(os.path.join(FILES, file_name)),
            ]
    # The program splits the list on its own Environment.NewLine.
    return os.linesep.join(lines).encode("utf-8")


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        path = urlsplit(self.path).path
        if path == "/DriverUpdateInfo":
            self.send(200, distribution_list("http://127.0.0.1:%d" % self.server.server_port), "text/plain; charset=utf-8")
            return
        if path.startswith("/files/"):
            file_path = os.path.join(FILES, os.path.basename(unquote(path[len("/files/"):])))
            if os.path.isfile(file_path):
                with open(file_path, "rb") as served:
                    self.send(200, served.read(), "application/octet-stream")
                return
        self.send(404, b"not found", "text/plain")

    def send(self, status, body, content_type):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    if len(sys.argv) != 2:
        sys.exit("usage: distribution_server.py PORT")
    server = HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("distribution stand-in on http://127.0.0.1:%d/DriverUpdateInfo" % server.server_port, flush=True)
    server.serve_forever()
