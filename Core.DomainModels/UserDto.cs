/*
 * Carries a CPR number, password and activation code as plain strings.
 */
namespace Core.DomainModels
{
    public class UserDto
    {
        public string CprNumber { get; set; }
        public string Password { get; set; }
        public string ActivationCode { get; set; }
    }
}
