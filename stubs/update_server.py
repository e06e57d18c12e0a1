#!/usr/bin/env python3
"""Stand-in for the update server that CheckUpdate's MyCheckUpdate.CheckUp posts to.

Usage: update_server.py PORT LATEST_VERSION DOWNLOAD_URL [RETIRED_VERSION ...]

Listens on 127.0.0.1 at PORT (0 takes a free port) and prints "listening on PORT" once it does.
A POST carries the form field update=<base64 of oldversion|cmac|exeName|mainName>, URL-encoded as
form fields are. The answer, in base64, is "true|<download url>" when the posted version is older
than the latest, "GoodBye|" when it is a retired one, and "false|" otherwise.
"""
import base64
import re
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs


def version(text):
    return [int(part) for part in re.findall(r'\d+', text)]


class UpdateHandler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0))).decode('ascii')
        posted = base64.b64decode(parse_qs(body)['update'][0]).decode('ascii')
        old_version = posted.split('|')[0]
        if old_version in self.server.retired:
            answer = 'GoodBye|'
        elif version(old_version) < version(self.server.latest):
            answer = 'true|' + self.server.download_url
        else:
            answer = 'false|'
        data = base64.b64encode(answer.encode('ascii'))
        self.send_response(200)
        self.send_header('Content-Type', 'text/plain')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)


def main():
    port, latest, download_url = int(sys.argv[1]), sys.argv[2], sys.argv[3]
    server = HTTPServer(('127.0.0.1', port), UpdateHandler)
    server.latest, server.download_url, server.retired = latest, download_url, sys.argv[4:]
    print('listening on %d' % server.server_port, flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
