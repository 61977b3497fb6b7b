namespace KSoIamenBD.Tests
{
    using System.Net;
    using System.Net.Sockets;
    using Xunit;

    public class KSoIamenTests
    {
        private static readonly int port = Start();

        private static int Start()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            KactusServer.KactusServer.Start(free, "kactus", "secreto");
            return free;
        }

        [Fact]
        public void ConectaEIngresa()
        {
            KSoIamen k = new KSoIamen();
            k.Set_Appserver("localhost", port.ToString());
            object salida;
            string error;
            Assert.Equal(0, k.ProgramLogin(new object[] { "kactus", "secreto" }, out salida, out error));
            Assert.Equal(new object[] { "kactus" }, (object[])salida);
            Assert.NotEqual(0, k.ProgramLogin(new object[] { "kactus", "otra" }, out salida, out error));
            Assert.Contains("incorrect", error);
        }
    }
}
