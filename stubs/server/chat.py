"""Stand-in for the AI model behind the online customer service (the `chat` action of
www.toolbox-service.example/Autodesk/SettingApi.ashx), which can't be had here. Loaded by server.py.
It does not think: it answers with a plain reply computed from the question it received, naming that
question and how many messages of the conversation came with it."""
import json


def chat(query, body):
    data = json.loads(body.decode("utf-8") or "{}")
    question = (data.get("question") or "").strip()
    count = len(data.get("messages") or [])
    text = f"（替身客服，非 AI 回复）您的问题是：「{question}」。本次收到的对话共 {count} 条消息。"
    return 200, "application/json; charset=utf-8", json.dumps({"success": True, "reply": text}, ensure_ascii=False).encode("utf-8")


ACTIONS = {"chat": chat}
