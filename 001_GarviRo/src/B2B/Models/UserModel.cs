/*
 * Coordinator contact details, plus the abstract base of the delegate fields shared by delegate
 * models.
 */
namespace GarviRo.B2B.Models
{
    public class Cordinator
    {
        public string Name { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Image { get; set; }
    }

    /// <summary>
    /// DelegateModel hides these members with "new", so the two sets hold separate values.
    /// </summary>
    public abstract class BaseDelegateModel
    {
        public string FullName { get; set; }
        public string Designation { get; set; }
        public string Company { get; set; }
        public string Image { get; set; }
        public string Country { get; set; }
        public string Id { get; set; }
    }
}
