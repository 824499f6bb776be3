/*
 * Holds the program's shared static state (user record, language choices, communication
 * parameters, protocol channel objects, chart colours and phase labels) and the helpers that turn
 * raw energy counts into display text. ReadConfig overwrites the communication and logging fields
 * from Config.ini, so code that reads strIP, iPort or the serial settings afterwards sees either
 * the file values or the defaults set here. Pulse counts pass through TwoToOne or the
 * multi-argument MElecticEnergy overloads, which apply the PT and CT ratios. Those overloads then
 * hand a float to the formatter that picks kWh or MWh and a digit count by magnitude. The other
 * helpers shorten version strings and render demand periods.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace BaseData
{
    public class GlobalClass{
        /// <summary>
        /// Being a struct, a copy of _user taken into a local is independent, so changes must be
        /// written to GlobalClass._user's fields directly to reach the shared record.
        /// </summary>
        public struct User{
            public string UserCode, UserName, UserGroup, PassWord;
        }
        public static User _user;

        //软件当前语言
        public static string strCulture = "zh-CN";
        //上次选择的语言
        public static string strLanguage = "en-US";
        //上一个语言
        public static string strLanguage_Former = "en-US";

        public static string strAppPath;
        public static string strDBConn;

        public static bool blWriteLog = false;
        public static bool blClose = false;

        public static bool blUserModel = true;//当为false时，是管理员模式

        //当前打开的页面：-1 无，0 连接，2 设置
        public static int FormType = -1;
        //连接状态
        public static RIDCMC.Clsbool clsbool = new RIDCMC.Clsbool();

        #region 通讯参数（IP 为空时走串口）
        public static string strIP = "";
        public static int iPort = 502;
        public static string strPortName = "COM1";
        public static int iBaudRate = 9600;
        public static int iDatabits = 8;
        public static string strParity = "None";
        public static string strStopbits = "One";
        public static int iWritetimeout = 1000;
        public static int iReadtimeout = 1000;
        public static string strAddress = "1";
        #endregion

        #region 读取配置
        /// <summary>
        /// 读取程序目录下的 Config.ini，没有的文件或键保留默认值
        /// </summary>
        public static void ReadConfig()
        {
            try
            {
                // Set before the file is opened, so strAppPath holds the program folder even if a
                // later step throws.
                strAppPath = AppDomain.CurrentDomain.BaseDirectory;
                Language.Ini ini = Language.Ini.Open(System.IO.Path.Combine(strAppPath, "Config.ini"));
                strLanguage = ConfigValue(ini, "Language", strLanguage);
                // WriteLog is read before the other keys, so a later failure is logged under the
                // file's setting. A value that bool.Parse rejects throws here, and every key after
                // it keeps its default.
                blWriteLog = bool.Parse(ConfigValue(ini, "WriteLog", blWriteLog.ToString()));
                strIP = ConfigValue(ini, "IP", strIP);
                // int.Parse throws on non-numeric text and ends the read; fields already assigned
                // keep the file values and the rest keep their defaults.
                iPort = int.Parse(ConfigValue(ini, "Port", iPort.ToString()));
                strPortName = ConfigValue(ini, "PortName", strPortName);
                iBaudRate = int.Parse(ConfigValue(ini, "BaudRate", iBaudRate.ToString()));
                iDatabits = int.Parse(ConfigValue(ini, "DataBits", iDatabits.ToString()));
                strParity = ConfigValue(ini, "Parity", strParity);
                strStopbits = ConfigValue(ini, "StopBits", strStopbits);
                iWritetimeout = int.Parse(ConfigValue(ini, "WriteTimeout", iWritetimeout.ToString()));
                iReadtimeout = int.Parse(ConfigValue(ini, "ReadTimeout", iReadtimeout.ToString()));
                strAddress = ConfigValue(ini, "Address", strAddress);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller continues with whatever mix of file
                // and default values was reached.
                BaseData.WriteLog(blWriteLog, "GlobalClass:ReadConfig():" + ex.ToString());
            }
        }

        private static string ConfigValue(Language.Ini ini, string strKey, string strDefault)
        {
            // 键不存在时 ReadValue 返回 ""，保留默认值；IP 可以写成空
            string strValue = ini.ReadValue("Config", strKey);
            // Example: an empty Port value returns the current iPort text unchanged. IP is the one
            // key whose empty value passes through and overwrites strIP.
            return strValue == "" && strKey != "IP" ? strDefault : strValue;
        }
        #endregion

        public static ClsString clsStrRxTx = new ClsString();
              
        //ModBus通讯(串口)
        public static Modbus ModbusRtu = new Modbus();
        //ModBus通讯(网口)
        public static ModbusTCPIP mdbsTcpIP = new ModbusTCPIP();
        //IEC101通讯
        public static IEC101 Iec101Channel = new IEC101();
        //IEC104通讯
        public static IEC104[] Iec104Channels = {
                                             new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),
                                             new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),
                                             new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),new IEC104(),
                                             new IEC104(),new IEC104()
                                        };
        //国网IEC104通讯
        public static IEC1043 Iec104Channel3 = new IEC1043();
        
        public static int iInterval = 60;//图表采集间隔秒数
        public static int iDataSavedDays = 30;//数据库保存天数

        public static Color color_BackTop = System.Drawing.SystemColors.ControlLight;
        public static Color color_BackLeft = Color.FromArgb(245, 245, 245);
        public static Color color_Interval = Color.LightBlue;

        public static string strA = "A";
        public static string strB = "B";
        public static string strC = "C";

        public static string strAB = "A-B";
        public static string strCB = "C-B";

        public static Color color_Ua = Color.DarkGoldenrod;
        public static Color color_Ub = Color.Green;
        public static Color color_Uc = Color.Red;

        public static Color color_Ia = Color.Teal;
        public static Color color_Ib = Color.Blue;
        public static Color color_Ic = Color.DarkMagenta;

        public static Color color_In = Color.LightBlue;

        /// <summary>
        /// Returns the digits after the first "." padded with zeros to at least six characters,
        /// e.g. 123.456 gives "456000" and 200000 gives "000000". Longer fractions are not cut, so
        /// callers take only the first one to three characters.
        /// </summary>
        private static string DecimalPlaces(decimal dValue) {
            string strValue = dValue.ToString();
            int iIndexOf = strValue.IndexOf(".");
            return (iIndexOf >= 0 ? strValue.Substring(iIndexOf + 1) : "").PadRight(6, '0');
        }

        /// <summary>
        /// 保留小数点后3位，以2或者1或者3为单位转化字符串
        /// </summary>
        /// <param name="EE"></param>
        /// <returns></returns>
        public static string MElecticEnergy(float EE,string WhOrvarh,bool blSiSheWuRu) {
            try {

                // Rounding mode: the band is chosen by EE / 100,000,000 and ToString("F…") rounds.
                // Example: 50,000,000 gives 0.5, first band, "50000.000k" plus the unit.
                // 200,000,000,000 gives 2000 and "200000.00M".
                if (blSiSheWuRu) {
                    float fEn = EE;

                    float hundredMillion = fEn / 100000000;
                    if (hundredMillion < 1) {
                        return (fEn / 1000).ToString("F3") + @"k" + WhOrvarh;
                    } else if (hundredMillion >= 1 && hundredMillion < 10) {
                        return (fEn / 1000).ToString("F2") + @"k" + WhOrvarh;
                    } else if (hundredMillion >= 10 && hundredMillion < 100) {
                        return (fEn / 1000).ToString("F1") + @"k" + WhOrvarh;
                    } else if (hundredMillion >= 100 && hundredMillion < 1000) {
                        return (fEn / 1000).ToString("F0") + @"k" + WhOrvarh;
                    } else if (hundredMillion >= 1000 && hundredMillion < 10000) {
                        return (fEn / 1000000).ToString("F2") + @"M" + WhOrvarh;
                    } else if (hundredMillion >= 10000 && hundredMillion < 100000) {
                        return (fEn / 1000000).ToString("F1") + @"M" + WhOrvarh;
                    } else if (hundredMillion >= 100000) {
                        return (fEn / 1000000).ToString("F0") + @"M" + WhOrvarh;
                    } else {
                        // Reached only when EE is NaN, since every comparison with NaN is false.
                        // Negative values fall into the first band.
                        return "0k" + WhOrvarh;
                    }
                } else { 
                    // Truncating mode: the value goes through double into decimal so the digit
                    // split uses exact decimal arithmetic. The conversion throws OverflowException
                    // for NaN, infinity or magnitudes beyond decimal's range.
                    decimal dEn = (decimal)((double)EE);
                    decimal dHundredMillion = dEn / 100000000;

                    // Example: EE = 123456 gives dThousand 123.456, Integer 123 and DecimalPlaces
                    // "456000", of which "456" is kept, producing "123.456k". Further digits are
                    // dropped, not rounded.
                    if (EE < 100000000) {
                        decimal dThousand = dEn / 1000;
                        int Integer = (int)dThousand;
                        string strDecimalPlaces = DecimalPlaces(dThousand);

                        // -0.5 的整数部分是 0，负号另加
                        return (dThousand < 0 && Integer == 0 ? "-" : "") + Integer + "." + strDecimalPlaces.Substring(0, 3) + @"k" + WhOrvarh;
                    } else if (EE >= 100000000 && EE < 1000000000) {
                        // The float 123456789 is stored as 123456792, giving dThousand 123456.792
                        // and "123456.79k".
                        decimal dThousand = dEn / 1000;
                        int Integer = (int)dThousand;
                        string strDecimalPlaces = DecimalPlaces(dThousand);

                        return Integer + "." + strDecimalPlaces.Substring(0, 2) + @"k" + WhOrvarh;
                    } else if (EE >= 1000000000 && EE < 10000000000) {
                        decimal dThousand = dEn / 1000;
                        int Integer = (int)dThousand;
                        string strDecimalPlaces = DecimalPlaces(dThousand);

                        return Integer + "." + strDecimalPlaces.Substring(0, 1) + @"k" + WhOrvarh;
                    } else if (EE >= 10000000000 && EE < 100000000000) {
                        // dThousand stays below 100,000,000 in this band, so the int cast fits.
                        decimal dThousand = dEn / 1000;
                        int Integer = (int)dThousand;
                        return Integer + @"k" + WhOrvarh;
                    } else if (EE >= 100000000000 && EE < 1000000000000) {
                        // Example: 200,000,000,000 gives dMillion 200000 with no fraction, padded
                        // to "00", so the result is "200000.00M".
                        decimal dMillion = dEn / 1000000;
                        int Integer = (int)dMillion;
                        string strDecimalPlaces = DecimalPlaces(dMillion);

                        return Integer + "." + strDecimalPlaces.Substring(0, 2) + @"M" + WhOrvarh;
                    } else if (EE >= 1000000000000 && EE < 10000000000000) {
                        decimal dMillion = dEn / 1000000;
                        int Integer = (int)dMillion;
                        string strDecimalPlaces = DecimalPlaces(dMillion);

                        return Integer + "." + strDecimalPlaces.Substring(0, 1) + @"M" + WhOrvarh;
                    } else if (EE >= 10000000000000) {
                        decimal dMillion = dEn / 1000000;
                        // 2.1e15 Wh 起超出 int，整数部分留在 decimal 里
                        decimal Integer = decimal.Truncate(dMillion);

                        return Integer + @"M" + WhOrvarh;
                    } else {
                        return "0k" + WhOrvarh;
                    }
                } 
            }catch(Exception ex){
                // Any exception, including the decimal OverflowException, goes back to the caller.
                // The same catch-and-rethrow wraps every helper below.
                throw ex;
            }
        }

        /// <summary>
        /// 修正电量
        /// 真实值=脉冲数×PT变比×CT变比
        /// 1、当只有PT，没有CT（U0/U）时， 真实值=脉冲数×PT变比；
        /// 2、当只有CT，没有PT（I0/I）时， 真实值=脉冲数×CT变比；
        /// 3、当即有PT又有CT（U0/U*I0/I）时， 真实值=脉冲数×PT变比×CT变比；
        /// </summary>
        /// <param name="Two"></param>
        /// <param name="U_One"></param>
        /// <param name="U_Two"></param>
        /// <param name="I_One"></param>
        /// <param name="I_Two"></param>
        /// <param name="strUI"></param>
        /// <returns></returns>
        public static float TwoToOne(long Two, float U_One, float U_Two, float I_One, float I_Two, string strUI) {
            try {
                // The ratios are primary over secondary, e.g. 10000/100 = 100 and 600/5 = 120.
                // Float division by a zero secondary yields infinity or NaN instead of throwing.
                return TwoToOne(Two, U_One / U_Two, I_One / I_Two, strUI); 
            } catch (Exception ex) {
                throw ex;
            }
        }
        public static float TwoToOne(long Two, float PT, float CT, string strUI) {
            try {
                // Example with Two = 100, PT = 100 and CT = 120: "UI" gives 1,200,000, "U" gives
                // 10,000 and "I" gives 12,000. Any other string, null included, reaches default
                // and applies both ratios.
                switch (strUI) {
                    case "UI":
                        // The long count is promoted to float, which keeps about seven significant
                        // digits, so large products are rounded.
                        return Two * PT * CT;
                    case "U":
                        return Two * PT;
                    case "I":
                        return Two * CT;
                    default:
                        return Two * PT * CT;
                }
            } catch (Exception ex) {
                throw ex;
            }
        }
        /// <summary>
        /// 修正电量
        /// 真实值=脉冲数×PT变比×CT变比
        /// 1、当只有PT，没有CT（U0/U）时， 真实值=脉冲数×PT变比；
        /// 2、当只有CT，没有PT（I0/I）时， 真实值=脉冲数×CT变比；
        /// 3、当即有PT又有CT（U0/U*I0/I）时， 真实值=脉冲数×PT变比×CT变比；
        /// </summary>
        /// <param name="EE"></param>
        /// <param name="U_One"></param>
        /// <param name="U_Two"></param>
        /// <param name="I_One"></param>
        /// <param name="I_Two"></param>
        /// <returns></returns>
        public static string MElecticEnergy(long EE, float U_One, float U_Two, float I_One, float I_Two, string WhOrvarh, bool blSiSheWuRu) {
            try {
                // EE is a long, so this resolves to the (long, float, float, string, bool)
                // overload below.
                return MElecticEnergy(EE, U_One / U_Two, I_One / I_Two,WhOrvarh,blSiSheWuRu);
            } catch (Exception ex) {
                throw ex;
            }
        }
        public static string MElecticEnergy(long EE, float PT, float CT, string WhOrvarh, bool blSiSheWuRu) {
            try {
            
                // Both ratios are always applied here; there is no "U" or "I" choice as in
                // TwoToOne.
                float fEn = EE * PT * CT;
                return GlobalClass.MElecticEnergy(fEn,WhOrvarh, blSiSheWuRu);

            } catch (Exception ex) {
                throw ex;
            }
        }
        public static string MElecticEnergy(float EE, float PT, float CT, string WhOrvarh, bool blSiSheWuRu) {
            try {

                // Same scaling for a float reading before formatting.
                float fEn = EE * PT * CT;
                return GlobalClass.MElecticEnergy(fEn, WhOrvarh, blSiSheWuRu);

            } catch (Exception ex) {
                throw ex;
            }
        }
        public static string MElecticEnergy(long EE,string WhOrvarh,bool blSiSheWuRu) {
            try {

                // Counts above 16,777,216 are not all exact in float, so the last displayed digits
                // can differ from the count.
                float fEn = EE;
                return GlobalClass.MElecticEnergy(fEn, WhOrvarh,blSiSheWuRu);

            } catch (Exception ex) {
                throw ex;
            }
        }

        public static string HandleSoftwareVersion(string strSoftwareVersion) {
            try {
                if (!string.IsNullOrEmpty(strSoftwareVersion)) {
                    string strRtn = "";
                    int iLastIndexOf = strSoftwareVersion.LastIndexOf(".");

                    // Requiring an index above zero means a lone leading dot such as ".5" is
                    // returned unchanged rather than becoming empty. A string with no dot is also
                    // returned as is.
                    if(iLastIndexOf > 0)
                        strRtn = strSoftwareVersion.Substring(0, iLastIndexOf);
                    else
                        strRtn = strSoftwareVersion;

                    return strRtn;
                } else {
                    return "";
                }
            } catch (Exception ex) {
                throw ex;
            }
        }

        public static string Torterix300DemandCalculationPeriodConversion(int iTime_Second) {
            try {
                // Example: 900 gives 15 and 0, so "15min". 45 gives 0 and 45, so "45s". 90 gives
                // "1min30s".
                int iTime_Minute = iTime_Second / 60;
                int iTime_Second_Surplus = iTime_Second % 60;
                // The remainder is tested first, so 0 seconds yields "0min". Negative input keeps
                // the sign on both parts, e.g. -90 gives "-1min-30s".
                if (iTime_Second_Surplus == 0) {
                    return "" + iTime_Minute + @"min";
                } else if (iTime_Minute == 0) {
                    return "" + iTime_Second_Surplus + @"s";
                } else {
                    return "" + iTime_Minute + @"min" + iTime_Second_Surplus + @"s";
                }
            } catch (Exception ex) {
                throw ex;
            }
        }
    }

}
