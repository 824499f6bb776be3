/*
 * Declares four empty classes with no members or state.
 */
namespace BaseData
{
    // GlobalClass 只创建这些通道对象，尚无成员被调用
    public class IEC101 { }
    public class IEC104 { }
    public class IEC1043 { }
    public class ClsString { }
}
