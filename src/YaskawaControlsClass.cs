/*
 * Drives motion axes on a controller over Modbus TCP, exposed as a COM+ serviced component through
 * iInterface. Each public command maps an axis number to a controller index. It then reads or
 * writes a 32-bit value as two registers at 64 + index * 64 + field offset, through the Master
 * client held in vguser_Modbus. Command bits for each axis live in a local shadow integer that is
 * rewritten whole whenever one bit changes. Pulsed bits are queued and cleared later by
 * xBaseBackground, which each pulse write also calls. Most errors are caught and stored as text
 * for xBaseReadDLLError, then reported through false or negative return values.
 */
using System;

namespace DorreNo
{
    using System.Collections;
    using System.EnterpriseServices;

    /// <summary>
    /// Keeps per-instance state for one controller connection: the shadow trigger words, the
    /// pending turn-off queue and the last error text. The result of a call can therefore depend on
    /// earlier calls made on the same instance.
    /// </summary>
    [Description("Interface Serviced Component"), EventTrackingEnabled(true)]
    public class YaskawaControlsClass : ServicedComponent, iInterface
    {


        public const int vpci_MaxAxes = 11;

        //these arrays are to track the current axis state (the last command we sent, and related flags)
        #region Axis State



        //Local Variables
        private bool vgb_ReturnBoolean;
        /// <summary>
        /// Every register read and write goes through this client, and its vps_Error text takes
        /// priority in xBaseReadDLLError.
        /// </summary>
        private Master vguser_Modbus;
        /// <summary>
        /// Counts background passes that finished without throwing.
        /// </summary>
        private int vgi_TrackBackground = 0;
        /// <summary>
        /// Holds only the latest message stored by xBaseShowMessage; each new error overwrites it.
        /// </summary>
        private string vgs_LastErrorMessage = "";

        //constant variables inside this DLL file
        private int vgci_InitialOffset = 64;
        /// <summary>
        /// Each axis owns a block of 64 registers starting at register 64. For example, commanded
        /// axis 6 maps to index 2, so its absolute velocity (offset 18) is written at 64 + 128 + 18
        /// = 210.
        /// </summary>
        private int vgci_OffsetPerAxis = 64;

        public int[] vgai_hConnection = new int[1];
        public string vgs_IPAddress = "192.168.1.1";
        /// <summary>
        /// Passed as the first argument of every WriteMultipleRegister and ReadInputRegister call;
        /// nothing here changes it.
        /// </summary>
        private ushort vgi_WriteId = 2;
        /// <summary>
        /// Cleared by the first xModbusConnect so the response handler is subscribed only once.
        /// </summary>
        private bool vgb_FirstConnection = true;
        /// <summary>
        /// Replaced by the data of each response the client reports, once xModbusConnect has
        /// subscribed the handler.
        /// </summary>
        public byte[] vgai_FeedbackIntegers = new byte[4];



        //***** public controller shared variables
        private int[] vgai_ControlInts = new int[17];

        //for turning bits off
        private int vgci_DelayTime = 60; //ms
        

        /// <summary>
        /// Queue of TurnOffOutput entries for pulsed bits, oldest at index 0. xWriteTrigger appends
        /// to it, and xBaseBackground clears and removes entries from the front.
        /// </summary>
        private ArrayList vgastruct_ToBeDisabled = new ArrayList();



        #endregion

        //constructor
        public YaskawaControlsClass()
        {
            // The client is created once and given this instance, so a reconnect reuses the same
            // object and its event subscription.
            vguser_Modbus = new Master(this);
        }
        #region Base methods and Variables

        /// <summary>
        /// Clears at most one pending pulse per call, the oldest, and only once it has been on for
        /// more than vgci_DelayTime (60 ms). Returns the cleared entry, or a default with axis -1
        /// when nothing was cleared. xWriteTrigger compares the result to see whether it just
        /// turned off the bit it is about to pulse again.
        /// </summary>
        [AutoComplete()]
        public TurnOffOutput xBaseBackground()
        {
            TurnOffOutput xl_DefaultReturn = new TurnOffOutput(System.DateTime.Now, -1, 0);

            try
            {
                //need to go through line by line
                if (vgastruct_ToBeDisabled.Count > 0)
                {
                    TurnOffOutput xl_ToTurnOff = (TurnOffOutput)vgastruct_ToBeDisabled[0];
                    // Example: an entry set at time t is kept on a call at t + 50 ms and cleared
                    // on a call at t + 61 ms, because the test is strictly greater than 60 ms.
                    if (System.DateTime.Now.Subtract(xl_ToTurnOff.vpdate_TriggeredTime).TotalMilliseconds > vgci_DelayTime)
                    {
                        // Clearing goes through xModbusSetBool, so only this bit leaves the shadow
                        // word and the other bits of that axis are resent unchanged.
                        xModbusSetBool(false, xl_ToTurnOff.vpi_AxisNum, xl_ToTurnOff.vpi_Offset);
                        // Only the front entry is checked, so a later entry that is already due
                        // waits for further calls to clear the ones ahead of it.
                        vgastruct_ToBeDisabled.RemoveAt(0);
                        xl_DefaultReturn = xl_ToTurnOff;
                    }
                }

                vgi_TrackBackground = vgi_TrackBackground + 1;
            }
            catch (Exception xle_Error)
            {
                // The failure is only stored as text, and the default entry with axis -1 is
                // returned.
                xBaseShowMessage(xle_Error.Message, "xBaseBackground");
            }
            return xl_DefaultReturn;
        }
        /// <summary>
        /// Prefers the client's own error text; the local message is returned only while the
        /// client's text is empty.
        /// </summary>
        [AutoComplete()]
        public string xBaseReadDLLError()
        {
            if (vguser_Modbus.vps_Error.Length == 0) //DLL0 error has not been used
            {
                return vgs_LastErrorMessage;
            }
            else
            {
                return vguser_Modbus.vps_Error;
            }
        }
        /// <summary>
        /// Clears both error sources, so xBaseReadDLLError returns an empty string until a new
        /// error is stored.
        /// </summary>
        [AutoComplete()]
        public bool xBaseClearDLLError()
        {
            vgs_LastErrorMessage = "";
            vguser_Modbus.vps_Error = "";

            return true;
        }
        /// <summary>
        /// Reports the client's connected flag; if reading it throws, the message is stored and
        /// false is returned.
        /// </summary>
        [AutoComplete()]
        public bool xBaseReadConnected()
        {
            try
            {
                return vguser_Modbus.connected;
            }
            catch (Exception xle_Error)
            {
                xBaseShowMessage(xle_Error.Message, "YaskawaControls - xBaseReadConnected");
                return false;
            }
        }

        [AutoComplete()]
        public void xBaseShowMessage(string vis_Message)
        {
            xBaseShowMessage(vis_Message, "Alert!");
        }

        /// <summary>
        /// Shows nothing on screen. It overwrites vgs_LastErrorMessage with the caption and message
        /// joined by " - ", so only the latest error survives.
        /// </summary>
        [AutoComplete()]
        public void xBaseShowMessage(string vis_Message, string vis_Caption)
        {


            vgs_LastErrorMessage = vis_Caption + " - " + vis_Message;
        }

        /// <summary>
        /// This method will return the controller's array number from the parameter that is commanded
        /// </summary>
        /// <param name="vii_CommandedAxis"></param>
        /// <returns></returns>

        
        private int xBaseGetControllerAxisNumber(int vii_CommandedAxis)
        {
            int xi_ReturnVal = 0;
            // Commanded axes 3-4, 6-7 and 9-10 map to controller indexes 0 to 5, which select both
            // the shadow word in vgai_ControlInts and the register block.
            switch (vii_CommandedAxis)
            {
                case 3:
                    xi_ReturnVal = 0;
                    break;
                case 4:
                    xi_ReturnVal = 1;
                    break;
                case 6:
                    xi_ReturnVal = 2;
                    break;
                case 7:
                    xi_ReturnVal = 3;
                    break;
                case 9:
                    xi_ReturnVal = 4;
                    break;
                case 10:
                    xi_ReturnVal = 5;
                    break;
                // Any other number, including 1, 2, 5 and 8, falls back to index 0 and so
                // addresses the same block as axis 3.
                default:
                    xi_ReturnVal = 0;
                    break;
            }
            return xi_ReturnVal;
        }

        /// <summary>
        /// Axis sets use the same table, so set 4 addresses block 1 just as axis 4 does.
        /// </summary>
        private int xBaseGetControllerAxisSetNumber(int vii_CommandedSet)
        {
            return xBaseGetControllerAxisNumber(vii_CommandedSet);
        }

        /// <summary>
        /// Stores the address and connects at once. Only a connect result of 1 counts as success,
        /// and the result is also left in vgb_ReturnBoolean.
        /// </summary>
        [AutoComplete()]
        public bool xWriteSetIPAddress(string vis_IPAddress)
        {
            try
            {
                vgs_IPAddress = vis_IPAddress;
                vgb_ReturnBoolean = xModbusConnect() == 1;
            }
            catch (Exception xle_Error)
            {
                xBaseShowMessage(xle_Error.Message, "xWriteSetIPAddress");
                vgb_ReturnBoolean = false;
            }
            return vgb_ReturnBoolean;
        }

        #region Interpolation Specifics

        /// <summary>
        /// Writes the path acceleration float at offset 40 of the set's block; for set 3 that is
        /// register 64 + 0 + 40 = 104.
        /// </summary>
        [AutoComplete()]
        public bool xWriteInterpolateAccel(int vii_axisSetNumber, float vif_Accel)
        {
            return xModbusSetReal(vif_Accel, vgci_InitialOffset + xBaseGetControllerAxisSetNumber(vii_axisSetNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_AccelPath);
        }

        [AutoComplete()]
        public bool xWriteInterpolateVelocity(int vii_axisSetNumber, float vif_Speed)
        {
            return xModbusSetReal(vif_Speed, vgci_InitialOffset + xBaseGetControllerAxisSetNumber(vii_axisSetNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_VelocityPath);
        }

        /// <summary>
        /// Pulses the clear bit (8). xWriteTrigger follows it with a 61 ms wait and a background
        /// pass, so if no older pulse is pending the bit is already off on return.
        /// </summary>
        [AutoComplete()]
        public bool xClearPathQueue(int vii_axisSetNumber)
        {
            return xWriteTrigger(xBaseGetControllerAxisSetNumber(vii_axisSetNumber), (int)eeWriteBitsOffset.vib_ClearPathQueue, (int)eeTriggerFunctionality.cycle);
        }

        /// <summary>
        /// Loads x into segment variable 1 and y into variable 2 before pulsing the add-line bit
        /// (9). The return value reflects only the trigger write, not the two value writes.
        /// </summary>
        [AutoComplete()]
        public bool xAddPathQueueLine(int vii_axisSetNumber, float vif_xPos, float vif_yPos)
        {
            xModbusSetReal(vif_xPos, vgci_InitialOffset + xBaseGetControllerAxisSetNumber(vii_axisSetNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_PathSegmentVar1);
            xModbusSetReal(vif_yPos, vgci_InitialOffset + xBaseGetControllerAxisSetNumber(vii_axisSetNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_PathSegmentVar2);
            bool xlb_Triggered = xWriteTrigger(xBaseGetControllerAxisSetNumber(vii_axisSetNumber), (int)eeWriteBitsOffset.vib_AddPathLine, (int)eeTriggerFunctionality.cycle);
            // Adds 30 ms on top of the 61 ms wait inside xWriteTrigger before returning.
            System.Threading.Thread.Sleep(30);
            return xlb_Triggered;
        }

        /// <summary>
        /// Same sequence as a line but with three values: radius, start angle and traverse angle go
        /// into variables 1 to 3, then the add-arc bit (10) is pulsed.
        /// </summary>
        [AutoComplete()]
        public bool xAddPathQueueArc(int vii_axisSetNumber, float vif_Radius, float vif_StartAngle, float vif_TraverseAngle)
        {
            xModbusSetReal(vif_Radius, vgci_InitialOffset + xBaseGetControllerAxisSetNumber(vii_axisSetNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_PathSegmentVar1);
            xModbusSetReal(vif_StartAngle, vgci_InitialOffset + xBaseGetControllerAxisSetNumber(vii_axisSetNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_PathSegmentVar2);
            xModbusSetReal(vif_TraverseAngle, vgci_InitialOffset + xBaseGetControllerAxisSetNumber(vii_axisSetNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_PathSegmentVar3);
            bool xlb_Triggered = xWriteTrigger(xBaseGetControllerAxisSetNumber(vii_axisSetNumber), (int)eeWriteBitsOffset.vib_AddPathArc, (int)eeTriggerFunctionality.cycle);
            System.Threading.Thread.Sleep(30);
            return xlb_Triggered;
        }

        /// <summary>
        /// Pulses the queue-load bit (13) for the set; unlike its neighbours it has no AutoComplete
        /// attribute.
        /// </summary>
        public bool xWriteMotionTriggerBuildQueue(int vii_AxisSetNumber)
        {
            return xWriteTrigger(xBaseGetControllerAxisSetNumber(vii_AxisSetNumber), (int)eeWriteBitsOffset.vib_TriggerQueueLoad, (int)eeTriggerFunctionality.cycle);
        }

         /// <summary>
         /// Holds the run-path bit (11) on or off as given, with no automatic turn-off.
         /// </summary>
         [AutoComplete()]
        public bool xRunPathQueue(int vii_axisSetNumber, bool vii_Trigger)
        {
            return xWriteTrigger(xBaseGetControllerAxisSetNumber(vii_axisSetNumber), (int)eeWriteBitsOffset.vib_TriggerPathQueue, vii_Trigger);
        }

        /// <summary>
        /// Pulses the same run-path bit instead, which the background queue clears.
        /// </summary>
        [AutoComplete()]
        public bool xRunPathQueue(int vii_axisSetNumber)
        {
            return xWriteTrigger(xBaseGetControllerAxisSetNumber(vii_axisSetNumber), (int)eeWriteBitsOffset.vib_TriggerPathQueue, (int)eeTriggerFunctionality.cycle);
        }
        #endregion

        #region Axis specific

        /// <summary>
        /// Enable is a held bit (0): it stays as written in the shadow word until commanded again.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionServoOn(int vii_AxisNumber, bool vib_Enable)
        {

            return xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_EnableAxis, vib_Enable);

        }

        /// <summary>
        /// Holds bit 7 on or off; xWriteMotionSetDirectionBit writes this same bit before pulsing
        /// bit 15.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionInvertDirection(int vii_AxisNumber, bool vib_InvertDirection)
        {
            return xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_InvertDirection, vib_InvertDirection);
        }



        /// <summary>
        /// Scale values are written as 32-bit integers across two registers, the numerator at
        /// offset 2 and the denominator at offset 4.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionScaleNumerator(int vii_AxisNumber, int vii_Numerator)
        {
            return xModbusSetInteger(vii_Numerator, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vii_ScaleNumerator);
        }


        [AutoComplete()]
        public bool xWriteMotionScaleDenominator(int vii_AxisNumber, int vii_Denomenator)
        {
            return xModbusSetInteger(vii_Denomenator, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vii_ScaleDenomenator);
        }



        [AutoComplete()]
        public bool xWriteMotionMaxError(int vii_AxisNumber, int vii_MaxError)
        {
            return xModbusSetInteger(vii_MaxError, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vii_MaxError);
        }

        /// <summary>
        /// The velocity, acceleration, position and torque setters below each write a float in the
        /// same way and differ only in offset. For example, the jog velocity for axis 10 (index 5)
        /// goes to 64 + 320 + 28 = 412.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionSetVelocityJog(int vii_AxisNumber, float vif_Velocity)
        {
            return xModbusSetReal(vif_Velocity, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_VelocityJog);
        }
        [AutoComplete()]
        public bool xWriteMotionSetVelocityAbsolute(int vii_AxisNumber, float vif_Velocity)
        {
            return xModbusSetReal(vif_Velocity, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_VelocityAbsolute);
        }

        [AutoComplete()]
        public bool xWriteMotionSetVelocityRelative(int vii_AxisNumber, float vif_Velocity)
        {
            return xModbusSetReal(vif_Velocity, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_VelocityRelative);
        }

        [AutoComplete()]
        public bool xWriteMotionSetVelocityTorque(int vii_AxisNumber, float vif_Velocity)
        {
            return xModbusSetReal(vif_Velocity, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_VelocityTorque);
        }

        [AutoComplete()]
        public bool xWriteMotionSetVelocityHome(int vii_AxisNumber, float vif_Velocity)
        {
            return xModbusSetReal(vif_Velocity, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_VelocityHome);
        }

        [AutoComplete()]
        public bool xWriteMotionSetVelocityHomeFinal(int vii_AxisNumber, float vif_Velocity)
        {
            return true; //this parameter is hidden from the user (it is read only in the controller's programming language )
        }

        [AutoComplete()]
        public bool xWriteMotionSetAccelerationsJog(int vii_AxisNumber, float vif_Acceleration)
        {
            return xModbusSetReal(vif_Acceleration, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_AccelJog);
        }

        [AutoComplete()]
        public bool xWriteMotionSetAccelerationsAbsolute(int vii_AxisNumber, float vif_Acceleration)
        {
            return xModbusSetReal( vif_Acceleration, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_AccelAbsolute);
        }

        [AutoComplete()]
        public bool xWriteMotionSetAccelerationsRelative(int vii_AxisNumber, float vif_Acceleration)
        {
            return xModbusSetReal( vif_Acceleration, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_AccelRelative);
        }

        [AutoComplete()]
        public bool xWriteMotionSetAccelerationsTorque(int vii_AxisNumber, float vif_Acceleration)
        {
            return xModbusSetReal(vif_Acceleration, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_AccelTorque);
        }

        [AutoComplete()]
        public bool xWriteMotionSetAccelerationsHome(int vii_AxisNumber, float vif_Acceleration)
        {
            return xModbusSetReal(vif_Acceleration, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_AccelHome);
        }

        [AutoComplete()]
        public bool xWriteMotionSetAccelerationStop(int vii_AxisNumber, float vif_Acceleration)
        {
            return xModbusSetReal(vif_Acceleration, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_AccelStop);
        }

        [AutoComplete()]
        public bool xWriteMotionSetAbsolutePosition(int vii_AxisNumber, float vif_AbsolutePosition)
        {
            return xModbusSetReal(vif_AbsolutePosition, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_PositionAbsolute);
        }

        [AutoComplete()]
        public bool xWriteMotionSetRelativeDistance(int vii_AxisNumber, float vif_RelativePosition)
        {
            return xModbusSetReal(vif_RelativePosition, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_PositionRelative);
        }

        [AutoComplete()]
        public bool xWriteMotionSetTorque(int vii_AxisNumber, float vif_TorquePercentage)
        {
            return xModbusSetReal(vif_TorquePercentage, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_TorqueModeLimit);
        }

        /// <summary>
        /// Pulses bit 4; the origin value itself is written separately by xWriteMotionSetOrigin at
        /// offset 54.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionTriggerSetOrigin(int vii_AxisNumber)
        {
            return xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerSetOrigin, (int)eeTriggerFunctionality.cycle);
        }

        /// <summary>
        /// Writes the homing torque float at offset 56; this method has no AutoComplete attribute.
        /// </summary>
        public bool xWriteMotionSetHomingTorque(int vii_AxisNumber, float torquePercentage)
        {
            return xModbusSetReal(torquePercentage, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_TorqueHome);
        }

        /// <summary>
        /// Pulses the home bit (3), while xWriteMotionTriggerSetHome below holds the same bit at
        /// the given state.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionTriggerHome(int vii_AxisNumber)
        {
            return (xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerHome, (int)eeTriggerFunctionality.cycle));
        }

        [AutoComplete()]
        public bool xWriteMotionTriggerSetHome(int vii_AxisNumber, bool vib_OnOff)
        {
            return xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerHome, vib_OnOff);
        }

        /// <summary>
        /// Jog is a held bit (12): it stays on until a call with false clears it.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionTriggerJog(int vii_AxisNumber, bool vib_Run)
        {
            return xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerJog, vib_Run);
        }

        /// <summary>
        /// Drives the held jog bit on several axes at once, chosen by a string of '0' and '1'
        /// characters that xWriteTriggerMulti parses.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionTriggerMultiJog(string vis_AxisToTrigger, bool vib_Run)
        {
            return xWriteTriggerMulti(vis_AxisToTrigger, (int)eeWriteBitsOffset.vib_TriggerJog, vib_Run);
        }

        /// <summary>
        /// Starts an absolute move and reports whether the axis was seen moving within 200 ms. If
        /// the shadow word says the bit is still on, it is dropped first, so the written value goes
        /// from off to on. After the wait the bit is turned off whether or not motion was seen.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionTriggerAbsolute(int vii_AxisNumber)
        {
            //we need to bump down the bool if it is alread on
            if (xModbusSetBoolGET(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerMoveAbsolute))
            {
                xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerMoveAbsolute, (int)eeTriggerFunctionality.off);
                // Keeps the bit off for 40 ms before it is set again.
                System.Threading.Thread.Sleep(40);
            }

            //then we command it
            xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerMoveAbsolute, (int)eeTriggerFunctionality.on);
            //and we wait till it is in motion

            bool xlb_InMotion = false;
            // Polls every 10 ms until the Moving status bit appears or 200 ms pass, so roughly 20
            // status reads at most.
            System.DateTime xldt_TimeoutTime = (System.DateTime.Now).AddMilliseconds(200);
            for (; !xlb_InMotion && (xldt_TimeoutTime.CompareTo(System.DateTime.Now) > 0); )
            {
                System.Threading.Thread.Sleep(10);
                // Moving is status bit 1, so the mask is 2. A failed status read returns -1, which
                // has every bit set, so it is not counted as moving.
                int xi_ReadStatus = xReadMotionStatus(vii_AxisNumber);
                xlb_InMotion = (xi_ReadStatus != -1) && (xi_ReadStatus & ((int)System.Math.Pow(2, (int)eeReadMotionStatusFeedback.vob_Moving))) > 0;
            }

            //turn it off
            xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerMoveAbsolute, (int)eeTriggerFunctionality.off);

            // False means motion was not seen in time, or every status read failed; the move bit
            // has been cleared in both cases.
            return xlb_InMotion;
        }



        /// <summary>
        /// Unlike the single-axis version, this pulses the bit through the background queue and
        /// does not wait for motion.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionTriggerMultiAbsolute(string vis_AxisToTrigger)
        {
            return xWriteTriggerMulti(vis_AxisToTrigger, (int)eeWriteBitsOffset.vib_TriggerMoveAbsolute, (int)eeTriggerFunctionality.cycle);
        }

        /// <summary>
        /// Same sequence as xWriteMotionTriggerAbsolute on the relative-move bit (2): a 40 ms drop
        /// if the bit is on, a 200 ms wait for Moving, then a final clear.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionTriggerRelative(int vii_AxisNumber)
        {

            //we need to bump down the bool if it is alread on
            if (xModbusSetBoolGET(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerMoveRelative))
            {
                xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerMoveRelative, (int)eeTriggerFunctionality.off);
                System.Threading.Thread.Sleep(40);
            }

            //then we command it
            xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerMoveRelative, (int)eeTriggerFunctionality.on);
            
            //and we wait till it is in motion
            bool xlb_InMotion = false;
            System.DateTime xldt_TimeoutTime = (System.DateTime.Now).AddMilliseconds(200);
            for (; !xlb_InMotion && (xldt_TimeoutTime.CompareTo(System.DateTime.Now) > 0); )
            {
                System.Threading.Thread.Sleep(10);
                int xi_ReadStatus = xReadMotionStatus(vii_AxisNumber);
                xlb_InMotion = (xi_ReadStatus != -1) && (xi_ReadStatus & ((int)System.Math.Pow(2, (int)eeReadMotionStatusFeedback.vob_Moving))) > 0;
            }

            //turn it off
            xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerMoveRelative, (int)eeTriggerFunctionality.off);

            return xlb_InMotion;


        }

        [AutoComplete()]
        public bool xWriteMotionTriggerMultiRelative(string vis_AxisToTrigger)
        {
            return xWriteTriggerMulti(vis_AxisToTrigger, (int)eeWriteBitsOffset.vib_TriggerMoveRelative, (int)eeTriggerFunctionality.cycle);
        }

        /// <summary>
        /// Holds the torque-mode bit (14); the torque value is written by xWriteMotionSetTorque at
        /// offset 58.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionTriggerTorque(int vii_AxisNumber, bool vib_Run)
        {
            return xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerTorqueMode, vib_Run);
        }

        /// <summary>
        /// Pulses the stop bit (5). Stop is not among the offsets xWriteTrigger waits on, so the
        /// call returns with the bit still on and a later background pass clears it.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionStop(int vii_AxisNumber)
        {
            return xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerStop, (int)eeTriggerFunctionality.cycle);
        }

        [AutoComplete()]
        public bool xWriteMotionMultiStop(string vis_AxisToTrigger)
        {
            return xWriteTriggerMulti(vis_AxisToTrigger, (int)eeWriteBitsOffset.vib_TriggerStop, (int)eeTriggerFunctionality.cycle);
        }

        /// <summary>
        /// Writes the origin set point float at offset 54.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionSetOrigin(int vii_AxisNumber, float vif_OriginSetPoint)
        {
            return xModbusSetReal(vif_OriginSetPoint, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vif_OriginPosition);
        }

        /// <summary>
        /// Maps true to on and false to off; a pulse is only reachable through the int overload.
        /// </summary>
        private bool xWriteTriggerMulti(string vis_AxisToTrigger, int vii_Offset, bool vib_TriggerState)
        {
            return xWriteTriggerMulti(vis_AxisToTrigger, vii_Offset, vib_TriggerState ? (int)eeTriggerFunctionality.on : (int)eeTriggerFunctionality.off);
        }

        /// <summary>
        /// Reads the mask right to left: the last character is axis 1, the one before it axis 2,
        /// and so on. Each '1' writes the trigger for that axis, and the result is true only if all
        /// those writes succeed. Example: "1001000" selects axes 4 and 7, which map to indexes 1
        /// and 3. An empty string writes nothing and returns true.
        /// </summary>
        private bool xWriteTriggerMulti(string vis_AxisToTrigger, int vii_Offset, int vii_TriggerFunctionality)
        {
            //counting up from the right hand side of the string
            bool xlb_Return = true;
            int xli_CurrentAxis = 1;
            // Each pass drops the last character, so the loop ends once the string is empty; a
            // null string throws here.
            for (; vis_AxisToTrigger.Length > 0; vis_AxisToTrigger = vis_AxisToTrigger.Substring(0, vis_AxisToTrigger.Length - 1))
            {
                if (vis_AxisToTrigger.Substring(vis_AxisToTrigger.Length - 1, 1) == "1")
                {
                    xlb_Return &= xWriteTrigger(xBaseGetControllerAxisNumber(xli_CurrentAxis), vii_Offset, vii_TriggerFunctionality);

                }
                xli_CurrentAxis++;

            }
            return xlb_Return;
        }



        /// <summary>
        /// Maps true to on and false to off, never to a pulse.
        /// </summary>
        private bool xWriteTrigger(int vii_AxisNumber, int vii_Offset, bool vib_TriggerState)
        {
            return xWriteTrigger(vii_AxisNumber, vii_Offset, vib_TriggerState ? (int)eeTriggerFunctionality.on : (int)eeTriggerFunctionality.off);
        }
        /// <summary>
        /// This Method will write the axis's Trigger bit, either 
        /// 0: off
        /// 1: on
        /// 2: on, turned off by the background cycle after the delay time
        /// </summary>
        /// <param name="vii_AxisNumber">axis whose trigger is commanded</param>
        /// <param name="vii_Offset">which bit (X#.bi_Trigger)</param>
        /// <param name="vii_TriggerFunctionality">0: off, 1: on, 2: turns on, then turns off</param>
        /// <returns></returns>
        private bool xWriteTrigger(int vii_AxisNumber, int vii_Offset, int vii_TriggerFunctionality)
        {
            TurnOffOutput xTurnOffBit;
            // vii_AxisNumber here is a controller index that callers have already mapped, not a
            // commanded axis. For a pulse, one background pass runs first; if it just cleared this
            // very bit, the code waits 30 ms so the off state is held a while before the bit is
            // raised again.
            if (vii_TriggerFunctionality == (int)eeTriggerFunctionality.cycle)
            {
                xTurnOffBit = xBaseBackground();
                if ((xTurnOffBit.vpi_AxisNum == vii_AxisNumber) && (xTurnOffBit.vpi_Offset == vii_Offset))
                {
                    System.Threading.Thread.Sleep(30); //this would be the condition where the last time this offset was written, it was 'forced' turned off

                }
            }

            // Both on and cycle set the bit; only off clears it.
            bool xib_Return = xModbusSetBool((vii_TriggerFunctionality != (int)eeTriggerFunctionality.off), vii_AxisNumber, vii_Offset);
           
            if (vii_TriggerFunctionality == (int)eeTriggerFunctionality.cycle) //if it is cycling, add it to the array of turn off axises
            {
                // Queued after the write and timestamped now, so the 60 ms delay counts from when
                // the bit was set.
                vgastruct_ToBeDisabled.Add(new TurnOffOutput(System.DateTime.Now, vii_AxisNumber, vii_Offset));
            }




            // For these motion and path bits the call blocks 61 ms, just over the 60 ms delay,
            // then runs a background pass. That pass clears the oldest due entry, which is this
            // pulse unless older ones are pending. Held on and off writes to these bits also pay
            // the 61 ms wait.
            switch (vii_Offset)
            {
                case (int)eeWriteBitsOffset.vib_TriggerHome:
                case (int)eeWriteBitsOffset.vib_ClearPathQueue:
                case (int)eeWriteBitsOffset.vib_AddPathArc:
                case (int)eeWriteBitsOffset.vib_AddPathLine:
                case (int)eeWriteBitsOffset.vib_TriggerPathQueue:
                case (int)eeWriteBitsOffset.vib_TriggerMoveAbsolute:
                case (int)eeWriteBitsOffset.vib_TriggerMoveRelative:
                case (int)eeWriteBitsOffset.vib_TriggerQueueLoad:
                    System.Threading.Thread.Sleep(61);
                    xBaseBackground();
                    break;
                default:
                    //DO Nothing
                    break;
            }

            return xib_Return;
        }




        /// <summary>
        /// The overall torque limit is a 32-bit integer at offset 10, unlike the float torque
        /// values.
        /// </summary>
        [AutoComplete()]
        public bool xWriteMotionSetTorqueLimit(int vii_AxisNumber, int vii_TorqueLimit)
        {
            return xModbusSetInteger(vii_TorqueLimit, vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * vgci_OffsetPerAxis + (int)eeWriteRegisterOffset.vii_OverallTorqueLimit);
        }

        /// <summary>
        /// This will execute a having the current axis move off the established set point,
        /// Read Bit at offset15, if it is 1, write a 0 to 15, then 1 to 15,
        /// watch for 11 or 12, at offset 15, when true, write a 0 to 15, return success, return fail on timeout at 15 seconds
        /// </summary>
        /// <param name="vii_AxisNumber"></param>
        /// <param name="vib_ReverseDirection"></param>
        /// <returns></returns>
        [AutoComplete()]
        public bool xWriteMotionSetDirectionBit(int vii_AxisNumber, bool vib_ReverseDirection)
        {
            // Writes the invert bit, then pulses bit 15 by hand and waits up to 15 s for status
            // bit 11 (complete) or bit 12 (error). Returns true only when bit 11 is seen.
            // xi_LastLine records the last step reached, so an exception message shows where it
            // stopped.
            bool xib_MethodReturn = false;
            int xi_LastLine = 1;
            try
            {
                //command the direction reversal, no matter which axis number/offset 
                xi_LastLine = 2;
                // A false argument clears bit 7, so this call always leaves bit 7 matching
                // vib_ReverseDirection.
                xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_InvertDirection, vib_ReverseDirection);
                xi_LastLine = 3;
                // Checks the local shadow word, not the controller, and if bit 15 is still on it
                // drops it for 40 ms first.
                if (xModbusSetBoolGET(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerDirectionBitSet))
                {
                    xi_LastLine = 4;
                    xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerDirectionBitSet, (int)eeTriggerFunctionality.off);
                    xi_LastLine = 5;
                    System.Threading.Thread.Sleep(40);
                }

                xi_LastLine = 6;
                xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerDirectionBitSet, (int)eeTriggerFunctionality.on);
                //and we wait till it is complete, errored or timed out
                xi_LastLine = 7;
                System.DateTime xldt_TimeoutTime = (System.DateTime.Now).AddMilliseconds(15000);
                bool xlb_WriteError = false;
                xi_LastLine = 8;
                // Stops on whichever comes first: the complete bit, the error bit or 15 s elapsed.
                // A failed read just lets the loop try again after 10 ms.
                for (; !xib_MethodReturn && (!xlb_WriteError && (xldt_TimeoutTime.CompareTo(System.DateTime.Now) > 0)); )
                {
                    xi_LastLine = 9;
                    System.Threading.Thread.Sleep(10);
                    xi_LastLine = 10;
                    int xi_ReadStatus = xReadMotionStatus(vii_AxisNumber);
                    xi_LastLine = 11;
                    // -1 means the read failed, so it is skipped rather than treated as all bits
                    // set; any other status counts, also one that reads negative with bit 15 up.
                    if (xi_ReadStatus != -1)
                    {
                        // Bit 11 gives mask 2048; only this bit makes the method return true.
                        xib_MethodReturn = (xi_ReadStatus & ((int)System.Math.Pow(2, (int)eeReadMotionStatusFeedback.vob_DirectionBitWriteComplete))) > 0;
                        //also watch for the error bit to end the loop
                        xi_LastLine = 12;
                        // Bit 12 gives mask 4096; it ends the loop but leaves the result false
                        // unless bit 11 was set in the same read.
                        xlb_WriteError = (xi_ReadStatus & ((int)System.Math.Pow(2, (int)eeReadMotionStatusFeedback.vob_DirectionBitWriteError))) > 0;
                        xi_LastLine = 13;
                    }
                }

            }
            catch (Exception xl_Error)
            {
                // The stored message starts with the step number, for example "(10) ..." when the
                // status read threw.
                xBaseShowMessage("(" + xi_LastLine + ") " + xl_Error.Message, "YaskawaControlsClass - xWriteMotionSetDirectionBit");
            }

            // Runs after the catch as well, so bit 15 is written off whatever happened above.
            xWriteTrigger(xBaseGetControllerAxisNumber(vii_AxisNumber), (int)eeWriteBitsOffset.vib_TriggerDirectionBitSet, (int)eeTriggerFunctionality.off);
            return xib_MethodReturn;
        }
        #endregion

        #region AxisFeedback

        /// <summary>
        /// Feedback floats use the same block layout with read offsets; position is at offset 12,
        /// so axis 3 reads registers 76 and 77.
        /// </summary>
        [AutoComplete()]
        public float xReadMotionPosition(int vii_AxisNumber)
        {
            return xModbusReadReal(vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * (vgci_OffsetPerAxis) + (int)eeReadRegisterAxisOffset.vof_MotionFeedbackPosition);
        }

        [AutoComplete()]
        public float xReadMotionTorque(int vii_AxisNumber)
        {
            return xModbusReadReal(vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * (vgci_OffsetPerAxis) + (int)eeReadRegisterAxisOffset.vof_MotionFeedbackTorque);
        }

        [AutoComplete()]
        public float xReadMotionVelocity(int vii_AxisNumber)
        {
            return xModbusReadReal(vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * (vgci_OffsetPerAxis) + (int)eeReadRegisterAxisOffset.vof_MotionFeedbackVelocity);
        }

        /// <summary>
        /// Reads one register at offset 2; failure codes are the negative values produced by
        /// xModbusReadInteger.
        /// </summary>
        [AutoComplete()]
        public int xReadMotionErrorCode(int vii_AxisNumber)
        {
            //returns asci value of error
            return xModbusReadInteger(vgci_InitialOffset + xBaseGetControllerAxisNumber(vii_AxisNumber) * (vgci_OffsetPerAxis) + (int)eeReadRegisterAxisOffset.voi_ErrorCode, 1);
        }

        [AutoComplete()]
        public int xReadMotionStatus(int vii_AxisNumber)
        {
            // Starts at -1, the value callers treat as a failed read; xModbusReadInteger can also
            // return -2 or -3 on other failures.
            int xi_ReturnValue = -1;
            int i_LastLine = 1;
            try
            {
                int Offset = vgci_InitialOffset;
                i_LastLine = 2;
                Offset += xBaseGetControllerAxisNumber(vii_AxisNumber) * (vgci_OffsetPerAxis) + (int)eeReadRegisterAxisOffset.voi_StatusBits;
                i_LastLine = 3;

                i_LastLine = 4;
                // Asks for two registers, but the value is built from the first register only,
                // giving status bits 0 to 15.
                xi_ReturnValue = xModbusReadInteger(Offset, 2);
                i_LastLine = 5;
            }
            catch (Exception xle_Error)
            {
                xBaseShowMessage("(" + i_LastLine + ") " + xle_Error.Message, "xReadMotionStatus");
            }
            return xi_ReturnValue;
        }
        #endregion

        #region Connection Methods

        /// <summary>
        /// Subscribes the response handler on the first call only, so repeated connects do not add
        /// it again. It then connects to port 502, the standard Modbus TCP port, and passes back
        /// the client's return code; xWriteSetIPAddress treats 1 as success.
        /// </summary>
        [AutoComplete()]
        public int xModbusConnect()
        {
            if (vgb_FirstConnection)
            {
                vguser_Modbus.OnResponseData += new Master.ResponseData(vguser_Modbus_OnResponseData);
            }

            vgb_FirstConnection = false;
            return vguser_Modbus.connect(vgs_IPAddress, 502);
        }

        /// <summary>
        /// Only closes the client connection; the shadow words and the pending queue are kept, so a
        /// later reconnect continues from them.
        /// </summary>
        [AutoComplete()]
        public void xModbusDisconnect()
        {
            vguser_Modbus.disconnect();
        }

        [AutoComplete()]
        public void vguser_Modbus_OnResponseData(ushort vii_ID, byte vii_Function, byte[] viaby_Data)
        {
            // Only the data is kept; the ID and function code are ignored.
            vgai_FeedbackIntegers = viaby_Data;
        }
        #endregion

        #region Low level reads and writes
        //read and write values from up to here, all other public commands are an order of magnitude higher meaning a dev can read, edit a file and reload
        [AutoComplete()]
        public bool xModbusSetInteger(int vii_IntegerToSend, int vii_IntegerRegisterOffset)
        {
            // Sends a 32-bit integer as two registers. On a little-endian host GetBytes gives the
            // low byte first, and swapping each pair puts every 16-bit word high byte first while
            // the low word stays at the lower register. Example: 0x12345678 becomes 78 56 34 12,
            // then 56 78 12 34, so the register at the offset gets 0x5678 and the next one 0x1234.
            bool vib_Return = false;
            try
            {
                byte[] vab_Data = BitConverter.GetBytes(vii_IntegerToSend);
                Byte xbyte_Rep0 = vab_Data[1];
                vab_Data[1] = vab_Data[0];
                vab_Data[0] = xbyte_Rep0;

                if (vab_Data.Length > 2)
                {
                    xbyte_Rep0 = vab_Data[3];
                    vab_Data[3] = vab_Data[2];
                    vab_Data[2] = xbyte_Rep0;
                }

                // An exception from the write, or from Convert.ToUInt16 on an offset outside 0 to
                // 65535, is caught and reported as false.
                vguser_Modbus.WriteMultipleRegister(vgi_WriteId, Convert.ToUInt16(vii_IntegerRegisterOffset), vab_Data);
                vib_Return = true;
            }
            catch (Exception xle_Error)
            {
                xBaseShowMessage(xle_Error.Message, "YaskawaControls - xModbusSetInteger");
            }
            return vib_Return;
        }
        [AutoComplete()]
        public bool xModbusSetReal(float vif_FloatToSend, int vii_FloatRegisterOffset)
        {
            bool vib_Return = false;
            try
            {
                // A float uses the same pair swap. Example: 1.0f is 00 00 80 3F on a little-endian
                // host and is sent as 00 00 3F 80, so the register at the offset holds 0 and the
                // next one holds 0x3F80.
                byte[] vab_Data = BitConverter.GetBytes(vif_FloatToSend);
                //reverse array
                Byte xbyte_Rep0 = vab_Data[3];
                vab_Data[3] = vab_Data[2];
                vab_Data[2] = xbyte_Rep0;

                xbyte_Rep0 = vab_Data[1];
                vab_Data[1] = vab_Data[0];
                vab_Data[0] = xbyte_Rep0;

                vguser_Modbus.WriteMultipleRegister(vgi_WriteId, Convert.ToUInt16(vii_FloatRegisterOffset), vab_Data);
                vib_Return = true;
            }
            catch (Exception xle_Error)
            {
                xBaseShowMessage(xle_Error.Message, "YaskawaController - xModbusSetReal");
            }
            return vib_Return;
        }
        [AutoComplete()]
        public int xModbusReadInteger(int vii_IntegerRegisterOffset, int vii_NumberOfWords)
        {
            // Reads vii_NumberOfWords registers and returns the first one as a signed 16-bit
            // value. Returns -1 when the read throws or yields no data, -2 when later processing
            // throws, and -3 for an outer failure; i_LineNumber marks the step reached for that
            // last message.
            int i_LineNumber = 1;
            try
            {
                // Two bytes per register, so one word gives a 2-byte buffer and two words a 4-byte
                // one.
                int xi_LengthOfArray = 2 * vii_NumberOfWords;
                i_LineNumber = 2;
                i_LineNumber = 3;
                Byte[] vab_Data = new Byte[xi_LengthOfArray];
                i_LineNumber = 4;
                string xs_LocalError = "";
                try
                {
                    i_LineNumber = 5;
                    try
                    {
                        // A failed read is recorded and returns -1, as no data does, rather than
                        // the untouched zero-filled buffer.
                        vguser_Modbus.ReadInputRegister(vgi_WriteId, Convert.ToUInt16(vii_IntegerRegisterOffset), (ushort)vii_NumberOfWords, ref vab_Data, 1);
                    }
                    catch (Exception xle_Error)
                    {
                        xs_LocalError = xle_Error.Message;
                        xBaseShowMessage(xs_LocalError, "xModbusReadInteger - vguser_Modbus.ReadInputRegister1");
                        return -1;
                    }

                    i_LineNumber = 6;
                    // The buffer is passed by ref, so the client may replace it; a null result
                    // returns -1.
                    if (vab_Data != null)
                    {
                        //code below means the byte array is backwards! 
                        Byte xbyte_Rep0 = vab_Data[1];
                        i_LineNumber = 7;
                        try
                        {
                            vab_Data[1] = vab_Data[0];
                            vab_Data[0] = xbyte_Rep0;
                        }
                        catch (Exception xle_Error)
                        {
                            xBaseShowMessage(xle_Error.Message + " (first two bytes)", "xModbusReadInteger - vguser_Modbus.ReadInputRegister2");
                        }

                        i_LineNumber = 8;
                        try
                        {
                            // With a single word only the first pair is swapped.
                            if (vab_Data.Length > 2)
                            {
                                xbyte_Rep0 = vab_Data[3];
                                vab_Data[3] = vab_Data[2];
                                vab_Data[2] = xbyte_Rep0;
                            }
                        }
                        catch (Exception xle_Error)
                        {
                            xBaseShowMessage(xle_Error.Message + " (second two bytes)", "xModbusReadInteger - vguser_Modbus.ReadInputRegister3");
                        }
                        //need to deal with the reversed bytes

                        i_LineNumber = 9;
                        // Only bytes 0 and 1 are converted, so the value is sign-extended: a
                        // register holding 0x8000 returns -32768 and one holding 0xFFFF returns
                        // -1.
                        return BitConverter.ToInt16(vab_Data, 0);
                    }
                    else
                    {

                        return -1;
                    }
                }
                catch (Exception xle_Error)
                {
                    xBaseShowMessage(xle_Error.Message + " (" + vii_NumberOfWords.ToString() + " - " + vab_Data.Length.ToString() + ")", "YaskawaControls - xModbusReadInteger");
                    return -2;
                }
            }
            catch (Exception xle_Error)
            {

                xBaseShowMessage("(" + i_LineNumber.ToString() + ") " + xle_Error.Message, "YaskawaControls - xModbusReadInteger - OuterMost");
                return -3;
            }
        }
        [AutoComplete()]
        public float xModbusReadReal(int vii_IntegerRegisterOffset)
        {
            try
            {
                // Reads two registers into four bytes and undoes the pair swap used by
                // xModbusSetReal, so the float is rebuilt with the low word taken from the lower
                // register.
                Byte[] vab_Data = new Byte[4];
                try
                {
                    vguser_Modbus.ReadInputRegister(vgi_WriteId, Convert.ToUInt16(vii_IntegerRegisterOffset), 2, ref vab_Data, 1);
                }
                catch (Exception xle_Error)
                {
                    xBaseShowMessage(xle_Error.Message, "xModbusReadInteger - vguser_Modbus.ReadInputRegister");
                    return -1;
                }

                //code below means the array is reverse representation!
                Byte xbyte_Rep0 = vab_Data[3];
                vab_Data[3] = vab_Data[2];
                vab_Data[2] = xbyte_Rep0;

                xbyte_Rep0 = vab_Data[1];
                vab_Data[1] = vab_Data[0];
                vab_Data[0] = xbyte_Rep0;

                return BitConverter.ToSingle(vab_Data, 0);
            }
            catch (Exception xle_Error)
            {

                xBaseShowMessage(xle_Error.Message, "YaskawaControls - xModbusReadInteger");
                // Failures return -1 and leave the message for xBaseReadDLLError.
                return -1;
            }
        }
        /// <summary>
        /// vii_WhichAxis is a controller index into the 17-entry shadow array, not a commanded
        /// axis; a value outside 0 to 16 throws here, since nothing in this method catches it.
        /// </summary>
        [AutoComplete()]
        public bool xModbusSetBool(bool vib_Value, int vii_WhichAxis, int vii_BitOffset)
        {
            // Turns the bit number into a mask; for example, bit 15 gives 32768.
            int xi_OffsetInt = Convert.ToInt32(System.Math.Pow(2, vii_BitOffset)); //vis_IntegerRegisterOffset, use it this way
            if (vib_Value == true)
            {
                vgai_ControlInts[vii_WhichAxis] = vgai_ControlInts[vii_WhichAxis] | xi_OffsetInt;
            }
            else
            {
                vgai_ControlInts[vii_WhichAxis] = vgai_ControlInts[vii_WhichAxis] & ~xi_OffsetInt;
            }
            // Writes the whole shadow word at offset 0 of the block, so every other bit is resent
            // unchanged. Index 2 with only bit 15 set sends 32768 to registers 192 and 193, as
            // words 0x8000 and 0.
            return xModbusSetInteger(vgai_ControlInts[vii_WhichAxis], vgci_InitialOffset + vii_WhichAxis * vgci_OffsetPerAxis);
        }

        [AutoComplete()]
        public bool xModbusSetBoolGET(int vii_WhichAxis, int vii_BitOffset)
        {
            // Reads the local shadow word, not the controller, so it reflects what this instance
            // last wrote.
            int xi_OffsetInt = Convert.ToInt32(System.Math.Pow(2, vii_BitOffset)); //vis_IntegerRegisterOffset, use it this way
            return (xi_OffsetInt & vgai_ControlInts[vii_WhichAxis]) > 0;
        }
        [AutoComplete()]
        public bool xModbusReadBool(int vii_IntegerRegisterOffset, int vii_WhichBit)
        {
            // vii_WhichBit is used directly as the mask, so callers pass a bit value such as 4,
            // not a bit number. A failed read (-1) tests false, not as every bit set.
            int xi_ReadValue = xModbusReadInteger(vii_IntegerRegisterOffset, 1);
            return (xi_ReadValue != -1) && (xi_ReadValue & vii_WhichBit) > 0;
        }
        #endregion

        #endregion
        /// <summary>
        /// Bit numbers within the status word, not masks; callers raise 2 to the value, so Moving
        /// (1) gives mask 2.
        /// </summary>
        enum eeReadMotionStatusFeedback
        {
            vob_AxisEnabled,
            vob_Moving,
            vob_HomeRequired,
            vob_HomingBusy,
            vob_AbsoluteEncoderResetRequired,
            vob_AbsoluteEncoderResetComplete,
            vob_Estopped,
            vob_AxisError,
            vob_HomingComplete,
            vob_Movecompleted,
            vob_InterpolatedMoveComplete,
            vob_DirectionBitWriteComplete,
            vob_DirectionBitWriteError,
        }

        /// <summary>
        /// Read register offsets inside an axis block; each step of 2 is one 32-bit value spanning
        /// two registers.
        /// </summary>
        enum eeReadRegisterAxisOffset
        {
            voi_StatusBits = 0,
            voi_ErrorCode = 2,
            voi_GAP1 = 4,
            voi_GAP2 = 6,
            voi_GAP3 = 8,
            voi_GAP4 = 10,
            vof_MotionFeedbackPosition = 12,
            vof_MotionFeedbackTorque = 14,
            vof_MotionFeedbackVelocity = 16,
            vof_MotionFeedbackErrorAmount = 18,
            vof_MotionFeedbackAuxEncoder = 20,
        }

        enum eeReadRegisterMachineOffset
        {
            IOBlock = 0,
        }

        /// <summary>
        /// Values 0, 1 and 2 are the trigger modes xWriteTrigger compares against; only cycle
        /// queues an automatic turn-off.
        /// </summary>
        enum eeTriggerFunctionality
        {
            off,
            on,
            cycle,
        }

        
        /// <summary>
        /// Bit numbers in the trigger word at write offset 0; the highest, 15, is the top bit of
        /// that 16-bit register.
        /// </summary>
        enum eeWriteBitsOffset
        {
            vib_EnableAxis = 0,
            vib_TriggerMoveAbsolute = 1,
            vib_TriggerMoveRelative = 2,
            vib_TriggerHome = 3,
            vib_TriggerSetOrigin = 4,
            vib_TriggerStop = 5,
            vib_TriggerResetAbsEncoder = 6,
            vib_InvertDirection = 7,
            vib_ClearPathQueue = 8,
            vib_AddPathLine = 9,
            vib_AddPathArc = 10,
            vib_TriggerPathQueue = 11,
            vib_TriggerJog = 12,
            vib_TriggerQueueLoad = 13,
            vib_TriggerTorqueMode = 14,
            vib_TriggerDirectionBitSet = 15,

        }

        /// <summary>
        /// Write register offsets inside an axis block, two registers per value; the integer fields
        /// come first and the float fields start at 18.
        /// </summary>
        enum eeWriteRegisterOffset
        {
            vii_TriggerBits = 0,
            vii_ScaleNumerator = 2,
            vii_ScaleDenomenator = 4,
            vii_MaxError = 6,
            vii_PathSetID = 8,
            vii_OverallTorqueLimit = 10,
            vii_GAP2 = 12,
            vii_GAP3 = 14,
            vii_GAP4 = 16,
            vif_VelocityAbsolute = 18,
            vif_VelocityRelative = 20,
            vif_VelocityTorque =22,
            vif_VelocityHome = 24,
            vif_VelocityPath = 26,
            vif_VelocityJog = 28,
            vif_AccelAbsolute = 30,
            vif_AccelRelative =  32,
            vif_AccelTorque =  34,
            vif_AccelHome =  36,
            vif_AccelStop =  38,
            vif_AccelPath =  40,
            vif_AccelJog =  42,
            vif_PositionAbsolute =  44,
            vif_PositionRelative =  46,
            vif_PathSegmentVar1 =  48,
            vif_PathSegmentVar2 =  50,
            vif_PathSegmentVar3 =  52,
            vif_OriginPosition =  54,
            vif_TorqueHome =  56,
            vif_TorqueModeLimit =  58,
            vif_GAP2 =  60,
            /// <summary>
            /// The last entry occupies registers 62 and 63, filling the 64-register block, so a
            /// field placed after it would reach the next axis's block unless vgci_OffsetPerAxis
            /// grows.
            /// </summary>
            vif_GAP3 =  62,

    }

    }
}
