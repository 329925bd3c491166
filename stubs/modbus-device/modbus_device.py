#!/usr/bin/env python3
"""Stand-in for a module on a Modbus RTU line (no real module can be had here).

A Modbus RTU slave with a byte-addressed register memory. It answers:
  FC08 link test (echo), FC03 read, FC10 write, FC06 write one word (commands), FC11 identity
  (identifier byte, run indicator, firmware version), and an exception frame for an unknown
  function (01), an address outside the memory (02) or a bad quantity (03). Frames to another
  module address or with a wrong CRC get no answer, as on a real line.

Two dialects, as the communicators frame them:
  modbus   (ModbusRtuCommunicator, ModbusRtuOverTcpCommunicator): addresses count bytes,
           FC03/FC10 quantities count 16-bit words; a word is kept low byte first in memory and
           FC03 sends it high byte first; FC10 carries the memory bytes as they are.
  calvotro (ModbusRtuCalvotroCommunicator): addresses and quantities count bytes; FC03 sends
           the memory bytes as they are, rounded up to whole words.
FC06 carries one word high byte first in both.

It serves RTU frames (with CRC, no MBAP header) on a TCP port of 127.0.0.1 and/or on a
pseudo-terminal, and prints where:  "TCP 127.0.0.1:<port>"  and  "PTY <path>".

  python3 modbus_device.py [--address 1] [--dialect modbus|calvotro] [--tcp PORT] [--pty]
                           [--identifier 61] [--firmware 258] [--memory-size 65536] [--corrupt-crc]
                           [--split] [--trailing-byte]

--corrupt-crc sends every reply with a wrong CRC, as a noisy line would; --split sends every
reply in two parts 50 ms apart, as a gateway may; --trailing-byte sends one zero byte more after
every reply, as a line echo may.
"""
import argparse
import os
import pty
import select
import socket
import sys
import threading
import time
import tty


def crc16(data):
    crc = 0xFFFF
    for byte in data:
        crc ^= byte
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return bytes([crc & 0xFF, crc >> 8])


def frame_length(buffer):
    """Length of the request frame at the start of the buffer, or None while unknown."""
    if len(buffer) < 2:
        return None
    function = buffer[1]
    if function in (0x03, 0x06, 0x08):
        return 8
    if function == 0x10:
        return 9 + buffer[6] if len(buffer) >= 7 else None
    if function == 0x11:
        return 4
    return len(buffer)


class Module:
    def __init__(self, address, dialect, identifier, firmware, memory_size, corrupt_crc=False):
        self.address = address
        self.corrupt_crc = corrupt_crc
        self.dialect = dialect
        self.identifier = identifier
        self.firmware = firmware
        self.memory = bytearray(memory_size)
        self.lock = threading.Lock()

    def answer(self, frame):
        """Reply frame for one request frame, or None when the module stays silent."""
        if len(frame) < 4 or frame[0] != self.address or crc16(frame[:-2]) != bytes(frame[-2:]):
            return None
        with self.lock:
            body = self.handle(frame[1], frame[2:-2])
        reply = bytes([self.address]) + body
        crc = crc16(reply)
        return reply + (bytes([crc[0] ^ 0xFF, crc[1]]) if self.corrupt_crc else crc)

    def handle(self, function, data):
        if function == 0x08:
            return bytes([function]) + data
        if function == 0x11:
            version = self.firmware.to_bytes(2, 'little' if self.dialect == 'modbus' else 'big')
            return bytes([function, 8, self.identifier, 0xFF]) + version + bytes(4)
        if function not in (0x03, 0x06, 0x10):
            return self.error(function, 0x01)
        start = int.from_bytes(data[0:2], 'big')
        quantity = int.from_bytes(data[2:4], 'big')
        if function == 0x03:
            size = quantity * 2 if self.dialect == 'modbus' else quantity + quantity % 2
            if quantity == 0 or size > 250:  # the reply's byte count is one byte
                return self.error(function, 0x03)
            if start + size > len(self.memory):
                return self.error(function, 0x02)
            values = self.memory[start:start + size]
            if self.dialect == 'modbus':
                values = bytes(values[i ^ 1] for i in range(size))
            return bytes([function, size]) + values
        if function == 0x06:
            if start + 2 > len(self.memory):
                return self.error(function, 0x02)
            self.memory[start] = data[3]
            self.memory[start + 1] = data[2]
            return bytes([function]) + data
        count = data[4]
        values = data[5:5 + count]
        words = (count + 1) // 2 if self.dialect == 'modbus' else count
        if count == 0 or quantity != words or len(values) != count or count > 246:
            return self.error(function, 0x03)
        if start + count > len(self.memory):
            return self.error(function, 0x02)
        self.memory[start:start + count] = values
        return bytes([function]) + data[0:4]

    @staticmethod
    def error(function, code):
        return bytes([function | 0x80, code])


def serve_stream(module, receive, send):
    """Reads frames from a byte stream and answers each; a pause of 50 ms ends a broken frame."""
    buffer = b''
    while True:
        chunk = receive(0.05 if buffer else None)
        if chunk is None:
            return
        if chunk == b'':
            buffer = b''
            continue
        buffer += chunk
        while buffer:
            length = frame_length(buffer)
            if length is None or len(buffer) < length:
                break
            frame, buffer = buffer[:length], buffer[length:]
            reply = module.answer(frame)
            if reply:
                reply += b'\0' if module.trailing_byte else b''
                if module.split:
                    send(reply[:3])
                    time.sleep(0.05)
                    reply = reply[3:]
                send(reply)


def serve_tcp(module, port):
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(('127.0.0.1', port))
    server.listen(5)
    print('TCP 127.0.0.1:%d' % server.getsockname()[1], flush=True)

    def client(connection):
        def receive(timeout):
            ready, _, _ = select.select([connection], [], [], timeout)
            if not ready:
                return b''
            try:
                data = connection.recv(4096)
            except OSError:
                return None
            return data or None

        with connection:
            serve_stream(module, receive, connection.sendall)

    while True:
        connection, _ = server.accept()
        threading.Thread(target=client, args=(connection,), daemon=True).start()


def serve_pty(module):
    master, slave = pty.openpty()
    tty.setraw(slave)
    print('PTY %s' % os.ttyname(slave), flush=True)

    def receive(timeout):
        ready, _, _ = select.select([master], [], [], timeout)
        if not ready:
            return b''
        try:
            return os.read(master, 4096)
        except OSError:
            # Nobody holds the line open at the moment.
            time.sleep(0.05)
            return b''

    serve_stream(module, receive, lambda data: os.write(master, data))


def main():
    parser = argparse.ArgumentParser(description='Modbus RTU module stand-in')
    parser.add_argument('--address', type=int, default=1)
    parser.add_argument('--dialect', choices=['modbus', 'calvotro'], default='modbus')
    parser.add_argument('--tcp', type=int, help='TCP port on 127.0.0.1 (0 picks a free one)')
    parser.add_argument('--pty', action='store_true', help='serve a pseudo-terminal')
    parser.add_argument('--identifier', type=int, default=61)
    parser.add_argument('--firmware', type=int, default=258)
    parser.add_argument('--memory-size', type=int, default=65536)
    parser.add_argument('--corrupt-crc', action='store_true')
    parser.add_argument('--split', action='store_true')
    parser.add_argument('--trailing-byte', action='store_true')
    options = parser.parse_args()
    module = Module(options.address, options.dialect, options.identifier, options.firmware, options.memory_size,
                    options.corrupt_crc)
    module.split, module.trailing_byte = options.split, options.trailing_byte
    threads = []
    if options.tcp is not None:
        threads.append(threading.Thread(target=serve_tcp, args=(module, options.tcp), daemon=True))
    if options.pty or not threads:
        threads.append(threading.Thread(target=serve_pty, args=(module,), daemon=True))
    for thread in threads:
        thread.start()
    try:
        while True:
            time.sleep(3600)
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    sys.exit(main())
