/*
 * Sends one chat turn through the program's own server. The history is posted as role/content
 * pairs, together with the question and the optional system prompt, under the "chat" action. The
 * trimmed reply is returned, or an exception with a readable message is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norreren
{
    /// <summary>
    /// 通义千问在线客服：把整段对话提交给程序自己的服务（SettingApi.ashx?action=chat），
    /// 由服务转给 AI 助手并返回回复。程序中不保存任何密钥。
    /// </summary>
    public class TongYiQianWenService
    {
        /// <summary>
        /// 发送问题并等待回复（阻塞调用，请在后台线程使用）
        /// </summary>
        /// <param name="userMessage">用户的问题</param>
        /// <param name="history">对话记录，最后一条即本次问题</param>
        /// <param name="systemPrompt">可选的系统提示，null 时由服务决定</param>
        /// <returns>AI 助手的回复文本</returns>
        public string SendMessage(string userMessage, List<ChatMessage> history, string systemPrompt = null)
        {
            // A null history sends an empty list, and any role other than User goes out as
            // "assistant".
            var messages = (history ?? new List<ChatMessage>())
                .Select(m => new { role = m.Role == ChatMessageRole.User ? "user" : "assistant", content = m.Content })
                .ToList();

            Dictionary<string, object> data;
            try
            {
                data = LoginService.PostJson("chat", new { question = userMessage, messages, system = systemPrompt }, 60);
            }
            catch (Exception ex)
            {
                throw new Exception("无法连接在线客服服务，请检查网络后重试（" + ex.Message + "）", ex);
            }

            string reply = LoginService.GetJsonString(data, "reply");
            if (string.IsNullOrWhiteSpace(reply))
            {
                // A blank reply counts as an error, and its text is the server's "message" field
                // when that field is present.
                throw new Exception(LoginService.GetJsonString(data, "message") ?? "在线客服服务没有返回回复，请稍后重试");
            }
            return reply.Trim();
        }
    }
}
