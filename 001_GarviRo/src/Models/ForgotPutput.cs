/*
 * Holds a registration id, name, email and password as plain fields with no logic.
 */
namespace GarviRo.Models
{
    public class ForgotPutput
    {
        public int RegId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
