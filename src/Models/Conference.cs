/*
 * Congress session record with congress name, session title, topic and date, all strings.
 */
namespace GalraTia.Models
{
    public class Conference
    {
        public string CongressName { get; set; }
        public string SessionTitle { get; set; }
        public string Topic { get; set; }
        public string Date { get; set; }
    }
}
