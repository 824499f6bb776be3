/*
 * Builds Modbus TCP request frames for reading coils, discrete inputs, holding registers, input
 * registers and file records, and for writing one or many coils and registers. It also sends raw
 * calibration frames and hand-typed hex frames. Each request goes over a TCP socket, and the
 * single reply is decoded into arrays the caller passes in. Every request starts with a 6-byte
 * header whose first five bytes are zero and whose sixth holds the length of what follows. Each
 * typed read or write accepts a reply only when that length byte matches the bytes read and index
 * 7 echoes the function code sent. Open keeps a connection in ClientSocket for the overloads
 * without strIP, each strIP overload closes it and uses a connection of its own, and the text of
 * every outcome lands in modbusStatus.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;
using System.Data;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net;
using System.Threading;

namespace BaseData
{
    /// <summary>
    /// Register-protocol client over TCP. One socket field serves two modes. Overloads without
    /// strIP use the connection made by Open and leave it open. Overloads with strIP and iPort
    /// connect, send one request, read once and close. The transaction id is always 0 and every
    /// call shares ClientSocket, so calls must not overlap. Results come back as a bool plus the
    /// text in modbusStatus.
    /// </summary>
    public class ModbusTCPIP
    {
        /// <summary>
        /// Milliseconds slept between Send and the one Receive. Whatever has arrived when Receive
        /// runs is taken as the whole reply.
        /// </summary>
        int iSendWaitReceive = 50;
        /// <summary>
        /// Send and receive timeout in milliseconds for every socket made here. The three-argument
        /// Open overwrites it, and the strIP overloads read it.
        /// </summary>
        int iTimeOut = 1000;
        /// <summary>
        /// Text of the last outcome or exception message, set by most paths before they return;
        /// callers read it after a false result.
        /// </summary>
        public string modbusStatus;
        /// <summary>
        /// Milliseconds slept before every Connect, adding to the time of each strIP call.
        /// </summary>
        int iConnectBeginWait = 5;
        /// <summary>
        /// Null until Open or a strIP overload sets it. Overloads without strIP use it without a
        /// null check, so a null here ends in their catch and they return false.
        /// </summary>
        public Socket ClientSocket;

        #region open/close
        /// <summary>
        /// Function to Opend Modbus Port
        /// </summary>
        /// <param name="strIP">Server IP</param>
        /// <param name="iPort">Server Port</param>
        /// <returns></returns>
        public bool Open(string strIP, int iPort)
        {
            // Opens the kept connection that every overload without strIP uses. Returns false with
            // the reason in modbusStatus.
            try
            {
                // Only a host that answers ICMP echo is connected to. Otherwise the IPStatus name
                // goes to modbusStatus and no TCP connect is tried.
                Ping ping = new Ping();
                // Ping.Send with only a string waits up to the class's default timeout of 5
                // seconds, so an unreachable host can hold Open that long before it returns false.
                // A name that cannot be resolved throws instead and lands in the catch below.
                PingReply pr = ping.Send(strIP);
                // Any IPStatus other than Success, such as TimedOut or DestinationHostUnreachable,
                // skips the TCP attempt entirely. A device that answers TCP but not ICMP echo
                // therefore cannot be opened through this method.
                if (pr.Status == IPStatus.Success)
                {
                    // Whatever socket the field held is disconnected and closed first, whether it
                    // came from an earlier Open or a failed strIP call. A second Open thus
                    // replaces the first connection instead of leaving it open beside the new one.
                    CloseSocket();
                    // InterNetwork with Stream and Tcp gives a plain IPv4 TCP socket. A new socket
                    // starts with send and receive timeouts of 0, which means no limit, so the
                    // assignment below is what bounds each Send and Receive.
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // Covers each blocking Send and Receive on this socket. A silent device makes
                    // Receive throw after iTimeOut ms, which ends in the catch.
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    // The pause of iConnectBeginWait, 5 ms by default, runs after the old socket
                    // is closed and before Connect. It adds to every Open, whether or not the
                    // connect then succeeds.
                    Thread.Sleep(iConnectBeginWait); 
                    // IPAddress.Parse needs a literal address, not a host name, and the socket is
                    // IPv4 only.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);
                    // Set only when Connect returned without throwing. The ping reply is not kept
                    // anywhere, so modbusStatus is the only record of what happened.
                    modbusStatus = "Connect successed";
                    return true;
                }
                else
                {
                    // CloseSocket has not run on this path. A socket kept from an earlier
                    // successful Open stays in the field, and later overloads without strIP keep
                    // using it.
                    modbusStatus = pr.Status.ToString();
                    return false;
                }
            }
            catch (Exception er)
            {
                // By now the old socket is already closed. A Connect that throws leaves a new,
                // unconnected socket in the field, for example on a refused port or a host name
                // that IPAddress.Parse rejects. CloseSocket disposes it and nulls the field, so
                // nothing is open after a failed Open.
                CloseSocket();
                // Ping errors and connect errors share this one text field, and neither gets a
                // prefix. The message itself is the only clue to which step failed.
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Function to Opend Modbus Port
        /// </summary>
        /// <param name="strIP">Server IP</param>
        /// <param name="iPort">Server Port</param>
        /// <param name="iTimeOut">Receive and send time out</param>
        /// <returns></returns>
        public bool Open(string strIP, int iPort, int iTimeOut)
        {
            // Same as the two-argument Open, and also makes iTimeOut the timeout for later calls.
            try
            {
                // The ping gate works as in the two-argument Open: only IPStatus.Success goes on
                // to the TCP connect. A failed ping leaves both the old socket and the old timeout
                // field as they were.
                Ping ping = new Ping();
                PingReply pr = ping.Send(strIP);
                if (pr.Status == IPStatus.Success)
                {
                    // The old socket is closed before the new one is made, so the kept connection
                    // is replaced, never duplicated, even if the new Connect then fails.
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // Stored in the field, so later strIP overloads use this timeout too.
                    this.iTimeOut = iTimeOut;
                    // The field was just set from the parameter, so either name gives the same
                    // number here. A value of 0 means no limit on Send and Receive for this
                    // socket.
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait);
                    // The ping above also accepts a host name, but IPAddress.Parse takes only a
                    // literal address. A name can pass the ping and then throw here, reaching the
                    // catch with the new timeout already stored.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);                    
                    modbusStatus = "Connect successed";
                    return true;
                }
                else
                {
                    // The status is just the IPStatus name, e.g. "TimedOut", with no prefix that
                    // sets it apart from socket errors.
                    modbusStatus =pr.Status.ToString();
                    return false;
                }
            }
            catch (Exception er)
            {
                // The catch does not restore the earlier iTimeOut. A three-argument Open that
                // fails after the ping still changes the timeout that later strIP calls use.
                CloseSocket();
                modbusStatus=er.Message;
                return false;
            }
        }

        /// <summary>
        /// Function to closed Modbus Port
        /// </summary>
        /// <returns></returns>
        public bool Close()
        {
            // Returns true also when nothing is open. The field is set to null after Close, so
            // later calls see no connection.
            try
            {
                // On a never-opened or already-closed instance this skips everything, including
                // the status update.
                if (ClientSocket != null)
                {
                    // The shared helper ignores Disconnect errors from a peer that has already
                    // dropped the link, and it always leaves the field null.
                    CloseSocket();
                    modbusStatus = "Close successed";
                }
                // True comes back both after closing and when there was nothing to close, so the
                // return value alone cannot tell the two apart.
                return true;
            }
            catch (Exception er)
            {
                // CloseSocket swallows Disconnect errors itself, so this catch only sees a failure
                // from Close.
                modbusStatus=er.Message;
                return false;
            }
        }

        /// <summary>
        /// 断开并释放 ClientSocket 后置空；未连上或对方已断开时 Disconnect 会抛出，照样关闭
        /// </summary>
        private void CloseSocket()
        {
            // The early return makes a second call, or a call before any connection, do nothing.
            // Every strIP overload calls this first, whether or not a socket exists.
            if (ClientSocket == null) return;
            try { ClientSocket.Disconnect(false); }
            catch { }
            ClientSocket.Close();
            // Setting the field to null makes Close report nothing to close. It also makes the
            // next call without strIP fail until Open runs again.
            ClientSocket = null;
        }
        #endregion

        #region function 03 read signals

        /// <summary>
        /// FC03 read of holding registers over the kept connection, with start and count as
        /// numbers, decoded into signed 16-bit values. Needs Open first. values is filled in place
        /// and must be long enough for the reply.
        /// </summary>
        public bool SendFc03(byte address, ushort start, ushort registers, ref short[] values)
        {
            // The outer try catches what the inner one does not, chiefly an
            // IndexOutOfRangeException when values is shorter than the decoded count. The status
            // then holds the bare message, without the read-event prefix.
            try
            {
                // 6-byte header: transaction id 0 in bytes 0-1, protocol id 0 in bytes 2-3, and
                // the length in bytes 4-5. The length is 6: the unit id plus the 5 bytes that
                // follow it.
                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = 6;

                // Unit id, function code, then start address and register count, each high byte
                // first.
                data[6] = address;
                // Function code 3 reads holding registers, and the same code must come back at
                // index 7 of the reply.
                data[7] = 3;
                // The shift takes the high byte and the cast keeps the low byte. Start 0x1234 goes
                // out as 12 34, and start 10 as 00 0A.
                data[8] = (byte)(start >> 8);
                data[9] = (byte)start;
                // The count is split the same way. The device answers with 2 bytes per register,
                // so 10 registers ask for a 20-byte data block and a 29-byte reply: 6 header, unit
                // id, code, byte count, then 20.
                data[10] = (byte)(registers >> 8);
                data[11] = (byte)registers;

                // A fresh zeroed buffer each call, so bytes past result read as 0. A reply over
                // 1024 bytes is cut to what fits.
                byte[] receiveData = new byte[1024];
                // Stays 0 unless Receive runs, which sends the length test below to its "Read
                // fail" branch.
                int result = 0;
                try
                {                    
                    // Connected only reflects the last socket operation, so a link dropped by the
                    // device shows up as a Send or Receive error in the catch below.
                    if (ClientSocket.Connected)
                    {
                        // The byte count that Send returns is not checked. A send timeout or a
                        // reset connection throws into the catch below instead.
                        ClientSocket.Send(data);
                        // With the default value, every call on the kept connection takes at least
                        // 50 ms, even when the device answers at once.
                        Thread.Sleep(iSendWaitReceive);
                        // Receive returns as soon as any bytes are buffered, up to 1024. If
                        // nothing arrives within ReceiveTimeout, it throws a SocketException,
                        // which the catch below reports with the read-event prefix.
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        // Reached when the socket exists but its last operation failed. A null
                        // field instead throws on the Connected test, and the catch below reports
                        // it.
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    // Network and timeout errors end here; nothing is retried.
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                // Fewer than 6 bytes means no complete header. This includes 0 bytes, which
                // Receive returns when the device has closed the connection.
                if (result >= 6)
                {
                    // The low byte of the length field must equal the bytes read after the 6-byte
                    // header. Receive runs only once, so a reply split over two reads, or one
                    // longer than 261 bytes in all, ends as "Read fail". Example: 2 registers come
                    // back as 13 bytes with receiveData[5] = 7.
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // An exception reply from the device carries the function code with bit
                        // 0x80 set (0x83 here), so it fails this test. The status then shows the
                        // unit id and that returned code.
                        if (receiveData[7] != 3)//not fun 3
                        {
                            // X2 gives two upper-case hex digits, so unit 1 with returned code
                            // 0x83 reads "Error Code: 01 83". The exception reason at index 8 is
                            // not put into the text.
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            // Register data starts at index 9, after the 6-byte header, unit id,
                            // function code and byte count, so the register count is (result - 9)
                            // / 2; a 13-byte reply gives 2. values must hold at least that many,
                            // or the index error is caught below and the call returns false.
                            for (int i = 0; i < (result - 6 - 3) / 2; i++)
                            {
                                // High byte first, two's complement: bytes FF FE become -2 and 00
                                // 7B becomes 123.
                                values[i] = receiveData[2 * i + 9];
                                // A compound shift on a short casts the result back to 16 bits. A
                                // high byte of FF becomes -256 here, and adding 254 for FE then
                                // lands on -2.
                                values[i] <<= 8;
                                values[i] += receiveData[2 * i + 9 + 1];
                            }
                            // Only the count derived from result is decoded. Entries of values
                            // beyond it keep whatever they held before the call.
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        // Nothing from this reply is copied, so values keeps its old contents on
                        // this path.
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    // A read of 0 to 5 bytes ends here, and the status text is the same as for a
                    // length mismatch.
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                // Reached for errors outside the socket block, such as a values array too small
                // for the decoded count, or a null values array.
                modbusStatus= er.Message; 
                return false;
            }
        }

        /// <summary>
        /// Same FC03 read as above, over a connection made from strIP and iPort for this call
        /// alone. ClientSocket is null afterwards.
        /// </summary>
        public bool SendFc03(string strIP, int iPort, byte address, ushort start, ushort registers, ref short[] values)
        {
            try
            {
                // The request bytes are the same as in the kept-connection FC03 overload. Only the
                // way the socket is obtained differs.
                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = 6;

                data[6] = address;
                data[7] = 3;
                data[8] = (byte)(start >> 8);
                data[9] = (byte)start;
                data[10] = (byte)(registers >> 8);
                data[11] = (byte)registers;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // This closes and replaces whatever socket ClientSocket held, including one
                    // opened by Open, and the field is left null. Overloads without strIP then
                    // find no connection until Open runs again.
                    CloseSocket();
                    // A fresh IPv4 TCP socket for each call. No ping runs first, unlike Open and
                    // the strIP test, calibration and custom-data calls.
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // This reads the field, so a value set by the three-argument Open applies here
                    // too.
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    // Each call pays the 5 ms pre-connect pause plus the 50 ms post-send pause,
                    // about 55 ms before any network time.
                    Thread.Sleep(iConnectBeginWait); 
                    // Socket.SendTimeout and ReceiveTimeout do not bound Connect. A silent host
                    // can hold this line for the operating system's connect timeout before it
                    // throws into the catch.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        // One Receive into the 1024-byte buffer, as in the kept-connection
                        // overload. The socket is gone before any second read could happen.
                        result = ClientSocket.Receive(receiveData);
                        // The reply is already in receiveData, so the connection is closed before
                        // the reply is checked.
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        // Clearing the field means the call leaves no connection behind, whether
                        // or not Open had set one up earlier.
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    // If Connect, Send, Receive, Disconnect or Close throws, the socket is torn
                    // down and the field nulled. A reply that was already read is then dropped,
                    // and the call returns false.
                    CloseSocket();
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                // From here on, the checks and the decoding match the kept-connection FC03
                // overload step for step.
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 3)//not fun 3
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 0; i < (result - 6 - 3) / 2; i++)
                            {
                                // The same signed decoding, high byte first, as the
                                // kept-connection overload.
                                values[i] = receiveData[2 * i + 9];
                                values[i] <<= 8;
                                values[i] += receiveData[2 * i + 9 + 1];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                // An IndexOutOfRangeException from a short values array reaches this catch after
                // the socket is already closed.
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// FC03 over the kept connection, returning the raw data bytes: two per register, high byte
        /// first.
        /// </summary>
        public bool SendFc03(byte address, ushort start, ushort registers, ref byte[] values)
        {
            try
            {
                // The frame is the same as in the signed overload; only the copy into values
                // differs.
                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = 6;

                data[6] = address;
                data[7] = 3;
                data[8] = (byte)(start >> 8);
                data[9] = (byte)start;
                data[10] = (byte)(registers >> 8);
                data[11] = (byte)registers;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                // The same three checks as the other FC03 reads decide success before any byte is
                // copied.
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 3)//not fun 3
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            // result - 9 data bytes are copied as received, so values needs 2 ×
                            // registers bytes.
                            for (int i = 0; i < result - 6 - 3; i++)
                            {
                                // Bytes keep wire order with no pairing: register 0 fills
                                // values[0] (high) and values[1] (low). A 2-register reply of 00
                                // 7B FF FE fills values with 00, 7B, FF, FE.
                                values[i] = receiveData[i+9];
                            }
                            // Entries of values past index result - 10 keep their old contents.
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                // A values array shorter than result - 9 throws in the copy loop and ends here.
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the byte-array FC03 above, over a connection of its own.
        /// </summary>
        public bool SendFc03(string strIP, int iPort, byte address, ushort start, ushort registers, ref byte[] values)
        {
            try
            {
                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = 6;

                data[6] = address;
                data[7] = 3;
                data[8] = (byte)(start >> 8);
                data[9] = (byte)start;
                data[10] = (byte)(registers >> 8);
                data[11] = (byte)registers;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    // strIP must be a literal IPv4 address. A host name makes IPAddress.Parse
                    // throw, and the catch reports it with the read-event prefix.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        // Receive runs before Disconnect, so the reply is in receiveData even
                        // though the socket is gone when the reply is checked.
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    // Closing here also covers a socket that was created but never connected, so
                    // the field is null after any failure in this block.
                    CloseSocket();
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 3)//not fun 3
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 0; i < result - 6 - 3; i++)
                            {
                                // The same raw copy as the kept-connection byte overload, so
                                // values needs room for result - 9 bytes.
                                values[i] = receiveData[i + 9];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                // Reached after the socket is already closed, since decoding happens only once the
                // connection is gone.
                return false;
            }
        }
        #endregion

        #region function 20 read File Record

        /// <summary>
        /// FC20 read of file records over the kept connection. Each row of iArrFileRecord is {file
        /// number, record number, record length in registers}. values receives the data of all rows
        /// back to back, so it needs 2 × the sum of the lengths.
        /// </summary>
        public bool SendFc20(byte bDeviceAddress, int[,] iArrFileRecord, ref byte[] values)
        {
            try
            {
                // 9 bytes for the header, unit id, function code and byte count, plus 7 per row.
                // Example: 2 rows give 23 bytes, data[5] = 17 and data[8] = 14.
                byte[] data = new byte[9 + 7 * iArrFileRecord.GetLength(0)];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                // Only the low length byte is written; 3 + 7 × rows fits it up to 36 rows.
                data[5] = (byte)(data.Length - 6);

                // The unit id goes unchanged into index 6. The reply's unit id is not compared,
                // because only index 5 and index 7 of the reply are tested.
                data[6] = bDeviceAddress;
                // Function code 20 reads file records, and the reply must echo 20 at index 7.
                data[7] = 20;
                // This byte counts only the sub-requests, not the header, unit id, function code
                // or the count byte itself.
                data[8] = (byte)(data.Length - 9);
                byte[] bt;
                // Rows are laid out in array order, 7 bytes each, starting at index 9 + 7 × row,
                // so row 1 starts at 16.
                for (int i = 0; i < iArrFileRecord.GetLength(0); i++)
                {
                    // Reference type 6 opens each 7-byte sub-request, as the protocol requires for
                    // file records.
                    data[9 + i * 7] = 6;
                    // The value is cut to 16 bits. On a little-endian host BitConverter gives the
                    // low byte first, so writing bt[1] then bt[0] sends the high byte first.
                    bt = BitConverter.GetBytes((UInt16)iArrFileRecord[i, 0]);
                    // For file number 4 on a little-endian host, bt is {04, 00}, so the bytes 00
                    // 04 go out.
                    data[9 + i * 7 + 1] = bt[1];
                    data[9 + i * 7 + 2] = bt[0];
                    // The record number fills bytes 3 and 4 of the row, in the same byte order.
                    bt = BitConverter.GetBytes((UInt16)iArrFileRecord[i, 1]);
                    data[9 + i * 7 + 3] = bt[1];
                    data[9 + i * 7 + 4] = bt[0];
                    // The record length in registers fills bytes 5 and 6. The same value times 2
                    // sets how many bytes the reply loop copies for this row.
                    bt = BitConverter.GetBytes((UInt16)iArrFileRecord[i, 2]);
                    data[9 + i * 7 + 5] = bt[1];
                    data[9 + i * 7 + 6] = bt[0];
                }

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // An exception reply carries 0x94 at index 7, which is 20 with bit 0x80
                        // set, and fails this test.
                        if (receiveData[7] != 20)//not fun 20
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            #region
                            // Each sub-response opens with its own length byte and the reference
                            // type, then its data. Record i's data therefore starts 2 × (i + 1)
                            // bytes past index 9, plus the bytes copied so far. Example: lengths 1
                            // and 2 put record 0 at 11-12 and record 1 at 15-18, which leaves 6
                            // bytes in values.
                            int iUptdata = 0;
                            for (int i = 0; i < iArrFileRecord.GetLength(0); i++)
                            {
                                // The inner count comes from the requested length, not from the
                                // length byte at the head of each sub-response. The reply's own
                                // sub-lengths are never read.
                                for (int j = 0; j < iArrFileRecord[i, 2] * 2; j++)
                                {
                                    // Copying stops once the reply runs out, so after a short
                                    // reply the rest of values keeps what it held before.
                                    if (result >= 9 + (i + 1) * 2 + iUptdata + 1)
                                    {
                                        values[iUptdata] = receiveData[9 + (i + 1) * 2 + iUptdata];
                                        // iUptdata counts the bytes copied so far across all rows,
                                        // and it also serves as the index into values.
                                        iUptdata++;
                                    }
                                }
                            }
                            // Success is reported even when fewer bytes were copied than
                            // requested, and the number copied is not returned.
                            modbusStatus = "Read successful";
                            #endregion
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                // A values array smaller than 2 × the total record length ends here with the bare
                // exception message.
                return false;
            }
        }

        /// <summary>
        /// Like the FC20 read above, over a connection of its own.
        /// </summary>
        public bool SendFc20(string strIP, int iPort, byte bDeviceAddress, int[,] iArrFileRecord, ref byte[] values)
        {
            try
            {
                // The request layout is the same as in the kept-connection FC20 overload.
                byte[] data = new byte[9 + 7 * iArrFileRecord.GetLength(0)];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = bDeviceAddress;
                data[7] = 20;
                data[8] = (byte)(data.Length - 9);
                byte[] bt;
                for (int i = 0; i < iArrFileRecord.GetLength(0); i++)
                {
                    data[9 + i * 7] = 6;
                    bt = BitConverter.GetBytes((UInt16)iArrFileRecord[i, 0]);
                    data[9 + i * 7 + 1] = bt[1];
                    data[9 + i * 7 + 2] = bt[0];
                    bt = BitConverter.GetBytes((UInt16)iArrFileRecord[i, 1]);
                    data[9 + i * 7 + 3] = bt[1];
                    data[9 + i * 7 + 4] = bt[0];
                    bt = BitConverter.GetBytes((UInt16)iArrFileRecord[i, 2]);
                    data[9 + i * 7 + 5] = bt[1];
                    data[9 + i * 7 + 6] = bt[0];
                }

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    // Same connect as the other strIP overloads: no ping, a literal IPv4 address
                    // only, and timeouts taken from the field.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 20)//not fun 20
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            #region
                            // The reply is walked the same way as in the kept-connection FC20
                            // overload.
                            int iUptdata = 0;
                            for (int i = 0; i < iArrFileRecord.GetLength(0); i++)
                            {
                                for (int j = 0; j < iArrFileRecord[i, 2] * 2; j++)
                                {
                                    if (result >= 9 + (i + 1) * 2 + iUptdata + 1)
                                    {
                                        // With three records of length 1, the data sits at 11-12,
                                        // 15-16 and 19-20, and values receives 6 bytes.
                                        values[iUptdata] = receiveData[9 + (i + 1) * 2 + iUptdata];
                                        iUptdata++;
                                    }
                                }
                            }
                            modbusStatus = "Read successful";
                            #endregion
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                // Decoding errors land here after the socket is already closed, with the bare
                // message as status.
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// FC20 read decoded as signed registers, high byte first. values.Length sets how many
        /// registers are decoded and should equal the sum of the record lengths. Registers past the
        /// reply come out 0. A values array shorter than the reply makes the inner call fail, and
        /// this returns false.
        /// </summary>
        public bool SendFc20(byte bDeviceAddress, int[,] iArrFileRecord, ref short[] values)
        {
            // The byte buffer is sized only from values.Length. The record lengths in
            // iArrFileRecord play no part in sizing it.
            byte[] byData = new byte[values.Length * 2];
            // Goes through the byte overload on the kept connection. This wrapper writes no status
            // of its own, so the inner call's text is what the caller sees.
            if (SendFc20(bDeviceAddress, iArrFileRecord, ref byData))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // FF FE gives -2.
                    values[i] = byData[2 * i];
                    // The same compound shift on a short as in FC03: a high byte of FF becomes
                    // -256 before the low byte is added.
                    values[i] <<= 8;
                    values[i] += byData[2 * i + 1];
                }
                return true;
            }
            // On failure values is not touched at all, because decoding happens only after the
            // inner call succeeds.
            return false;
        }

        /// <summary>
        /// Like the signed FC20 wrapper above, over a connection of its own.
        /// </summary>
        public bool SendFc20(string strIP, int iPort, byte bDeviceAddress, int[,] iArrFileRecord, ref short[] values)
        {
            byte[] byData = new byte[values.Length * 2];
            // Goes through the strIP byte overload, so the connection is made and closed inside
            // that call.
            if (SendFc20(strIP, iPort, bDeviceAddress, iArrFileRecord, ref byData))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = byData[2 * i];
                    values[i] <<= 8;
                    values[i] += byData[2 * i + 1];
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// FC20 read decoded as unsigned registers, with the same sizing rules as the signed
        /// wrapper; FF FE gives 65534.
        /// </summary>
        public bool SendFc20(byte bDeviceAddress, int[,] iArrFileRecord, ref ushort[] uvalues)
        {
            // Sized as in the signed wrapper: two bytes for each element of uvalues.
            byte[] byData = new byte[uvalues.Length * 2];
            if (SendFc20(bDeviceAddress, iArrFileRecord, ref byData))
            {
                for (int i = 0; i < uvalues.Length; i++)
                {
                    uvalues[i] = byData[2 * i];
                    // On a ushort the compound shift stays unsigned. A high byte of FF becomes
                    // 65280, and adding FE gives 65534.
                    uvalues[i] <<= 8;
                    uvalues[i] += byData[2 * i + 1];
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like the unsigned FC20 wrapper above, over a connection of its own.
        /// </summary>
        public bool SendFc20(string strIP, int iPort, byte bDeviceAddress, int[,] iArrFileRecord, ref ushort[] uvalues)
        {
            byte[] byData = new byte[uvalues.Length * 2];
            // Uses the strIP byte overload, so the kept connection is closed as a side effect.
            if (SendFc20(strIP, iPort, bDeviceAddress, iArrFileRecord, ref byData))
            {
                for (int i = 0; i < uvalues.Length; i++)
                {
                    uvalues[i] = byData[2 * i];
                    uvalues[i] <<= 8;
                    uvalues[i] += byData[2 * i + 1];
                }
                return true;
            }
            return false;
        }
        #endregion

        #region function 01 read Coil Status

        /// <summary>
        /// FC01 read of coils over the kept connection. uvalues gets the packed coil bytes as sent,
        /// with the first coil in bit 0 of the first byte.
        /// </summary>
        public bool SendFc01(string strDeviceAddress, string strStart, int iCoils, ref byte[] uvalues)
        {
            try
            {
                // Convert.ToByte takes decimal text from 0 to 255; anything else throws and the
                // call returns false.
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                // The start address is hex text of up to 4 digits. Convert.ToInt16 with base 16
                // reads 8000-FFFF as negative, and the cast restores them: "FFFF" gives 65535 and
                // "10" gives 16.
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                // Only the low 16 bits of iCoils are kept, so 70000 would go out as 4464.
                ushort iregisters = (ushort)iCoils;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                // The frame is a fixed 12 bytes, so this is always 6.
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // Function code 1 reads coils.
                data[7] = 1;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                // The coil count goes out high byte first, so 10 coils are sent as 00 0A.
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // An exception reply carries 0x81 at index 7 and fails this test.
                        if (receiveData[7] != 1)//not fun 1
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            // Copies every byte after the byte count. 10 coils come back as 2
                            // bytes, so uvalues needs at least ceil(coils / 8) elements.
                            for (int i = 9; i < result; i++)
                            {
                                // Each reply byte holds 8 coils, lowest address in bit 0. A value
                                // of 0x05 in uvalues[0] means the first and third coils are on.
                                uvalues[i - 9] = receiveData[i];
                            }
                            // Entries of uvalues past the copied bytes keep their old contents.
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                // A uvalues array shorter than the number of data bytes ends here with the bare
                // message.
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// Same FC01 read, but each ushort holds one packed byte of 8 coils, not one coil.
        /// </summary>
        public bool SendFc01(string strDeviceAddress, string strStart, int iCoils, ref ushort[] uvalues)
        {
            try
            {
                // The unit id is decimal text from 0 to 255. "256" or "0x01" throws and sends the
                // call to the outer catch.
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                // The start is hex text. "13" gives 19, and text of more than four hex digits
                // throws.
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregisters = (ushort)iCoils;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 1;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 1)//not fun 1
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 9; i < result; i++)
                            {
                                // Each ushort takes one byte value from 0 to 255, so the high 8
                                // bits of every element end up zero.
                                uvalues[i-9] = receiveData[i];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                // Reached before any socket work when the text arguments fail to parse.
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the ushort FC01 above, over a connection of its own.
        /// </summary>
        public bool SendFc01(string strIP, int iPort, string strDeviceAddress, string strStart, int iCoils, ref ushort[] uvalues)
        {
            try
            {
                // Parsing runs before any socket work, so a bad unit id or start text returns
                // false with the connection state unchanged.
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregisters = (ushort)iCoils;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 1;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // From here the kept connection is gone for good, whatever the outcome of this
                    // call.
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        // The reply is read before Disconnect, and its bytes are checked after the
                        // socket is closed.
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    // This catch also covers a Disconnect or Close that throws after the reply was
                    // read. The reply is then dropped.
                    CloseSocket();
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 1)//not fun 1
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 9; i < result; i++)
                            {
                                // The same byte-per-element copy as the kept-connection ushort
                                // overload.
                                uvalues[i-9] = receiveData[i];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }
        #endregion

        #region function 02 read Input Discrete
        /// <summary>
        /// FC02 read of discrete inputs over the kept connection. The packed bytes are paired into
        /// ushorts, high byte first.
        /// </summary>
        public bool SendFc02(string strDeviceAddress, string strStart, int idisscreteRegister, ref ushort[] uvalues)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                // The discrete-input count is cut to 16 bits, like the coil count in FC01.
                ushort iregisters = (ushort)idisscreteRegister;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // Function code 2 reads discrete inputs. An exception reply carries 0x82 at index
                // 7.
                data[7] = 2;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 2)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            // With an odd byte count the last element takes the lone byte
                            // unshifted. Example: 3 bytes A B C give uvalues[0] = AB and
                            // uvalues[1] = C. 8 inputs (1 byte) give only uvalues[0] = that byte.
                            int ifull = (result - 6 - 3) / 2;
                            int iodd = (result - 6 - 3) % 2;
                            for (int i = 0; i < ifull+iodd; i++)
                            {
                                // With an even byte count every element pairs two bytes: 4 bytes A
                                // B C D give AB and CD, first byte in the high half.
                                if (iodd == 0)
                                {
                                    uvalues[i] = receiveData[2 * i + 9];
                                    uvalues[i] <<= 8;
                                    uvalues[i] += receiveData[2 * i + 9 + 1];
                                }
                                else
                                {
                                    // Only the last element of an odd count takes a single byte,
                                    // and that byte sits in the low half.
                                    if (i + 1 == ifull + iodd)
                                    {
                                        uvalues[i] = receiveData[2 * i + 9];
                                    }
                                    else
                                    {
                                        // Elements before the last one in an odd count still pair
                                        // two bytes, high byte first.
                                        uvalues[i] = receiveData[2 * i + 9];
                                        uvalues[i] <<= 8;
                                        uvalues[i] += receiveData[2 * i + 9 + 1];
                                    }
                                }
                            }
                            // uvalues needs ceil(bytes / 2) elements: 20 inputs come back as 3
                            // bytes and so need 2 elements.
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                // A uvalues array too short for the pairs ends here with the bare message.
                return false;
            }
        }

        /// <summary>
        /// Like the ushort FC02 above, over a connection of its own.
        /// </summary>
        public bool SendFc02(string strIP, int iPort, string strDeviceAddress, string strStart, int idisscreteRegister, ref ushort[] uvalues)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregisters = (ushort)idisscreteRegister;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 2;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // Any kept connection is closed here, and the field stays null after this
                    // call.
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    // strIP must be a literal IPv4 address, and Connect is not limited by
                    // iTimeOut.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        // One read only, taken before the socket is closed.
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    // Errors from connect, send, receive or close all share the read-event prefix.
                    CloseSocket();
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 2)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            // The same pairing rule as the kept-connection FC02 overload, odd
                            // count included.
                            int ifull = (result - 6 - 3) / 2;
                            int iodd = (result - 6 - 3) % 2;
                            for (int i = 0; i < ifull+iodd; i++)
                            {
                                if (iodd == 0)
                                {
                                    uvalues[i] = receiveData[2 * i + 9];
                                    uvalues[i] <<= 8;
                                    uvalues[i] += receiveData[2 * i + 9 + 1];
                                }
                                else
                                {
                                    if (i + 1 == ifull + iodd)
                                    {
                                        uvalues[i] = receiveData[2 * i + 9];
                                    }
                                    else
                                    {
                                        uvalues[i] = receiveData[2 * i + 9];
                                        uvalues[i] <<= 8;
                                        uvalues[i] += receiveData[2 * i + 9 + 1];
                                    }
                                }
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// FC02 read over the kept connection, copying the packed input bytes as received.
        /// </summary>
        public bool SendFc02(string strDeviceAddress, string strStart, int idisscreteRegister, ref byte[] bvalues)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                // The input count goes out as given, cut to 16 bits. The number of bytes copied
                // later depends only on bvalues.Length.
                ushort iregisters = (ushort)idisscreteRegister;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // Function code 2 again, so an exception reply shows 82 in the status text.
                data[7] = 2;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 2)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            // Copies exactly bvalues.Length bytes whatever the reply length. Bytes
                            // past the reply come out 0 from the fresh buffer.
                            for (int i = 0; i < bvalues.Length; i++)
                            {
                                bvalues[i] = receiveData[i + 9];
                            }
                            // Success is reported even when bvalues is longer than the reply's
                            // data block.
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                // Stores the full exception text with its stack trace, where most methods keep
                // only the message.
                modbusStatus = er.ToString();
                return false;
            }
        }

        /// <summary>
        /// Like the byte-array FC02 above, over a connection of its own.
        /// </summary>
        public bool SendFc02(string strIP, int iPort, string strDeviceAddress, string strStart, int idisscreteRegister, ref byte[] bvalues)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregisters = (ushort)idisscreteRegister;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 2;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    // This inner catch keeps only the message, while the outer catch below stores
                    // the full exception text.
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 2)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            // Copies bvalues.Length bytes from index 9, as in the kept-connection
                            // byte overload.
                            for (int i = 0; i < bvalues.Length; i++)
                            {
                                bvalues[i] = receiveData[i + 9];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                // Stores the full exception text with its stack trace, like the kept-connection
                // byte overload.
                modbusStatus = er.ToString();
                return false;
            }
        }
        #endregion

        #region function 03 read Holding Register
        /// <summary>
        /// FC03 read with a decimal unit id and hex start text, decoded as signed values, with the
        /// same reply checks as the numeric overload.
        /// </summary>
        public bool SendFc03(string strDeviceAddress, string strStart, int iregisters, ref short[] values)
        {
            try
            {
                // "247" gives 247, while "256" overflows and the call returns false through the
                // outer catch.
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                // Hex start text: "8000" reads as -32768 in Int16, and the cast turns it back into
                // 32768.
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                // The int count is cut to 16 bits, so a negative count becomes a large one: -1
                // goes out as FF FF.
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 3;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // An exception reply shows 83 at index 7 and is reported with the unit id
                        // in front.
                        if (receiveData[7] != 3)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            // The decoded count follows the reply, not iregisters, so a device
                            // that returns fewer registers fills fewer entries.
                            for (int i = 0; i < (result - 6 - 3) / 2; i++)
                            {
                                values[i] = receiveData[2 * i + 9];
                                values[i] <<= 8;
                                values[i] += receiveData[2 * i + 9 + 1];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                // Parse errors and a values array that is too short both land here.
                return false;
            }
        }

        /// <summary>
        /// Like the signed FC03 above, over a connection of its own.
        /// </summary>
        public bool SendFc03(string strIP, int iPort, string strDeviceAddress, string strStart, int iregisters, ref short[] values)
        {
            try
            {
                // The text is parsed before the socket is touched, so a bad argument leaves any
                // kept connection open.
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 3;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // Only past this point does the call close the kept connection.
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    // A host name instead of an address throws here, and the catch reports it as a
                    // read error.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 3)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            // The same signed decoding as the other FC03 reads: FF FE gives -2.
                            for (int i = 0; i < (result - 6 - 3) / 2; i++)
                            {
                                values[i] = receiveData[2 * i + 9];
                                values[i] <<= 8;
                                values[i] += receiveData[2 * i + 9 + 1];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// FC03 read decoded as unsigned values; FF FE gives 65534.
        /// </summary>
        public bool SendFc03(string strDeviceAddress, string strStart, int iregisters, ref ushort[] uvalues)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 3;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 3)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 0; i < (result - 6 - 3) / 2; i++)
                            {
                                // On a ushort the shift keeps all 16 bits unsigned, so 00 7B gives
                                // 123 and 80 00 gives 32768.
                                uvalues[i] = receiveData[2 * i + 9];
                                uvalues[i] <<= 8;
                                uvalues[i] += receiveData[2 * i + 9 + 1];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the unsigned FC03 above, over a connection of its own.
        /// </summary>
        public bool SendFc03(string strIP, int iPort, string strDeviceAddress, string strStart, int iregisters, ref ushort[] uvalues)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 3;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // Closes whatever the field held, whether it came from Open or was left by a
                    // failed call.
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 3)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 0; i < (result - 6 - 3) / 2; i++)
                            {
                                // The unsigned decoding follows the same register count, (result -
                                // 9) / 2.
                                uvalues[i] = receiveData[2 * i + 9];
                                uvalues[i] <<= 8;
                                uvalues[i] += receiveData[2 * i + 9 + 1];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// FC03 read with text arguments, returning the raw data bytes, two per register.
        /// </summary>
        public bool SendFc03(string strDeviceAddress, string strStart, int iregisters, ref byte[] values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 3;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 3)//not fun 3
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 0; i < result - 6 - 3; i++)
                            {
                                // Raw copy in wire order, two bytes per register, high byte first.
                                values[i] = receiveData[i+9];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the byte-array FC03 above, over a connection of its own.
        /// </summary>
        public bool SendFc03(string strIP, int iPort, string strDeviceAddress, string strStart, int iregisters, ref byte[] values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 3;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // Closes any kept connection before connecting to strIP.
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 3)//not fun 3
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 0; i < result - 6 - 3; i++)
                            {
                                // values needs room for result - 9 bytes, just as in the
                                // kept-connection byte overload.
                                values[i] = receiveData[i + 9];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }
        #endregion

        #region function 04 read Input Register
        /// <summary>
        /// FC04 read of input registers, decoded as signed values; otherwise it works like the FC03
        /// text overloads.
        /// </summary>
        public bool SendFc04(string strDeviceAddress, string strStart, int iregisters, ref short[] values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // Function code 4 reads input registers. An exception reply carries 0x84 at index
                // 7.
                data[7] = 4;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // Any code other than 4, including 0x84, is reported with the unit id and
                        // returns false.
                        if (receiveData[7] != 4)//not fun 4
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 0; i < (result - 6 - 3) / 2; i++)
                            {
                                // Signed decoding, high byte first, so FF FE becomes -2.
                                values[i] = receiveData[2 * i + 9];
                                values[i] <<= 8;
                                values[i] += receiveData[2 * i + 9 + 1];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the signed FC04 above, over a connection of its own.
        /// </summary>
        public bool SendFc04(string strIP, int iPort, string strDeviceAddress, string strStart, int iregisters, ref short[] values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // The same 12-byte FC04 frame as the kept-connection overload.
                data[7] = 4;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    // Connect time is not bounded by iTimeOut, only Send and Receive are.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 4)//not fun 4
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            // The register count decoded is (result - 9) / 2, so a 13-byte reply
                            // fills two entries.
                            for (int i = 0; i < (result - 6 - 3) / 2; i++)
                            {
                                values[i] = receiveData[2 * i + 9];
                                values[i] <<= 8;
                                values[i] += receiveData[2 * i + 9 + 1];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// FC04 read decoded as unsigned values; FF FE gives 65534.
        /// </summary>
        public bool SendFc04(string strDeviceAddress, string strStart, int iregisters, ref ushort[] uvalues)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // Function code 4 with unsigned decoding.
                data[7] = 4;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 4)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 0; i < (result - 6 - 3) / 2; i++)
                            {
                                // FF FE gives 65534 here, where the signed overload gives -2.
                                uvalues[i] = receiveData[2 * i + 9];
                                uvalues[i] <<= 8;
                                uvalues[i] += receiveData[2 * i + 9 + 1];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the unsigned FC04 above, over a connection of its own.
        /// </summary>
        public bool SendFc04(string strIP, int iPort, string strDeviceAddress, string strStart, int iregisters, ref ushort[] uvalues)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // This frame goes to a connection made for this one call.
                data[7] = 4;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 4)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 0; i < (result - 6 - 3) / 2; i++)
                            {
                                // Decoded after the socket is already closed, from the bytes of
                                // the single read.
                                uvalues[i] = receiveData[2 * i + 9];
                                uvalues[i] <<= 8;
                                uvalues[i] += receiveData[2 * i + 9 + 1];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// FC04 read returning the raw data bytes, two per register.
        /// </summary>
        public bool SendFc04(string strDeviceAddress, string strStart, int iregisters, ref byte[] values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // Function code 4 with a raw byte copy.
                data[7] = 4;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 4)//not fun 4
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 0; i < result - 6 - 3; i++)
                            {
                                // Two bytes per register in wire order, and no pairing or sign
                                // handling.
                                values[i] = receiveData[i + 9];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the byte-array FC04 above, over a connection of its own.
        /// </summary>
        public bool SendFc04(string strIP, int iPort, string strDeviceAddress, string strStart, int iregisters, ref byte[] values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // The frame is the same as in the kept-connection byte overload.
                data[7] = 4;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregistersTemp >> 8);
                data[11] = (byte)iregistersTemp;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 4)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            for (int i = 0; i < result - 6 - 3; i++)
                            {
                                // The copy runs after the socket has been closed and the field
                                // nulled.
                                values[i] = receiveData[i + 9];
                            }
                            modbusStatus = "Read successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Read fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Read fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }
        #endregion

        #region function 05 Write coil
        /// <summary>
        /// FC05 write of one coil over the kept connection. Success means the reply carried
        /// function code 5; the echoed address and value are not compared.
        /// </summary>
        public bool SendFc05(string strDeviceAddress, string strCoilAddress, bool ONorOFF)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                // The coil address is hex text: "13" gives 19, and "FFFF" gives 65535 after the
                // cast.
                ushort iCoilAddress = (ushort)Convert.ToInt16(strCoilAddress, 16);

                ushort iONorOFF;                
                if (ONorOFF)
                {
                    // 0xFF00 sets the coil and 0x0000 clears it; the protocol accepts no other
                    // value.
                    iONorOFF = 0xFF00;
                }
                else
                {
                    // Clearing sends 00 00 in the value bytes.
                    iONorOFF = 0x0000;
                }

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 5;
                data[8] = (byte)(iCoilAddress >> 8);
                data[9] = (byte)iCoilAddress;
                // Setting a coil sends FF 00 and clearing it sends 00 00, high byte first.
                data[10] = (byte)(iONorOFF >> 8);
                data[11] = (byte)iONorOFF;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    // Write calls use the write-event prefix, so the status tells a failed write
                    // from a failed read.
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // An exception reply carries 0x85 at index 7 and fails this test.
                        if (receiveData[7] != 5)//not fun 5
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            modbusStatus = "Write successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                // Reached when the unit id or coil address text fails to parse.
                return false;
            }
        }

        /// <summary>
        /// Like the FC05 write above, over a connection of its own.
        /// </summary>
        public bool SendFc05(string strIP, int iPort, string strDeviceAddress, string strCoilAddress, bool ONorOFF)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iCoilAddress = (ushort)Convert.ToInt16(strCoilAddress, 16);

                ushort iONorOFF;
                if (ONorOFF)
                {
                    // The same FF00 and 0000 values as the kept-connection FC05 overload.
                    iONorOFF = 0xFF00;
                }
                else
                {
                    iONorOFF = 0x0000;
                }

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 5;
                data[8] = (byte)(iCoilAddress >> 8);
                data[9] = (byte)iCoilAddress;
                data[10] = (byte)(iONorOFF >> 8);
                data[11] = (byte)iONorOFF;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // Any kept connection is closed before this write connects to strIP.
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    // strIP must be a literal IPv4 address.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    // Errors from connect, send or receive leave the field null and report with
                    // the write-event prefix.
                    CloseSocket();
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // Only the function code of the reply decides success, as in the
                        // kept-connection FC05 overload.
                        if (receiveData[7] != 5)//not fun 5
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            modbusStatus = "Write successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }
        #endregion

        #region function 06 Write 1 Register

        /// <summary>
        /// FC06 write of one holding register over the kept connection. As with FC05, only the
        /// function code of the reply is checked.
        /// </summary>
        public bool SendFc06(string strDeviceAddress, string strregisterAddress, short value)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                // The register address is hex text, cut back to 16 bits by the cast.
                ushort iregisterAddress = (ushort)Convert.ToInt16(strregisterAddress, 16);

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // Function code 6 writes one holding register. An exception reply carries 0x86 at
                // index 7.
                data[7] = 6;
                data[8] = (byte)(iregisterAddress >> 8);
                data[9] = (byte)iregisterAddress;
                // The shift keeps the sign, but only the low 8 bits survive the cast: -2 goes out
                // as FF FE.
                data[10] = (byte)(value >> 8);
                // The low byte of the value: 300 goes out as 01 2C.
                data[11] = (byte)value;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // Any code other than 6, including 0x86, is reported and returns false.
                        if (receiveData[7] != 6)//not fun 6
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            modbusStatus = "Write successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the signed FC06 above, over a connection of its own.
        /// </summary>
        public bool SendFc06(string strIP, int iPort, string strDeviceAddress, string strregisterAddress, short value)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iregisterAddress = (ushort)Convert.ToInt16(strregisterAddress, 16);

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 6;
                data[8] = (byte)(iregisterAddress >> 8);
                data[9] = (byte)iregisterAddress;
                // The same signed split as the kept-connection overload, so -2 goes out as FF FE.
                data[10] = (byte)(value >> 8);
                data[11] = (byte)value;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    // Connect is bounded by the operating system's connect timeout, not by
                    // iTimeOut.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // The echoed register address and value are not compared, only the
                        // function code.
                        if (receiveData[7] != 6)//not fun 6
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            modbusStatus = "Write successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus= er.Message;
                return false;
            }
        }

        /// <summary>
        /// FC06 write of an unsigned value; 65534 goes out as FF FE.
        /// </summary>
        public bool SendFc06(string strDeviceAddress, string strregisterAddress, ushort value)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iregisterAddress = (ushort)Convert.ToInt16(strregisterAddress, 16);

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 6;
                data[8] = (byte)(iregisterAddress >> 8);
                data[9] = (byte)iregisterAddress;
                // A ushort shifts without a sign, so every value from 0 to 65535 goes out as its
                // exact two bytes.
                data[10] = (byte)(value >> 8);
                data[11] = (byte)value;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (receiveData[7] != 6)//not fun 6
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            modbusStatus = "Write successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the unsigned FC06 above, over a connection of its own.
        /// </summary>
        public bool SendFc06(string strIP, int iPort, string strDeviceAddress, string strregisterAddress, ushort value)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iregisterAddress = (ushort)Convert.ToInt16(strregisterAddress, 16);

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 6;
                data[8] = (byte)(iregisterAddress >> 8);
                data[9] = (byte)iregisterAddress;
                // 65534 goes out as FF FE, the same bytes the signed overload sends for -2.
                data[10] = (byte)(value >> 8);
                data[11] = (byte)value;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // An exception reply shows 86 in the status text.
                        if (receiveData[7] != 6)//not fun 
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            modbusStatus = "Write successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }
        #endregion

        #region function 15 Write Multiple Coils
        /// <summary>
        /// FC15 write of several coils over the kept connection. Each 8-character chunk of values
        /// goes through BaseData.StringDaoZhi and must then read as base-2 digits.
        /// </summary>
        public bool SendFc15(string strDeviceAddress, string strStart, int iCoils, String values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                // The coil count is cut to 16 bits, and the size of the frame depends on it.
                ushort iCoilssTemp = (ushort)iCoils;
                // The byte count is ceil(coils / 8): 10 coils give 2 data bytes, a 15-byte frame
                // and data[5] = 9.
                byte[] data = new byte[13 + (iCoilssTemp / 8 + (iCoilssTemp % 8 == 0 ? 0 : 1))];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // Function code 15 writes multiple coils. An exception reply carries 0x8F at index
                // 7.
                data[7] = 15;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                // The count of coils, high byte first: 10 coils go out as 00 0A.
                data[10] = (byte)(iCoilssTemp >> 8);
                data[11] = (byte)iCoilssTemp;
                // The same ceiling formula as the array size: 8 coils give 1 byte, 9 give 2 and 16
                // give 2.
                data[12] = (byte)(iCoilssTemp / 8 + (iCoilssTemp % 8 == 0 ? 0 : 1));
                // Up to 8 coils the whole string is used as it stands, without padding.
                if (data[12] == 1)
                {
                    // There is no padding or length check on this branch. The base-2 parse gets
                    // whatever BaseData.StringDaoZhi returns for values.
                    UInt16 uivalues = Convert.ToUInt16(BaseData.StringDaoZhi(values), 2);
                    // Only the low 8 bits of the parsed number fill the single data byte.
                    data[13] = (byte)uivalues;
                }
                else
                {
                    // The same value as data[12]: the number of 8-character chunks to read.
                    int iCoilssTemp1 = iCoilssTemp / 8 + (iCoilssTemp % 8 == 0 ? 0 : 1);
                    // Pads with '0' to a whole number of bytes so each Substring gets 8
                    // characters. Example: 10 coils and "1011001110" become the chunks "10110011"
                    // and "10000000".
                    values = values.PadRight(iCoilssTemp1 * 8, '0');
                    for (int i = 0; i < iCoilssTemp1; i++)
                    {
                        // Characters past iCoilssTemp1 × 8 are never read, since the loop takes
                        // only that many chunks.
                        string svalues = values.Substring(i * 8, 8);
                        // Convert.ToUInt16 with base 2 throws on any character other than 0 or 1,
                        // or on more than 16 digits, and the call then returns false. The cast
                        // keeps the low 8 bits.
                        UInt16 uivalues = Convert.ToUInt16(BaseData.StringDaoZhi(svalues), 2);
                        // Chunk i fills data byte 13 + i, so the first chunk lands in the first
                        // data byte.
                        data[13 + i] = (byte)uivalues;
                    }
                }

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // An exception reply carries 0x8F, which is 15 with bit 0x80 set, and
                        // fails this test.
                        if (receiveData[7] != 15)//not fun 15
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            // The echoed start and count in the reply are not compared.
                            modbusStatus = "Write successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the FC15 write above, over a connection of its own.
        /// </summary>
        public bool SendFc15(string strIP, int iPort, string strDeviceAddress, string strStart, int iCoils, String values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iCoilssTemp = (ushort)iCoils;
                // The frame size is worked out exactly as in the kept-connection FC15 overload.
                byte[] data = new byte[13 + (iCoilssTemp / 8 + (iCoilssTemp % 8 == 0 ? 0 : 1))];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 15;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iCoilssTemp >> 8);
                data[11] = (byte)iCoilssTemp;
                data[12] = (byte)(iCoilssTemp / 8 + (iCoilssTemp % 8 == 0 ? 0 : 1));
                if (data[12] == 1)
                {
                    UInt16 uivalues = Convert.ToUInt16(BaseData.StringDaoZhi(values), 2);
                    data[13] = (byte)uivalues;
                }
                else
                {
                    int iCoilssTemp1 = iCoilssTemp / 8 + (iCoilssTemp % 8 == 0 ? 0 : 1);
                    // Padding and chunking match the kept-connection overload, so 10 coils still
                    // make two chunks.
                    values = values.PadRight(iCoilssTemp1 * 8, '0');
                    for (int i = 0; i < iCoilssTemp1; i++)
                    {
                        string svalues = values.Substring(i * 8, 8);
                        UInt16 uivalues = Convert.ToUInt16(BaseData.StringDaoZhi(svalues), 2);
                        data[13 + i] = (byte)uivalues;
                    }
                }

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // Packing the coil bytes above can throw before this line, and then the kept
                    // connection stays as it was.
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    // strIP must be a literal IPv4 address, and Connect is not limited by
                    // iTimeOut.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // Only the function code of the reply decides success.
                        if (receiveData[7] != 15)//not fun 15
                        {
                            modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                            return false;
                        }
                        else
                        {
                            modbusStatus = "Write successful";
                            return true;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }
        #endregion

        #region function 16 Write Multiple Registers
        /// <summary>
        /// FC16 write from bytes. Each pair of bytes becomes one register through
        /// BaseData.ByteToUInt16, an odd trailing byte is dropped, and the ushort overload does the
        /// rest. values needs at least 2 × iregisters bytes.
        /// </summary>
        public bool SendFc16(string strDeviceAddress, string strStart, int iregisters, byte[] values)
        {
            try
            {
                ushort[] uvalues = new ushort[values.Length/2];
                for (int i = 0; i < uvalues.Length; i++)
                {
                    // BaseData.ByteToUInt16 reads from offset i × 2, so pair 0 is bytes 0-1 and
                    // pair 1 is bytes 2-3. The byte order is decided inside that method.
                    uvalues[i] = BaseData.ByteToUInt16(values, i * 2);
                }
                // The status text comes from the ushort overload unless the conversion loop above
                // throws first.
                return SendFc16(strDeviceAddress, strStart, iregisters, uvalues);
            }
            catch (Exception er)
            {
                // Errors from the conversion loop, such as a null values array, land here before
                // anything is sent.
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// FC16 write of signed registers over the kept connection.
        /// </summary>
        public bool SendFc16(string strDeviceAddress, string strStart, int iregisters, short[] values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;
                // 13 fixed bytes plus 2 per register: 2 registers give 17 bytes, data[5] = 11 and
                // data[12] = 4. The length byte 7 + 2n fits one byte up to n = 124, and the byte
                // count 2n up to n = 127.
                byte[] data = new byte[13 + 2 * iregistersTemp];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // Function code 16 writes multiple registers. An exception reply carries 0x90 at
                // index 7.
                data[7] = 16;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                // The count is written from the int argument, which matches iregistersTemp for
                // counts up to 65535.
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;
                // The byte count is two per register: 2 registers give 4.
                data[12] = (byte)(iregistersTemp * 2);
                

                // values must hold at least iregisters entries; a shorter array throws and the
                // call returns false.
                for (int i = 0; i < iregistersTemp; i++)
                {
                    // The signed shift and the cast give two's-complement bytes: -2 goes out as FF
                    // FE and 300 as 01 2C.
                    data[13 + 2 * i] = (byte)(values[i] >> 8);
                    data[14 + 2 * i] = (byte)values[i];
                }
                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // The whole frame goes out in one Send, with the header, count and data bytes
                    // together.
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // A normal reply is 12 bytes. This test also makes sure receiveData[7]
                        // lies inside what was read before it is checked.
                        if (result > 7)
                        {

                            // An exception reply shows 90 in the status text.
                            if (receiveData[7] != 16)//not fun 16
                            {
                                modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                                return false;
                            }
                            else
                            {
                                // The echoed start and count in the reply are not compared.
                                modbusStatus = "Write successful";
                                return true;
                            }
                        }
                        else
                        {
                            modbusStatus = "Write fail";
                            return false;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// FC16 write of unsigned registers over the kept connection.
        /// </summary>
        public bool SendFc16(string strDeviceAddress, string strStart, int iregisters, ushort[] values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;
                // 13 fixed bytes plus 2 per register, as in the signed overload.
                byte[] data = new byte[13 + 2 * iregistersTemp];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 16;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;
                data[12] = (byte)(iregistersTemp * 2);


                for (int i = 0; i < iregistersTemp; i++)
                {
                    // An unsigned shift, so 65534 goes out as FF FE.
                    data[13 + 2 * i] = (byte)(values[i] >> 8);
                    data[14 + 2 * i] = (byte)values[i];
                }
                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        // A normal reply of 12 bytes passes this test, and so does any reply long
                        // enough to reach index 7.
                        if (result > 7)
                        {

                            if (receiveData[7] != 16)//not fun 16
                            {
                                modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                                return false;
                            }
                            else
                            {
                                modbusStatus = "Write successful";
                                return true;
                            }
                        }
                        else
                        {
                            modbusStatus = "Write fail";
                            return false;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the signed FC16 above, over a connection of its own.
        /// </summary>
        public bool SendFc16(string strIP, int iPort, string strDeviceAddress, string strStart, int iregisters, short[] values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;
                byte[] data = new byte[13 + 2 * iregistersTemp];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 16;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;
                data[12] = (byte)(iregistersTemp * 2);


                for (int i = 0; i < iregistersTemp; i++)
                {
                    data[13 + 2 * i] = (byte)(values[i] >> 8);
                    data[14 + 2 * i] = (byte)values[i];
                }
                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // Building the frame can throw on a short values array before this line, and
                    // then the kept connection is left open.
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    // strIP must be a literal IPv4 address.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        // The reply is read before the disconnect, then checked below.
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (result > 7)
                        {

                            // An exception reply carries 0x90 at index 7.
                            if (receiveData[7] != 16)//not fun 16
                            {
                                modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                                return false;
                            }
                            else
                            {
                                modbusStatus = "Write successful";
                                return true;
                            }
                        }
                        else
                        {
                            modbusStatus = "Write fail";
                            return false;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the unsigned FC16 above, over a connection of its own.
        /// </summary>
        public bool SendFc16(string strIP, int iPort, string strDeviceAddress, string strStart, int iregisters, ushort[] values)
        {
            try
            {
                byte iDeviceAddress = Convert.ToByte(strDeviceAddress);
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregistersTemp = (ushort)iregisters;
                byte[] data = new byte[13 + 2 * iregistersTemp];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 16;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;
                data[12] = (byte)(iregistersTemp * 2);


                for (int i = 0; i < iregistersTemp; i++)
                {
                    // The unsigned split, high byte first.
                    data[13 + 2 * i] = (byte)(values[i] >> 8);
                    data[14 + 2 * i] = (byte)values[i];
                }
                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    CloseSocket();
                    ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                    Thread.Sleep(iConnectBeginWait); 
                    // Connect is not bounded by iTimeOut, only Send and Receive are.
                    ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                        ClientSocket.Disconnect(false);
                        ClientSocket.Close();
                        ClientSocket = null;
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in write event: " + er.Message;
                    return false;
                }
                if (result >= 6)
                {
                    if (receiveData[5] == result - 6)//all recieve packet received
                    {
                        if (result > 7)
                        {

                            // Only the function code of the reply decides success.
                            if (receiveData[7] != 16)//not fun 16
                            {
                                modbusStatus = "Error Code: " + receiveData[6].ToString("X2") + " " + receiveData[7].ToString("X2");
                                return false;
                            }
                            else
                            {
                                modbusStatus = "Write successful";
                                return true;
                            }
                        }
                        else
                        {
                            modbusStatus = "Write fail";
                            return false;
                        }
                    }
                    else
                    {
                        modbusStatus = "Write fail";
                        return false;
                    }
                }
                else
                {
                    modbusStatus = "Write fail";
                    return false;
                }
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }
        #endregion

        #region Modbus Extend Functions

        /// <summary>
        /// These wrappers turn a decimal unit id string into a byte. Convert.ToByte sits outside
        /// any try here, so bad text throws to the caller instead of returning false.
        /// </summary>
        public bool SendFc20(string strDeviceAddress, int[,] iArrFileRecord, ref byte[] values)
        {
            // Delegates to the byte-array FC20 with a numeric unit id, over the kept connection.
            return SendFc20(Convert.ToByte(strDeviceAddress), iArrFileRecord, ref values);
        }

        /// <summary>
        /// Delegates to the strIP byte-array FC20, so the connection is made and closed inside that
        /// call.
        /// </summary>
        public bool SendFc20(string strIP, int iPort, string strDeviceAddress, int[,] iArrFileRecord, ref byte[] values)
        {
            return SendFc20(strIP, iPort, Convert.ToByte(strDeviceAddress), iArrFileRecord, ref values);
        }

        /// <summary>
        /// Delegates to the signed FC20 wrapper on the kept connection, so values.Length sizes the
        /// read buffer.
        /// </summary>
        public bool SendFc20(string strDeviceAddress, int[,] iArrFileRecord, ref short[] values)
        {
            return SendFc20(Convert.ToByte(strDeviceAddress), iArrFileRecord, ref values);
        }

        /// <summary>
        /// Delegates to the signed strIP FC20 wrapper.
        /// </summary>
        public bool SendFc20(string strIP, int iPort, string strDeviceAddress, int[,] iArrFileRecord, ref short[] values)
        {
            return SendFc20(strIP, iPort, Convert.ToByte(strDeviceAddress), iArrFileRecord, ref values);
        }

        /// <summary>
        /// Delegates to the unsigned FC20 wrapper on the kept connection.
        /// </summary>
        public bool SendFc20(string strDeviceAddress, int[,] iArrFileRecord, ref ushort[] uvalues)
        {
            return SendFc20(Convert.ToByte(strDeviceAddress), iArrFileRecord, ref uvalues);
        }

        /// <summary>
        /// Delegates to the unsigned strIP FC20 wrapper.
        /// </summary>
        public bool SendFc20(string strIP, int iPort, string strDeviceAddress, int[,] iArrFileRecord, ref ushort[] uvalues)
        {
            return SendFc20(strIP, iPort, Convert.ToByte(strDeviceAddress), iArrFileRecord, ref uvalues);
        }
        #endregion

        #region Test Connection
        /// <summary>
        /// Link test over the kept connection: reads one input register (FC04) at address 1. Any
        /// reply byte counts as success, even an exception reply. A zero-byte read returns false
        /// and leaves modbusStatus as it was.
        /// </summary>
        public bool TestConnection(byte iDeviceAddress)
        {
            try
            {
                // The start and count are both fixed at 1 in this overload.
                ushort iStart = 1;
                ushort iregisters = 1;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                // Function code 4, so the frame matches an FC04 read of one register.
                data[7] = 4;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        // A single read after the usual 50 ms pause, with no check of its content.
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    // A timeout on Receive lands here and reports the test as failed.
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result > 0)
                {
                    // Success ignores the function code and the unit id of the reply.
                    modbusStatus = "Test successed";
                    return true;
                }
                return false;
            }
            catch (Exception er)
            {
                // Reached only for unexpected errors, since the frame is built from constants.
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Same test over a connection of its own, made after a ping; the socket is closed right
        /// after the read.
        /// </summary>
        public bool TestConnection(string strIP, int iPort, byte iDeviceAddress)
        {
            try
            {
                ushort iStart = 1;
                ushort iregisters = 1;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 4;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // Pings first, like Open, so a host that does not answer ICMP echo fails
                    // without a TCP attempt.
                    Ping ping = new Ping();
                    PingReply pr = ping.Send(strIP);
                    if (pr.Status == IPStatus.Success)
                    {
                        // The kept connection is closed only after a successful ping.
                        CloseSocket();
                        ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                        Thread.Sleep(iConnectBeginWait);
                        // strIP must be a literal IPv4 address, even though the ping above also
                        // accepts a name.
                        ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                        if (ClientSocket.Connected)
                        {
                            ClientSocket.Send(data);
                            Thread.Sleep(iSendWaitReceive);
                            // One read, after which the socket is closed and the field nulled.
                            result = ClientSocket.Receive(receiveData);
                            ClientSocket.Disconnect(false);
                            ClientSocket.Close();
                            ClientSocket = null;
                        }
                        else
                        {
                            modbusStatus = "Socket not connected";
                            return false;
                        }
                    }
                    else
                    {
                        // The IPStatus name becomes the status text, as in Open.
                        modbusStatus = pr.Status.ToString();
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    // This overload uses its own prefix, "Error in test event", where the other
                    // tests say read event.
                    modbusStatus = "Error in test event: " + er.Message;
                    return false;
                }
                if (result > 0)
                {
                    modbusStatus = "Test successed";
                    return true;
                }
                return false;
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the first link test, but at the hex address strStart.
        /// </summary>
        public bool TestConnection(byte iDeviceAddress, string strStart)
        {
            try
            {
                // The start is hex text. Bad text throws before any socket work and returns false
                // through the outer catch.
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregisters = 1;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 4;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        result = ClientSocket.Receive(receiveData);
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                // As in the first test, any byte read counts as success.
                if (result > 0)
                {
                    modbusStatus = "Test successed";
                    return true;
                }
                return false;
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the test above at strStart, over a connection of its own made after a ping.
        /// </summary>
        public bool TestConnection(string strIP, int iPort, byte iDeviceAddress, string strStart)
        {
            try
            {
                // Parsed before the ping, so bad start text leaves any kept connection untouched.
                ushort iStart = (ushort)Convert.ToInt16(strStart, 16);
                ushort iregisters = 1;

                byte[] data = new byte[12];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                data[6] = iDeviceAddress;
                data[7] = 4;
                data[8] = (byte)(iStart >> 8);
                data[9] = (byte)iStart;
                data[10] = (byte)(iregisters >> 8);
                data[11] = (byte)iregisters;

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    Ping ping = new Ping();
                    PingReply pr = ping.Send(strIP);
                    if (pr.Status == IPStatus.Success)
                    {
                        CloseSocket();
                        ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                        Thread.Sleep(iConnectBeginWait);
                        ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                        if (ClientSocket.Connected)
                        {
                            ClientSocket.Send(data);
                            Thread.Sleep(iSendWaitReceive);
                            result = ClientSocket.Receive(receiveData);
                            ClientSocket.Disconnect(false);
                            ClientSocket.Close();
                            ClientSocket = null;
                        }
                        else
                        {
                            modbusStatus = "Socket not connected";
                            return false;
                        }
                    }
                    else
                    {
                        modbusStatus = pr.Status.ToString();
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    // This strIP test reports socket errors with the read-event prefix.
                    modbusStatus = "Error in read event: " + er.Message;
                    return false;
                }
                if (result > 0)
                {
                    modbusStatus = "Test successed";
                    return true;
                }
                return false;
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }
        #endregion

        #region Calibration
        /// <summary>
        /// Sends message over the kept connection behind a 6-byte header, without its last two
        /// bytes, and reads nothing back.
        /// </summary>
        public bool SendCalibration(byte[] message)
        {
            try
            {
                // The last two bytes of message are left out: a 10-byte message goes out as 8
                // bytes behind the header, with data[5] = 8. message needs at least 2 bytes,
                // otherwise the array size is negative and the call returns false.
                byte[] data = new byte[message.Length - 2 + 6];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                // Equals message.Length - 2: a 10-byte message gives 8.
                data[5] = (byte)(data.Length - 6);

                // Copies message[0] through message[Length - 3] into data[6] onward. message[0]
                // lands where the typed requests put the unit id.
                for (int i = 6; i < data.Length; i++)
                {
                    data[i] = message[i - 6];
                }
                try
                {
                    if (ClientSocket.Connected)
                    {
                        // No Receive follows. On the kept connection any reply stays queued and is
                        // what the next Receive on this socket reads.
                        ClientSocket.Send(data);
                        // The pause still runs although nothing is read, so the call lasts at
                        // least 50 ms.
                        Thread.Sleep(iSendWaitReceive);
                        // The status reports the send only. Nothing from the device has been seen
                        // at this point.
                        modbusStatus = "Write successed";
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in Write event: " + er.Message;
                    return false;
                }
                // True means only that Send did not throw.
                return true;
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// Like the first calibration send, but reads one reply into bResposeData, which is null on
        /// failure.
        /// </summary>
        public bool SendCalibration(byte[] message, out byte[] bResposeData)
        {
            try
            {
                // The same frame as the first calibration send, with the last two bytes of message
                // left out.
                byte[] data = new byte[message.Length - 2 + 6];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                for (int i = 6; i < data.Length; i++)
                {
                    data[i] = message[i - 6];
                }
                try
                {
                    if (ClientSocket.Connected)
                    {
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        byte[] receiveData = new byte[1024];
                        // One read of up to 1024 bytes. A zero-byte read gives an empty array, and
                        // the call still returns true.
                        int result = ClientSocket.Receive(receiveData);
                        // bResposeData holds the whole reply, its 6-byte header included.
                        bResposeData = new byte[result];
                        // Only the bytes actually read are copied, so bResposeData.Length equals
                        // result.
                        Array.Copy(receiveData, bResposeData, result);
                        modbusStatus = "Write successed";
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        bResposeData = null;
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in Write event: " + er.Message;
                    bResposeData = null;
                    return false;
                }
                // True with bResposeData set, even when the reply is empty.
                return true;
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                bResposeData = null;
                return false;
            }
        }

        /// <summary>
        /// Like the first calibration send, over a connection of its own made after a ping. The
        /// connection is closed 50 ms after sending, without reading.
        /// </summary>
        public bool SendCalibration(string strIP, int iPort, byte[] message)
        {
            try
            {
                byte[] data = new byte[message.Length - 2 + 6];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                for (int i = 6; i < data.Length; i++)
                {
                    data[i] = message[i - 6];
                }
                try
                {
                    // Unlike the strIP reads, this calibration send pings first.
                    Ping ping = new Ping();
                    PingReply pr = ping.Send(strIP);
                    if (pr.Status == IPStatus.Success)
                    {
                        CloseSocket();
                        ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                        Thread.Sleep(iConnectBeginWait);
                        // strIP must be a literal IPv4 address.
                        ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                        if (ClientSocket.Connected)
                        {
                            ClientSocket.Send(data);
                            Thread.Sleep(iSendWaitReceive);
                            ClientSocket.Disconnect(false);
                            ClientSocket.Close();
                            ClientSocket = null;
                            // Set after the socket is closed. Any reply is dropped with the
                            // socket.
                            modbusStatus = "Write successed";
                        }
                        else
                        {
                            modbusStatus = "Socket not connected";
                            return false;
                        }
                    }
                    else
                    {
                        modbusStatus = pr.Status.ToString();
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in Write event: " + er.Message;
                    return false;
                }
                // True means the send and the close both went through without an exception.
                return true;
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }
        #endregion

        #region Custom Data
        /// <summary>
        /// Sends caller-given hex text as one frame over the kept connection. strSendData comes
        /// back normalized, and the reply after its 6-byte header is appended to strResposeData as
        /// spaced hex.
        /// </summary>
        public bool SendCustomData(ref string strSendData, ref string strResposeData)
        {
            // Spaces are removed first, so "01 03" and "0103" are the same. An odd digit count is
            // rejected before anything is sent.
            strSendData = strSendData.Replace(" ", "");
            if (strSendData.Length % 2 != 0)
            {
                modbusStatus = "Send Data Format Error";
                return false;
            }
            try
            {
                // The header is added here, so the text starts at the unit id: "0103000A0001"
                // makes a 12-byte frame with data[5] = 6.
                byte[] data = new byte[6 + strSendData.Length / 2];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                // The byte cast keeps only the low 8 bits of the length, so more than 255 data
                // bytes make a wrapped value here.
                data[5] = (byte)(data.Length - 6);

                for (int i = 0; i < data.Length - 6; i++)
                {
                    // A non-hex pair throws, and the call returns false before sending.
                    data[i + 6] = (byte)Convert.ToInt16(strSendData.Substring(i * 2, 2), 16);
                }
                // Rewritten as upper-case pairs with single spaces, e.g. "01 03 00 0A 00 01", so
                // the caller can show what was sent.
                strSendData = "";
                // Rebuilt from the parsed bytes rather than the input text, so "0a" comes back as
                // "0A".
                for (int i = 6; i < data.Length; i++)
                {
                    // The last pair gets no trailing space.
                    if (i == data.Length - 1)
                    {
                        strSendData = strSendData + data[i].ToString("X2");
                    }
                    else
                    {
                        strSendData = strSendData + data[i].ToString("X2") + " ";
                    }
                }

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    if (ClientSocket.Connected)
                    {
                        // The whole frame goes out in one Send, header included.
                        ClientSocket.Send(data);
                        Thread.Sleep(iSendWaitReceive);
                        // If the connection is gone after the send, no read happens: result stays
                        // 0, strResposeData is untouched and the call still returns true.
                        if (ClientSocket.Connected)
                            result = ClientSocket.Receive(receiveData);
                        // Set even when no reply was read, so it reports the send only.
                        modbusStatus = "Write successed";
                    }
                    else
                    {
                        modbusStatus = "Socket not connected";
                        return false;
                    }
                }
                catch (Exception er)
                {
                    modbusStatus = "Error in send event: " + er.Message;
                    return false;
                }
                // Appends to whatever strResposeData already holds, so it should be empty on
                // entry. The 6-byte header of the reply is not included.
                for (int i = 6; i < result; i++)
                {
                    if (i == result - 1)
                    {
                        // The last byte gets no trailing space, so "01 03 02 00 7B" has no space
                        // at its end.
                        strResposeData = strResposeData + receiveData[i].ToString("X2");
                    }
                    else
                    {
                        strResposeData = strResposeData + receiveData[i].ToString("X2") + " ";
                    }
                }
                // True once the send went through. A reply of 6 bytes or fewer leaves
                // strResposeData unchanged.
                return true;
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                // A non-hex pair lands here before anything is sent, with strSendData still in its
                // spaceless form.
                return false;
            }
        }

        /// <summary>
        /// Like the custom send above, over a connection of its own made after a ping.
        /// </summary>
        public bool SendCustomData(string strIP, int iPort, ref string strSendData, ref string strResposeData)
        {
            // Normalized the same way as the kept-connection custom send: spaces removed, then the
            // digit count checked.
            strSendData = strSendData.Replace(" ", "");
            if (strSendData.Length % 2 != 0)
            {
                modbusStatus = "Send Data Format Error";
                return false;
            }
            try
            {
                byte[] data = new byte[6 + strSendData.Length / 2];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                for (int i = 0; i < data.Length - 6; i++)
                {
                    data[i + 6] = (byte)Convert.ToInt16(strSendData.Substring(i * 2, 2), 16);
                }
                strSendData = "";
                for (int i = 6; i < data.Length; i++)
                {
                    if (i == data.Length - 1)
                    {
                        strSendData = strSendData + data[i].ToString("X2");
                    }
                    else
                    {
                        strSendData = strSendData + data[i].ToString("X2") + " ";
                    }
                }

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    // Pings first, so a host that does not answer ICMP echo fails without a TCP
                    // attempt.
                    Ping ping = new Ping();
                    PingReply pr = ping.Send(strIP);
                    if (pr.Status == IPStatus.Success)
                    {
                        CloseSocket();
                        ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                        Thread.Sleep(iConnectBeginWait);
                        ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                        if (ClientSocket.Connected)
                        {
                            ClientSocket.Send(data);
                            Thread.Sleep(iSendWaitReceive);
                            // A connection dropped during the pause skips the read, and the call
                            // still reports success.
                            if (ClientSocket.Connected)
                                result = ClientSocket.Receive(receiveData);
                            // Closed right after the single read, so any later bytes from the
                            // device are lost.
                            ClientSocket.Disconnect(false);
                            ClientSocket.Close();
                            ClientSocket = null;
                            // Set after closing, whether or not a reply arrived.
                            modbusStatus = "Write successed";
                        }
                        else
                        {
                            modbusStatus = "Socket not connected";
                            return false;
                        }
                    }
                    else
                    {
                        modbusStatus = pr.Status.ToString();
                        return false;
                    }
                }
                catch (Exception er)
                {
                    CloseSocket();
                    modbusStatus = "Error in send event: " + er.Message;
                    return false;
                }
                // The reply is appended after its 6-byte header, as in the kept-connection custom
                // send.
                for (int i = 6; i < result; i++)
                {
                    if (i == result - 1)
                    {
                        strResposeData = strResposeData + receiveData[i].ToString("X2");
                    }
                    else
                    {
                        strResposeData = strResposeData + receiveData[i].ToString("X2") + " ";
                    }
                }
                return true;
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }

        /// <summary>
        /// The iTimeOut parameter hides the field, so this timeout applies to this call only and
        /// the field keeps its value.
        /// </summary>
        public bool SendCustomData(string strIP, int iPort, int iTimeOut, ref string strSendData, ref string strResposeData)
        {
            // The same normalization and digit-count check as the other custom sends.
            strSendData = strSendData.Replace(" ", "");
            if (strSendData.Length % 2 != 0)
            {
                modbusStatus = "Send Data Format Error";
                return false;
            }
            try
            {
                byte[] data = new byte[6 + strSendData.Length / 2];
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                data[5] = (byte)(data.Length - 6);

                for (int i = 0; i < data.Length - 6; i++)
                {
                    data[i + 6] = (byte)Convert.ToInt16(strSendData.Substring(i * 2, 2), 16);
                }
                strSendData = "";
                for (int i = 6; i < data.Length; i++)
                {
                    if (i == data.Length - 1)
                    {
                        strSendData = strSendData + data[i].ToString("X2");
                    }
                    else
                    {
                        strSendData = strSendData + data[i].ToString("X2") + " ";
                    }
                }

                byte[] receiveData = new byte[1024];
                int result = 0;
                try
                {
                    Ping ping = new Ping();
                    PingReply pr = ping.Send(strIP);
                    if (pr.Status == IPStatus.Success)
                    {
                        // The kept connection is closed only after a successful ping.
                        CloseSocket();
                        ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // This uses the parameter, not the field, so later strIP calls keep the
                        // old timeout.
                        ClientSocket.SendTimeout = ClientSocket.ReceiveTimeout = iTimeOut;
                        Thread.Sleep(iConnectBeginWait);
                        // Connect itself is not bounded by the timeout, only Send and Receive are.
                        ClientSocket.Connect(IPAddress.Parse(strIP), iPort);

                        if (ClientSocket.Connected)
                        {
                            ClientSocket.Send(data);
                            Thread.Sleep(iSendWaitReceive);
                            if (ClientSocket.Connected)
                                result = ClientSocket.Receive(receiveData);
                            ClientSocket.Disconnect(false);
                            ClientSocket.Close();
                            ClientSocket = null;
                            modbusStatus = "Write successed";
                        }
                        else
                        {
                            modbusStatus = "Socket not connected";
                            return false;
                        }
                    }
                    else
                    {
                        modbusStatus = pr.Status.ToString();
                        return false;
                    }
                }
                catch (Exception er)
                {
                    // Errors from ping, connect, send or receive leave the field null and report
                    // with the send-event prefix.
                    CloseSocket();
                    modbusStatus = "Error in send event: " + er.Message;
                    return false;
                }
                // The reply is appended to strResposeData, without its 6-byte header.
                for (int i = 6; i < result; i++)
                {
                    if (i == result - 1)
                    {
                        strResposeData = strResposeData + receiveData[i].ToString("X2");
                    }
                    else
                    {
                        strResposeData = strResposeData + receiveData[i].ToString("X2") + " ";
                    }
                }
                return true;
            }
            catch (Exception er)
            {
                modbusStatus = er.Message;
                return false;
            }
        }
        #endregion
    }
}
