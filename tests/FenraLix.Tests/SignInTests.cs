using System.Threading.Tasks;
using FenraLix.Features;
using FenraLix.Tests.Support;
using Xunit;

namespace FenraLix.Tests
{
    public class SignInTests
    {
        [Fact]
        public async Task StartShowsSignInAndAnEmptyAnswerCancels()
        {
            await using var session = await AppSession.Start("");

            var loginPage = await session.FrontPageOf<LoginPage>();
            var login = (LoginPageModel)loginPage.BindingContext;

            Assert.StartsWith("Sign-in was cancelled.", await AppSession.Eventually(() => login.ErrorMessage));
        }
    }
}
