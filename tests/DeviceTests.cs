using System;
using Devices;
using Xunit;

namespace Tests
{
    public class CA62SEDeviceTests
    {
        [Fact]
        public void FramesCommandWithCcittCrcAndAcceptsOnlyValidReplies()
        {
            var device = new CA62SEDevice();
            var link = TestLink.Attach(device);
            link.Answer = c => TestLink.Hex("AA 55 01 C3 02 00 48 18 AA 03");

            byte[] reply = device.SendCommand(new byte[] { 0x83 });

            Assert.Equal(TestLink.Hex("AA 55 00 83 00 03 75 AA 03"), link.Sent[0]);
            Assert.Equal(TestLink.Hex("AA 55 01 C3 02 00 48 18 AA 03"), reply);

            link.Answer = c => TestLink.Hex("AA 55 01 C3 02 00 48 19 AA 03");
            Assert.Null(device.SendCommand(new byte[] { 0x83 }));
        }
    }
}
