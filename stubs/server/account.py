"""Stand-in for the sign-in and billing actions of the program's own web service
(www.toolbox-service.example/Autodesk/SettingApi.ashx), which can't be had here. Loaded by server.py.

  beijingtime      network time: this machine's clock in UTC+8, {"success":true,"time":"yyyy-MM-dd HH:mm:ss"}
  announcement     the start-up pop-up: data/account/announcement.txt, shown when not blank
  checkpermission  membership: always "not paid" (allowed false, with the recharge message)
  recharge         billing: a recharge is never confirmed

There is no sign-in action and no way to reach a paid state here."""
import datetime
import json
import os

ANNOUNCEMENT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "data", "account", "announcement.txt")


def reply(data):
    return 200, "application/json; charset=utf-8", json.dumps(data, ensure_ascii=False).encode("utf-8")


def beijing_time(query, body):
    now = datetime.datetime.now(datetime.timezone(datetime.timedelta(hours=8)))
    return reply({"success": True, "time": now.strftime("%Y-%m-%d %H:%M:%S")})


def announcement(query, body):
    with open(ANNOUNCEMENT, encoding="utf-8") as f:
        content = f.read().strip()
    return reply({"success": True, "show": bool(content), "content": content})


def check_permission(query, body):
    return reply({"success": True, "allowed": False, "message": "已无使用时间，请充值后使用"})


def recharge(query, body):
    return reply({"success": True, "confirmed": False, "message": "充值未确认：替身服务不处理付款，请联系客服。"})


ACTIONS = {
    "beijingtime": beijing_time,
    "announcement": announcement,
    "checkpermission": check_permission,
    "recharge": recharge,
}
