/*
 * Keeps the chat history as one JSON file in the app data directory. SaveHistoryAsync overwrites
 * the file with the whole list, LoadHistoryAsync reads it back, and ClearHistory deletes it. Every
 * method catches exceptions, so a save or delete that throws does nothing, and a missing or
 * unreadable file loads as an empty list.
 */
using System.Text.Json;
using GalraTia.Views;

namespace GalraTia.Helpers
{
    public static class ChatHistoryStorage
    {
        private static readonly string FilePath = Path.Combine(
            FileSystem.AppDataDirectory, "chat_history.json");

        public static async Task SaveHistoryAsync(List<ChatHistoryItem> history)
        {
            try
            {
                var json = JsonSerializer.Serialize(history);
                await File.WriteAllTextAsync(FilePath, json);
            }
            catch (Exception)
            {
            }
        }

        public static async Task<List<ChatHistoryItem>> LoadHistoryAsync()
        {
            try
            {
                if (!File.Exists(FilePath))
                    return new List<ChatHistoryItem>();

                var json = await File.ReadAllTextAsync(FilePath);
                // A JSON literal null deserializes to null, so it is replaced by an empty list and
                // callers never receive null.
                return JsonSerializer.Deserialize<List<ChatHistoryItem>>(json) ?? new();
            }
            catch
            {
                return new List<ChatHistoryItem>();
            }
        }
        public static void ClearHistory()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
