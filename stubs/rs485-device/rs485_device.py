#!/usr/bin/env python3
"""Stand-in for the RS-485 devices polled by the FX SCADA driver (nsMisanex485).

A plain Modbus RTU slave on one end of a pseudo-terminal pair made by socat; the driver opens
the other end (Configuration/Misanex485Ports.cfg maps device number 1 to it). It is not the real
hardware: it serves the requests the master channel sends, from register tables that change with
time, with real CRC16 checks on requests and replies.

  address 2  input registers 0..42      measured values (NOTP)
             input registers 128..252   event ring: pointer, 40 codes, 40 time-hi, 40 time-lo words
             holding registers 16..47   step counters and states (m1sh)
  address 4, 6  holding registers 6100..6222: 10-word header, then the last 16 records of
             (step, 6 channel values), oldest first; a record is taken every 20 ms
  address 3  holding registers written by function 6 (the operator write)
Functions 3, 4 and 6; anything else gets a Modbus exception reply.

Usage: python3 rs485_device.py [--link /tmp/fxscada-rs485] [--port PTY] [-v]
Without --port it starts `socat pty,raw,echo=0,link=LINK pty,raw,echo=0,link=LINK-device`,
answers on LINK-device and removes the pair when stopped (Ctrl+C / SIGTERM).
"""
import argparse
import datetime
import math
import os
import select
import signal
import subprocess
import sys
import time
import tty

EVENT_SLOTS = 40
EV_CYCLE_START, EV_CYCLE_END, EV_HIGH, EV_NORMAL = 1, 2, 3, 4
HIGH_LEVEL = 1400      # NOTP word 1 above this raises EV_HIGH, back below raises EV_NORMAL
CYCLE_SECONDS = 30     # EV_CYCLE_START / EV_CYCLE_END alternate with this period
STEP_HZ = 50           # graph records per second


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def with_crc(frame):
    c = crc16(frame)
    return bytes(frame) + bytes((c & 0xFF, c >> 8))


def seconds_since_2000(now):
    return int((now - datetime.datetime(2000, 1, 1)).total_seconds())


class Devices:
    def __init__(self):
        self.t0 = time.monotonic()
        self.events = [0] * EVENT_SLOTS
        self.time_hi = [0] * EVENT_SLOTS
        self.time_lo = [0] * EVENT_SLOTS
        self.pointer = 0
        self.high = False
        self.cycle = -1
        self.written = {2: {}, 3: {}, 4: {}, 6: {}}
        self.update()

    def elapsed(self):
        return time.monotonic() - self.t0

    def add_event(self, code):
        secs = seconds_since_2000(datetime.datetime.now())
        self.events[self.pointer] = code
        self.time_hi[self.pointer] = secs >> 16
        self.time_lo[self.pointer] = secs & 0xFFFF
        self.pointer = (self.pointer + 1) % EVENT_SLOTS

    def notp(self, i, t):
        if i == 0:
            return int(t) & 0xFFFF
        return int(1000 + 40 * i + 500 * math.sin(2 * math.pi * t / (15 + 3 * i))) & 0xFFFF

    def update(self):
        t = self.elapsed()
        cycle = int(t // CYCLE_SECONDS)
        if cycle != self.cycle:
            self.cycle = cycle
            self.add_event(EV_CYCLE_START if cycle % 2 == 0 else EV_CYCLE_END)
        high = self.notp(1, t) > HIGH_LEVEL
        if high != self.high:
            self.high = high
            self.add_event(EV_HIGH if high else EV_NORMAL)

    @staticmethod
    def channel(addr, step, chan):
        period = STEP_HZ * (4 + 2 * chan + (addr == 6))
        return int(2048 + (300 + 200 * chan) * math.sin(2 * math.pi * step / period + addr)) & 0xFFFF

    def register(self, addr, fn, reg):
        """Value of one register, or None when the device has no such register."""
        t = self.elapsed()
        if fn == 3 and reg in self.written.get(addr, {}):
            return self.written[addr][reg]
        if addr == 2 and fn == 4:
            if 0 <= reg <= 42:
                return self.notp(reg, t)
            if reg == 128:
                return self.pointer
            if 129 <= reg < 129 + 3 * EVENT_SLOTS:
                k, slot = divmod(reg - 129, EVENT_SLOTS)
                return (self.events, self.time_hi, self.time_lo)[k][slot]
            if 129 + 3 * EVENT_SLOTS <= reg <= 252:
                return 0
        if addr == 2 and fn == 3 and 16 <= reg <= 47:
            i = reg - 16
            if i < 8:                        # step counters at different rates
                return int(t * (i + 1)) & 0xFFFF
            if i < 16:                       # on/off states
                return int(t / (i - 5)) % 2
            return int(100 * i + 50 * math.cos(2 * math.pi * t / (10 + i))) & 0xFFFF
        if addr in (4, 6) and fn == 3 and 6100 <= reg <= 6222:
            step = int(t * STEP_HZ)
            i = reg - 6100
            if i < 10:                       # header: address, step, records, record size
                return (addr, step & 0xFFFF, 16, 7, STEP_HZ, 0, 0, 0, 0, 0)[i]
            rec, word = divmod(i - 10, 7)
            if rec >= 16:
                return 0
            rstep = step - 15 + rec          # oldest record first
            if rstep < 1:
                return 0
            return rstep & 0xFFFF if word == 0 else self.channel(addr, rstep, word - 1)
        if addr == 3 and fn == 3:
            return 0
        return None

    def answer(self, req):
        """Reply to one request frame (CRC checked), or None when nothing is to be sent."""
        if len(req) < 4 or crc16(req[:-2]) != req[-2] | req[-1] << 8:
            return None
        addr, fn = req[0], req[1]
        if addr not in self.written:
            return None
        self.update()
        if fn not in (3, 4, 6) or len(req) != 8:
            return with_crc([addr, fn | 0x80, 1])
        first, value = req[2] << 8 | req[3], req[4] << 8 | req[5]
        if fn == 6:
            if self.register(addr, 3, first) is None:
                return with_crc([addr, fn | 0x80, 2])
            self.written[addr][first] = value
            return bytes(req)
        if not 1 <= value <= 125:
            return with_crc([addr, fn | 0x80, 3])
        words = [self.register(addr, fn, r) for r in range(first, first + value)]
        if None in words:
            return with_crc([addr, fn | 0x80, 2])
        data = [addr, fn, 2 * value]
        for w in words:
            data += [w >> 8, w & 0xFF]
        return with_crc(data)


def serve(port, verbose):
    fd = os.open(port, os.O_RDWR | os.O_NOCTTY)
    tty.setraw(fd)
    devices = Devices()
    buf = b""
    try:
        while True:
            ready, _, _ = select.select([fd], [], [], 0.005 if buf else 1.0)
            if ready:
                try:
                    chunk = os.read(fd, 512)
                except OSError:
                    return
                if not chunk:
                    return
                buf += chunk
                continue
            if buf:                          # silence after the bytes: the request is complete
                reply = devices.answer(buf)
                if verbose:
                    print("<", buf.hex(), ">", reply.hex() if reply else "-", flush=True)
                if reply:
                    os.write(fd, reply)
                buf = b""
            else:
                devices.update()
    finally:
        os.close(fd)


def main():
    ap = argparse.ArgumentParser(description="Modbus RTU stand-in for the RS-485 devices")
    ap.add_argument("--link", default="/tmp/fxscada-rs485", help="pty link the driver opens")
    ap.add_argument("--port", help="serve on this existing pty end instead of starting socat")
    ap.add_argument("-v", "--verbose", action="store_true")
    args = ap.parse_args()
    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
    socat = None
    port = args.port
    try:
        if port is None:
            port = args.link + "-device"
            socat = subprocess.Popen(["socat", "pty,raw,echo=0,link=" + args.link,
                                      "pty,raw,echo=0,link=" + port])
            deadline = time.monotonic() + 5
            while not (os.path.exists(port) and os.path.exists(args.link)):
                if socat.poll() is not None or time.monotonic() > deadline:
                    sys.exit("socat did not create the pty pair")
                time.sleep(0.05)
        print("rs485 stand-in serving on", port, flush=True)
        serve(port, args.verbose)
    except KeyboardInterrupt:
        pass
    finally:
        if socat is not None:
            socat.terminate()
            socat.wait()


if __name__ == "__main__":
    main()
