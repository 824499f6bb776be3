// 替身（stand-in）：FarPoint Spread 表格控件在此无法获得，这里只实现 FrmSetup 调用的成员，
// 显示与编辑交给 .NET 自带的 DataGridView。
namespace FarPoint.Win
{
    public enum ButtonAlign { Left, Right }
}

namespace FarPoint.Win.Spread.Model
{
    public enum ReferenceStyle { A1, R1C1 }
}

namespace FarPoint.Win.Spread
{
    public enum ScrollBarPolicy { AsNeeded, Always, Never }
    public enum CellHorizontalAlignment { General, Left, Center, Right }
    public enum CellVerticalAlignment { General, Top, Center, Bottom }
}

namespace FarPoint.Win.Spread.CellType
{
    public enum EditorValue { Index, String, ItemData }

    /// <summary>
    /// 单元格类型的基类
    /// </summary>
    public abstract class BaseCellType
    {
    }

    /// <summary>
    /// 下拉框：Value 为所选的项文字
    /// </summary>
    public class ComboBoxCellType : BaseCellType
    {
        public ButtonAlign ButtonAlign { get; set; }
        public EditorValue EditorValue { get; set; }
        public string[] Items { get; set; } = new string[0];
    }

    /// <summary>
    /// 数字：只接受 MinimumValue..MaximumValue 之间、小数位不超过 DecimalPlaces 的数
    /// </summary>
    public class NumberCellType : BaseCellType
    {
        public int DecimalPlaces { get; set; }
        public double MaximumValue { get; set; } = 99999999;
        public double MinimumValue { get; set; } = -99999999;
        public bool SpinButton { get; set; }
    }

    /// <summary>
    /// 文字：只接受不超过 MaxLength 个字符
    /// </summary>
    public class TextCellType : BaseCellType
    {
        public int MaxLength { get; set; } = 255;
    }
}
