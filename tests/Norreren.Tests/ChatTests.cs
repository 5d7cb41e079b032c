/*
 * Tests the chat path against a FakeService that answers each action name with canned text. A
 * successful reply is trimmed, and the whole history is posted over plain HTTP. Connection-level
 * and server-reported failures surface as readable exceptions. Form1.RemoveLastMessage strips the
 * trailing placeholder whatever the line endings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

namespace Norreren.Tests
{
    public class ChatTests
    {
        [Fact]
        public void SendMessagePostsTheWholeHistoryAndReturnsTheReply()
        {
            var history = new List<ChatMessage>
            {
                new ChatMessage(ChatMessageRole.User, "CAD卡顿怎么办？"),
                new ChatMessage(ChatMessageRole.Assistant, "请先清理临时文件。"),
                new ChatMessage(ChatMessageRole.User, "还是卡")
            };
            // The canned reply has a leading space and a trailing newline, which SendMessage must
            // trim away.
            using (var service = new FakeService(action => action == "chat" ? "{\"success\":true,\"reply\":\" 请重装显卡驱动。\\n\"}" : "{}"))
            {
                Assert.Equal("请重装显卡驱动。", new TongYiQianWenService().SendMessage("还是卡", history, null));

                var request = service.Requests.Single(r => r.Key.Query.Contains("action=chat"));
                Assert.Equal("http", request.Key.Scheme);
                Assert.Contains("\"question\":\"还是卡\"", request.Value);
                // Messages keep the history's order, roles come out lowercase, and the current
                // question appears both here and as "question".
                Assert.Contains("\"messages\":[{\"role\":\"user\",\"content\":\"CAD卡顿怎么办？\"},"
                    + "{\"role\":\"assistant\",\"content\":\"请先清理临时文件。\"},{\"role\":\"user\",\"content\":\"还是卡\"}]", request.Value);
            }
        }

        [Fact]
        public void FailingServiceThrowsAReadableError()
        {
            var history = new List<ChatMessage> { new ChatMessage(ChatMessageRole.User, "你好") };
            // The HTML body fails inside SendMessage's guarded post call, so the message carries
            // the connection-error prefix.
            using (new FakeService(action => "<html>502 Bad Gateway</html>"))
            {
                var ex = Assert.Throws<Exception>(() => new TongYiQianWenService().SendMessage("你好", history, null));
                Assert.StartsWith("无法连接在线客服服务", ex.Message);
            }
            // A well-formed body without a reply makes the server's "message" text become the
            // exception message verbatim.
            using (new FakeService(action => "{\"success\":false,\"message\":\"客服繁忙，请稍后再试\"}"))
            {
                var ex = Assert.Throws<Exception>(() => new TongYiQianWenService().SendMessage("你好", history, null));
                Assert.Equal("客服繁忙，请稍后再试", ex.Message);
            }
        }

        [Fact]
        public void RemoveLastMessageTakesOutThePlaceholder()
        {
            // Form1 is taken without running its constructor: RemoveLastMessage only uses the chat box.
            var form = (Form1)FormatterServices.GetUninitializedObject(typeof(Form1));
            // Runs once with CRLF and once with LF input, and compares the result after folding
            // CRLF to LF.
            foreach (string lineEnd in new[] { "\r\n", "\n" })
            {
                var box = new RichTextBox();
                box.Text = ("欢迎使用智能在线客服！\r\n\r\n[10:00:00] 您：\r\n你好\r\n\r\n[10:00:01] AI助手：\r\n正在思考中...\r\n\r\n").Replace("\r\n", lineEnd);
                // The chat box is placed in the private field by reflection, because no
                // constructor ran to create it.
                typeof(Form1).GetField("richTextBoxChatMessages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, box);

                typeof(Form1).GetMethod("RemoveLastMessage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);

                // Only the assistant header and its placeholder go; the user's message and the
                // blank line after it stay.
                Assert.Equal("欢迎使用智能在线客服！\n\n[10:00:00] 您：\n你好\n\n", box.Text.Replace("\r\n", "\n"));
            }
        }
    }
}
