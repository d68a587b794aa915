/*
 * Tests the UcatlSettings singleton: its dialled-number history and saving and loading its
 * settings.xml. The file lives in a temporary config folder that the AppDataFolder fixture sets up
 * once and shares across the whole class.
 */
using System;
using System.IO;
using Welsarex.Lync.CI.Manager.Settings;
using Xunit;

namespace Welsarex.Lync.CI.Manager.Tests
{
    /// <summary>
    /// Under Mono %APPDATA% is XDG_CONFIG_HOME, read on each use: the settings file goes to a new folder.
    /// </summary>
    public class AppDataFolder : IDisposable
    {
        /// <summary>
        /// The earlier value is kept so Dispose can restore it.
        /// </summary>
        private readonly string _old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string _folder = Shared.NewFolder();

        public AppDataFolder()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
            // Computed after the variable is set, so the path lies inside the new folder.
            SettingsFile = Path.Combine(Path.GetDirectoryName(Interfaces.Properties.ApplicationDataFolder), "settings.xml");
        }

        public string SettingsFile { get; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _old);
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// IClassFixture creates one AppDataFolder for all tests in the class and disposes it after the
    /// last one.
    /// </summary>
    public class UcatlSettingsTests : IClassFixture<AppDataFolder>
    {
        private const string Placement = "<WINDOWPLACEMENT flags=\"2\" />";
        private readonly AppDataFolder _folder;
        private readonly UcatlSettings _settings;

        public UcatlSettingsTests(AppDataFolder folder)
        {
            _folder = folder;
            // The instance is shared between tests, so each test resets the values it checks.
            _settings = UcatlSettings.Instance;
        }

        [Fact]
        public void DialledNumberMovesToTheFrontOfTenAtMost()
        {
            _settings.LastDialedNumbers = null;
            for (int i = 0; i < 12; i++)
                _settings.AddDialedNumber(i.ToString());
            _settings.AddDialedNumber("3");
            // Adding 0 to 11 newest-first and capping at ten gives 11 down to 2. Re-adding "3"
            // moves it to the front rather than duplicating it, so the list still holds ten.
            Assert.Equal(new[] { "3", "11", "10", "9", "8", "7", "6", "5", "4", "2" }, _settings.LastDialedNumbers);
            Assert.Equal("3", _settings.GetLastDialedNumber());
        }

        [Fact]
        public void SaveOnAFreshProfileAndLoadKeepEveryKind()
        {
            // Removing the folder makes Save create it from scratch.
            if (Directory.Exists(Path.GetDirectoryName(_folder.SettingsFile)))
                Directory.Delete(Path.GetDirectoryName(_folder.SettingsFile), true);
            _settings.LastDialedNumbers = null;
            _settings.AddDialedNumber("200");
            _settings.AddDialedNumber("+331");
            _settings.VideoWindowLeftOffset = 12.5;
            // Characters that need XML escaping must survive the round trip.
            _settings.OutputId = "CTI <1> & 2";
            _settings.CallWindowPlacement = Placement;
            // Not valid XML, and it comes back null after loading.
            _settings.VideoWindowPlacement = "not xml";
            _settings.IsEnabledVideo = true;
            _settings.ShowPickupGroupNotifications = false;
            _settings.Save();
            // Every value is changed after saving, so only Load can bring the saved ones back.
            _settings.VideoWindowLeftOffset = 1;
            _settings.OutputId = "other";
            _settings.CallWindowPlacement = _settings.VideoWindowPlacement = null;
            _settings.IsEnabledVideo = false;
            _settings.ShowPickupGroupNotifications = true;
            _settings.LastDialedNumbers = null;

            _settings.Load();

            Assert.Equal(12.5, _settings.VideoWindowLeftOffset);
            Assert.Equal("CTI <1> & 2", _settings.OutputId);
            Assert.Equal(Placement, _settings.CallWindowPlacement);
            Assert.Null(_settings.VideoWindowPlacement);
            Assert.True(_settings.IsEnabledVideo);
            Assert.False(_settings.ShowPickupGroupNotifications);
            // Newest first.
            Assert.Equal(new[] { "+331", "200" }, _settings.LastDialedNumbers);
        }

        [Theory]
        [InlineData("<settings />", true)]
        [InlineData("<settings><ShowPickupGroupNotifications>true</ShowPickupGroupNotifications></settings>", false)]
        [InlineData("not xml", false)]
        public void LoadClearsWhatTheFileLacksAndAppliesTheDefault(string file, bool pickupNotifications)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_folder.SettingsFile));
            File.WriteAllText(_folder.SettingsFile, file);
            _settings.OutputId = "stale";
            _settings.ShowPickupGroupNotifications = !pickupNotifications;

            _settings.Load();

            // Load clears OutputId when the file lacks it, even when the file is not XML.
            // ShowPickupGroupNotifications becomes true for an empty settings element and false
            // for unreadable text.
            Assert.Null(_settings.OutputId);
            Assert.Equal(pickupNotifications, _settings.ShowPickupGroupNotifications);
        }
    }
}
