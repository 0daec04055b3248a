/*
 * Holds an intent, an expert name and a year, with the year kept as a string.
 */
namespace GalraTia.Models
{
    public class UserIntentModel
    {
        public string intent { get; set; }
        public string expertName { get; set; }
        public string year { get; set; }
    }
}
