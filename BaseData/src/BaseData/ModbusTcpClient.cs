/*
 * Builds Modbus RTU frames and exchanges them with a device over a TCP stream socket, reporting
 * each outcome as a bool plus a text in modbusStatus. A frame is slave address, function code,
 * big-endian fields and a CRC-16 appended low byte first. Two call styles meet in the Socket
 * field. Overloads without an IP address use the connection made by Open and kept until Close,
 * while the Send overloads taking strIP make their own connection for one request and reply and
 * discard it afterwards. Most exchanges are Send, a fixed sleep of iSendWaitReceive milliseconds,
 * then one Receive into a buffer sized for the expected reply, after which the CRC and the echoed
 * function byte decide success. BuildMessage and GetCRC serve the request builders, while
 * SendCalibration and SendCustomData frame caller-supplied bytes their own way.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BaseData
{
   /// <summary>
   /// Instances hold one Socket and one status string that calls replace as they run, so two calls
   /// running at once on the same instance would interleave on the same connection and overwrite
   /// each other's status.
   /// </summary>
   public class ModbusTcpClient
    {
        /// <summary>
        /// Text of the most recent outcome: a fixed success or error phrase, an IPStatus name from
        /// the ping, an exception message, or a hex dump of a rejected reply. No method clears it
        /// on entry, so a path that returns without assigning it keeps the previous call's text;
        /// Close on a null socket and TestConnection receiving zero bytes are two such paths.
        /// </summary>
        public string modbusStatus;
        /// <summary>
        /// Shared by the overloads that take no IP address. The overloads that take strIP close
        /// and replace this field with a fresh socket and leave it null when they finish.
        /// </summary>
        public Socket Socket;
        /// <summary>
        /// Milliseconds slept after each Send before any Receive. Receive then returns whatever has
        /// arrived, or waits up to the receive timeout for the first byte, and nothing reads the
        /// socket again in that call. Reply bytes arriving later stay in the socket for whatever
        /// reads it next, and the unfilled tail of the reply buffer keeps its zeros.
        /// </summary>
        private int iSendWaitReceive = 500;
        /// <summary>
        /// Send and receive timeout in milliseconds, applied to every socket this class creates.
        /// The three-argument Open overwrites it, and the new value then also governs the per-call
        /// connections of the strIP overloads. A Receive that sees no data within it throws a
        /// SocketException, which each method's inner catch reports with its read or write event
        /// prefix.
        /// </summary>
        private int iTimeOut = 1000;
        /// <summary>
        /// Milliseconds slept just before each Connect, both in Open and in the strIP overloads.
        /// </summary>
        private int iConnectBeginWait = 5;

        /// <summary>
        /// Pings strIP and creates a connection only when the reply status is Success; any other
        /// status leaves the existing socket alone and returns false. strIP must be a literal IPv4
        /// address, because IPAddress.Parse rejects host names and the socket is created for
        /// InterNetwork. A parse or connect failure is caught, the new socket is closed, and the
        /// exception message becomes the status.
        /// </summary>
        public bool Open(string strIP,int iPort)
        {
            try
            {
                System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();

                System.Net.NetworkInformation.PingReply reply = pingSender.Send(strIP);
                // Only IPStatus.Success continues, so a device that does not answer ICMP echo is
                // never connected even if its TCP port would accept the connection.
                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    // Disconnects and closes any socket left from an earlier Open or a
                    // shared-socket session before the field is replaced, so the old connection is
                    // ended rather than just dropped from the field.
                    CloseSocket();
                    Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    // Chained assignment gives both timeouts the value of iTimeOut, 1000 ms unless
                    // the three-argument Open changed it. They bound every blocking Send and
                    // Receive made later through this socket.
                    Socket.SendTimeout = Socket.ReceiveTimeout = iTimeOut;

                    Thread.Sleep(iConnectBeginWait);
                    Socket.Connect(IPAddress.Parse(strIP), iPort);

                    modbusStatus = "Connect successed";
                    return true;
                }
                else
                {
                    // ToString on the IPStatus gives its enum name, for example TimedOut or
                    // DestinationHostUnreachable, which the caller sees as the failure text.
                    modbusStatus = reply.Status.ToString();
                    return false;
                }
            }
            catch (Exception ex)
            {
                // When Ping.Send itself throws, as it does for a name that cannot be resolved, the
                // earlier connection is still in the field and is closed here as well, so a failed
                // Open can end a working session.
                CloseSocket();
                modbusStatus = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Same ping-then-connect sequence as the two-argument Open, except that the timeout
        /// argument is stored in the field and persists for later calls, including the per-call
        /// connections of the strIP overloads. The field changes only after the ping succeeds, so a
        /// failed ping keeps the previous timeout.
        /// </summary>
        public bool Open(string strIP, int iPort,int iTimeOut)
        {
            try
            {
                System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();

                System.Net.NetworkInformation.PingReply reply = pingSender.Send(strIP);
                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    CloseSocket();
                    Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    // this. selects the field; the parameter of the same name would otherwise hide
                    // it and the stored timeout would never change.
                    this.iTimeOut = iTimeOut;
                    Socket.SendTimeout = Socket.ReceiveTimeout = iTimeOut;

                    Thread.Sleep(iConnectBeginWait);
                    Socket.Connect(IPAddress.Parse(strIP), iPort);

                    modbusStatus = "Connect successed";
                    return true;
                }
                else
                {
                    modbusStatus = reply.Status.ToString();
                    return false;
                }
            }
            catch (Exception ex)
            {
                CloseSocket();
                modbusStatus = ex.Message;
                return false;
            }

        }
        /// <summary>
        /// Returns true even when no socket exists, and in that case leaves modbusStatus untouched;
        /// false comes only from an exception raised while closing.
        /// </summary>
        public bool Close()
        {
            try
            {
                if (Socket != null)
                {
                    // Disconnect(false) means this socket cannot be reused, so a reconnect must go
                    // through Open, which builds a new one. Nulling the field makes the
                    // shared-socket overloads fail, through a NullReferenceException caught by
                    // their inner handler, until Open runs again.
                    CloseSocket();
                    modbusStatus = "Close successed";
                }
                return true;
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 断开并释放 Socket 后置空；未连上或对方已断开时 Disconnect 会抛出，照样关闭
        /// </summary>
        private void CloseSocket()
        {
            if (Socket == null) return;
            try { Socket.Disconnect(false); }
            catch { }
            Socket.Close();
            Socket = null;
        }

        /// <summary>
        /// Computes the Modbus CRC-16 (initial value 0xFFFF, reflected polynomial 0xA001) over
        /// every byte except the last two, because each caller passes a buffer whose final two
        /// slots are reserved for the checksum. Each byte is XORed into the low end of the
        /// register, followed by eight right shifts that XOR in 0xA001 whenever the bit shifted out
        /// was 1. The low byte goes to CRC[0] and the high byte to CRC[1]; for the request 01 03 00
        /// 00 00 01 the appended pair is 84 0A.
        /// </summary>
        internal static void GetCRC(byte[] message, ref byte[] CRC)
        {
            ushort CRCFull = 0xFFFF;
            Byte CRCHigh = 0xFF, CRCLow = 0xFF;
            char CRCLSB;

            // Stops two short of the end; a buffer of two bytes or fewer skips the loop entirely
            // and yields FF FF.
            for (int i = 0; i < (message.Length) - 2; i++)
            {
                CRCFull = (ushort)(CRCFull ^ message[i]);

                for (int j = 0; j < 8; j++)
                {
                    // Captures the bit about to be shifted out; the char cast only carries 0 or 1
                    // to the comparison below.
                    CRCLSB = (char)(CRCFull & 0x0001);
                    CRCFull = (ushort)((CRCFull >> 1) & 0x7FFF);

                    if (CRCLSB == 1)
                        CRCFull = (ushort)(CRCFull ^ 0xA001);
                }
            }

            CRC[1] = CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
            CRC[0] = CRCLow = (byte)(CRCFull & 0xFF);

        }
        /// <summary>
        /// Fills the six header bytes shared by the read requests and the function 15 and 16
        /// writes: address, function code, then start and count, both big-endian. It then computes
        /// the CRC over everything before the last two bytes and stores it there. Bytes from index
        /// 6 up to the CRC are left as the caller set them, so multi-write callers fill their byte
        /// count and data first or the CRC would not cover them. Address 1, type 3, start 0x0010,
        /// registers 2 gives 01 03 00 10 00 02 and the CRC.
        /// </summary>
        internal static void BuildMessage(byte address, byte type, ushort start, ushort registers, ref byte[] message)
        {
            Byte[] CRC = new byte[2];

            message[0] = address;
            message[1] = type;
            // The byte casts keep the low 8 bits, so start >> 8 yields the high byte and start
            // itself the low byte; the count field below is split the same way.
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(registers >> 8);
            message[5] = (byte)registers;

            GetCRC(message, ref CRC);
            // Fills the two slots GetCRC left out, low byte first as Modbus RTU sends it.
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
        }
        /// <summary>
        /// Recomputes the CRC over every byte of the buffer but the last two and compares it with
        /// those two, low byte first. The buffer is the one the caller sized for a complete reply,
        /// and the comparison uses its full length rather than the count Receive returned, so any
        /// bytes the reply did not fill take part as zeros.
        /// </summary>
        public bool CheckResponse(byte[] response)
        {
            //Perform a basic CRC check:
            byte[] CRC = new byte[2];
            GetCRC(response, ref CRC);
            if (CRC[0] == response[response.Length - 2] && CRC[1] == response[response.Length - 1])
                return true;
            else
                return false;
        }
        /// <summary>
        /// Reads holding registers over the socket opened by Open. The reply buffer is 5 + 2 *
        /// registers bytes: address, function, byte count, two bytes per register and two CRC
        /// bytes, so 2 registers give 9 bytes with data at indexes 3 to 6. values is filled in
        /// place and must already hold at least registers elements; a shorter array throws in the
        /// decode loop, which the outer catch reports as false with the bare exception message.
        /// </summary>
        public bool SendFc03(byte address, ushort start, ushort registers, ref short[] values)
        {
            try
            {
                //Function 3 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 3 response buffer:
                byte[] response = new byte[5 + 2 * registers];

                //Build outgoing modbus message:
                BuildMessage(address, 3, start, registers, ref message);
                
                int receiveCount = 0;
                try
                {
                    // Connected reflects the socket's state as of its last operation, so a peer
                    // that has gone away since then can still read as connected here; the failure
                    // then surfaces from Send or Receive in the catch below.
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        // Gives the device iSendWaitReceive ms to answer before the one Receive;
                        // there is no second read, so a reply split across later TCP segments is
                        // only partly copied into the buffer.
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Only Send and Receive failures carry the "Error in read event" prefix, which
                    // separates them from decoding failures reported by the outer catch.
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

                

                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 3)
                    {
                        // (response.Length - 5) / 2 equals registers. Each register is big-endian:
                        // the high byte is stored, shifted up 8 bits, then the low byte is added.
                        // For short the shift result is cast back to short, so bytes FF FE give
                        // 0xFF00 = -256, and adding 0xFE gives -2.
                        for (int i = 0; i < (response.Length - 5) / 2; i++)
                        {
                            values[i] = response[2 * i + 3];
                            values[i] <<= 8;
                            values[i] += response[2 * i + 4];
                        }
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                       
                        return false;
                    }
                }
                else
                {
                    // Reached whenever the buffer's last two bytes differ from the CRC of the
                    // rest, which includes a reply shorter than the buffer.
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {

                // Catches failures outside the socket calls, such as a null or too-short values
                // array in the decode loop; the status is the bare exception message without an
                // event prefix.
                modbusStatus = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Same holding-register read as the shared-socket version, but on a connection made for
        /// this call alone. The socket is connected to strIP:iPort with the current iTimeOut, used
        /// for one request and reply, then disconnected and closed before the reply is decoded.
        /// Decoding therefore works on the local buffer only and does not need the connection any
        /// more.
        /// </summary>
        public bool SendFc03(string strIP, int iPort, byte address, ushort start, ushort registers, ref short[] values)
        {
            try
            {
                //Function 3 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 3 response buffer:
                byte[] response = new byte[5 + 2 * registers];

                int receiveCount = 0;
                //Build outgoing modbus message:
                BuildMessage(address, 3, start, registers, ref message);

                try
                {
                    // Closes and replaces the Socket field, so a connection made earlier by Open
                    // is closed by this call.
                    CloseSocket();
                    Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    Socket.SendTimeout = Socket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait);
                    Socket.Connect(IPAddress.Parse(strIP), iPort);
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                        // Shuts the connection down as soon as the reply is in hand, so the device
                        // sees one TCP connection per request from this overload.
                        Socket.Disconnect(false);
                        Socket.Close(); Socket = null; 

                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Covers a refused or timed-out Connect as well as failures of Send, Receive
                    // or the Disconnect on the success path; each of them leaves the field null
                    // and returns false.
                    CloseSocket();
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }
                

                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 3)
                    {
                        // Same signed big-endian pairing as the shared-socket overload; values
                        // must hold at least registers elements.
                        for (int i = 0; i < (response.Length - 5) / 2; i++)
                        {
                            values[i] = response[2 * i + 3];
                            values[i] <<= 8;
                            values[i] += response[2 * i + 4];
                        }
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the register data as raw bytes in wire order, two per register, high byte first,
        /// without combining them. For 3 registers the reply is 11 bytes and bytes 3 through 8 land
        /// in values[0] through values[5], so values needs at least 2 * registers elements.
        /// </summary>
        public bool SendFc03(byte address, ushort start, ushort registers, ref byte[] values)
        {
            try
            {
                //Function 3 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 3 response buffer:
                byte[] response = new byte[5 + 2 * registers];
                int receiveCount = 0;
                //Build outgoing modbus message:
                BuildMessage(address, 3, start, registers, ref message);

                
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

                

                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 3)
                    {
                        // Copies everything between the byte-count field at index 2 and the two
                        // CRC bytes; the count field itself is not consulted, the buffer size
                        // decides how many bytes are taken.
                        for (int i = 3; i < response.Length - 2; i++)
                        {
                            values[i-3] = response[i];
                        }
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Raw-byte holding-register read on a one-off connection: it closes whatever socket is in
        /// the field, connects to strIP:iPort, exchanges one request and reply, closes again, then
        /// copies the data bytes as the shared-socket byte overload does.
        /// </summary>
        public bool SendFc03(string strIP, int iPort, byte address, ushort start, ushort registers, ref byte[] values)
        {
            try
            {
                //Function 3 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 3 response buffer:
                byte[] response = new byte[5 + 2 * registers];

                int receiveCount = 0;
                //Build outgoing modbus message:
                BuildMessage(address, 3, start, registers, ref message);

                try
                {
                    CloseSocket();
                    Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    Socket.SendTimeout = Socket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait);
                    Socket.Connect(IPAddress.Parse(strIP), iPort);

                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                        Socket.Disconnect(false);
                        Socket.Close(); Socket = null; 
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }


               
                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 3)
                    {
                        for (int i = 3; i < response.Length - 2; i++)
                        {
                            values[i - 3] = response[i];
                        }
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }


       

        /// <summary>
        /// Function 20: Send Read Data
        /// </summary>
        /// <param name="iArrFileRecord">Head = Field; Mid = File;  Tail = Records</param>
        /// <param name="values">Return Values</param>
        /// <returns>Pass or Fail </returns>
        public bool SendFc20(byte bDeviceAddress, int[,] iArrFileRecord, ref byte[] values)
        {
            try
            {
                // Each row of iArrFileRecord becomes one seven-byte sub-request, so the frame is 3
                // header bytes, 7 bytes per row and 2 CRC bytes; two rows give 19 bytes.
                byte[] message = new byte[5 + 7 * iArrFileRecord.GetLength(0)]; // Input Message Array

                int iRecordsCount = 0; // Total Records

                // Column 2 of each row is a record length in registers; their sum sizes the reply.
                // The reply holds address, function and data length, then per row a length byte
                // and a reference-type byte plus 2 bytes per record, then the CRC: 5 + 2 * rows +
                // 2 * records. Rows of 2 and 1 records give 5 + 4 + 6 = 15 bytes.
                for (int i = 0; i < iArrFileRecord.GetLength(0); i++)
                {
                    iRecordsCount += iArrFileRecord[i, 2];
                }

                //Function 20 response buffer:
                byte[] response = new byte[5 + 2 * iArrFileRecord.GetLength(0) + 2 * iRecordsCount];

                //Build outgoing modbus message:
                message[0] = bDeviceAddress;
                message[1] = 0x14;
                // Byte count of all sub-requests, 7 per row, equal to the frame length minus the 3
                // header and 2 CRC bytes; two rows give 14.
                message[2] = (byte)(message.Length-5);


                for (int i = 0; i < iArrFileRecord.GetLength(0); i++)
                {
                    // Reference type of each sub-request; the Modbus file record functions require
                    // the value 6 here.
                    message[3 + i * 7] = 6;

                    // Column 0 goes where the protocol puts the file number, column 1 the record
                    // number and column 2 the record length. BitConverter.GetBytes follows the
                    // host byte order; on a little-endian host index 0 is the low byte, so writing
                    // index 1 first puts each field on the wire high byte first. The ushort cast
                    // keeps the low 16 bits of the int.
                    byte[] bIniTialAddress = System.BitConverter.GetBytes((ushort)iArrFileRecord[i, 0]);
                    message[3 + i * 7 + 1] = bIniTialAddress[1]; // Field Number
                    message[3 + i * 7 + 2] = bIniTialAddress[0];

                    byte[] bInitialNumber = System.BitConverter.GetBytes((ushort)iArrFileRecord[i, 1]);
                    message[3 + i * 7 + 3] = bInitialNumber[1]; // Initial Address
                    message[3 + i * 7 + 4] = bInitialNumber[0];

                    byte[] bRecordQty = System.BitConverter.GetBytes((ushort)iArrFileRecord[i, 2]);
                    message[3 + i * 7 + 5] = bRecordQty[1]; // Record XX
                    message[3 + i * 7 + 6] = bRecordQty[0];

                }


                byte[] CRC = new byte[2];

                // The CRC is computed only after every sub-request is written, since GetCRC reads
                // all bytes before the last two.
                GetCRC(message, ref CRC);
                message[message.Length - 2] = CRC[0];
                message[message.Length - 1] = CRC[1];
                


                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 20)
                    {
                        // ival counts data bytes copied so far and doubles as the offset into the
                        // reply. Row i's data starts after the 3-byte header, after i + 1 pairs of
                        // length and reference-type bytes, and after the ival bytes of earlier
                        // rows. With rows of 2 and 1 records, row 0 copies response[5..8] into
                        // values[0..3], and row 1 starts at 3 + 4 + 4 = 11. values must hold at
                        // least 2 * total records bytes.
                        int ival = 0;
                        for (int i = 0; i < iArrFileRecord.GetLength(0); i++)
                        {
                            // Two bytes per record of row i, matching the record length written
                            // into its sub-request.
                            for (int j = 0; j < iArrFileRecord[i, 2] * 2; j++)
                            {
                                values[ival] = response[3 + (i + 1) * 2 + ival];
                                ival++;
                            }

                        }
                        modbusStatus = "Read successful";
                        return true;

                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {

                modbusStatus = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// One-off-connection form of the function 20 read: the frame, reply size and parsing are
        /// those of the shared-socket overload, but the socket is created, used and closed inside
        /// this call.
        /// </summary>
        public bool SendFc20(string strIP, int iPort, byte bDeviceAddress, int[,] iArrFileRecord, ref byte[] values)
        {
            try
            {

                byte[] message = new byte[5 + 7 * iArrFileRecord.GetLength(0)]; // Input Message Array

                int iRecordsCount = 0; // Total Records

                for (int i = 0; i < iArrFileRecord.GetLength(0); i++)
                {
                    iRecordsCount += iArrFileRecord[i, 2];
                }

                //Function 20 response buffer:
                byte[] response = new byte[5 + 2 * iArrFileRecord.GetLength(0) + 2 * iRecordsCount];

                //Build outgoing modbus message:
                message[0] = bDeviceAddress;
                message[1] = 0x14;
                message[2] = (byte)(message.Length - 5);


                for (int i = 0; i < iArrFileRecord.GetLength(0); i++)
                {
                    message[3 + i * 7] = 6;

                    byte[] bIniTialAddress = System.BitConverter.GetBytes((ushort)iArrFileRecord[i, 0]);
                    message[3 + i * 7 + 1] = bIniTialAddress[1]; // Field Number
                    message[3 + i * 7 + 2] = bIniTialAddress[0];

                    byte[] bInitialNumber = System.BitConverter.GetBytes((ushort)iArrFileRecord[i, 1]);
                    message[3 + i * 7 + 3] = bInitialNumber[1]; // Initial Address
                    message[3 + i * 7 + 4] = bInitialNumber[0];

                    byte[] bRecordQty = System.BitConverter.GetBytes((ushort)iArrFileRecord[i, 2]);
                    message[3 + i * 7 + 5] = bRecordQty[1]; // Record XX
                    message[3 + i * 7 + 6] = bRecordQty[0];

                }


                byte[] CRC = new byte[2];
                GetCRC(message, ref CRC);
                message[message.Length - 2] = CRC[0];
                message[message.Length - 1] = CRC[1];
              

                int receiveCount = 0;
                try
                {
                    CloseSocket();
                    Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    Socket.SendTimeout = Socket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait);
                    // strIP must be a literal IPv4 address; IPAddress.Parse throws FormatException
                    // on a host name, and the catch below closes the new socket.
                    Socket.Connect(IPAddress.Parse(strIP), iPort);
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);

                        Socket.Disconnect(false);
                        Socket.Close(); Socket = null; 
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 20)
                    {
                        int ival = 0;
                        for (int i = 0; i < iArrFileRecord.GetLength(0); i++)
                        {
                            for (int j = 0; j < iArrFileRecord[i, 2] * 2; j++)
                            {
                                values[ival] = response[3 + (i + 1) * 2 + ival];
                                ival++;
                            }

                        }
                        modbusStatus = "Read successful";
                        return true;

                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Reads into a temporary byte array of values.Length * 2 bytes through the byte overload,
        /// then pairs the bytes high-first into values. values.Length must be at least the total
        /// record count. Any surplus elements become 0, because the temporary array starts zeroed
        /// and only 2 * records bytes are written. values.Length is read before any try, so a null
        /// array throws to the caller instead of returning false.
        /// </summary>
        public bool SendFc20(byte bDeviceAddress, int[,] iArrFileRecord, ref short[] values)
        {
            byte[] bvalues = new byte[values.Length * 2];
            bool bresult = SendFc20(bDeviceAddress, iArrFileRecord, ref bvalues);
            if (bresult == true)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Same sign handling as the register reads: bytes 80 00 give -32768, because
                    // the shift result is cast back to short.
                    values[i] = bvalues[2 * i];
                    values[i] <<= 8;
                    values[i] += bvalues[2 * i + 1];
                }
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Connect-per-call form of the short wrapper; the temporary array sizing and the
        /// high-first pairing are the same.
        /// </summary>
        public bool SendFc20(string strIP, int iPort, byte bDeviceAddress, int[,] iArrFileRecord, ref short[] values)
        {
            byte[] bvalues = new byte[values.Length * 2];
            bool bresult = SendFc20(strIP, iPort, bDeviceAddress, iArrFileRecord, ref bvalues);
            if (bresult == true)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = bvalues[2 * i];
                    values[i] <<= 8;
                    values[i] += bvalues[2 * i + 1];
                }
                return true;
            }
            else
            {
                return false;
            }

        }



        /// <summary>
        /// Unsigned counterpart of the short wrapper: bytes 80 00 give 32768 here instead of
        /// -32768.
        /// </summary>
        public bool SendFc20(byte bDeviceAddress, int[,] iArrFileRecord, ref ushort[] uvalues)
        {
            byte[] bvalues = new byte[uvalues.Length * 2];
            bool bresult = SendFc20(bDeviceAddress, iArrFileRecord, ref bvalues);
            if (bresult == true)
            {
                for (int i = 0; i < uvalues.Length; i++)
                {
                    uvalues[i] = bvalues[2 * i];
                    uvalues[i] <<= 8;
                    uvalues[i] += bvalues[2 * i + 1];
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Connect-per-call form of the unsigned wrapper, delegating the exchange to the strIP byte
        /// overload.
        /// </summary>
        public bool SendFc20(string strIP, int iPort, byte bDeviceAddress, int[,] iArrFileRecord, ref ushort[] uvalues)
        {
            byte[] bvalues = new byte[uvalues.Length * 2];
            bool bresult = SendFc20(strIP, iPort, bDeviceAddress, iArrFileRecord, ref bvalues);
            if (bresult == true)
            {
                for (int i = 0; i < uvalues.Length; i++)
                {
                    uvalues[i] = bvalues[2 * i];
                    uvalues[i] <<= 8;
                    uvalues[i] += bvalues[2 * i + 1];
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads coils over the shared socket. strDeviceAddress is parsed as decimal and must be 0
        /// to 255, otherwise the exception is caught below. strStart is hexadecimal:
        /// Convert.ToInt16 accepts up to four hex digits and returns two's complement, so "8000"
        /// becomes -32768 and the ushort cast restores 0x8000. The reply packs one bit per coil
        /// into ceil(iCoils / 8) bytes, so 10 coils give 2 data bytes and a 7-byte buffer.
        /// </summary>
        public bool SendFc01(string strDeviceAddress, string strStart, int iCoils, ref byte[] uvalues)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iCoils;
                //Function 1 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 1 response buffer:
                byte[] response = new byte[5 + (registers) / 8 + ((registers % 8) == 0 ? 0 : 1)];
               
                //Build outgoing modbus message:
                BuildMessage(address, 1, start, registers, ref message);
               
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

              

                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 1)
                    {
                        // Copies the packed data bytes unchanged, one per element; response.Length
                        // - 5 is the data byte count and uvalues must be at least that long.
                        for (int i = 0; i < response.Length - 5; i++)
                        {
                            uvalues[i] = response[i + 3];
                        }
                       
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
        

        /// <summary>
        /// Same coil read as the byte overload, except that each packed data byte is widened into
        /// one ushort. Element k therefore holds coils 8k to 8k + 7 in its low eight bits rather
        /// than one coil per element.
        /// </summary>
        public bool SendFc01(string strDeviceAddress, string strStart, int iCoils, ref ushort[] uvalues)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iCoils;
                //Function 1 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 1 response buffer:
                byte[] response = new byte[5 + (registers) / 8 + ((registers % 8) == 0 ? 0 : 1)];
              
                //Build outgoing modbus message:
                BuildMessage(address, 1, start, registers, ref message);
               
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

                


                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 1)
                    {
                        for (int i = 0; i < response.Length - 5; i++)
                        {
                            uvalues[i] = response[i + 3];
                        }
                       
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }



        /// <summary>
        /// Coil read on a one-off connection to strIP:iPort. The device address and start are
        /// parsed before the connection step, so a parse failure returns false through the outer
        /// catch without closing a socket already in the field.
        /// </summary>
        public bool SendFc01(string strIP, int iPort, string strDeviceAddress, string strStart, int iCoils, ref ushort[] uvalues)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iCoils;

                //Function 1 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 1 response buffer:
                byte[] response = new byte[5 + (registers) / 8 + ((registers % 8) == 0 ? 0 : 1)];
              
                //Build outgoing modbus message:
                BuildMessage(address, 1, start, registers, ref message);

                int receiveCount = 0;
                try
                {
                    CloseSocket();
                    Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    Socket.SendTimeout = Socket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait);
                    Socket.Connect(IPAddress.Parse(strIP), iPort);
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);

                        Socket.Disconnect(false);
                        Socket.Close(); Socket = null; 
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

               
                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 1)
                    {
                        for (int i = 0; i < response.Length - 5; i++)
                        {
                            uvalues[i] = response[i + 3];
                        }
                      
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Reads discrete inputs over the shared socket. The packing is the coil read's, ceil(count
        /// / 8) data bytes after a three-byte header, but here pairs of data bytes are merged into
        /// one ushort, high byte first.
        /// </summary>
        public bool SendFc02(string strDeviceAddress, string strStart, int idisscreteRegister, ref ushort[] uvalues)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)idisscreteRegister;
                //Function 2 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 2 response buffer:
                byte[] response = new byte[5 + (registers) / 8 + ((registers % 8) == 0 ? 0 : 1)];
              
                //Build outgoing modbus message:
                BuildMessage(address, 2, start, registers, ref message);
                
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

               

                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 2)
                    {
                        // length counts whole pairs of data bytes and remain is 1 when the data
                        // byte count is odd, giving the loop one extra pass. With 20 inputs there
                        // are 3 data bytes, so length = 1 and remain = 1: uvalues[0] is
                        // response[3] shifted up 8 bits plus response[4], and uvalues[1] holds
                        // response[5] alone in its low byte.
                        int length = (response.Length - 5) / 2;
                        int remain = (response.Length - 5) % 2;
                        for (int i = 0; i < length + remain; i++)
                        {
                            if (remain == 0)
                            {
                                uvalues[i] = response[2 * i + 3];
                                uvalues[i] <<= 8;
                                uvalues[i] += response[2 * i + 4];
                            }
                            else
                            {
                                // Last pass of an odd count: response[2 * i + 4] would be the
                                // first CRC byte here, so only the one remaining data byte is
                                // taken.
                                if (i + 1 == length + remain)
                                {
                                    uvalues[i] = response[2 * i + 3];
                                   
                                }
                                else
                                {
                                    uvalues[i] = response[2 * i + 3];
                                    uvalues[i] <<= 8;
                                    uvalues[i] += response[2 * i + 4];
                                }
                            }
                        }
                       
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// One-off-connection discrete-input read with the same pair-merging decode as the
        /// shared-socket ushort overload.
        /// </summary>
        public bool SendFc02(string strIP, int iPort, string strDeviceAddress, string strStart, int idisscreteRegister, ref ushort[] uvalues)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)idisscreteRegister;

                //Function 2 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 2 response buffer:
                byte[] response = new byte[5 + (registers) / 8 + ((registers % 8) == 0 ? 0 : 1)];

                //Build outgoing modbus message:
                BuildMessage(address, 2, start, registers, ref message);

                int receiveCount = 0;
                try
                {
                    CloseSocket();
                    Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    Socket.SendTimeout = Socket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait);
                    Socket.Connect(IPAddress.Parse(strIP), iPort);
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                        Socket.Disconnect(false);
                        Socket.Close(); Socket = null; 
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }


               
                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 2)
                    {
                        // With 8 inputs there is one data byte, so length = 0, remain = 1, and the
                        // single pass stores response[3] in uvalues[0].
                        int length = (response.Length - 5) / 2;
                        int remain = (response.Length - 5) % 2;
                        for (int i = 0; i < length + remain; i++)
                        {
                            if (remain == 0)
                            {
                                uvalues[i] = response[2 * i + 3];
                                uvalues[i] <<= 8;
                                uvalues[i] += response[2 * i + 4];
                            }
                            else
                            {
                                if (i + 1 == length + remain)
                                {
                                    uvalues[i] = response[2 * i + 3];
                                }
                                else
                                {

                                    uvalues[i] = response[2 * i + 3];
                                    uvalues[i] <<= 8;
                                    uvalues[i] += response[2 * i + 4];
                                }
                            }
                        }
                       
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }



        /// <summary>
        /// Raw-byte form of the discrete-input read over the shared socket. The packed data bytes
        /// are copied unchanged from index 3 onward, one per array element.
        /// </summary>
        public bool SendFc02(string strDeviceAddress, string strStart, int idisscreteRegister, ref byte[] bvalues)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)idisscreteRegister;
                //Function 2 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 2 response buffer:
                byte[] response = new byte[5 + (registers) / 8 + ((registers % 8) == 0 ? 0 : 1)];
              
                //Build outgoing modbus message:
                BuildMessage(address, 2, start, registers, ref message);
              

                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

               

                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 2)
                    {
                        // bvalues.Length, not the reply, decides how many bytes are copied. It
                        // must not exceed response.Length - 3, or the copy throws and the method
                        // returns false.
                        for (int i = 0; i < bvalues.Length; i++)
                        {
                            bvalues[i] = response[i + 3];
                            
                        }
                       
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // ex.ToString() here, unlike the other read methods' ex.Message, puts the
                // exception type and stack trace into modbusStatus.
                modbusStatus = ex.ToString();
                return false;
            }
        }
        /// <summary>
        /// One-off-connection raw-byte discrete-input read; as in the shared-socket form,
        /// bvalues.Length sets the copy length and the outer catch stores ex.ToString().
        /// </summary>
        public bool SendFc02(string strIP, int iPort,string strDeviceAddress, string strStart, int idisscreteRegister, ref byte[] bvalues)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)idisscreteRegister;
                //Function 2 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 2 response buffer:
                byte[] response = new byte[5 + (registers) / 8 + ((registers % 8) == 0 ? 0 : 1)];

                //Build outgoing modbus message:
                BuildMessage(address, 2, start, registers, ref message);
              

                int receiveCount = 0;
                try
                {
                    CloseSocket();
                    Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    Socket.SendTimeout = Socket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait);
                    Socket.Connect(IPAddress.Parse(strIP), iPort);
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                        Socket.Disconnect(false);
                        Socket.Close(); Socket = null; 
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }


                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 2)
                    {
                        for (int i = 0; i < bvalues.Length; i++)
                        {
                            bvalues[i] = response[i + 3];

                        }
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.ToString();
                return false;
            }
        }
        /// <summary>
        /// String-argument form of the signed holding-register read over the shared socket. The
        /// address is parsed as decimal and the start as hex, then the exchange and big-endian
        /// decode match the byte-address short overload.
        /// </summary>
        public bool SendFc03(string strDeviceAddress, string strStart, int iregisters, ref short[] values)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iregisters;
                //Function 3 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 3 response buffer:
                byte[] response = new byte[5 + 2 * registers];
                
                //Build outgoing modbus message:
                BuildMessage(address, 3, start, registers, ref message);
               
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

               

                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 3)
                    {
                        for (int i = 0; i < (response.Length - 5) / 2; i++)
                        {
                            values[i] = response[2 * i + 3];
                            values[i] <<= 8;
                            values[i] += response[2 * i + 4];
                        }
                       
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Unsigned decode of the holding-register read: bytes FF FE give 65534 here, where the
        /// short overloads give -2.
        /// </summary>
        public bool SendFc03(string strDeviceAddress, string strStart, int iregisters, ref ushort[] uvalues)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iregisters;
                //Function 3 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 3 response buffer:
                byte[] response = new byte[5 + 2 * registers];
               
                //Build outgoing modbus message:
                BuildMessage(address, 3, start, registers, ref message);
               
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }


                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 3)
                    {
                        for (int i = 0; i < (response.Length - 5) / 2; i++)
                        {
                            uvalues[i] = response[2 * i + 3];
                            uvalues[i] <<= 8;
                            uvalues[i] += response[2 * i + 4];
                        }
                       
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                       
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// String-argument raw-byte holding-register read; values needs at least 2 * iregisters
        /// elements for the copied data bytes.
        /// </summary>
        public bool SendFc03(string strDeviceAddress, string strStart, int iregisters, ref byte[] values)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iregisters;
                //Function 3 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 3 response buffer:
                byte[] response = new byte[5 + 2 * registers];
                
                //Build outgoing modbus message:
                BuildMessage(address, 3, start, registers, ref message);
               

                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }



                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 3)
                    {
                        for (int i = 3; i < response.Length - 2; i++)
                        {
                            values[i - 3] = response[i];
                        }
                        
                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                       
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
       /// <summary>
       /// Reads input registers with function code 4; the frame and the reply layout are those of
       /// the function 3 read.
       /// </summary>
       public bool SendFc04(string strDeviceAddress, string strStart, int iregisters, ref short[] values)
        {
            try
            {
                // strDeviceAddress is decimal and strStart is hex, as in the other string-argument
                // reads; both are parsed inside the outer try, so bad input returns false with the
                // exception message.
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iregisters;
                //Function 4 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 4 response buffer:
                byte[] response = new byte[5 + 2 * registers];

                //Build outgoing modbus message:
                BuildMessage(address, 4, start, registers, ref message);

                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }



                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 4)
                    {
                        // values needs at least iregisters elements; a register holding 0x8000
                        // arrives as -32768 in this signed overload.
                        for (int i = 0; i < (response.Length - 5) / 2; i++)
                        {
                            values[i] = response[2 * i + 3];
                            values[i] <<= 8;
                            values[i] += response[2 * i + 4];
                        }

                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);

                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Unsigned input-register read: a register holding 0x8000 arrives as 32768.
        /// </summary>
        public bool SendFc04(string strDeviceAddress, string strStart, int iregisters, ref ushort[] uvalues)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iregisters;
                //Function 4 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 4 response buffer:
                byte[] response = new byte[5 + 2 * registers];

                //Build outgoing modbus message:
                BuildMessage(address, 4, start, registers, ref message);

                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }


                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 4)
                    {
                        for (int i = 0; i < (response.Length - 5) / 2; i++)
                        {
                            uvalues[i] = response[2 * i + 3];
                            uvalues[i] <<= 8;
                            uvalues[i] += response[2 * i + 4];
                        }

                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);

                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Raw input-register bytes, two per register in wire order; values needs at least 2 *
        /// iregisters elements.
        /// </summary>
        public bool SendFc04(string strDeviceAddress, string strStart, int iregisters, ref byte[] values)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iregisters;
                //Function 4 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 4 response buffer:
                byte[] response = new byte[5 + 2 * registers];

                //Build outgoing modbus message:
                BuildMessage(address, 4, start, registers, ref message);

                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }



                //Evaluate message:
                if (CheckResponse(response))
                {
                    //Return requested register values:
                    if (response[1] == 4)
                    {
                        for (int i = 3; i < response.Length - 2; i++)
                        {
                            values[i - 3] = response[i];
                        }

                        modbusStatus = "Read successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);

                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Writes one coil over the shared socket. The frame is built by hand rather than by
        /// BuildMessage, because the field after the address is a fixed value instead of a count.
        /// 0xFF00 switches the coil on and 0x0000 switches it off, as Modbus requires. The device
        /// echoes the 8-byte request, but only the CRC and the function byte are checked, not the
        /// echoed address or value.
        /// </summary>
        public bool SendFc05(string strDeviceAddress, string strCoilAddress, bool ONorOFF)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format.
                ushort start = (ushort)Convert.ToInt16(strCoilAddress, 16);//16进制转换

                ushort uvalue;
                if (ONorOFF) uvalue = 0xFF00;
                else uvalue = 0x0000;
                //Function 5 request is always 8 bytes
                byte[] message = new byte[8];
                //Function 5 response buffer:
                byte[] response = new byte[8];

                //Build outgoing message:
                byte[] CRC = new byte[2];

                message[0] = address;
                message[1] = 5;
                message[2] = (byte)(start >> 8);
                message[3] = (byte)start;
                message[4] = (byte)(uvalue >> 8);
                message[5] = (byte)uvalue;

                // The CRC covers the six bytes just written; the last two slots of message are
                // still zero and GetCRC leaves them out.
                GetCRC(message, ref CRC);
                message[message.Length - 2] = CRC[0];
                message[message.Length - 1] = CRC[1];
              
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in write event: " + ex.Message;
                    return false;
                }

                //Evaluate message:
                if (CheckResponse(response))
                {
                    // Only the function byte of the echo is compared to 5.
                    if (response[1] == 5)
                    {
                        modbusStatus = "Write successful";
                        return true;
                    }
                    else
                    {
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes one holding register. A negative value goes out in two's complement: &gt;&gt; on
        /// a short is an arithmetic shift and the byte casts keep the low bits, so -2 is sent as FF
        /// FE.
        /// </summary>
        public bool SendFc06(string strDeviceAddress, string strregisterAddress, short value)
        {
            try
            {
                 byte address = Convert.ToByte(strDeviceAddress); //byte value format.
                ushort start = (ushort)Convert.ToInt16(strregisterAddress, 16);//16进制转换
                
                //Function 6 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 6 response buffer:
                byte[] response = new byte[8];

                //Build outgoing message:
                byte[] CRC = new byte[2];

                message[0] = address;
                message[1] = 6;
                message[2] = (byte)(start >> 8);
                message[3] = (byte)start;
                message[4] = (byte)(value >> 8);
                message[5] = (byte)value;

                GetCRC(message, ref CRC);
                message[message.Length - 2] = CRC[0];
                message[message.Length - 1] = CRC[1];
              
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in write event: " + ex.Message;
                    return false;
                }

                //Evaluate message:
                if (CheckResponse(response))
                {
                    if (response[1] == 6)
                    {
                        modbusStatus = "Write successful";
                        return true;
                    }
                    else
                    {
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Unsigned overload of the single-register write; 65534 also goes out as FF FE, so the two
        /// overloads differ only in the range the caller can pass.
        /// </summary>
        public bool SendFc06(string strDeviceAddress, string strregisterAddress, ushort value)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format.
                ushort start = (ushort)Convert.ToInt16(strregisterAddress, 16);//16进制转换
                //Function 6 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 6 response buffer:
                byte[] response = new byte[8];

                //Build outgoing message:
                byte[] CRC = new byte[2];

                message[0] = address;
                message[1] = 6;
                message[2] = (byte)(start >> 8);
                message[3] = (byte)start;
                message[4] = (byte)(value >> 8);
                message[5] = (byte)value;

                GetCRC(message, ref CRC);
                message[message.Length - 2] = CRC[0];
                message[message.Length - 1] = CRC[1];
              

                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in write event: " + ex.Message;
                    return false;
                }

                //Evaluate message:
                if (CheckResponse(response))
                {
                    if (response[1] == 6)
                    {
                        modbusStatus = "Write successful";
                        return true;
                    }
                    else
                    {
                        modbusStatus = "Error Code:" + BytesToX2(response);
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes multiple coils from values, a string of '0' and '1' characters. Each group of 8
        /// characters passes through BaseData.StringDaoZhi and is then parsed as base 2 into one
        /// data byte. The frame is address, function 15, start, coil count, byte count, data bytes
        /// and CRC; 10 coils give byte count 2 and an 11-byte frame.
        /// </summary>
        public bool SendFc15(string strDeviceAddress, string strStart, int iCoils, string values)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iCoils;
                //Function 15 request:
                byte[] message = new byte[9 + (registers / 8 + ((registers % 8) == 0 ? 0 : 1))];
                //Function 15 response buffer:
                byte[] response = new byte[8];

                // Byte count at index 6, ceil(iCoils / 8); it also selects the branch below.
                message[6] = (byte)(registers / 8 + ((registers % 8) == 0 ? 0 : 1));
                // With one data byte the whole string is used without padding or cutting.
                // Convert.ToUInt16 with base 2 throws on a character other than 0 or 1 or on more
                // than 16 digits, and the byte cast keeps only the low 8 bits of the parsed value.
                if (message[6] == 1)
                {
                    String strbit = values;
                    ushort uvalue = Convert.ToUInt16(BaseData.StringDaoZhi(strbit), 2);
                    message[7] = (byte)(uvalue);

                }
                else
                {

                    int count = registers / 8 + ((registers % 8) == 0 ? 0 : 1);
                    // Right-pads with '0' to a whole number of bytes, so 10 coils given as
                    // "1011001110" become 16 characters and two 8-character groups; characters
                    // past count * 8 are never read by the loop.
                    values = values.PadRight(count * 8, '0');
                    for (int i = 0; i < count; i++)
                    {
                        String strbit = values.Substring(i * 8, 8);
                        ushort uvalue = Convert.ToUInt16(BaseData.StringDaoZhi(strbit), 2);
                        message[7 + i] = (byte)(uvalue);
                    }
                }
                //Build outgoing modbus message:

                BuildMessage(address, 15, start, registers, ref message);


                // BuildMessage above writes bytes 0 to 5 and then the CRC, after the byte count
                // and data are already in place, so the CRC covers them.
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in write event: " + ex.Message;
                    return false;
                }

               

                //Evaluate message:
                if (CheckResponse(response))
                {
                    // A function 15 reply echoes address, start and quantity in 8 bytes, matching
                    // the buffer size; only its function byte is compared.
                    if (response[1] == 15)
                    {
                        modbusStatus = "Write successful";
                        return true;
                    }
                    else
                    {
                        //Otherwise indicate the error code:
                        modbusStatus = "Error Code:" + BytesToX2(response);
                       
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Pairs the bytes of values into ushorts with BaseData.ByteToUInt16 at offsets 0, 2, 4 and
        /// so on, then hands them to the ushort overload; an odd trailing byte is dropped by the
        /// integer division. This catch only sees failures in the conversion, since the ushort
        /// overload handles its own.
        /// </summary>
        public bool SendFc16(string strDeviceAddress, string strStart, int iregisters, byte[] values)
        {
            try
            {
                ushort[] temp = new ushort[values.Length / 2];
                for (int i = 0; i < temp.Length; i++)
                {
                    temp[i] = (ushort)BaseData.ByteToUInt16(values, i * 2);
                }
                return SendFc16(strDeviceAddress, strStart, iregisters, temp);
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;

            }
        }
        /// <summary>
        /// Writes iregisters holding registers from values, high byte first. The frame is address,
        /// function 16, start, count, byte count (2 per register), data and CRC, so 3 registers
        /// make a 15-byte frame with byte count 6. values must hold at least iregisters elements.
        /// </summary>
        public bool SendFc16(string strDeviceAddress, string strStart, int iregisters, short[] values)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iregisters;
                //Function 16 request:
                byte[] message = new byte[9 + 2 * registers];
                //Function 16 response buffer:
                byte[] response = new byte[8];

                // Data is laid in from index 7 before BuildMessage runs, so the CRC it computes
                // covers the data too.
                message[6] = (byte)(registers * 2);
                for (int i = 0; i < registers; i++)
                {
                    // values[i] >> 8 on a short is arithmetic, but the byte cast keeps only bits 8
                    // to 15, so -2 still goes out as FF FE.
                    message[7 + 2 * i] = (byte)(values[i] >> 8);
                    message[8 + 2 * i] = (byte)(values[i]);
                }

                //Build outgoing modbus message:
                BuildMessage(address, 16, start, registers, ref message);
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in write event: " + ex.Message;
                    return false;
                }
                

                // The function byte is tested before the CRC here, the reverse of the read
                // methods, so a reply with the wrong function byte is reported by its bytes even
                // if its CRC would not match.
                if (response[1] == 16)
                {
                    //Evaluate message:
                    if (CheckResponse(response))
                    {
                        modbusStatus = "Write successful";
                        return true;
                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        return false;
                    }
                }
                else
                {
                    // Convert.ToString with base 16 gives lowercase hex, padded to two digits. A
                    // Modbus exception reply carries the function code with its high bit set and
                    // the exception code in byte 2, e.g. "Error Code: 90 02". A receive of zero
                    // bytes leaves the buffer zeroed and shows "Error Code: 00 00".
                    modbusStatus = "Error Code: " + Convert.ToString(response[1], 16).PadLeft(2, '0') + " " + Convert.ToString(response[2], 16).PadLeft(2, '0');
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Unsigned multi-register write; apart from the element type it builds the same frame and
        /// checks the reply in the same order as the short overload.
        /// </summary>
        public bool SendFc16(string strDeviceAddress, string strStart, int iregisters, ushort[] values)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress); //byte value format
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iregisters;
                //Function 16 request:
                byte[] message = new byte[9 + 2 * registers];
                //Function 16 response buffer:
                byte[] response = new byte[8];

                message[6] = (byte)(registers * 2);
                for (int i = 0; i < registers; i++)
                {
                    message[7 + 2 * i] = (byte)(values[i] >> 8);
                    message[8 + 2 * i] = (byte)(values[i]);
                }

                //Build outgoing modbus message:
                BuildMessage(address, 16, start, registers, ref message);
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in write event: " + ex.Message;
                    return false;
                }


                if (response[1] == 16)
                {
                    //Evaluate message:
                    if (CheckResponse(response))
                    {
                        modbusStatus = "Write successful";
                        return true;
                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Error Code: " + Convert.ToString(response[1], 16).PadLeft(2, '0') + " " + Convert.ToString(response[2], 16).PadLeft(2, '0');
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The string-address SendFc20 overloads parse strDeviceAddress as decimal at the call,
        /// outside any try. A non-numeric or out-of-range address therefore throws to the caller
        /// instead of returning false.
        /// </summary>
        public bool SendFc20(string strDeviceAddress, int[,] iArrFileRecord, ref byte[] values)
        {
            return SendFc20(Convert.ToByte(strDeviceAddress), iArrFileRecord, ref values);
        }
        /// <summary>
        /// Forwards to the byte-address connect-per-call overload; only the address parsing happens
        /// here.
        /// </summary>
        public bool SendFc20(string strIP, int iPort, string strDeviceAddress, int[,] iArrFileRecord, ref byte[] values)
        {
            return SendFc20(strIP, iPort, Convert.ToByte(strDeviceAddress), iArrFileRecord, ref values);
        }
        public bool SendFc20(string strDeviceAddress, int[,] iArrFileRecord, ref short[] values)
        {
            return SendFc20(Convert.ToByte(strDeviceAddress), iArrFileRecord, ref values);
        }
        public bool SendFc20(string strIP, int iPort, string strDeviceAddress, int[,] iArrFileRecord, ref short[] values)
        {
            return SendFc20(strIP, iPort, Convert.ToByte(strDeviceAddress), iArrFileRecord, ref values);
        }
        public bool SendFc20(string strDeviceAddress, int[,] iArrFileRecord, ref ushort[] uvalues)
        {
            return SendFc20(Convert.ToByte(strDeviceAddress), iArrFileRecord, ref uvalues);
        }
        public bool SendFc20(string strIP, int iPort, string strDeviceAddress, int[,] iArrFileRecord, ref ushort[] uvalues)
        {
            return SendFc20(strIP, iPort, Convert.ToByte(strDeviceAddress), iArrFileRecord, ref uvalues);
        }

        //************************自加方法*****************************//
        public bool TestConnection(byte address)
        {
            try
            {
                // Probes the shared connection with a function 4 read of one register at address
                // 1, and counts any received bytes as success. The reply is not CRC-checked and
                // its function byte is not examined, so an exception reply also passes. Receive
                // returns zero bytes when the peer has closed the connection, and that path
                // returns false without setting a status.
                ushort start = 1;
                ushort registers = 1;
                //Function 4 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 4 response buffer:
                byte[] response = new byte[5 + 2 * registers];

                //Build outgoing modbus message:
                BuildMessage(address, 4, start, registers, ref message);
             
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

                // receiveCount is the byte count Receive reported, so even a single stray byte
                // left in the socket from an earlier exchange counts as a working connection.
                if (receiveCount > 0)
                {
                   
                    modbusStatus = "Test successed";
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Same probe with the register address parsed from strStart as hex, as in the other
        /// string-start overloads.
        /// </summary>
        public bool TestConnection(byte address, string strStart)
        {
            try
            {
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = 1;
                //Function 4 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 4 response buffer:
                byte[] response = new byte[5 + 2 * registers];

                //Build outgoing modbus message:
                BuildMessage(address, 4, start, registers, ref message);
               
                int receiveCount = 0;
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(message);
                        Thread.Sleep(iSendWaitReceive);
                        receiveCount = Socket.Receive(response);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

                if (receiveCount > 0)
                {
                   
                    modbusStatus = "Test successed";
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }

        //************* 校准专用***************** 
        /// <summary>
        /// 发送校准指令数据
        /// </summary>
        /// <param name="message">给指定校准的命令集</param>
        /// <returns></returns>
        public bool SendCalibration(byte[] message)
        {
            try
            {
                // Wraps message in a six-byte Modbus TCP style header instead of sending it as an
                // RTU frame, and leaves out the last two bytes of message. An 8-byte message gives
                // a 12-byte packet. Only the send is performed; any answer from the device stays
                // unread in the socket. A message shorter than two bytes makes the header writes
                // run past the array, which ends in the outer catch.
                byte[] data = new byte[message.Length - 2 + 6];

                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                // Length field: data.Length - 6 equals message.Length - 2, and data[4] stays 0 as
                // its high byte; the byte cast keeps only the low 8 bits of that length.
                data[5] = (byte)(data.Length - 6);

                // Copies message[0] through message[message.Length - 3] behind the header.
                for (int i = 6; i < data.Length; i++)
                {
                    data[i] = message[i - 6];
                }
               
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(data);
                        Thread.Sleep(iSendWaitReceive);

                        // Success is recorded right after the send and the wait, with no reply
                        // read to confirm it.
                        modbusStatus = "Write successed";
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in Write event: " + ex.Message;
                    return false;
                }
               
               
                return true;
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// 发送校准指令和返回回应数据
        /// </summary>
        /// <param name="message"></param>
        /// <param name="bResposeData"></param>
        /// <returns></returns>
        public bool SendCalibration(byte[] message, out byte[] bResposeData)
        {
            try
            {
                // Same header and trimming as the send-only SendCalibration, but after the wait
                // one Receive of up to 1024 bytes is taken and returned without any CRC or
                // function check. bResposeData is set to null on each failure path, since an out
                // parameter must be assigned before returning.
                byte[] data = new byte[message.Length - 2 + 6];

                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length-6);

                for (int i = 6; i < data.Length; i++)
                {
                    data[i] = message[i - 6];
                }
              
                try
                {
                    if (Socket.Connected)
                    {
                        Socket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        // Receive fills at most 1024 bytes; anything beyond that, or arriving
                        // after this call, stays in the socket.
                        byte[] bReceiveData = new byte[1024]; //最大接收1024字节；
                        int iReceiveCount = Socket.Receive(bReceiveData);

                        // An array of exactly iReceiveCount bytes lets the caller use Length as
                        // the reply size; a zero-byte receive yields an empty array, not null.
                        bResposeData = new byte[iReceiveCount];
                        Array.Copy(bReceiveData, bResposeData, iReceiveCount);

                        modbusStatus = "Write successed";
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        bResposeData = null;
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in Write event: " + ex.Message;
                    bResposeData = null;
                    return false;
                }
               


                return true;
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                bResposeData = null;
                return false;
            }
        }

        //********** 自定义数据 **************
        public bool SendCustomData(ref string strSendData, ref string strResposeData)
        {
            // Sends hex typed by the user: spaces are stripped, an odd digit count is rejected,
            // each pair becomes one byte, and a Modbus CRC is appended low byte first. strSendData
            // is rewritten to the frame actually sent, so "01 03 00 00 00 01" comes back as "01 03
            // 00 00 00 01 84 0A", and the reply is appended to strResposeData as spaced uppercase
            // hex. strSendData is dereferenced before any try, so null throws to the caller.
            strSendData = strSendData.Replace(" ", "");
            // Checked after the spaces are removed, so "01 3" fails with three digits while "0103"
            // passes.
            if ((strSendData.Length % 2) != 0)
            {
                modbusStatus = "Send Data Format Error";
                return false;
            }
            else
            {
                try
                {
                    // Two extra bytes reserve the CRC slots; 12 hex digits give 6 data bytes and
                    // an 8-byte frame.
                    byte[] bIndividualData = new byte[strSendData.Length / 2 + 2];
                    for (int i = 0; i < bIndividualData.Length-2;i++)
                    {
                        // Convert.ToInt16 with base 16 throws FormatException on a non-hex pair,
                        // which the outer catch reports; for two hex digits the byte cast keeps
                        // the whole value.
                        bIndividualData[i] =(byte)Convert.ToInt16(strSendData.Substring(i * 2, 2), 16);
                    }

                    byte[] bArrayCRC = new byte[2];
                    // The two trailing slots allocated above are exactly what GetCRC skips, so the
                    // CRC covers the parsed bytes and nothing else.
                    GetCRC(bIndividualData, ref bArrayCRC);
                    bIndividualData[bIndividualData.Length - 2] = bArrayCRC[0];
                    bIndividualData[bIndividualData.Length - 1] = bArrayCRC[1];
                    // Rebuilt after the CRC is known, so the caller sees the full frame, one space
                    // between bytes and none at the end.
                    strSendData = "";
                    for (int i = 0; i < bIndividualData.Length; i++)
                    {
                        if (i == bIndividualData.Length - 1)
                        {
                            strSendData = strSendData + bIndividualData[i].ToString("X2"); ;
                        }
                        else
                        {
                            strSendData = strSendData + bIndividualData[i].ToString("X2") + " ";
                        }

                    }

                    byte[] BArrayResposeData = new byte[1024];
                    int iBResposeQty = 0;
                    try
                    {
                        if (Socket.Connected)
                        {
                            Socket.Send(bIndividualData);
                            Thread.Sleep(iSendWaitReceive);
                            // Receive runs only if the socket still reports connected after the
                            // wait; otherwise iBResposeQty stays 0, no reply text is added, and
                            // the method still returns true.
                            if(Socket.Connected)
                            iBResposeQty = Socket.Receive(BArrayResposeData);

                            modbusStatus = "Write successed";
                        }
                        else
                        {
                            modbusStatus = "Socket not connected";
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        modbusStatus = "Error in send event: " + ex.Message;
                        return false;
                    }

                    // Appends rather than replaces, so text already in strResposeData stays in
                    // front; a null strResposeData acts as an empty string in the concatenation.
                    for (int i = 0; i < iBResposeQty; i++)
                    {
                        if (i == iBResposeQty - 1)
                        {
                            strResposeData = strResposeData + BArrayResposeData[i].ToString("X2"); ;
                        }
                        else
                        {
                            strResposeData = strResposeData + BArrayResposeData[i].ToString("X2") + " ";
                        }

                    }
                    // Reached once the send has succeeded, whether or not any reply bytes were
                    // read.
                    return true;
                }
                catch (Exception ex)
                {
                    modbusStatus = ex.Message;
                    return false;
                }

            }


        }

        //***********************Common Class******************************//
        static private string BytesToX2(byte[] bytes)
        {
            // Formats each byte as two uppercase hex digits followed by a space. For a null array
            // the exception is swallowed and an empty string returned. Callers pass whole reply
            // buffers, so bytes the reply did not fill appear as 00.
            string strText = "";
            try
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    strText = strText + bytes[i].ToString("X2") + " ";
                    // A carriage return after every 20 bytes (60 characters).
                    if (((i + 1) % 20) == 0) strText += '\r';
                }
            }
            catch { }


            return strText;
        }
        /// <summary>
        /// BitConverter.ToString joins uppercase hex pairs with hyphens, replaced here by spaces;
        /// unlike BytesToX2 there is no trailing space and no line break.
        /// </summary>
        static private string BytesToX2_2(byte[] bytes)
        {

            return BitConverter.ToString(bytes).Replace("-", " ").ToUpper();
        }
  }
}
