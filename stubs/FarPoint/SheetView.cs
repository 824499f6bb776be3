// 替身（stand-in）：FarPoint Spread 表格控件的表格模型，只含 FrmSetup 调用的成员。
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FarPoint.Win.Spread.CellType;

namespace FarPoint.Win.Spread
{
    /// <summary>
    /// 单元格：数据区、列头或行头中的一格
    /// </summary>
    public class Cell
    {
        internal SheetView sheet;
        internal int iRow, iColumn, iKind;
        private object objValue;
        private int iColumnSpan = 1;

        public object Value
        {
            get { return objValue; }
            set { objValue = value; sheet.ShowValue(this); }
        }
        public string Text
        {
            get { return objValue == null ? "" : Convert.ToString(objValue); }
            set { Value = value; }
        }
        public BaseCellType CellType { get; set; }
        public bool Locked { get; set; }
        public int ColumnSpan
        {
            get { return iColumnSpan; }
            set { iColumnSpan = value; sheet.Show(); }
        }
        public CellHorizontalAlignment HorizontalAlignment { get; set; }
        public CellVerticalAlignment VerticalAlignment { get; set; }
    }

    public class Cells
    {
        private SheetView sheet;
        private int iKind;
        private Dictionary<long, Cell> dicCell = new Dictionary<long, Cell>();
        internal Cells(SheetView sheet, int iKind) { this.sheet = sheet; this.iKind = iKind; }

        public Cell Get(int row, int column)
        {
            Cell cell;
            if (!dicCell.TryGetValue(((long)row << 32) | (uint)column, out cell))
            {
                cell = new Cell { sheet = sheet, iRow = row, iColumn = column, iKind = iKind };
                dicCell[((long)row << 32) | (uint)column] = cell;
            }
            return cell;
        }

        internal Cell Find(int row, int column)
        {
            Cell cell;
            dicCell.TryGetValue(((long)row << 32) | (uint)column, out cell);
            return cell;
        }
    }

    public class Column
    {
        internal SheetView sheet;
        private string strLabel;
        private float fWidth = 60F;
        public string Label { get { return strLabel; } set { strLabel = value; sheet.Show(); } }
        public float Width { get { return fWidth; } set { fWidth = value; sheet.Show(); } }
        public bool Resizable { get; set; } = true;
        public BaseCellType CellType { get; set; }
        public CellHorizontalAlignment HorizontalAlignment { get; set; }
        public CellVerticalAlignment VerticalAlignment { get; set; }
    }

    public class Columns
    {
        private SheetView sheet;
        private Dictionary<int, Column> dicColumn = new Dictionary<int, Column>();
        internal Columns(SheetView sheet) { this.sheet = sheet; Default = new Column { sheet = sheet }; }
        public Column Default { get; private set; }

        public Column Get(int column)
        {
            Column col;
            if (!dicColumn.TryGetValue(column, out col))
                dicColumn[column] = col = new Column { sheet = sheet };
            return col;
        }
    }

    public class Row
    {
        internal SheetView sheet;
        private string strLabel;
        private float fHeight = 20F;
        public string Label { get { return strLabel; } set { strLabel = value; sheet.Show(); } }
        public float Height { get { return fHeight; } set { fHeight = value; sheet.Show(); } }
    }

    public class Rows
    {
        private SheetView sheet;
        private Dictionary<int, Row> dicRow = new Dictionary<int, Row>();
        internal Rows(SheetView sheet) { this.sheet = sheet; }

        public Row Get(int row)
        {
            Row r;
            if (!dicRow.TryGetValue(row, out r))
                dicRow[row] = r = new Row { sheet = sheet };
            return r;
        }
    }

    /// <summary>
    /// 列头或行头
    /// </summary>
    public class SheetHeader
    {
        internal SheetHeader(SheetView sheet, int iKind) { Cells = new Cells(sheet, iKind); Columns = new Columns(sheet); }
        public Cells Cells { get; private set; }
        public Columns Columns { get; private set; }
    }

    /// <summary>
    /// 一张表：数据、列、行、列头、行头；放进 FpSpread 后由它显示
    /// </summary>
    public class SheetView : ISupportInitialize
    {
        internal FpSpread spread;
        internal int iInit;
        private int iRowCount, iColumnCount;

        public SheetView() { Reset(); }

        public void Reset()
        {
            iInit++;
            Cells = new Cells(this, 0);
            Columns = new Columns(this);
            Rows = new Rows(this);
            ColumnHeader = new SheetHeader(this, 1);
            RowHeader = new SheetHeader(this, 2);
            iRowCount = iColumnCount = 0;
            iInit--;
            Show();
        }

        /// <summary>
        /// SheetName and ReferenceStyle are only stored; nothing in this stub reads them. Spread
        /// shows the sheet name on its tab and uses the reference style for formulas.
        /// </summary>
        public string SheetName { get; set; }
        public Model.ReferenceStyle ReferenceStyle { get; set; }
        public int RowCount { get { return iRowCount; } set { iRowCount = value; Show(); } }
        public int ColumnCount { get { return iColumnCount; } set { iColumnCount = value; Show(); } }
        public Cells Cells { get; private set; }
        public Columns Columns { get; private set; }
        public Rows Rows { get; private set; }
        public SheetHeader ColumnHeader { get; private set; }
        public SheetHeader RowHeader { get; private set; }

        public void BeginInit() { iInit++; }
        public void EndInit() { iInit--; Show(); }

        /// <summary>
        /// 单元格的类型：单元格自己的，否则列的，否则文字
        /// </summary>
        internal BaseCellType TypeOf(int row, int column)
        {
            Cell cell = Cells.Find(row, column);
            // When neither the cell nor its column has a type, this stub falls back to a text type
            // with a 255-character limit, whereas Spread uses its general cell type by default.
            return (cell != null ? cell.CellType : null) ?? Columns.Get(column).CellType ?? new TextCellType();
        }

        /// <summary>
        /// 被左边单元格的 ColumnSpan 盖住的单元格
        /// </summary>
        internal bool Covered(int row, int column)
        {
            for (int c = 0; c < column; c++)
            {
                Cell cell = Cells.Find(row, c);
                if (cell != null && c + cell.ColumnSpan > column)
                    return true;
            }
            return false;
        }

        internal void ShowValue(Cell cell)
        {
            if (iInit == 0 && spread != null)
                spread.ShowValue(cell);
        }

        internal void Show()
        {
            if (iInit == 0 && spread != null)
                spread.ShowSheet();
        }
    }

    public class SheetViewCollection
    {
        private FpSpread spread;
        private List<SheetView> lstSheet = new List<SheetView>();
        internal SheetViewCollection(FpSpread spread) { this.spread = spread; }
        public int Count { get { return lstSheet.Count; } }
        public SheetView this[int index] { get { return lstSheet[index]; } }

        public void AddRange(SheetView[] sheets)
        {
            foreach (SheetView sheet in sheets)
            {
                sheet.spread = spread;
                lstSheet.Add(sheet);
            }
            spread.ShowSheet();
        }
    }
}
