// TEMPORARY skeleton (issue 11): replaced by real code, then this file is deleted.
using System; using System.Collections.Generic;
namespace Norreren {
 public enum ChatMessageRole { User, Assistant }
 public class ChatMessage { public ChatMessage(ChatMessageRole role, string content) { Role = role; Content = content; } public ChatMessageRole Role { get; } public string Content { get; } }
 public class TongYiQianWenService { public string SendMessage(string userMessage, List<ChatMessage> history, object options = null) => throw new NotImplementedException(); }
}
