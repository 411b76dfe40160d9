#!/usr/bin/env python3
"""Stand-in for the Brivenor temperature controller and its serial interface, which these machines lack.

It makes a socat pseudo-terminal pair, links the program's side at /dev/ttyUSB-COM<n>, registers it in
/dev/serial/by-id/ under the interface's name and answers on its own side: MODBUS RTU from a register
table that writes change, and the AVR109-style bootloader that keeps the blocks it is sent. The one-wire
interface echoes every byte it receives. Lines on standard input read or change the table:
  get hr|ir N      set hr|ir N V      set di BITS      md5      mode      pause      resume
  prompt (answer at once)      identity TEXT (the FC04 identity text)      corrupt (spoil each reply's CRC)
"""
import argparse
import hashlib
import os
import select
import signal
import subprocess
import sys
import threading
import time

BY_ID = '/dev/serial/by-id'
INTERFACES = {'onewire': 'Brivenor OneWire-Interface', 'rs485': 'Brivenor RS485-Interface'}
IDENTITY = '1.05' + 'BHTC-SSR-230V Controller    ' + 'SN000012345$'
PRODUCT = 'BHTC-SIM-DEVICE1'
FACTORY = [60, 5, 80, 5, 0, 70, -20, 90, 10]
TEMPERATURES_HR = (0, 2, 5, 6, 7, 8, 9, 10, 11, 12)
TEMPERATURES_IR = (23, 24, 27, 28, 29, 30)
DIFFERENCES_HR = (1, 3)
SENSOR_ERRORS = {'limit': 1 << 8, 'cable': 1 << 9, 'diff': 1 << 10}


def crc16(data):
    crc = 0xFFFF
    for byte in data:
        crc ^= byte
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return bytes([crc & 0xFF, crc >> 8])


def fahrenheit(celsius):
    return round(celsius * 9 / 5 + 32)


class Device:
    def __init__(self, args):
        self.echo = args.interface == 'onewire'
        self.address = 0x11 if self.echo else int(args.address, 16)
        self.fahrenheit = args.fahrenheit
        self.hr = FACTORY + [22, 35, 20, 65, 0, 0, 1, 0, 0]
        self.ir = [0] * 22 + [1, 58, 32, 120, 12, -5, 48, 15, 95, 3, 1]
        for i, char in enumerate(IDENTITY.ljust(44, '\0')):
            if i % 2 == 0:
                self.ir[i // 2] = ord(char) << 8
            else:
                self.ir[i // 2] |= ord(char)
        if args.fahrenheit:
            for i in TEMPERATURES_HR:
                self.hr[i] = fahrenheit(self.hr[i])
            for i in TEMPERATURES_IR:
                self.ir[i] = fahrenheit(self.ir[i])
            for i in DIFFERENCES_HR:
                self.hr[i] = round(self.hr[i] * 9 / 5)
        self.factory = self.hr[:9]
        self.defaults = None
        self.di = 1 | (2 if args.fahrenheit else 0) | (4 if args.limiter else 0)
        for error in args.sensor_error or []:
            self.di |= SENSOR_ERRORS[error]
        self.boot = args.no_app
        self.flash = bytearray(b'\xff' * 0x8000)
        self.pointer = 0
        self.frame = b''
        self.pending = b''
        self.lock = threading.Lock()
        self.running = threading.Event()
        self.running.set()
        self.prompt = False
        self.identity = IDENTITY
        self.corrupt = False

    def status(self):
        bits = self.di
        if self.ir[25] >= 800:
            bits |= 1 << 12
        if self.ir[25] >= 1000:
            bits |= 1 << 13
        return bits

    def registers(self, table, start, count):
        data = b''
        for value in table[start:start + count]:
            data += (value & 0xFFFF).to_bytes(2, 'big')
        return data

    def modbus(self, request):
        """Answers one 8-byte request whose address and CRC are right; returns the reply."""
        function, first, value = request[1], int.from_bytes(request[2:4], 'big'), int.from_bytes(request[4:6], 'big')
        head = bytes([self.address, function])
        if function == 4 and first == 0 and value == 0x20:
            return head + b'\x40' + self.identity.encode()
        if function == 4:
            data = self.registers(self.ir, first, value)
        elif function == 3:
            data = self.registers(self.hr, first, value)
        elif function == 2:
            data = (self.status() & ((1 << value) - 1)).to_bytes(2, 'little')
        elif function == 6:
            self.write(first, value - 0x10000 if value & 0x8000 else value)
            return request
        else:
            return b''
        reply = head + bytes([len(data)]) + data
        reply += crc16(reply)
        return reply[:-1] + bytes([reply[-1] ^ 0xFF]) if self.corrupt else reply

    def write(self, register, value):
        if register != 16:
            self.hr[register] = value
        elif value == 0x6D5C:
            self.hr[0:9] = self.factory
        elif value == 0x6D5E:
            self.defaults = self.hr[0:9]
        elif value == 0x6D5D:
            self.hr[0:9] = self.defaults or self.factory
        elif value == 0x0233:
            self.hr[11], self.hr[12] = (932, -76) if self.fahrenheit else (500, -60)
        elif value == 0x0234:
            self.hr[14] = 0
        elif value == 0x4512:
            self.boot = True
            self.pending = b''

    def bootloader(self, byte):
        """Feeds one byte to the bootloader; returns its reply once a command is complete."""
        self.pending += bytes([byte])
        command = self.pending[0:1]
        if command in (b'b', b's', b'x', b'e', b'E'):
            self.pending = b''
            if command == b'b':
                return b'\x59\x00\x80'
            if command == b's':
                return b'\x45\x94\x1e'
            if command == b'x':
                return PRODUCT.encode() + b'$'
            if command == b'e':
                self.flash[:] = b'\xff' * len(self.flash)
            else:
                self.boot = False
            return b'\x0d'
        if command == b'A':
            if len(self.pending) < 3:
                return b''
            self.pointer = int.from_bytes(self.pending[1:3], 'big')
            self.pending = b''
            return b'\x0d'
        if command in (b'B', b'g'):
            if len(self.pending) < 4:
                return b''
            size = int.from_bytes(self.pending[1:3], 'big')
            if command == b'g':
                memory, self.pending = self.pending[3:4], b''
                if memory == b'E':
                    return b'\x00\x00' + PRODUCT.ljust(20)[::-1].encode()
                data = bytes(self.flash[self.pointer:self.pointer + size])
                self.pointer += size
                return data
            if len(self.pending) < 4 + size:
                return b''
            self.flash[self.pointer:self.pointer + size] = self.pending[4:]
            self.pointer += size
            self.pending = b''
            return b'\x0d'
        self.pending = b''
        return b''

    def receive(self, data):
        """Takes the bytes that arrived; returns the reply and whether it waits like a MODBUS answer."""
        with self.lock:
            reply = b''
            if self.boot:
                for byte in data:
                    reply += self.bootloader(byte)
                return reply, False
            self.frame = (self.frame + data)[-8:]
            frame = self.frame
            if len(frame) == 8 and frame[0] == self.address and crc16(frame[:6]) == frame[6:]:
                self.frame = b''
                return self.modbus(frame), True
            return b'', False

    def control(self, line):
        words = line.split()
        with self.lock:
            if words[:1] == ['md5']:
                return hashlib.md5(bytes(self.flash[:0x4000])).hexdigest()
            if words[:1] == ['mode']:
                return 'boot' if self.boot else 'app'
            if words[:1] == ['pause']:
                self.running.clear()
                return 'ok'
            if words[:1] == ['resume']:
                self.running.set()
                return 'ok'
            if words[:1] in (['prompt'], ['corrupt']):
                setattr(self, words[0], True)
                return 'ok'
            if words[:1] == ['identity']:
                self.identity = line.strip()[len('identity '):]
                return 'ok'
            if words[:2] == ['set', 'di']:
                self.di = int(words[2], 0)
                return 'ok'
            table = self.hr if words[1:2] == ['hr'] else self.ir
            if words[:1] == ['get']:
                return str(table[int(words[2])])
            table[int(words[2])] = int(words[3])
            return 'ok'


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('--interface', choices=INTERFACES, default='onewire')
    parser.add_argument('--address', default='01', help='RS485 address in hex')
    parser.add_argument('--com', type=int, default=7, help='the n of /dev/ttyUSB-COM<n>')
    parser.add_argument('--fahrenheit', action='store_true')
    parser.add_argument('--limiter', action='store_true')
    parser.add_argument('--sensor-error', action='append', choices=SENSOR_ERRORS)
    parser.add_argument('--no-app', action='store_true', help='no application firmware: start in the bootloader')
    args = parser.parse_args()

    device = Device(args)
    program_side = '/dev/ttyUSB-COM%d' % args.com
    device_side = '/tmp/valtero-device-COM%d' % args.com
    registered = os.path.join(BY_ID, INTERFACES[args.interface])
    socat = subprocess.Popen(['socat', 'pty,raw,echo=0,link=' + program_side, 'pty,raw,echo=0,link=' + device_side])

    def stop(*_):
        socat.terminate()
        if os.path.islink(registered):
            os.remove(registered)
        os._exit(0)

    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    while not (os.path.exists(program_side) and os.path.exists(device_side)):
        time.sleep(0.02)
    # Holding the program's side open keeps socat running while the program closes and reopens the port.
    hold = os.open(program_side, os.O_RDWR | os.O_NOCTTY)
    port = os.open(device_side, os.O_RDWR | os.O_NOCTTY)
    os.makedirs(BY_ID, exist_ok=True)
    if os.path.islink(registered):
        os.remove(registered)
    os.symlink(program_side, registered)
    print('ready', flush=True)

    def commands():
        for line in sys.stdin:
            if line.strip():
                print(device.control(line), flush=True)

    threading.Thread(target=commands, daemon=True).start()
    while True:
        device.running.wait()
        select.select([port], [], [])
        data = os.read(port, 4096)
        reply, delayed = device.receive(data)
        echo = data if device.echo else b''
        # A prompt device sends its answer together with the echo; otherwise a MODBUS answer comes 50 ms later.
        if delayed and not device.prompt:
            os.write(port, echo)
            echo = b''
            time.sleep(0.05)
        reply = echo + reply
        written = 0
        while written < len(reply):
            written += os.write(port, reply[written:])


if __name__ == '__main__':
    main()
