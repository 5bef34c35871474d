/*
 * A new phone with no stored session opens on the login page and offers to log in.
 */
using Xunit;

namespace ElvarenMobile.Tests
{
    [Collection(nameof(ServerFixture))]
    public class StartTests
    {
        [Fact]
        public void LaunchShowsTheLoginPage()
        {
            using var phone = new Phone();
            var screen = phone.Screen;
            Assert.StartsWith("[LoginPage]", screen);
            Assert.Contains("Log in", screen);
        }
    }
}
