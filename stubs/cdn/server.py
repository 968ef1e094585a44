#!/usr/bin/env python3
"""Stand-in for the game's content update server.

The real one is  http://cdn.gamestudio.example/uhog/<game>/update_N.zip
(UpdateHandler.GetFullURI; <game> is the 6th dot-separated part of
Application.identifier, lower-cased). UpdateHandler asks it:
  - HEAD update_1.zip, update_2.zip, ... until one fails (non-2xx) or has
    Content-Length 0; the sum of Content-Lengths is the download size;
  - GET update_N.zip (through WWW) for each one, writes it to
    persistentDataPath and unzips it there with lzip.decompress_File.
In beta mode (PlayerPrefs "downloadBeta") it asks _update_N.zip?test<random>.

This server answers HEAD and GET on 127.0.0.1 by the URL's path, whether the
request line carries a path (GET /uhog/x/update_1.zip) or a whole URL
(GET http://cdn.gamestudio.example/uhog/x/update_1.zip, as through a proxy),
so the game is pointed at it with  http_proxy=http://127.0.0.1:PORT.
The query string is ignored and any <game> name is accepted.

/uhog/<game>/update_N.zip is the folder stubs/cdn/update_N/ zipped on the fly
(paths relative to that folder); likewise _update_N.zip from _update_N/.
Anything else, including past the last update, is 404.

Usage:  python3 stubs/cdn/server.py [PORT] [--fail-get] [--quiet]
"""

import argparse
import io
import os
import re
import signal
import sys
import threading
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

PATH_RE = re.compile(r"^/uhog/[^/.][^/]*/(_?update_[1-9][0-9]*)\.zip$")
FIXED_TIME = (2020, 1, 1, 0, 0, 0)  # same bytes on HEAD and GET


def build_zip(folder):
    """Zip every file under folder, names relative to it, sorted, fixed dates."""
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, "w", zipfile.ZIP_DEFLATED) as zf:
        for dirpath, dirnames, filenames in os.walk(folder):
            dirnames.sort()
            for name in sorted(filenames):
                full = os.path.join(dirpath, name)
                rel = os.path.relpath(full, folder).replace(os.sep, "/")
                info = zipfile.ZipInfo(rel, FIXED_TIME)
                info.compress_type = zipfile.ZIP_DEFLATED
                info.external_attr = 0o644 << 16
                with open(full, "rb") as f:
                    zf.writestr(info, f.read())
    return buf.getvalue()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def version_string(self):
        return "uhog-cdn-stub"

    def _body_for(self):
        """(status, body bytes) for the request's URL."""
        path = urlsplit(self.path).path  # works for "/a/b" and "http://host/a/b"
        m = PATH_RE.match(path)
        if not m:
            return 404, b"not found\n"
        folder = os.path.join(self.server.root, m.group(1))
        if not os.path.isdir(folder):
            return 404, b"not found\n"
        return 200, build_zip(folder)

    def _send(self, status, body, head_only):
        self.send_response(status)
        ctype = "application/zip" if status == 200 else "text/plain"
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if not head_only:
            self.wfile.write(body)

    def do_HEAD(self):
        status, body = self._body_for()
        self._send(status, body, True)

    def do_GET(self):
        status, body = self._body_for()
        if status == 200 and self.server.fail_get:
            status, body = 500, b"failing on purpose (--fail-get)\n"
        self._send(status, body, False)

    def log_message(self, fmt, *args):
        if not self.server.quiet:
            sys.stderr.write("cdn: %s\n" % (fmt % args))


class Server(ThreadingHTTPServer):
    daemon_threads = True

    def __init__(self, addr, root, fail_get, quiet):
        super().__init__(addr, Handler)
        self.root = root
        self.fail_get = fail_get
        self.quiet = quiet


def main():
    p = argparse.ArgumentParser(description="Stand-in for cdn.gamestudio.example (game content updates).")
    p.add_argument("port", nargs="?", type=int, default=8765, help="port on 127.0.0.1 (default 8765; 0 = any free)")
    p.add_argument("--fail-get", action="store_true",
                   help="answer 500 to every GET of an existing update (HEAD still 200)")
    p.add_argument("--quiet", action="store_true", help="no per-request log lines")
    a = p.parse_args()

    srv = Server(("127.0.0.1", a.port), os.path.dirname(os.path.abspath(__file__)), a.fail_get, a.quiet)

    def stop(signum, frame):
        # shutdown() waits for serve_forever() to return, so run it off this thread
        threading.Thread(target=srv.shutdown, daemon=True).start()

    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    sys.stderr.write("cdn: serving %s on http://127.0.0.1:%d/\n" % (srv.root, srv.server_address[1]))
    sys.stderr.flush()
    try:
        srv.serve_forever(poll_interval=0.1)
    finally:
        srv.server_close()
    return 0


if __name__ == "__main__":
    sys.exit(main())
