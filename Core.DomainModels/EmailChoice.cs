/*
 * Three exclusive mail-channel options; OnlyEmail is zero, so it is the default value.
 */
namespace Core.DomainModels
{
    public enum EmailChoice
    {
        OnlyEmail,
        EmailAndDigitalMail,
        OnlyDigitalMail
    }
}
