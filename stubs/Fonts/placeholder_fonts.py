# Stands in for Microsoft's fonts "Microsoft YaHei" (msyh.ttc) and "NSimSun" (simsun.ttc), which the
# certificates ask for: WenQuanYi Micro Hei (and its Mono face), shipped by Debian, renamed.
# Usage: placeholder_fonts.py FOLDER... (writes msyh.ttc and simsun.ttc into each folder)
import os, sys
from fontTools.ttLib.ttCollection import TTCollection

SOURCE = "/usr/share/fonts/truetype/wqy/wqy-microhei.ttc"
TARGETS = [("msyh.ttc", 0, "Microsoft YaHei"), ("simsun.ttc", 1, "NSimSun")]

for file_name, index, family in TARGETS:
    font = TTCollection(SOURCE).fonts[index]
    name = font["name"]
    name.names = [n for n in name.names if n.nameID not in (1, 3, 4, 6, 16, 17)]
    for name_id, value in ((1, family), (3, family), (4, family), (6, family.replace(" ", ""))):
        name.setName(value, name_id, 3, 1, 0x409)
        name.setName(value, name_id, 1, 0, 0)
    collection = TTCollection()
    collection.fonts = [font]
    for folder in sys.argv[1:]:
        os.makedirs(folder, exist_ok=True)
        collection.save(os.path.join(folder, file_name))
