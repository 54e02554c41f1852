using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;

namespace DorreNo.Tests
{
    /// <summary>
    /// Starts stubs/controller.py, the controller's stand-in, for the tests and ends it after.
    /// </summary>
    public class ControllerStandIn : IDisposable
    {
        private Process vgproc_StandIn;

        public ControllerStandIn()
        {
            vgproc_StandIn = Process.Start(new ProcessStartInfo("/usr/bin/python3", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller.py")) { UseShellExecute = false });
            for (DateTime xldt_Timeout = DateTime.Now.AddSeconds(15); DateTime.Now < xldt_Timeout; System.Threading.Thread.Sleep(100))
            {
                try
                {
                    // The connection is closed at once; it only shows that the port is listening.
                    new TcpClient("127.0.0.1", 502).Close();
                    return;
                }
                catch (SocketException)
                {
                }
            }
            throw new InvalidOperationException("the controller's stand-in did not start on 127.0.0.1:502");
        }

        public void Dispose()
        {
            // A process that has already exited is left alone.
            if (!vgproc_StandIn.HasExited)
            {
                vgproc_StandIn.Kill();
            }
        }
    }
}
