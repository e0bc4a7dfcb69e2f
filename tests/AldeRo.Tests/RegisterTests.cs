/*
 * Drives the registration screen through the app's bridge calls and checks the resulting toasts,
 * screen names, outbox file and user store. Every test starts from the same setup: one existing
 * account, no saved user, and the app launched and moved to the register screen. Sending a code
 * writes a record to the outbox and exposes the code through host.LastSmsCode. Later registration
 * input splices that code in, so the send must come before the registration call.
 */
using System.IO;
using System.Linq;
using Android.Runtime;
using Xunit;

namespace AldeRo.Tests
{
    /// <summary>从登录页去注册: 检查账号, 短信验证码, 注册, 协议和隐私页</summary>
    public class RegisterTests : AppTests
    {
        /// <summary>
        /// The base setup runs first so that host exists. The account is registered before Launch
        /// so the "already exists" check has a record to find. Clearing the saved user keeps launch
        /// from going straight to the main screen, as a saved user does in the routing tests.
        /// </summary>
        public override async System.Threading.Tasks.Task InitializeAsync()
        {
            await base.InitializeAsync();
            host.RegisterUser("13800000001", "secret1");
            host.SavedUser(null);
            host.Launch();
            host.Call("cuiToRegister");
            // This guard makes every test fail early if navigation to the register screen did not
            // happen.
            Assert.Equal("RegisterActivity", host.Screen);
        }

        /// <summary>
        /// The second row expects null, so a free, well-formed number must raise no toast at all.
        /// The third row has only seven digits and is refused as malformed.
        /// </summary>
        [Theory]
        [InlineData("13800000001", "该账号已存在...")]
        [InlineData("13800000002", null)]
        [InlineData("1380000", "请输入正确的手机号码...")]
        public void CheckingANumberGetsTheAppsAnswer(string number, string message)
        {
            host.Call("cuiRegisterToCheckUserName", number);
            Assert.Equal(message, AndroidHost.Toasts.LastOrDefault());
        }

        [Fact]
        public void TheCodeSentByTheSmsStandInRegistersAUserWhoCanThenLogIn()
        {
            host.Call("cuiSendSMS", "13800000002");
            Assert.Contains("js: yanzhengmaroof()", AndroidHost.Events);
            Assert.Equal("请及时查收短信验证码...", AndroidHost.Toasts.Last());
            // The number sits between tab characters, so the check matches it as a whole field of
            // the outbox record rather than as part of a longer value.
            Assert.Contains("\t13800000002\t钢上好\t", File.ReadAllText(host.Outbox));

            // Registration input is comma-separated: number, password, the code read back from the
            // host, and a trailing 0. The same bridge name without an argument only navigates, as
            // in the setup.
            host.Call("cuiToRegister", "13800000002,secret2," + host.LastSmsCode + ",0");
            Assert.Equal("账号注册成功，请登录使用...", AndroidHost.Toasts.Last());
            Assert.Equal("LoginActivity", host.Screen);
            // The phone lookup result is stored on the new user record as PhoneLBS.
            Assert.Equal("北京 中国移动", (string)host.Store.User("13800000002")["PhoneLBS"]);

            // Reaching the main screen with the new password shows that the stored account is
            // usable for login.
            host.Call("cuiLogin", "13800000002,secret2");
            Assert.Equal("MainActivity", host.Screen);
        }

        [Fact]
        public void AMalformedNumberIsRefusedBeforeAnySend()
        {
            host.Call("cuiSendSMS", "12345");
            Assert.Equal("请输入正确的手机号码...", AndroidHost.Toasts.Last());
            // The outbox file was never created, so the number check runs before anything is sent
            // or written.
            Assert.False(File.Exists(host.Outbox));
        }

        [Fact]
        public void TheSettingsTempSmsCodeAlsoRegistersAndAFailedPhoneLookupDoesNotStopIt()
        {
            // The setting is changed before Boot so the app reads it again. The phone_info_url
            // override after Boot makes the lookup request fail.
            host.Settings["TempSMS"] = "8888";
            host.Boot();
            AndroidHost.StringOverrides["phone_info_url"] = "http://127.0.0.1:9/phoneinfo";
            host.Launch();
            host.Call("cuiToRegister");
            // Code 8888 comes only from the TempSMS setting, because no SMS was sent in this test.
            host.Call("cuiToRegister", "13800000003,secret3,8888,0");
            Assert.Equal("账号注册成功，请登录使用...", AndroidHost.Toasts.Last());
            // A failed lookup still stores PhoneLBS, as an empty string rather than a missing
            // field.
            Assert.Equal("", (string)host.Store.User("13800000003")["PhoneLBS"]);
        }

        /// <summary>
        /// Each row breaks one rule after a real code is sent: an extra character on the code, a
        /// five-character password, or a number other than the one the code went to. In every case
        /// the screen stays put.
        /// </summary>
        [Theory]
        [InlineData("13800000002,secret2,{code}x,0", "您输入的手机短信验证码错误...")]
        [InlineData("13800000002,12345,{code},0", "输入的密码不合格，请重新确认...")]
        [InlineData("13800000004,secret2,{code},0", "请用您获取短信验证码的手机号来注册...")]
        public void ARegistrationThatDoesNotFitGetsTheAppsMessageAndRegistersNobody(string input, string message)
        {
            host.Call("cuiSendSMS", "13800000002");
            host.Call("cuiToRegister", input.Replace("{code}", host.LastSmsCode));
            Assert.Equal(message, AndroidHost.Toasts.Last());
            Assert.Equal("RegisterActivity", host.Screen);
            // The number is the first comma field of the input, and the store must hold no user
            // for it.
            Assert.Null(host.Store.User(input.Split(',')[0]));
        }

        [Theory]
        [InlineData("2", "用户协议", "registeragreement.html")]
        [InlineData("3", "隐私政策", "registerprivacy.html")]
        public void TheAgreementAndPrivacyPagesOpenAndGoBack(string button, string title, string page)
        {
            // Buttons 2 and 3 open the same RegisterCenterActivity, differing only in title and
            // asset page.
            host.Call("registerFunction", button);
            Assert.Equal("RegisterCenterActivity", host.Screen);
            Assert.Equal(title, AndroidHost.Current.AllViews().OfType<Android.Widget.TextView>().Single(v => v.IdName == "tvTitle").Text);
            Assert.Contains("page: file:///android_asset/" + page, AndroidHost.Events);
            // Back returns to the register screen, so the page opens on top of it. Button 1 then
            // leaves for the login screen.
            host.Back();
            Assert.Equal("RegisterActivity", host.Screen);
            host.Call("registerFunction", "1");
            Assert.Equal("LoginActivity", host.Screen);
        }
    }
}
