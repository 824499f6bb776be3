/*
 * Holds four shared static string-to-integer lookup tables that start empty and last for the whole
 * process, so any code in the assembly can read or fill them directly.
 */
using System.Collections.Generic;
using System.Data.OleDb;
using System.Windows;
using System.Windows.Forms;
using System.Management;
using System.Xml;                     //Xml加载模型
using System.Xml.XPath;               //Xpath支持
using System.Xml.Xsl;                 //Xslt支持
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;


internal class TokenIndex
{
    /// <summary>
    /// These use the default string comparer, which is case-sensitive, so keys differing only in
    /// letter case are separate entries.
    /// </summary>
    internal static Dictionary<string, int> NameIndex = new Dictionary<string, int>();
    internal static Dictionary<string, int> IdIndex = new Dictionary<string, int>();
    internal static Dictionary<string, int> TagIndex = new Dictionary<string, int>();
    internal static Dictionary<string, int> UnitIndex = new Dictionary<string, int>();
}
