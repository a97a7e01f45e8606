/*
 * Checks that Appointment.LengthInMinutes drops the fractional part, so a span of 45.5 minutes
 * reports 45 rather than 46.
 */
using System;
using Core.DomainModels;
using Xunit;

namespace BookTand.Tests
{
    public class AppointmentTests
    {
        [Fact]
        public void LengthCountsWholeMinutes()
        {
            var start = new DateTime(2024, 3, 4, 9, 0, 0);
            var appointment = new Appointment { Start = start, End = start.AddMinutes(45.5) };

            Assert.Equal(45, appointment.LengthInMinutes);
        }
    }
}
