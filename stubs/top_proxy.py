#!/usr/bin/env python3
"""Stands in for the SQL Server dialect the service's SQL is written for: a small proxy between
the MariaDB ODBC driver and MariaDB that turns a leading `SELECT TOP n ...` (COM_QUERY or
COM_STMT_PREPARE) into `SELECT ... LIMIT n`, since MariaDB has no TOP. It clears the SSL
capability in the server greeting so that the traffic stays readable.
Usage: top_proxy.py LISTEN_PORT MARIADB_PORT (both on 127.0.0.1)."""
import re, socket, sys, threading

TOP = re.compile(rb"^\s*SELECT\s+TOP\s+(\d+)\s+(.*?)\s*;?\s*$", re.S | re.I)
CLIENT_SSL = 0x0800


def packets(sock):
    """Yields (sequence, payload) for each MySQL packet read from sock."""
    buf = b""
    while True:
        try:
            data = sock.recv(65536)
        except OSError:  # the other side closed this socket
            return
        if not data:
            return
        buf += data
        while len(buf) >= 4 and len(buf) >= 4 + int.from_bytes(buf[:3], "little"):
            size = int.from_bytes(buf[:3], "little")
            yield buf[3], buf[4:4 + size]
            buf = buf[4 + size:]


def send(sock, seq, payload):
    sock.sendall(len(payload).to_bytes(3, "little") + bytes([seq]) + payload)


def client_to_server(client, server):
    for seq, payload in packets(client):
        if seq == 0 and payload[:1] in (b"\x03", b"\x16"):
            match = TOP.match(payload[1:])
            if match:
                payload = payload[:1] + b"SELECT " + match.group(2) + b" LIMIT " + match.group(1)
        send(server, seq, payload)
    server.close()


def server_to_client(server, client):
    greeting = True
    for seq, payload in packets(server):
        if greeting:
            # protocol version, server version ending in NUL, thread id (4), scramble (8), filler (1)
            at = payload.index(b"\0", 1) + 1 + 4 + 8 + 1
            caps = int.from_bytes(payload[at:at + 2], "little") & ~CLIENT_SSL
            payload = payload[:at] + caps.to_bytes(2, "little") + payload[at + 2:]
            greeting = False
        send(client, seq, payload)
    client.close()


def main():
    listen_port, target_port = int(sys.argv[1]), int(sys.argv[2])
    listener = socket.socket()
    listener.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    listener.bind(("127.0.0.1", listen_port))
    listener.listen(16)
    while True:
        client, _ = listener.accept()
        server = socket.create_connection(("127.0.0.1", target_port))
        threading.Thread(target=client_to_server, args=(client, server), daemon=True).start()
        threading.Thread(target=server_to_client, args=(server, client), daemon=True).start()


if __name__ == "__main__":
    main()
