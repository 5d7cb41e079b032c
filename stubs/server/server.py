#!/usr/bin/env python3
"""Stand-in for the program's own web services (www.toolbox-service.example, www.update-server.example,
www.help-portal.example), which can't be had here. It answers on 127.0.0.1 as an HTTP proxy: start the
program with http_proxy=http://127.0.0.1:<port>; https attempts (CONNECT) are refused, so the program's own
http fallback is what gets answered.

    python3 stubs/server/server.py [port]      (default 8765)

`SettingApi.ashx?action=<name>` is answered by the ACTIONS of the modules beside this file (update.py,
account.py, chat.py), "<host>/<path>" by their FILES (computed files, such as update.py's info.txt); any
other path is served from data/<host>/<path>."""
import http.server
import importlib
import os
import sys
import urllib.parse

HERE = os.path.dirname(os.path.abspath(__file__))
DATA = os.path.join(HERE, "data")
ACTIONS = {}
FILES = {}
for module in ("update", "account", "chat"):
    try:
        loaded = importlib.import_module(module)
    except ImportError:
        continue
    ACTIONS.update(loaded.ACTIONS)
    FILES.update(getattr(loaded, "FILES", {}))


class Handler(http.server.BaseHTTPRequestHandler):
    def do_CONNECT(self):
        self.send_error(405, "https is not served here")

    def do_GET(self):
        self.answer(b"")

    def do_POST(self):
        self.answer(self.rfile.read(int(self.headers.get("Content-Length") or 0)))

    def answer(self, body):
        url = urllib.parse.urlsplit(self.path)
        host = (url.netloc or self.headers.get("Host", "")).split(":")[0]
        query = dict(urllib.parse.parse_qsl(url.query))
        if url.path.endswith("/SettingApi.ashx"):
            action = ACTIONS.get(query.get("action"))
            if action is None:
                return self.send_error(404, "unknown action")
            status, content_type, data = action(query, body)
        elif host + url.path in FILES:
            status, content_type, data = FILES[host + url.path](query, body)
        else:
            path = os.path.normpath(os.path.join(DATA, host, url.path.lstrip("/")))
            if not path.startswith(DATA + os.sep) or not os.path.isfile(path):
                return self.send_error(404)
            with open(path, "rb") as f:
                status, content_type, data = 200, "application/octet-stream", f.read()
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
