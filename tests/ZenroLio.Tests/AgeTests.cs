using Xunit;
using ZenroLio;

namespace ZenroLio.Tests
{
    public class AgeTests
    {
        [Fact]
        public void AgeGateDatesFallEitherSideOfEighteen()
        {
            // The dates AgeGate gives an adult and an under-18 user.
            Assert.True(Helpers.IsOver18("01-01-1990"));
            Assert.True(Helpers.IsUnder18("01-01-2017"));
            // Eighteen tomorrow is still under 18 today.
            var dob = System.DateTime.Today.AddDays(1).AddYears(-18);
            Assert.False(Helpers.IsOver18(Helpers.GenerateDOBString(dob.Day, dob.Month, dob.Year.ToString())));
        }
    }
}
