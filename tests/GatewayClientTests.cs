using System;
using System.Runtime.InteropServices;
using ProgramGateway;
using Xunit;

namespace ProgramGateway.Tests
{
    public class GatewayClientTests
    {
        [Fact]
        public void CallBeforeSetAppserverThrowsComExceptionNamingNullReference()
        {
            object salida;
            var e = Assert.Throws<COMException>(() => new GatewayClient().Generic(new object[] { 1 }, out salida));
            Assert.Contains("NullReferenceException", e.Message);
        }
    }
}
