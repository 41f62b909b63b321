using Xunit;

namespace GarviRo.Tests
{
    public sealed class StartUpTests : PhoneTest
    {
        [Fact]
        public void CleanStartEndsOnTheUserSelectionPage()
        {
            var screen = Phone.WaitFor("[UserSelectionPage]");

            Assert.Contains("button: GUEST LOGIN", screen);
            Assert.Contains("button: B2B LOGIN", screen);
        }
    }
}
