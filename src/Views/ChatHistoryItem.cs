namespace GalraTia.Views
{
    /// <summary>
    /// One chat message; Role is "user" or "assistant", as SKKernelService reads it.
    /// </summary>
    public class ChatHistoryItem
    {
        public string Role { get; set; }
        public string Content { get; set; }
    }
}
