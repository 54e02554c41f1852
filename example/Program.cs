/*
 * Connects to the controller, switches axis 3's servo on, gives it an absolute velocity and target
 * position, triggers the absolute move, then prints the axis's status, its position and the last
 * error text before disconnecting.
 */
using System;

namespace DorreNo
{
    /// <summary>
    /// Drives axis 3 through one absolute move: the controller's address is the first argument,
    /// 127.0.0.1 when there is none.
    /// </summary>
    class Program
    {
        static void Main(string[] vias_Args)
        {
            // Only the first argument is used; any others are ignored.
            string xs_IPAddress = (vias_Args.Length > 0) ? vias_Args[0] : "127.0.0.1";
            YaskawaControlsClass xl_Controller = new YaskawaControlsClass();

            // No step branches on a result, so after a failed connection every later call still
            // runs and prints its own result.
            Console.WriteLine("connected: " + xl_Controller.xWriteSetIPAddress(xs_IPAddress));
            Console.WriteLine("servo on: " + xl_Controller.xWriteMotionServoOn(3, true));
            Console.WriteLine("absolute velocity: " + xl_Controller.xWriteMotionSetVelocityAbsolute(3, 25.0f));
            Console.WriteLine("absolute position: " + xl_Controller.xWriteMotionSetAbsolutePosition(3, 100.0f));
            Console.WriteLine("absolute move: " + xl_Controller.xWriteMotionTriggerAbsolute(3));
            Console.WriteLine("status: " + xl_Controller.xReadMotionStatus(3));
            Console.WriteLine("position: " + xl_Controller.xReadMotionPosition(3));
            Console.WriteLine("error: " + xl_Controller.xBaseReadDLLError());
            xl_Controller.xModbusDisconnect();
        }
    }
}
