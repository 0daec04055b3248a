/*
 * Expert profile with name, affiliations, specialty, country, state, email and bio, all held as
 * plain strings.
 */
namespace GalraTia.Models
{
    public class ExpertDetails
    {
        public string FullName { get; set; }
        public string Affiliations { get; set; }
        public string Speciality { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string Email { get; set; }
        public string Bio { get; set; }
    }
}
