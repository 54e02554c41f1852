using System;
using System.Threading;
using Xunit;

namespace DorreNo.Tests
{
    /// <summary>
    /// What YaskawaControlsClass does, against the controller's stand-in, whose input registers
    /// read back what was written to its holding registers, so an axis's status word is its control
    /// word. Axes 3, 4, 6, 7, 9 and 10 own the blocks at 64, 128, 192, 256, 320 and 384.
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
            // An empty address fails as well and leaves the instance disconnected.
            Assert.False(xl_Controller.xWriteSetIPAddress(""));
            Assert.False(xl_Controller.xBaseReadConnected());
        }

        [Fact]
        public void Errors_ModbusLayerErrorFirst_ThenOwnMessage_ClearEmptiesBoth()
        {
            YaskawaControlsClass xl_Controller = new YaskawaControlsClass();
            // With no connection the Modbus layer refuses the write, and its message comes back as
            // the error text word for word.
            Assert.False(xl_Controller.xModbusSetInteger(1, 64));
            Assert.Equal("Master - not connected", xl_Controller.xBaseReadDLLError());

            Assert.True(xl_Controller.xBaseClearDLLError());
            Assert.Equal("", xl_Controller.xBaseReadDLLError());
            // The stored text is the caption, a dash, then the message.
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
            // Register 100 alone holds 0xFFFE, which reads as a signed 16-bit -2.
            Assert.Equal(-2, xl_Controller.xModbusReadInteger(100, 1));
            Assert.Equal(1, xl_Controller.xModbusReadInteger(101, 1));
            Assert.True(xl_Controller.xModbusSetReal(-12.25f, 102));
            Assert.Equal(-12.25f, xl_Controller.xModbusReadReal(102));

            Assert.True(xl_Controller.xModbusSetBool(true, 1, 3));
            // These feedback bytes are the write reply, high byte first: start address 0x0080 =
            // 128 and quantity 2, so the first argument 1 picked the block at 128.
            Assert.Equal(new byte[] { 0, 128, 0, 2 }, xl_Controller.vgai_FeedbackIntegers);
            Assert.True(xl_Controller.xModbusSetBoolGET(1, 3));
            // Reading register 128 returns the bytes 0x0008, bit 3 alone, as the next assertion
            // shows.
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

        [Fact]
        public void AxisParameters_EachLandsInItsOwnField()
        {
            YaskawaControlsClass xl_Controller = xConnected();
            // Each entry pairs a writer with its field's offset in the block, and the value
            // written is derived from that offset, e.g. 1002 for the scale numerator or 18.5 for
            // absolute velocity, so a write that lands on a neighbouring field reads back as the
            // wrong number.
            var xl_Integers = new (Func<int, int, bool> Write, int Field)[]
            {
                (xl_Controller.xWriteMotionScaleNumerator, 2), (xl_Controller.xWriteMotionScaleDenominator, 4),
                (xl_Controller.xWriteMotionMaxError, 6), (xl_Controller.xWriteMotionSetTorqueLimit, 10),
            };
            var xl_Reals = new (Func<int, float, bool> Write, int Field)[]
            {
                (xl_Controller.xWriteMotionSetVelocityAbsolute, 18), (xl_Controller.xWriteMotionSetVelocityRelative, 20),
                (xl_Controller.xWriteMotionSetVelocityTorque, 22), (xl_Controller.xWriteMotionSetVelocityHome, 24),
                (xl_Controller.xWriteMotionSetVelocityJog, 28), (xl_Controller.xWriteMotionSetAccelerationsAbsolute, 30),
                (xl_Controller.xWriteMotionSetAccelerationsRelative, 32), (xl_Controller.xWriteMotionSetAccelerationsTorque, 34),
                (xl_Controller.xWriteMotionSetAccelerationsHome, 36), (xl_Controller.xWriteMotionSetAccelerationStop, 38),
                (xl_Controller.xWriteMotionSetAccelerationsJog, 42), (xl_Controller.xWriteMotionSetAbsolutePosition, 44),
                (xl_Controller.xWriteMotionSetRelativeDistance, 46), (xl_Controller.xWriteMotionSetOrigin, 54),
                (xl_Controller.xWriteMotionSetHomingTorque, 56), (xl_Controller.xWriteMotionSetTorque, 58),
            };
            foreach (var xl_Field in xl_Integers)
            {
                Assert.True(xl_Field.Write(6, 1000 + xl_Field.Field));
            }
            foreach (var xl_Field in xl_Reals)
            {
                Assert.True(xl_Field.Write(6, xl_Field.Field + 0.5f));
            }
            // Read-only in the controller: true, and no field changes.
            Assert.True(xl_Controller.xWriteMotionSetVelocityHomeFinal(6, 99f));

            // Axis 6's block starts at 192, so the scale numerator is read at 194; a 99 from the
            // home-final write landing on any of these fields would fail here.
            foreach (var xl_Field in xl_Integers)
            {
                Assert.Equal(1000 + xl_Field.Field, xl_Controller.xModbusReadInteger(192 + xl_Field.Field, 1));
            }
            foreach (var xl_Field in xl_Reals)
            {
                Assert.Equal(xl_Field.Field + 0.5f, xl_Controller.xModbusReadReal(192 + xl_Field.Field));
            }
        }

        [Fact]
        public void AxisTable_EachAxisNumberReachesItsOwnBlock_OthersTheFirst()
        {
            YaskawaControlsClass xl_Controller = xConnected();
            int[] xlai_Axes = { 3, 4, 6, 7, 9, 10 };
            foreach (int xi_Axis in xlai_Axes)
            {
                // Each axis writes its own number as its absolute position, at offset 44 of its
                // block.
                xl_Controller.xWriteMotionSetAbsolutePosition(xi_Axis, xi_Axis);
            }
            for (int xi_Index = 0; xi_Index < xlai_Axes.Length; xi_Index++)
            {
                // Table index i owns the block at 64 + 64 i: axis 3 is read at 108, axis 10 (index
                // 5) at 428.
                Assert.Equal(xlai_Axes[xi_Index], xl_Controller.xModbusReadReal(64 + xi_Index * 64 + 44));
            }
            // Axis 1 is not in the table, so its write lands in the first block and overwrites
            // axis 3's value 3 at 108.
            xl_Controller.xWriteMotionSetAbsolutePosition(1, 1f);
            Assert.Equal(1f, xl_Controller.xModbusReadReal(64 + 44));
        }

        [Fact]
        public void AxisSwitches_SetAndClearTheirOwnControlBit()
        {
            YaskawaControlsClass xl_Controller = xConnected();
            var xl_Switches = new (Func<int, bool, bool> Write, int Bit)[]
            {
                (xl_Controller.xWriteMotionServoOn, 0), (xl_Controller.xWriteMotionInvertDirection, 7),
                (xl_Controller.xWriteMotionTriggerSetHome, 3), (xl_Controller.xWriteMotionTriggerJog, 12),
                (xl_Controller.xWriteMotionTriggerTorque, 14),
            };
            foreach (var xl_Switch in xl_Switches)
            {
                // Axis 7's status reads back only the switch's own bit, e.g. 4096 for jog at bit
                // 12.
                Assert.True(xl_Switch.Write(7, true));
                Assert.Equal(1 << xl_Switch.Bit, xl_Controller.xReadMotionStatus(7));
                Assert.True(xl_Switch.Write(7, false));
                // The word is back to 0 after false, so the next switch starts from a clear word.
                Assert.Equal(0, xl_Controller.xReadMotionStatus(7));
            }
        }

        [Fact]
        public void CycledTriggers_BackgroundClearsOldestBitOnceOlderThanDelay()
        {
            YaskawaControlsClass xl_Controller = xConnected();
            // An axis number of -1 means nothing was due to be cleared.
            Assert.Equal(-1, xl_Controller.xBaseBackground().vpi_AxisNum);
            Assert.True(xl_Controller.xWriteMotionTriggerSetOrigin(9));
            Assert.True(xl_Controller.xWriteMotionStop(9));
            Assert.Equal(-1, xl_Controller.xBaseBackground().vpi_AxisNum);
            // Both trigger bits, origin at 4 and stop at 5, stay set until the delay has passed.
            Assert.Equal(16 | 32, xl_Controller.xReadMotionStatus(9));

            Thread.Sleep(70);
            // After 70 ms each call clears one bit, and the origin bit, set first, goes first;
            // vpi_AxisNum is 4, axis 9's index in the table, not its number.
            TurnOffOutput xl_Cleared = xl_Controller.xBaseBackground();
            Assert.Equal(4, xl_Cleared.vpi_AxisNum);
            Assert.Equal(4, xl_Cleared.vpi_Offset);
            Assert.Equal(32, xl_Controller.xReadMotionStatus(9));
            // The next call clears the stop bit, offset 5, and the one after that finds nothing
            // left.
            Assert.Equal(5, xl_Controller.xBaseBackground().vpi_Offset);
            Assert.Equal(0, xl_Controller.xReadMotionStatus(9));
            Assert.Equal(-1, xl_Controller.xBaseBackground().vpi_AxisNum);

            // Home waits past the delay and clears its own bit.
            Assert.True(xl_Controller.xWriteMotionTriggerHome(9));
            // Home's own bit is already low when the call returns, with no background call.
            Assert.Equal(0, xl_Controller.xReadMotionStatus(9));
        }

        [Fact]
        public void Moves_TrueWhenMovingBitSeen_FalseWithoutController()
        {
            YaskawaControlsClass xl_Controller = xConnected();
            // The absolute bit is bit 1, which the stand-in reads back as moving.
            Assert.True(xl_Controller.xWriteMotionTriggerAbsolute(10));
            // The trigger bit is low again once the call returns.
            Assert.Equal(0, xl_Controller.xReadMotionStatus(10));

            // Bit 1 is set by hand in index 5, axis 10's block; it reads back as moving, and it is
            // still the only bit left (status 2) after the relative trigger returns.
            xl_Controller.xModbusSetBool(true, 5, 1);
            Assert.True(xl_Controller.xWriteMotionTriggerRelative(10));
            Assert.Equal(2, xl_Controller.xReadMotionStatus(10));

            Assert.False(new YaskawaControlsClass().xWriteMotionTriggerAbsolute(10));
        }

        [Fact]
        public void MultiAxis_MaskReadFromItsRightEnd_RaisesEachMarkedAxisOwnBit()
        {
            YaskawaControlsClass xl_Controller = xConnected();
            // Positions 4 and 6 from the right are marked: axes 4 and 6, not axis 3's block.
            Assert.True(xl_Controller.xWriteMotionTriggerMultiJog("101000", true));
            // Axis 3's block, index 0, keeps bit 12 clear.
            Assert.False(xl_Controller.xModbusSetBoolGET(0, 12));
            Assert.Equal(1 << 12, xl_Controller.xReadMotionStatus(4));
            Assert.Equal(1 << 12, xl_Controller.xReadMotionStatus(6));
            Assert.True(xl_Controller.xWriteMotionTriggerMultiJog("101000", false));
            Assert.Equal(0, xl_Controller.xReadMotionStatus(6));

            // Position 1 marks axis 1, which is not in the table, so the stop bit, 32, lands in
            // axis 3's block and stays set because no background call follows.
            Assert.True(xl_Controller.xWriteMotionMultiStop("1"));
            Assert.Equal(32, xl_Controller.xReadMotionStatus(3));
        }

        [Fact]
        public void DirectionHandshake_TrueOnCompleteBit_FalseOnErrorBit_TriggerLowAfter()
        {
            YaskawaControlsClass xl_Controller = xConnected();
            // Bit 11 reads back as direction write complete, bit 12 as direction write error.
            Assert.True(xl_Controller.xRunPathQueue(7, true));
            Assert.True(xl_Controller.xWriteMotionSetDirectionBit(7, true));
            // Only bits 11 and 7 remain set, 2048 + 128 = 2176; no other bit the handshake raised
            // is left.
            Assert.Equal((1 << 11) | (1 << 7), xl_Controller.xReadMotionStatus(7));

            Assert.True(xl_Controller.xRunPathQueue(7, false));
            Assert.True(xl_Controller.xWriteMotionTriggerJog(7, true));
            // Bit 11 is now clear and jog's bit 12 reads as an error, so the handshake reports
            // false.
            Assert.False(xl_Controller.xWriteMotionSetDirectionBit(7, false));
            // Only bit 12 is left; bit 7 went low with the false value.
            Assert.Equal(1 << 12, xl_Controller.xReadMotionStatus(7));
        }

        [Fact]
        public void PathQueue_WritesSegmentsAndCyclesItsBits()
        {
            YaskawaControlsClass xl_Controller = xConnected();
            Assert.True(xl_Controller.xWriteInterpolateAccel(9, 1.5f));
            Assert.True(xl_Controller.xWriteInterpolateVelocity(9, 2.5f));
            Assert.True(xl_Controller.xClearPathQueue(9));
            Assert.True(xl_Controller.xAddPathQueueLine(9, 3.5f, 4.5f));
            // The line's two reals sit at offsets 48 and 50 of axis 9's block at 320, and they are
            // checked before the arc overwrites them.
            Assert.Equal(3.5f, xl_Controller.xModbusReadReal(320 + 48));
            Assert.Equal(4.5f, xl_Controller.xModbusReadReal(320 + 50));
            // The arc's three reals reuse offsets 48, 50 and 52.
            Assert.True(xl_Controller.xAddPathQueueArc(9, 5.5f, 6.5f, 7.5f));
            Assert.True(xl_Controller.xWriteMotionTriggerBuildQueue(9));
            Assert.True(xl_Controller.xRunPathQueue(9));

            // Acceleration sits at offset 40 and velocity at 26.
            Assert.Equal(1.5f, xl_Controller.xModbusReadReal(320 + 40));
            Assert.Equal(2.5f, xl_Controller.xModbusReadReal(320 + 26));
            Assert.Equal(5.5f, xl_Controller.xModbusReadReal(320 + 48));
            Assert.Equal(6.5f, xl_Controller.xModbusReadReal(320 + 50));
            Assert.Equal(7.5f, xl_Controller.xModbusReadReal(320 + 52));
            // Each cycled bit cleared itself before its call returned.
            Assert.Equal(0, xl_Controller.xReadMotionStatus(9));
        }
    }
}
