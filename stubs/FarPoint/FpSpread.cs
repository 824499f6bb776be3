// 替身（stand-in）：FarPoint Spread 表格控件，只含 FrmSetup 调用的成员；
// 显示与编辑交给 DataGridView，表格的值以 SheetView 为准。
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FarPoint.Win.Spread.CellType;

namespace FarPoint.Win.Spread
{
    public class FpSpread : Control, ISupportInitialize
    {
        private DataGridView dgv = new DataGridView();
        private bool blShowing;
        private ScrollBarPolicy hPolicy, vPolicy;

        public FpSpread()
        {
            Sheets = new SheetViewCollection(this);
            dgv.Dock = DockStyle.Fill;
            dgv.AllowUserToAddRows = dgv.AllowUserToDeleteRows = dgv.AllowUserToResizeRows = false;
            dgv.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgv.CellValueChanged += dgv_CellValueChanged;
            dgv.CurrentCellDirtyStateChanged += (s, e) => { if (dgv.CurrentCell is DataGridViewComboBoxCell) dgv.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            dgv.EditingControlShowing += dgv_EditingControlShowing;
            dgv.CellPainting += dgv_CellPainting;
            dgv.DataError += (s, e) => { e.ThrowException = false; };
            Controls.Add(dgv);
        }

        public SheetViewCollection Sheets { get; private set; }
        public ScrollBarPolicy HorizontalScrollBarPolicy { get { return hPolicy; } set { hPolicy = value; ShowSheet(); } }
        public ScrollBarPolicy VerticalScrollBarPolicy { get { return vPolicy; } set { vPolicy = value; ShowSheet(); } }

        private int iInit;
        public void BeginInit() { iInit++; }
        public void EndInit() { iInit--; ShowSheet(); }

        /// <summary>
        /// Only Sheets[0] is ever displayed or edited in this stub; the real Spread control shows
        /// whichever sheet is active and offers sheet tabs to switch between sheets.
        /// </summary>
        private SheetView Sheet { get { return Sheets.Count > 0 ? Sheets[0] : null; } }

        #region 显示
        private static DataGridViewContentAlignment Align(CellHorizontalAlignment h, CellVerticalAlignment v)
        {
            int iH = h == CellHorizontalAlignment.Center ? 1 : h == CellHorizontalAlignment.Right ? 2 : 0;
            int iV = v == CellVerticalAlignment.Top ? 0 : v == CellVerticalAlignment.Bottom ? 2 : 1;
            // DataGridViewContentAlignment：TopLeft=1, TopCenter=2, TopRight=4, MiddleLeft=16 …
            return (DataGridViewContentAlignment)(1 << (iV * 4 + iH));
        }

        /// <summary>
        /// 按表格模型重建整个 DataGridView
        /// </summary>
        internal void ShowSheet()
        {
            SheetView sheet = Sheet;
            if (iInit > 0 || sheet == null || sheet.iInit > 0)
                return;
            blShowing = true;
            dgv.SuspendLayout();
            dgv.Rows.Clear();
            dgv.Columns.Clear();
            dgv.ScrollBars = (hPolicy == ScrollBarPolicy.Never ? ScrollBars.None : ScrollBars.Horizontal) | (vPolicy == ScrollBarPolicy.Never ? ScrollBars.None : ScrollBars.Vertical);
            dgv.RowHeadersWidth = Math.Max(4, (int)sheet.RowHeader.Columns.Get(0).Width);
            dgv.RowHeadersWidthSizeMode = sheet.RowHeader.Columns.Default.Resizable ? DataGridViewRowHeadersWidthSizeMode.EnableResizing : DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            for (int c = 0; c < sheet.ColumnCount; c++)
            {
                Column col = sheet.Columns.Get(c);
                DataGridViewTextBoxColumn dgvc = new DataGridViewTextBoxColumn();
                dgvc.SortMode = DataGridViewColumnSortMode.NotSortable;
                dgvc.Width = (int)col.Width;
                dgvc.HeaderText = Convert.ToString(sheet.ColumnHeader.Cells.Get(0, c).Value ?? col.Label);
                dgv.Columns.Add(dgvc);
            }
            for (int r = 0; r < sheet.RowCount; r++)
            {
                DataGridViewRow row = new DataGridViewRow();
                row.Height = (int)sheet.Rows.Get(r).Height;
                row.HeaderCell.Value = Convert.ToString(sheet.RowHeader.Cells.Get(r, 0).Value ?? sheet.Rows.Get(r).Label);
                for (int c = 0; c < sheet.ColumnCount; c++)
                {
                    Column col = sheet.Columns.Get(c);
                    Cell cell = sheet.Cells.Get(r, c);
                    ComboBoxCellType combo = sheet.TypeOf(r, c) as ComboBoxCellType;
                    DataGridViewCell dgvCell;
                    if (combo != null)
                    {
                        DataGridViewComboBoxCell dgvCombo = new DataGridViewComboBoxCell();
                        dgvCombo.Items.AddRange(combo.Items);
                        dgvCombo.FlatStyle = FlatStyle.Flat;
                        dgvCell = dgvCombo;
                    }
                    else
                    {
                        dgvCell = new DataGridViewTextBoxCell();
                    }
                    row.Cells.Add(dgvCell);
                    dgvCell.Value = cell.Value;
                    dgvCell.ReadOnly = cell.Locked || sheet.Covered(r, c);
                    dgvCell.Style.Alignment = Align(cell.HorizontalAlignment != CellHorizontalAlignment.General ? cell.HorizontalAlignment : col.HorizontalAlignment,
                        cell.VerticalAlignment != CellVerticalAlignment.General ? cell.VerticalAlignment : col.VerticalAlignment);
                }
                dgv.Rows.Add(row);
            }
            dgv.ResumeLayout();
            blShowing = false;
        }

        /// <summary>
        /// 只刷新一个单元格的值
        /// </summary>
        internal void ShowValue(Cell cell)
        {
            if (iInit > 0 || cell.sheet != Sheet)
                return;
            if (cell.iKind == 0 && cell.iRow < dgv.RowCount && cell.iColumn < dgv.ColumnCount)
            {
                blShowing = true;
                dgv[cell.iColumn, cell.iRow].Value = cell.Value;
                blShowing = false;
            }
            else if (cell.iKind == 1 && cell.iColumn < dgv.ColumnCount)
                dgv.Columns[cell.iColumn].HeaderText = cell.Text;
            else if (cell.iKind == 2 && cell.iRow < dgv.RowCount)
                dgv.Rows[cell.iRow].HeaderCell.Value = cell.Text;
        }
        #endregion

        #region 编辑
        /// <summary>
        /// 用户改了单元格：合乎类型的值存入表格模型，否则恢复原值
        /// </summary>
        private void dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (blShowing || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            Cell cell = Sheet.Cells.Get(e.RowIndex, e.ColumnIndex);
            string strText = Convert.ToString(dgv[e.ColumnIndex, e.RowIndex].Value) ?? "";
            BaseCellType type = Sheet.TypeOf(e.RowIndex, e.ColumnIndex);
            NumberCellType number = type as NumberCellType;
            TextCellType text = type as TextCellType;
            decimal dValue;
            if (number != null)
            {
                if (decimal.TryParse(strText, out dValue) && dValue >= (decimal)number.MinimumValue && dValue <= (decimal)number.MaximumValue
                    && decimal.Round(dValue, number.DecimalPlaces) == dValue)
                    cell.Value = number.DecimalPlaces == 0 ? (object)(int)dValue : dValue;
                else
                    ShowValue(cell);
            }
            else if ((text != null && strText.Length > text.MaxLength) || (type is ComboBoxCellType && Array.IndexOf(((ComboBoxCellType)type).Items, strText) < 0))
                ShowValue(cell);
            else
                cell.Value = strText;
        }

        private void dgv_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            BaseCellType type = Sheet.TypeOf(dgv.CurrentCell.RowIndex, dgv.CurrentCell.ColumnIndex);
            TextBox txt = e.Control as TextBox;
            ComboBox cmb = e.Control as ComboBox;
            if (txt != null)
                txt.MaxLength = type is TextCellType ? ((TextCellType)type).MaxLength : 32767;
            if (cmb != null && type is ComboBoxCellType)
            {
                // 下拉框列出单元格类型的 Items，并选中当前值
                cmb.Items.Clear();
                cmb.Items.AddRange(((ComboBoxCellType)type).Items);
                cmb.SelectedItem = Sheet.Cells.Get(dgv.CurrentCell.RowIndex, dgv.CurrentCell.ColumnIndex).Value;
            }
        }

        /// <summary>
        /// ColumnSpan：被盖住的单元格画成空白并只读，由左边的单元格占用
        /// </summary>
        private void dgv_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !Sheet.Covered(e.RowIndex, e.ColumnIndex))
                return;
            // A covered cell is only blanked here, and the spanning cell's content is not drawn
            // across the covered columns. The real Spread instead paints one merged cell over the
            // whole span.
            e.PaintBackground(e.ClipBounds, false);
            e.Handled = true;
        }
        #endregion
    }
}
