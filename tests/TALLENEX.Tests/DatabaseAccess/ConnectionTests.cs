/*
 * Connection appends a connection timeout clause to a string that has none, and adds the
 * separating semicolon only when it is missing. A string that already sets one, such as Connect
 * TIMEOUT=5, is kept as it is and the given 15 is not used.
 */
using TALLENEX.Shared.DatabaseAccess;
using Xunit;

namespace TALLENEX.Tests.DatabaseAccess
{
    public class ConnectionTests
    {
        [Fact]
        public void ConnectionTimeoutIsAddedUnlessOneIsGiven()
        {
            Assert.Equal("Server=x;Database=y;Connection Timeout =15;", new Connection("Server=x;Database=y", 15).ConnectionString);
            Assert.Equal("Server=x;Database=y;Connection Timeout =15;", new Connection("Server=x;Database=y;", 15).ConnectionString);
            Assert.Equal("Server=x;Connect TIMEOUT=5", new Connection("Server=x;Connect TIMEOUT=5", 15).ConnectionString);
        }
    }
}
