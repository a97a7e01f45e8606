/*
 * Checks Person's age predicates at their edges and the default value of IsConsentSet.
 */
using Core.DomainModels;
using Xunit;

namespace BookTand.Tests
{
    public class PersonTests
    {
        /// <summary>
        /// Ages 15 and 17 fall inside the 15-to-17 band and 14 and 18 fall outside it; 18 is the
        /// first age that is not under 18.
        /// </summary>
        [Theory]
        [InlineData(14, false, true)]
        [InlineData(15, true, true)]
        [InlineData(17, true, true)]
        [InlineData(18, false, false)]
        public void AgeRules(int age, bool fifteenToSeventeen, bool under18)
        {
            var person = new Person { Age = age };

            Assert.Equal(fifteenToSeventeen, person.IsAge15OrAboveAndUnder18);
            Assert.Equal(under18, person.IsAgeUnder18);
        }

        [Fact]
        public void ConsentCountsAsSetUntilSaidOtherwise()
        {
            // A Person with nothing set reports consent as given.
            Assert.True(new Person().IsConsentSet);
        }
    }
}
