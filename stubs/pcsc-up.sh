#!/usr/bin/env bash
# Starts what SCardSniffer2 and its tests need on this machine, in place of the Windows smart card
# service and a real reader with a card: PC/SC lite's daemon (Debian's pcscd, whose vsmartcard-vpcd
# driver gives the slots "Virtual PCD 00 00" and "Virtual PCD 00 01") unless it runs, and the
# stand-in card (card.py) in slot 00 00. Arguments go to card.py (ATR, port).
here=$(dirname "$(readlink -f "$0")")
pgrep -x pcscd >/dev/null || pcscd
pgrep -f "$here/card.py" >/dev/null || (setsid python3 "$here/card.py" "$@" >/dev/null 2>&1 &)
# Until the slots are listed, then a moment for the card to plug in
for _ in $(seq 50); do
    timeout 2 pcsc_scan -r 2>/dev/null | grep -q "Virtual PCD 00 00" && break
    sleep 0.2
done
sleep 1
