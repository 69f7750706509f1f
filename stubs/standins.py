#!/usr/bin/env python3
"""Stand-ins for the hosts PGW talks to, which are not on this machine (Python 3 standard library
and openssl only). Each answer is made from the request; the last sale is kept in memory.

  python3 stubs/standins.py softpos            Interpay's softpos app: HTTPS on 127.0.0.1:8080
  python3 stubs/standins.py neoleap            Neoleap's bridge: WebSocket on 127.0.0.1:8080
  python3 stubs/standins.py downloads VERSION  PGW's download server: HTTPS for downloads.example
                                               on 127.0.0.1:443, serving VERSION as the latest
  python3 stubs/standins.py certificate HOST   prints the path of HOST's certificate, made if missing
"""
import base64, hashlib, http.server, json, os, random, socketserver, ssl, struct, subprocess, sys, uuid

CERTS = os.path.join(os.path.dirname(os.path.abspath(__file__)), "certs")
last_sale = None


def certificate(host):
    """A self-signed certificate for host, made with openssl on first use. Its subject is new each
    time, so that Mono's certificate store (kept by subject) never mixes it up with an older one."""
    crt, key = os.path.join(CERTS, host + ".crt"), os.path.join(CERTS, host + ".key")
    if not os.path.exists(crt):
        os.makedirs(CERTS, exist_ok=True)
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650",
                        "-keyout", key, "-out", crt, "-subj", "/O=PGW stand-in %s/CN=%s" % (os.urandom(4).hex(), host),
                        "-addext", "subjectAltName=DNS:" + host], check=True, capture_output=True)
    return crt, key


def serve_https(handler, port, host):
    server = http.server.ThreadingHTTPServer(("127.0.0.1", port), handler)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(*certificate(host))
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print("listening on https://127.0.0.1:%d for %s" % (port, host), flush=True)
    server.serve_forever()


def approved(amount):
    try:
        return float(amount) > 0
    except (TypeError, ValueError):
        return False


class Softpos(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        global last_sale
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        try:
            request = json.loads(body)
        except ValueError:
            request = {}
        if "checkMiuraConnectivity" in request:
            reply = {"connected": True, "message": "Card reader connected"}
        elif "paymentApp" in request:
            reply = last_sale
        else:
            ok = request.get("transaction_type") == "Sale" and approved(request.get("amount"))
            reply = last_sale = {
                "approvalCode": "%06d" % random.randrange(10 ** 6) if ok else None,
                "rrNumber": "%012d" % random.randrange(10 ** 12),
                "deviseSerialNo": "SOFTPOS-%d" % os.getpid(),
                "cardSchemeName": "VISA", "cardType": "CREDIT", "maskedCardNumber": "411111******1111",
                "localReferenceNumber": request.get("transactionRefNo"),
                "txnId": str(uuid.uuid4()) if ok else None,
                "respCode": "00" if ok else "05",
                "de55Response": os.urandom(8).hex().upper() if ok else None,
                "isFailed": not ok,
                "message": "Approved %s" % request.get("amount") if ok else "Declined: amount %s" % request.get("amount"),
            }
        data = json.dumps(reply).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


def neoleap_reply(message):
    global last_sale
    try:
        request = json.loads(message)
    except ValueError:
        request = {}
    command = request.get("Command")
    if command == "CHECK_STATUS":
        return {"API_Status": "0", "TerminalStatus": "READY"}
    if command == "GET_LAST_TRX" and last_sale:
        return last_sale
    if command != "SALE":
        return {"API_Status": "4"}
    ok = approved(request.get("Amount"))
    result = {
        "PrimaryAccountNumber": "411111******1111", "TransactionSTAN": "%06d" % random.randrange(10 ** 6),
        "CardAcceptorTerminalId": "NEO%05d" % os.getpid(), "CardSchemeID": "VC", "CardScheme": "VISA",
        "MerchantNameEnglish": "PGW stand-in merchant", "CardAcceptorIdCode": "%015d" % os.getpid(),
        "ECRReferenceNumber": request.get("AdditionalData"), "Amount": request.get("Amount"),
        "TransactionAuthCode": "%06d" % random.randrange(10 ** 6) if ok else None,
        "StatusCode": "00" if ok else "05", "ResponseCodeDescription": "Approved" if ok else "Do not honour",
        "TransactionResponseEnglish": "APPROVED" if ok else "DECLINED",
    }
    last_sale = {"API_Status": "0", "JsonResult": json.dumps(result)}
    return last_sale


class NeoleapBridge(socketserver.StreamRequestHandler):
    """A WebSocket (RFC 6455) endpoint at /neoleap_integration: one JSON reply to each text message."""

    def handle(self):
        request_line = self.rfile.readline().decode()
        headers = {}
        for line in iter(self.rfile.readline, b"\r\n"):
            name, _, value = line.decode().partition(":")
            headers[name.strip().lower()] = value.strip()
        if " /neoleap_integration" not in request_line or "sec-websocket-key" not in headers:
            self.wfile.write(b"HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n\r\n")
            return
        accept = base64.b64encode(hashlib.sha1((headers["sec-websocket-key"] +
                                                "258EAFA5-E914-47DA-95CA-C5AB0DC85B11").encode()).digest())
        self.wfile.write(b"HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n"
                         b"Sec-WebSocket-Accept: " + accept + b"\r\n\r\n")
        while True:
            head = self.rfile.read(2)
            if len(head) < 2:
                return
            opcode, length = head[0] & 0x0F, head[1] & 0x7F
            if length == 126:
                length = struct.unpack(">H", self.rfile.read(2))[0]
            elif length == 127:
                length = struct.unpack(">Q", self.rfile.read(8))[0]
            mask = self.rfile.read(4) if head[1] & 0x80 else b"\0\0\0\0"
            payload = bytes(b ^ mask[i % 4] for i, b in enumerate(self.rfile.read(length)))
            if opcode == 8:
                self.send_frame(8, payload[:2])
                return
            if opcode == 1:
                self.send_frame(1, json.dumps(neoleap_reply(payload.decode())).encode())

    def send_frame(self, opcode, payload):
        length = len(payload)
        size = bytes([length]) if length < 126 else struct.pack(">BH", 126, length) if length < 65536 \
            else struct.pack(">BQ", 127, length)
        self.wfile.write(bytes([0x80 | opcode]) + size + payload)


def downloads(version):
    class Downloads(http.server.BaseHTTPRequestHandler):
        def do_GET(self):
            files = {"/bin/pgw-version.txt": (version + "\n").encode(),
                     "/bin/PGW-setup.msi": ("PGW setup %s (stand-in placeholder)\n" % version).encode()}
            if self.path not in files:
                self.send_error(404)
                return
            self.send_response(200)
            self.send_header("Content-Length", str(len(files[self.path])))
            self.end_headers()
            self.wfile.write(files[self.path])
    return Downloads


if __name__ == "__main__":
    mode = sys.argv[1] if len(sys.argv) > 1 else ""
    if mode == "softpos":
        serve_https(Softpos, 8080, "localhost")
    elif mode == "neoleap":
        socketserver.ThreadingTCPServer.allow_reuse_address = True
        server = socketserver.ThreadingTCPServer(("127.0.0.1", 8080), NeoleapBridge)
        print("listening on ws://127.0.0.1:8080/neoleap_integration", flush=True)
        server.serve_forever()
    elif mode == "downloads" and len(sys.argv) == 3:
        serve_https(downloads(sys.argv[2]), 443, "downloads.example")
    elif mode == "certificate" and len(sys.argv) == 3:
        print(certificate(sys.argv[2])[0])
    else:
        sys.exit(__doc__)
