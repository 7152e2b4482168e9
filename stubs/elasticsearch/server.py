#!/usr/bin/env python3
"""Stand-in for an Elasticsearch 7 server, for the shell's Serilog sink, on 127.0.0.1:PORT.
GET / answers a 7.x version, POST /_bulk keeps each document under its index, and
GET /<index>/_search returns the documents kept under that index.
Usage: python3 stubs/elasticsearch/server.py PORT; it stops when its standard input closes."""
import json
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

indices = {}


class Handler(BaseHTTPRequestHandler):
    def answer(self, body):
        data = json.dumps(body).encode()
        self.send_response(200)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(data)))
        self.send_header('X-Elastic-Product', 'Elasticsearch')
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        path = self.path.split('?')[0].strip('/').split('/')
        if path[-1] == '_search':
            docs = indices.get(path[0], [])
            self.answer({'hits': {'total': {'value': len(docs)}, 'hits': [{'_index': path[0], '_source': d} for d in docs]}})
        else:
            self.answer({'name': 'stand-in', 'cluster_name': 'stand-in', 'version': {'number': '7.17.0'}})

    def do_POST(self):
        lines = [l for l in self.rfile.read(int(self.headers['Content-Length'])).decode().splitlines() if l.strip()]
        items = []
        for action, source in zip(lines[0::2], lines[1::2]):
            op, meta = next(iter(json.loads(action).items()))
            docs = indices.setdefault(meta['_index'], [])
            docs.append(json.loads(source))
            items.append({op: {'_index': meta['_index'], '_id': str(len(docs)), 'status': 201, 'result': 'created'}})
        self.answer({'took': 1, 'errors': False, 'items': items})

    def log_message(self, *args):
        pass


server = ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler)
threading.Thread(target=server.serve_forever, daemon=True).start()
sys.stdin.read()
