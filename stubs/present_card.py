#!/usr/bin/env python3
"""Stand-in for the card reader: writes one frame, as the reader sends it, into a stand-in port
(a FIFO in $WTA_STUBS_DIR/ports, see stubs/SerialPort.cs). Each frame is opened and closed by STX.

usage: present_card.py PORT KIND CODE
  KIND 20  : STX '2' '0', 8 characters in bytes 3-10, XOR of bytes 3-10 in byte 11
  KIND 26  : STX '2' '6' '0' '0', 16 hex digits in bytes 5-20, XOR of bytes 0-20 in byte 21 (PAC64)
  KIND sum : STX, sum of sums in byte 1, '0', 8 characters in bytes 3-10, sum in byte 11
"""
import os
import sys

STX = 0x02


def xor(data):
    checksum = 0
    for byte in data:
        checksum ^= byte
    return checksum


def not_stx(checksum):
    # a checksum may not be STX: the reader sends 125 instead
    return 125 if checksum == STX else checksum


def build_frame(kind, code):
    code = code.encode("ascii")
    if kind == "20":
        frame = bytes([STX]) + b"20" + code
        return frame + bytes([xor(frame[3:11])])
    if kind == "26":
        frame = bytes([STX]) + b"2600" + code
        return frame + bytes([xor(frame[0:21])])
    if kind == "sum":
        total, sum_of_sums = 61, 104
        for byte in code:
            total += byte
            sum_of_sums += total
        return bytes([STX, not_stx(sum_of_sums & 0x7F)]) + b"0" + code + bytes([not_stx(total & 0x7F)])
    sys.exit(__doc__)


def main():
    if len(sys.argv) != 4:
        sys.exit(__doc__)
    port, kind, code = sys.argv[1:]
    frame = build_frame(kind, code) + bytes([STX])
    folder = os.path.join(os.environ.get("WTA_STUBS_DIR", "/tmp/wta-stubs"), "ports")
    try:
        # non-blocking, so a port that no reader holds open fails at once instead of waiting
        fifo = os.open(os.path.join(folder, port), os.O_WRONLY | os.O_NONBLOCK)
    except OSError as error:
        sys.exit("%s: no reader has the port open (%s)" % (port, error.strerror))
    os.write(fifo, frame)
    os.close(fifo)


if __name__ == "__main__":
    main()
