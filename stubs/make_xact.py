#!/usr/bin/env python3
"""Stand-in for the XACT tool, which cannot be had here: writes the three placeholder XACT files
that PlatformerGame.LoadContent opens (doc_jan30_small.xgs, Sound Bank.xsb, Wave Bank.xwb) into
src/Content/Sounds/XACT. Each of the ten cues the game asks for is a simple cue that plays its own
silent 16-bit PCM wave of twenty seconds. The layout is the one MonoGame's AudioEngine, SoundBank and
WaveBank readers take. Its output is committed; run it again only to change the placeholders.
"""
import os, struct

CUES = ["FunkData", "Boss", "lvl1", "lvl2", "lvl3", "lvl4", "lvl5", "lvl6", "lvl7", "lvl8"]
BANK = b"Wave Bank"
RATE, SECONDS = 4000, 20
OUT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Content", "Sounds", "XACT")

def settings():
    header_size = 4 + 2 + 2 + 2 + 8 + 1 + 2 * 7 + 4 * 11
    category = struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, 0, 0xB0, 0x02)  # no instance limit, about 0 dB, public
    cats = header_size
    names = cats + len(category)
    head = b"XGSF" + struct.pack("<HHHIIB", 46, 42, 0, 0, 0, 3)
    head += struct.pack("<HHHHHHH", 1, 0, 0x16, 0x16, 0, 0, 0)  # one category, no variables, curves or DSP
    head += struct.pack("<IIIIIIIIIII", cats, 0, 0, 0, 0, 0, names, 0, 0, 0, 0)
    return head + category + b"Global\0"

def sound_bank():
    names = b"".join(c.encode() + b"\0" for c in CUES)
    header_size = 4 + 2 + 2 + 2 + 8 + 1 + 2 * 4 + 1 + 2 * 3 + 4 * 10
    bank_names = header_size + 64
    cue_names = bank_names + 64
    simple = cue_names + len(names)
    sounds = simple + 5 * len(CUES)
    head = b"SDBK" + struct.pack("<HHHIIB", 46, 43, 0, 0, 0, 1)
    head += struct.pack("<HHHHBHHH", len(CUES), 0, 0xFFFF, len(CUES), 1, len(CUES), len(names), 0)
    head += struct.pack("<IIIIIIIIII", simple, 0xFFFFFFFF, cue_names, 0xFFFFFFFF, 0xFFFFFFFF, 0xFFFFFFFF, bank_names, 0, 0, sounds)
    body = b"Sound Bank".ljust(64, b"\0") + BANK.ljust(64, b"\0") + names
    body += b"".join(struct.pack("<BI", 0x04, sounds + 12 * i) for i in range(len(CUES)))
    # A simple sound: flags, category 0, volume about 0 dB, pitch, priority, filter, track, wave bank 0.
    body += b"".join(struct.pack("<BHBhBHHB", 0, 0, 0xB0, 0, 0, 0, i, 0) for i in range(len(CUES)))
    return head + body

def wave_bank():
    wave = b"\0" * (RATE * SECONDS * 2)
    count = len(CUES)
    header_size = 4 + 4 + 4 + 5 * 8
    data = header_size
    data_len = 4 + 4 + 64 + 4 * 4 + 8
    meta = data + data_len
    meta_len = 24 * count
    play = meta + meta_len
    play_len = len(wave) * count
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)  # PCM, mono, 16-bit, block align 2
    head = b"WBND" + struct.pack("<ii", 46, 44)
    head += struct.pack("<10i", data, data_len, meta, meta_len, 0, 0, 0, 0, play, play_len)
    bank = struct.pack("<ii", 0, count) + BANK.ljust(64, b"\0") + struct.pack("<iiiiQ", 24, 64, 4, 0, 0)
    entries = b"".join(struct.pack("<iIiiii", 0, fmt & 0xFFFFFFFF, len(wave) * i, len(wave), 0, 0) for i in range(count))
    return head + bank + entries + wave * count

os.makedirs(OUT, exist_ok=True)
for name, data in [("doc_jan30_small.xgs", settings()), ("Sound Bank.xsb", sound_bank()), ("Wave Bank.xwb", wave_bank())]:
    with open(os.path.join(OUT, name), "wb") as f:
        f.write(data)
