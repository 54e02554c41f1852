using Xunit;

namespace DorreNo.Tests
{
    /// <summary>
    /// The jobs of YaskawaControlsClass against the controller's stand-in, whose input registers
    /// read back what was written to its holding registers. Axis 3 owns the block at 64, axis 4 the
    /// block at 128.
    /// </summary>
    public class YaskawaControlsClassTests : IClassFixture<ControllerStandIn>
    {
        private static YaskawaControlsClass xConnected()
        {
            YaskawaControlsClass xl_Controller = new YaskawaControlsClass();
            Assert.True(xl_Controller.xWriteSetIPAddress("127.0.0.1"));
            return xl_Controller;
        }

        [Fact]
        public void Connect_StandInConnects_AddressWithoutControllerGivesFalseAndReason()
        {
            YaskawaControlsClass xl_Controller = xConnected();
            Assert.True(xl_Controller.xBaseReadConnected());
            xl_Controller.xModbusDisconnect();
            Assert.False(xl_Controller.xBaseReadConnected());

            Assert.False(xl_Controller.xWriteSetIPAddress("127.0.0.2"));
            Assert.Contains("127.0.0.2", xl_Controller.xBaseReadDLLError());
            Assert.False(xl_Controller.xWriteSetIPAddress(""));
            Assert.False(xl_Controller.xBaseReadConnected());
        }

        [Fact]
        public void Errors_ModbusLayerErrorFirst_ThenOwnMessage_ClearEmptiesBoth()
        {
            YaskawaControlsClass xl_Controller = new YaskawaControlsClass();
            Assert.False(xl_Controller.xModbusSetInteger(1, 64));
            Assert.Equal("Master - not connected", xl_Controller.xBaseReadDLLError());

            Assert.True(xl_Controller.xBaseClearDLLError());
            Assert.Equal("", xl_Controller.xBaseReadDLLError());
            xl_Controller.xBaseShowMessage("message", "caption");
            Assert.Equal("caption - message", xl_Controller.xBaseReadDLLError());
            xl_Controller.xBaseClearDLLError();
            Assert.Equal("", xl_Controller.xBaseReadDLLError());
        }

        [Fact]
        public void RegisterAccess_RoundTripsIntegerRealAndControlBit()
        {
            YaskawaControlsClass xl_Controller = xConnected();
            // 0x0001FFFE: low word 0xFFFE at the lower address reads back sign-extended.
            Assert.True(xl_Controller.xModbusSetInteger(0x0001FFFE, 100));
            Assert.Equal(-2, xl_Controller.xModbusReadInteger(100, 1));
            Assert.Equal(1, xl_Controller.xModbusReadInteger(101, 1));
            Assert.True(xl_Controller.xModbusSetReal(-12.25f, 102));
            Assert.Equal(-12.25f, xl_Controller.xModbusReadReal(102));

            Assert.True(xl_Controller.xModbusSetBool(true, 1, 3));
            Assert.Equal(new byte[] { 0, 128, 0, 2 }, xl_Controller.vgai_FeedbackIntegers);
            Assert.True(xl_Controller.xModbusSetBoolGET(1, 3));
            Assert.True(xl_Controller.xModbusReadBool(128, 8));
            Assert.Equal(new byte[] { 0, 8 }, xl_Controller.vgai_FeedbackIntegers);
            Assert.True(xl_Controller.xModbusSetBool(false, 1, 3));
            Assert.False(xl_Controller.xModbusSetBoolGET(1, 3));
            Assert.False(xl_Controller.xModbusReadBool(128, 8));
        }

        [Fact]
        public void Feedback_ReadsAxisRegisters()
        {
            YaskawaControlsClass xl_Controller = xConnected();
            xl_Controller.xModbusSetInteger(0x0801, 128);
            xl_Controller.xModbusSetInteger(7, 130);
            xl_Controller.xModbusSetReal(1.5f, 140);
            xl_Controller.xModbusSetReal(2.5f, 142);
            xl_Controller.xModbusSetReal(3.5f, 144);

            Assert.Equal(0x0801, xl_Controller.xReadMotionStatus(4));
            Assert.Equal(7, xl_Controller.xReadMotionErrorCode(4));
            Assert.Equal(1.5f, xl_Controller.xReadMotionPosition(4));
            Assert.Equal(2.5f, xl_Controller.xReadMotionTorque(4));
            Assert.Equal(3.5f, xl_Controller.xReadMotionVelocity(4));
        }
    }
}
