namespace Norreren
{
    /// <summary>
    /// 对话消息的角色
    /// </summary>
    public enum ChatMessageRole
    {
        User,
        Assistant
    }

    /// <summary>
    /// 在线客服对话中的一条消息
    /// </summary>
    public class ChatMessage
    {
        public ChatMessage(ChatMessageRole role, string content)
        {
            Role = role;
            Content = content;
        }

        public ChatMessageRole Role { get; }
        public string Content { get; }
    }
}
