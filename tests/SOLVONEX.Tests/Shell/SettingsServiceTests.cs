using Microsoft.Extensions.Logging.Abstractions;
using SOLVONEX.Shell.Services;
using Xunit;

namespace SOLVONEX.Tests.Shell;

public class SettingsServiceTests
{
    // %APPDATA% and %LOCALAPPDATA% on Linux (they must exist); the service reads them when it first loads.
    private static (string config, string data) FreshFolders()
    {
        // Each test gets a fresh folder, so no config file exists at the start.
        var root = Directory.CreateTempSubdirectory("settings").FullName;
        var config = Directory.CreateDirectory(Path.Combine(root, "config")).FullName;
        var data = Directory.CreateDirectory(Path.Combine(root, "data")).FullName;
        // These variables are process-wide and are read when the service first loads, so they must
        // be set before it is constructed.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        return (config, data);
    }

    [Fact]
    public void KeepsTheLastDatabaseLoginAndObjectInItsConfigFile()
    {
        var (config, _) = FreshFolders();
        var settings = new SettingsService(NullLogger.Instance);
        // Without a config file, the value is null.
        Assert.Null(settings.LastDatabase);

        settings.LastDatabase = "SOLVONEX_ServiceScheduling_MS";
        settings.LastUserLogin = "mmuster";
        settings.LastObject = 42;

        // Every setter writes the file at once; no explicit save is needed.
        Assert.True(File.Exists(Path.Combine(config, "SOLVONEX", "config.json")));
        // A second instance reads the values back from disk.
        var reread = new SettingsService(NullLogger.Instance);
        Assert.Equal(("SOLVONEX_ServiceScheduling_MS", "mmuster", 42), (reread.LastDatabase, reread.LastUserLogin, reread.LastObject));
    }

    [Fact]
    public void WithoutAConfigFileTakesOverTheOldUserConfig()
    {
        var (config, data) = FreshFolders();
        // The old user.config is looked up under the data folder in this nested layout.
        var old = Directory.CreateDirectory(Path.Combine(data, "daldafen_software_enginee", "SOLVONEX_Url_x1", "2026.1.14.114")).FullName;
        File.WriteAllText(Path.Combine(old, "user.config"), """
            <configuration><userSettings><SOLVONEX.Properties.Settings>
              <setting name="LastObject" serializeAs="String"><value>17</value></setting>
              <setting name="LastUserLogin" serializeAs="String"><value>alt</value></setting>
              <setting name="LastDatabase" serializeAs="String"><value>SOLVONEX_ServiceScheduling_PREV</value></setting>
            </SOLVONEX.Properties.Settings></userSettings></configuration>
            """);

        var settings = new SettingsService(NullLogger.Instance);

        // The old values are taken over, with LastObject read as a number.
        Assert.Equal(("SOLVONEX_ServiceScheduling_PREV", "alt", 17), (settings.LastDatabase, settings.LastUserLogin, settings.LastObject));
        // The taken-over settings are written to the new config file at once.
        Assert.True(File.Exists(Path.Combine(config, "SOLVONEX", "config.json")));
    }
}
