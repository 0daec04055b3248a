/*
 * Publication record with title, journal and publication date, all strings.
 */
namespace GalraTia.Models
{
    public class Publication
    {
        public string Title { get; set; }
        public string Journal { get; set; }
        public string PubDate { get; set; }
    }
}
