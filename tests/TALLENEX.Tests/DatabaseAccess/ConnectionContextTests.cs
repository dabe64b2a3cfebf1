/*
 * Checks how ConnectionContext gets its settings. The cases are the fallbacks for an empty
 * connection string, values parsed from a SQL connection string, the web address built from a
 * remote server name, the version split into parts, and what Clone copies. Each test builds its
 * own context, so no state is shared between tests.
 */
using System;
using System.IO;
using TALLENEX.Shared.DatabaseAccess;
using Xunit;

namespace TALLENEX.Tests.DatabaseAccess
{
    public class ConnectionContextTests
    {
        [Fact]
        public void EmptyConnectionStringFallsBackToTheLocalInstance()
        {
            ConnectionContext context = new ConnectionContext(ConnectionContext.ConnectType.WindowsAuthenticatedConnection, string.Empty);

            // With an empty string, the instance falls back to the machine name joined to a fixed
            // instance by the platform's directory separator. The database falls back to a fixed
            // name and the user to empty.
            Assert.Equal(Environment.MachineName + Path.DirectorySeparatorChar + "STRUCADV16", context.GetInstanceName());
            Assert.Equal("strucadsystem", context.GetDatabaseName());
            Assert.Equal(string.Empty, context.GetDatabaseUser());
        }

        [Fact]
        public void SettingsAreReadFromTheConnectionString()
        {
            ConnectionContext context = new ConnectionContext(ConnectionContext.ConnectType.SQLAuthenticatedConnection,
                "Data Source=dbhost\\INST;Initial Catalog=model1;User ID=u1;Password=p1");

            // For a SQL-authenticated context, the instance and the connected instance both equal
            // the Data Source value.
            Assert.Equal("dbhost\\INST", context.GetInstanceName());
            Assert.Equal("dbhost\\INST", context.GetConnectedInstanceName());
            Assert.Equal("model1", context.GetDatabaseName());
            Assert.Equal("u1", context.GetDatabaseUser());
            Assert.Equal("p1", context.GetDatabasePassword());
        }

        [Theory]
        [InlineData("webhost/")]
        [InlineData("http://webhost")]
        public void WebAddressIsBuiltFromTheRemoteServerName(string remote)
        {
            ConnectionContext context = new ConnectionContext(ConnectionContext.ConnectType.WebConnection,
                "Server=dbhost;Database=model1", remote, 60, 30, string.Empty, "model1", 1);

            Assert.Equal("http://webhost/StruCadWebService.asmx", context.GetConnectedInstanceName());
        }

        [Fact]
        public void VersionSplitsIntoMajorAndMinor()
        {
            ConnectionContext context = new ConnectionContext();
            context.DatabaseVersion = new Version(16, 2, 1);

            // Only the major and minor parts are exposed, as strings. The build part 1 of 16.2.1
            // appears in neither.
            Assert.Equal("16", context.MajorVersion);
            Assert.Equal("2", context.MinorVersion);
        }

        [Fact]
        public void CloneCopiesTheSettingsAndProxy()
        {
            ConnectionContext context = new ConnectionContext(ConnectionContext.ConnectType.SQLAuthenticatedConnection, "Server=dbhost;Database=model1", 90);
            context.ProxySettings = new Proxy("gateway:8080", "user", "secret", "domain");
            context.SessionToken = "token";

            ConnectionContext copy = (ConnectionContext)context.Clone();
            // The gateway is changed on the source after the clone, so the copy keeping
            // "gateway:8080" shows that Clone gave it its own proxy object. UseProxy being true
            // shows the proxy constructor turned it on.
            context.ProxySettings.ProxyGateWay = "other";

            Assert.Equal("Server=dbhost;Database=model1", copy.ConnectionString);
            Assert.Equal(90, copy.CommandTimeout);
            Assert.Equal("token", copy.SessionToken);
            Assert.True(copy.ProxySettings.UseProxy);
            Assert.Equal("gateway:8080", copy.ProxySettings.ProxyGateWay);
            Assert.Equal("secret", copy.ProxySettings.ProxyPassword);
        }
    }
}
