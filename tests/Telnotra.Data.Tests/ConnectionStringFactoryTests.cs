/*
 * Checks that the "Telnotra" connection string comes from configuration, that it is also the
 * default, and that the masking helpers hide the credentials.
 */
using Telnotra.Data;
using Xunit;

namespace Telnotra.Data.Tests
{
    public class ConnectionStringFactoryTests
    {
        private const string ConnectionString =
            "Server=localhost;Database=telnotra;User ID=telnotra;Password=telnotra;IgnoreCommandTransaction=true";

        [Fact]
        public void ConnectionStringsComeFromTheConfiguration()
        {
            Assert.Equal(ConnectionString, ConnectionStringFactory.GetConnectionString("Telnotra"));
            Assert.Equal(ConnectionString, ConnectionStringFactory.GetDefaultConnectionString());
        }

        [Fact]
        public void MaskedConnectionStringsKeepTheirSeparators()
        {
            // uid and pwd, like Password, are rewritten as lower-case user and password keys with
            // the value XXXXX, while every other pair and each ; separator stays where it was;
            // SecureConnectionStringByName masks the configured string the same way.
            Assert.Equal("Server=h;user=XXXXX;password=XXXXX;Database=d",
                ConnectionStringFactory.SecureConnectionString("Server=h;uid=sa;pwd=x;Database=d"));
            Assert.Equal("Server=h;password=XXXXX", ConnectionStringFactory.SecureConnectionString("Server=h;Password=x"));
            Assert.Equal("Server=localhost;Database=telnotra;user=XXXXX;password=XXXXX;IgnoreCommandTransaction=true",
                ConnectionStringFactory.SecureConnectionStringByName("Telnotra"));
        }
    }
}
