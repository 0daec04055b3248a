// Models/ClinicalTrial.cs
namespace GalraTia.Models
{
    /// <summary>
    /// Trial record holding a title and a start date, both as strings.
    /// </summary>
    public class ClinicalTrial
    {
        public string Title { get; set; }
        public string StartDate { get; set; }
    }
}
