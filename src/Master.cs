using System;
using System.Net.Sockets;

namespace DorreNo
{
    /// <summary>
    /// Modbus TCP layer of YaskawaControlsClass: one connection to the controller, one request at a
    /// time, each waiting for its reply. A failure leaves its reason in vps_Error and throws.
    /// </summary>
    public class Master
    {
        public delegate void ResponseData(ushort vii_ID, byte vii_Function, byte[] viaby_Data);

        /// <summary>
        /// Raised for each normal reply with its data: the register bytes of a read, the start
        /// address and quantity of a write.
        /// </summary>
        public event ResponseData OnResponseData;

        public bool connected = false;
        public string vps_Error = "";

        private TcpClient vgtcp_Client;
        private NetworkStream vgstream_Connection;

        //a reply that takes longer counts as a failed connection
        private int vgci_ReplyTimeout = 1000; //ms

        public Master(YaskawaControlsClass viuser_Owner)
        {
        }

        public int connect(string vis_IPAddress, int vii_Port)
        {
            // Connecting again replaces the connection.
            disconnect();
            try
            {
                vgtcp_Client = new TcpClient();
                vgtcp_Client.Connect(vis_IPAddress, vii_Port);
                vgtcp_Client.ReceiveTimeout = vgci_ReplyTimeout;
                vgstream_Connection = vgtcp_Client.GetStream();
                connected = true;
                return 1;
            }
            catch (Exception xle_Error)
            {
                disconnect();
                vps_Error = "Master - connect " + vis_IPAddress + ":" + vii_Port + " - " + xle_Error.Message;
                return 0;
            }
        }

        public void disconnect()
        {
            if (vgtcp_Client != null)
            {
                vgtcp_Client.Close();
                vgtcp_Client = null;
            }
            connected = false;
        }

        public void WriteMultipleRegister(ushort vii_ID, ushort vii_StartAddress, byte[] viaby_Values)
        {
            xSendRequest(vii_ID, 1, 16, vii_StartAddress, (ushort)(viaby_Values.Length / 2), viaby_Values);
        }

        public void ReadInputRegister(ushort vii_ID, ushort vii_StartAddress, ushort vii_NumInputs, ref byte[] viaby_Values, byte vii_Unit)
        {
            viaby_Values = xSendRequest(vii_ID, vii_Unit, 4, vii_StartAddress, vii_NumInputs, null);
        }

        /// <summary>
        /// Sends one request and returns the data of its reply; a write passes its register bytes,
        /// a read passes null.
        /// </summary>
        private byte[] xSendRequest(ushort vii_ID, byte vii_Unit, byte vii_Function, ushort vii_StartAddress, ushort vii_Quantity, byte[] viaby_Values)
        {
            if (!connected)
            {
                vps_Error = "Master - not connected";
                throw new InvalidOperationException(vps_Error);
            }

            // Header: transaction id, protocol 0, length of what follows, unit; then function,
            // start address and quantity, each high byte first. A write adds its byte count and
            // the register bytes as given.
            int xi_ValuesLength = (viaby_Values == null) ? 0 : viaby_Values.Length + 1;
            byte[] xlaby_Request = new byte[12 + xi_ValuesLength];
            xlaby_Request[0] = (byte)(vii_ID >> 8);
            xlaby_Request[1] = (byte)vii_ID;
            xlaby_Request[4] = (byte)((6 + xi_ValuesLength) >> 8);
            xlaby_Request[5] = (byte)(6 + xi_ValuesLength);
            xlaby_Request[6] = vii_Unit;
            xlaby_Request[7] = vii_Function;
            xlaby_Request[8] = (byte)(vii_StartAddress >> 8);
            xlaby_Request[9] = (byte)vii_StartAddress;
            xlaby_Request[10] = (byte)(vii_Quantity >> 8);
            xlaby_Request[11] = (byte)vii_Quantity;
            if (viaby_Values != null)
            {
                xlaby_Request[12] = (byte)viaby_Values.Length;
                viaby_Values.CopyTo(xlaby_Request, 13);
            }

            byte[] xlaby_Reply;
            try
            {
                vgstream_Connection.Write(xlaby_Request, 0, xlaby_Request.Length);
                byte[] xlaby_Header = new byte[7];
                xReadFully(xlaby_Header);
                xlaby_Reply = new byte[((xlaby_Header[4] << 8) | xlaby_Header[5]) - 1];
                xReadFully(xlaby_Reply);
            }
            catch (Exception xle_Error)
            {
                disconnect();
                vps_Error = "Master - " + xle_Error.Message;
                throw;
            }

            // An exception reply carries the function with its high bit set, then the code.
            if (xlaby_Reply[0] != vii_Function)
            {
                vps_Error = "Master - function " + vii_Function + " refused, exception code " + xlaby_Reply[1];
                throw new InvalidOperationException(vps_Error);
            }

            // A read reply has a byte count before its register bytes; a write reply has none.
            int xi_DataStart = (viaby_Values == null) ? 2 : 1;
            byte[] xlaby_Data = new byte[xlaby_Reply.Length - xi_DataStart];
            Array.Copy(xlaby_Reply, xi_DataStart, xlaby_Data, 0, xlaby_Data.Length);
            // The handler gets its own copy, since the caller reorders the bytes it is handed back.
            if (OnResponseData != null)
            {
                OnResponseData(vii_ID, vii_Function, (byte[])xlaby_Data.Clone());
            }
            return xlaby_Data;
        }

        private void xReadFully(byte[] viaby_Buffer)
        {
            for (int xi_Read = 0; xi_Read < viaby_Buffer.Length; )
            {
                int xi_Count = vgstream_Connection.Read(viaby_Buffer, xi_Read, viaby_Buffer.Length - xi_Read);
                if (xi_Count == 0)
                {
                    throw new System.IO.IOException("the controller closed the connection");
                }
                xi_Read += xi_Count;
            }
        }
    }
}
