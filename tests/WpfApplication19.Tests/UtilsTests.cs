/*
 * Exercises Utils against the test host's config: a fresh key is written twice and read back, a
 * missing key must throw, and an unreachable connection string must make createSqlConnection
 * throw.
 */
namespace WpfApplication19.Tests
{
    using System;
    using System.Data.SqlClient;
    using Xunit;

    /// <summary>
    /// Runs against the test host's exe config file, as the program runs against its own.
    /// </summary>
    public class UtilsTests
    {
        [Fact]
        public void UpdateSettingAddsThenChangesAKeyThatGetSettingReads()
        {
            // The GUID suffix makes the key new, so the first write adds it and the second changes
            // it.
            String key = "key" + Guid.NewGuid().ToString("N");
            Utils.UpdateSetting(key, "COM3");
            Assert.Equal("COM3", Utils.getSetting(key));
            Utils.UpdateSetting(key, "COM4");
            Assert.Equal("COM4", Utils.getSetting(key));
        }

        [Fact]
        public void GetSettingOfAMissingKeyThrows()
        {
            Assert.Throws<NullReferenceException>(() => Utils.getSetting("key" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void CreateSqlConnectionPropagatesAFailedOpen()
        {
            // Port 1 with a one-second timeout makes the open fail quickly.
            Utils.UpdateSetting("productionDbCS", "Data Source=tcp:localhost,1;Connect Timeout=1");
            Assert.Throws<SqlException>(() => Utils.createSqlConnection("productionDbCS"));
        }
    }
}
