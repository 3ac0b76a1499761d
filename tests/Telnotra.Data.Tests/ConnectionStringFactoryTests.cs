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
    }
}
