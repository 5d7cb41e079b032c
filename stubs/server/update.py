"""Stand-in for the update and announcement actions of the program's web service
(www.update-server.example and www.toolbox-service.example, SettingApi.ashx) and for the update
server's info.txt. Everything is computed from the files in data/: the update package
data/www.update-server.example/download/Norreren_Update.zip (size, md5, and its 更新说明.txt as the
update log) and the announcement / operation-log texts in data/www.toolbox-service.example/Autodesk/.
The version offered is UPDATE_VERSION (default 1.0.1); UPDATE_FORCE=1 marks it a forced update.
info.txt also names the font package CADFonts.zip beside it (DejaVu Sans Mono, from Debian's fonts-dejavu)
and a download address for each VC++ runtime of the program's catalogue (VCRuntimeManager), all answered
with the placeholder vcredist.exe beside it: no Windows installer can run here."""
import hashlib
import json
import os
import zipfile

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "data")
DOWNLOAD = "www.update-server.example/download/"
PACKAGE = "Norreren_Update.zip"
FONTS = "CADFonts.zip"
# the keys of VCRuntimeManager's catalogue: vcredist_<year>_<arch>_download_url
RUNTIMES = ("2005_x86", "2005_x64", "2008_x86", "2008_x64", "2010_x86", "2010_x64", "2012_x86", "2012_x64",
            "2013_x86", "2013_x64", "2015_2022_x86", "2015_2022_x64")


def package_info():
    path = os.path.join(DATA, DOWNLOAD, PACKAGE)
    with open(path, "rb") as f:
        data = f.read()
    with zipfile.ZipFile(path) as z:
        log = z.read("更新说明.txt").decode("utf-8").strip()
    return {
        "version": os.environ.get("UPDATE_VERSION", "1.0.1"),
        "url": "https://" + DOWNLOAD + PACKAGE,
        "size": len(data),
        "md5": hashlib.md5(data).hexdigest(),
        "force": 1 if os.environ.get("UPDATE_FORCE") == "1" else 0,
        "log": log,
    }


def updateinfo(query, body):
    answer = dict(success=True, **package_info())
    # compact, as the program looks for "success":true literally; Chinese kept as UTF-8
    return 200, "application/json; charset=utf-8", json.dumps(answer, ensure_ascii=False, separators=(",", ":")).encode("utf-8")


def info_txt(query, body):
    info = package_info()
    lines = ["%s=%s" % (k, info[k]) for k in ("version", "url", "size", "md5", "force")]
    lines += ["font_download_primary_url=https://" + DOWNLOAD + FONTS,
              "font_download_fallback_url=http://" + DOWNLOAD + FONTS,
              "log=" + info["log"]]
    lines += ["vcredist_%s_download_url=http://%svcredist.exe?runtime=%s" % (r, DOWNLOAD, r) for r in RUNTIMES]
    return 200, "text/plain; charset=utf-8", "\r\n".join(lines).encode("utf-8")


def text_file(name):
    def handler(query, body):
        with open(os.path.join(DATA, "www.toolbox-service.example", "Autodesk", name), "rb") as f:
            return 200, "text/plain; charset=utf-8", f.read()
    return handler


ACTIONS = {
    "updateinfo": updateinfo,
    "topannouncement": text_file("topannouncement.txt"),
    "operationlog": text_file("operationlog.txt"),
}
FILES = {DOWNLOAD + "info.txt": info_txt}
