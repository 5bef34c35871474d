using Xunit;

namespace ElvarenMobile.Tests
{
    [Collection(nameof(ServerFixture))]
    public class StartTests
    {
        public StartTests(ServerFixture server)
        {
        }

        [Fact]
        public void LaunchShowsTheLoginPage()
        {
            using var phone = new Phone();
            Assert.StartsWith("[LoginPage]", phone.Screen);
            Assert.Contains("Log in", phone.Screen);
        }
    }
}
