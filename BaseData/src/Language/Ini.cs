/*
 * Reads a UTF-8 ini file once into a dictionary keyed "section|key", either a language file under
 * Language beside the executable or any path via Open; ReadValue then looks up that dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Language
{
    /// <summary>
    /// ini 文件读取：[节] 下的 键=值，UTF-8
    /// </summary>
    public class Ini
    {
        private Dictionary<string, string> dicValue = new Dictionary<string, string>();

        /// <summary>
        /// 读取程序目录下的 Language/strLanguage.ini
        /// </summary>
        public Ini(string strLanguage)
        {
            Load(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language"), strLanguage + ".ini"));
        }

        private Ini()
        {
        }

        /// <summary>
        /// 读取指定路径的 ini 文件（如 Config.ini），文件不存在时为空
        /// </summary>
        public static Ini Open(string strFile)
        {
            Ini ini = new Ini();
            ini.Load(strFile);
            return ini;
        }

        private void Load(string strFile)
        {
            if (!File.Exists(strFile))
                return;
            string strSection = "";
            foreach (string strLine in File.ReadAllLines(strFile, Encoding.UTF8))
            {
                string strText = strLine.Trim();
                // Each trimmed line is a [section] header or, when '=' comes after its first
                // character and it does not start with ';', a key=value pair split at the first
                // '=', so "a=b=c" stores "b=c"; a later duplicate key overwrites the earlier one.
                int iIndex = strText.IndexOf('=');
                if (strText.StartsWith("[") && strText.EndsWith("]"))
                    strSection = strText.Substring(1, strText.Length - 2).Trim();
                else if (iIndex > 0 && !strText.StartsWith(";"))
                    dicValue[strSection + "|" + strText.Substring(0, iIndex).Trim()] = strText.Substring(iIndex + 1).Trim();
            }
        }

        /// <summary>
        /// 读取值，没有时返回 ""
        /// </summary>
        public string ReadValue(string strSection, string strKey)
        {
            string strValue;
            // Lookup is case-sensitive; a missing file or key gives an empty string.
            return dicValue.TryGetValue(strSection + "|" + strKey, out strValue) ? strValue : "";
        }
    }
}
