using System;
using System.IO;
using MonkeyCache.SQLite;
using Xunit;

namespace ElvarenMobile.Tests
{
    /// <summary>
    /// The app started from the Android host stand-in, as a person uses it, against the in-process server
    /// stand-in. Each phone has a data folder of its own; a restart keeps it.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly string _dataDirectory = Path.Combine(Path.GetTempPath(), "elvaren-phone-" + Guid.NewGuid().ToString("N"));
        private readonly string _user;

        /// <param name="user">The server's user to sign in as (ELVAREN_SIGNIN_USER) while the phone runs; null: the default.</param>
        public Phone(string mainPage = "MainPage", string user = null)
        {
            Elvaren.Mobile.GlobalSettings.Instance.MainPage = mainPage;
            Environment.SetEnvironmentVariable("ELVAREN_DATA", _dataDirectory);
            Barrel.Current.EmptyAll();
            Start();
            if (user != null)
            {
                _user = user;
                Environment.SetEnvironmentVariable("ELVAREN_SIGNIN_USER", user);
            }
        }

        public AndroidHost.Device Device { get; private set; }

        public string Screen => Device.Screen();

        public string Run(string command) => Device.Run(command);

        /// <summary>Taps the first line of the screen that holds the text.</summary>
        public string Tap(string text) => Run("tap " + Line(text));

        /// <summary>Types into the first line of the screen that holds the text.</summary>
        public string Type(string text, string value) => Run($"type {Line(text)} {value}");

        /// <summary>Types into the entry under a label.</summary>
        public string TypeBelow(string label, string value) => Run($"type {Line(label) + 1} {value}");

        /// <summary>Signs in from the login page with the server's test user.</summary>
        public string SignIn()
        {
            Assert.StartsWith("[LoginPage]", Screen);
            return Tap("Log in");
        }

        /// <summary>A phone started and signed in (disposed if the sign-in fails).</summary>
        public static Phone SignedIn(string mainPage = "MainPage", string user = null)
        {
            var phone = new Phone(mainPage, user);
            try
            {
                phone.SignIn();
                return phone;
            }
            catch
            {
                phone.Dispose();
                throw;
            }
        }

        public void Restart()
        {
            Device.Stop();
            Start();
        }

        public void Dispose()
        {
            Device.Stop();
            if (_user != null)
            {
                Environment.SetEnvironmentVariable("ELVAREN_SIGNIN_USER", null);
            }
        }

        /// <summary>The number of the first line of the screen that holds the text.</summary>
        public int Line(string text)
        {
            Device.Screen();
            var line = Device.Find(text);
            Assert.True(line > 0, $"'{text}' is not on the screen:\n{Screen}");
            return line;
        }

        private void Start()
        {
            Device = new AndroidHost.Device();
            Device.Start();
        }
    }
}
