/*
 * Provides the shared test device and form helpers. TestDevice's static constructor starts one
 * ModbusSlave on two free local ports, TCP and RTU, writes the version text into its registers and
 * starts a script serving the RTU port on a pty; the Use methods point GlobalClass at TCP, that
 * pty or a closed port. Ui reaches private members, pumps messages and closes message boxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BaseData;
using RIDCMC.Device;

namespace RIDCMC.Tests
{
    /// <summary>
    /// 测试用设备：进程内的设备替身（Modbus TCP 与 RTU over TCP），串口经 stubs/serial/serial.sh
    /// </summary>
    static class TestDevice
    {
        public const string strVersion = "RI-DCM-C V2.01";
        public static ModbusSlave Slave = new ModbusSlave();
        public static int iTcpPort, iRtuPort;
        public static string strPty = "/tmp/ttyRIDCMC-test";
        private static Process serial;

        static TestDevice()
        {
            // Port 0 lets the system pick a free port; the chosen one is returned and stored.
            iTcpPort = Slave.Start(0, false);
            iRtuPort = Slave.Start(0, true);
            Slave.SetText(0xFF00, 16, strVersion);
            string strScript = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/serial/serial.sh");
            serial = Process.Start(new ProcessStartInfo("bash", strScript + " " + strPty + " " + iRtuPort) { UseShellExecute = false, RedirectStandardOutput = true });
            // Waits for the script's first output line before any test runs.
            serial.StandardOutput.ReadLine();
            // Errors from an already ended script process are ignored.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { serial.Kill(); } catch { } };
        }

        public static void UseTcp()
        {
            GlobalClass.strIP = "127.0.0.1";
            GlobalClass.iPort = iTcpPort;
            GlobalClass.strAddress = "1";
        }

        public static void UseSerial()
        {
            UseTcp();
            GlobalClass.strIP = "";
            GlobalClass.strPortName = strPty;
            GlobalClass.iBaudRate = 9600;
            GlobalClass.iDatabits = 8;
            GlobalClass.strParity = "None";
            GlobalClass.strStopbits = "One";
        }

        /// <summary>
        /// 一个没有人监听的本机端口
        /// </summary>
        public static void UseSilent()
        {
            UseTcp();
            // Binding port 0 yields a free loopback port; stopping the listener leaves it closed,
            // so connects are refused.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            GlobalClass.iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
        }
    }

    /// <summary>
    /// 窗体测试：读写私有成员、处理消息、关闭并记录弹出的 MessageBox
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Any visibility, so designer-made private controls and handlers are reachable.
        /// </summary>
        const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        public static T Field<T>(object o, string strName)
        {
            return (T)o.GetType().GetField(strName, flags).GetValue(o);
        }

        public static void Call(object o, string strName)
        {
            // The object itself is passed as sender.
            o.GetType().GetMethod(strName, flags).Invoke(o, new object[] { o, EventArgs.Empty });
        }

        public static void Pump()
        {
            // Repeated passes also drain messages posted while earlier ones were handled.
            for (int i = 0; i < 20; i++)
                Application.DoEvents();
        }

        /// <summary>
        /// 执行 act，期间弹出的 MessageBox 被关闭，返回它们的文字
        /// </summary>
        public static List<string> Dialogs(Action act)
        {
            List<string> lstText = new List<string>();
            // A Forms timer ticks on the UI thread even inside a message box's modal loop, so it
            // can close the box and let act return.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Copied first because closing a form changes OpenForms; forms with a msgbox_text
                // field count as message boxes.
                foreach (Form f in new ArrayList(Application.OpenForms))
                {
                    FieldInfo fi = f.GetType().GetField("msgbox_text", flags);
                    if (fi != null)
                    {
                        lstText.Add((string)fi.GetValue(f));
                        f.Close();
                    }
                }
            };
            timer.Start();
            act();
            timer.Dispose();
            return lstText;
        }

        /// <summary>
        /// 按 README 的方式启动主窗口（程序目录的 Config.ini）
        /// </summary>
        public static FrmMain StartMain()
        {
            FrmMain frm = new FrmMain();
            frm.Show();
            // Pump lets the load handlers, which read Config.ini, finish first.
            Pump();
            return frm;
        }
    }
}
