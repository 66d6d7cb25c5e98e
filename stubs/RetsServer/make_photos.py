#!/usr/bin/env python3
"""Writes the tiny test photos of the RETS stand-in (stubs/RetsServer/photos/photo1..4.jpg).

Part of the RETS stand-in, not of the product. The photos are committed; this script only
shows how they were made (python3 has no image library here): each is a 64x48 baseline JPEG
drawn in flat 8x8 blocks, so every block needs a DC coefficient only. Run it to rewrite them:
    python3 stubs/RetsServer/make_photos.py
"""
import os
import struct

# 8 x 6 blocks a picture; letters name the colours below.
PICTURES = [
    ["SSSSSSSS", "SSSSSSSS", "SSRRRRSS", "SSWWDWSS", "GGWWDWGG", "GGGGGGGG"],  # house
    ["SSSSSSYS", "SSSSSSSS", "SSSSSSSS", "BBBBBBBB", "BBBBBBBB", "TTTTTTTT"],  # lake
    ["SSSSSSSS", "SSSGGSSS", "SSGGGGSS", "SGGGGGGS", "SSSDDSSS", "GGGDDGGG"],  # tree
    ["WWWWWWWW", "WDDWWDDW", "WDDWWDDW", "WWWWWWWW", "WWWDDWWW", "TTTDDTTT"],  # front
]
COLOURS = {"S": (135, 190, 235), "R": (170, 40, 40), "W": (235, 230, 215), "D": (90, 60, 40),
           "G": (60, 150, 60), "B": (40, 80, 160), "Y": (250, 220, 60), "T": (200, 180, 130)}

DC_BITS = [0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0]  # standard luminance DC table
DC_VALS = list(range(12))
AC_BITS = [1] + [0] * 15  # only the end-of-block symbol is ever coded
AC_VALS = [0]


def huff_codes(bits, vals):
    codes, code, k = {}, 0, 0
    for length, count in enumerate(bits, 1):
        for _ in range(count):
            codes[vals[k]] = (code, length)
            code, k = code + 1, k + 1
        code <<= 1
    return codes


def segment(marker, payload):
    return struct.pack(">BBH", 0xFF, marker, len(payload) + 2) + payload


def jpeg(rows):
    dc, ac = huff_codes(DC_BITS, DC_VALS), huff_codes(AC_BITS, AC_VALS)
    bits = []

    def put(value, length):
        bits.extend((value >> i) & 1 for i in range(length - 1, -1, -1))

    prev = [0, 0, 0]
    for row in rows:
        for ch in row:
            r, g, b = COLOURS[ch]
            ycc = (0.299 * r + 0.587 * g + 0.114 * b,
                   128 - 0.168736 * r - 0.331264 * g + 0.5 * b,
                   128 + 0.5 * r - 0.418688 * g - 0.081312 * b)
            for c in range(3):
                coef = round(8 * (ycc[c] - 128))  # DC of a flat block, quantiser 1
                diff, prev[c] = coef - prev[c], coef
                size = abs(diff).bit_length()
                put(*dc[size])
                if size:
                    put(diff if diff > 0 else diff + (1 << size) - 1, size)
                put(*ac[0])
    bits.extend([1] * (-len(bits) % 8))
    data = bytearray()
    for i in range(0, len(bits), 8):
        byte = int("".join(map(str, bits[i:i + 8])), 2)
        data.append(byte)
        if byte == 0xFF:
            data.append(0)  # byte stuffing
    height, width = 8 * len(rows), 8 * len(rows[0])
    return (b"\xFF\xD8"
            + segment(0xE0, b"JFIF\x00\x01\x01\x00\x00\x01\x00\x01\x00\x00")
            + segment(0xDB, b"\x00" + b"\x01" * 64)
            + segment(0xC0, struct.pack(">BHHB", 8, height, width, 3) + b"\x01\x11\x00\x02\x11\x00\x03\x11\x00")
            + segment(0xC4, b"\x00" + bytes(DC_BITS) + bytes(DC_VALS))
            + segment(0xC4, b"\x10" + bytes(AC_BITS) + bytes(AC_VALS))
            + segment(0xDA, b"\x03\x01\x00\x02\x00\x03\x00\x00\x3F\x00")
            + bytes(data) + b"\xFF\xD9")


if __name__ == "__main__":
    folder = os.path.join(os.path.dirname(os.path.abspath(__file__)), "photos")
    os.makedirs(folder, exist_ok=True)
    for n, picture in enumerate(PICTURES, 1):
        with open(os.path.join(folder, "photo%d.jpg" % n), "wb") as fh:
            fh.write(jpeg(picture))
