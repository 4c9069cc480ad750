#!/usr/bin/env python3
# Stand-in for a smart card (a device): plugs into vsmartcard-vpcd's slot "Virtual PCD 00 00"
# and answers with the ATR given to it and each APDU with its data field followed by 90 00.
# Usage: card.py [ATR hex] [port]; stopping it removes the card.
import socket, struct, sys, time

ATR = bytes.fromhex(sys.argv[1] if len(sys.argv) > 1 else "3B021450")
PORT = int(sys.argv[2]) if len(sys.argv) > 2 else 35963


def data_field(apdu):
    # ISO 7816-4: short Lc in byte 4, extended Lc (00 hi lo) in bytes 4..6; cases 1 and 2 have none
    if len(apdu) > 5 and apdu[4] != 0:
        return apdu[5:5 + apdu[4]]
    if len(apdu) > 7 and apdu[4] == 0:
        return apdu[7:7 + (apdu[5] << 8 | apdu[6])]
    return b""


def receive(sock, n):
    data = b""
    while len(data) < n:
        chunk = sock.recv(n - len(data))
        if not chunk:
            raise ConnectionError("vpcd closed the connection")
        data += chunk
    return data


def serve(sock):
    while True:
        (length,) = struct.unpack(">H", receive(sock, 2))
        message = receive(sock, length)
        if len(message) == 1:
            if message[0] != 4:  # 0 off, 1 on, 2 reset: nothing to answer
                continue
            answer = ATR
        else:
            answer = data_field(message) + b"\x90\x00"
        sock.sendall(struct.pack(">H", len(answer)) + answer)


while True:
    try:
        with socket.create_connection(("127.0.0.1", PORT)) as connection:
            serve(connection)
    except OSError:
        time.sleep(0.5)
