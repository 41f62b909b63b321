using Xunit;

namespace GarviRo.Tests
{
    [Collection("Phone")]
    public sealed class StartUpTests
    {
        private readonly PhoneFixture phone;

        public StartUpTests(PhoneFixture phone) => this.phone = phone;

        [Fact]
        public void CleanStartEndsOnTheUserSelectionPage()
        {
            var screen = phone.WaitFor("[UserSelectionPage]");

            Assert.Contains("button: GUEST LOGIN", screen);
            Assert.Contains("button: B2B LOGIN", screen);
            Assert.Empty(phone.Screen.Crashes);
        }
    }
}
