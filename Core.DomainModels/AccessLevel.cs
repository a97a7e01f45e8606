/*
 * Access rights as distinct power-of-two bits, so levels combine with bitwise OR and test with
 * AND; None grants nothing.
 */
namespace Core.DomainModels
{
    public enum AccessLevel
    {
        None = 0x00,
        CreateAppointment = 0x01,
        CreateEmergencyAppointment = 0x02,
        MoveAppointment = 0x04,
        CancelAppointment = 0x08,
        Notifications = 0x10,
        Reminders = 0x20,
        Journal = 0x40,
        Profile = 0x80,
        HealthScheme = 0x100
    }
}
