// Part of the stand-in for the chart control library KS.Gantt (see Items.cs): the table control that shows
// its chart's rows with one column a value, and edits a cell in place.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace KS.Gantt
{
    public class ValueListItem
    {
        public ValueListItem(string AText, object AValue)
        {
            Text = AText;
            Value = AValue;
        }

        public string Text { get; private set; }
        public object Value { get; private set; }
    }

    public class GanttDataColumn
    {
        internal GanttDataColumn(string AKey, string ACaption)
        {
            Key = AKey;
            Caption = ACaption;
            Visible = true;
            Width = 100;
            CanEdit = true;
            ShowValueForTaskItem = ShowValueForGroupItem = ShowValueForMilestone = ShowValueForResourceItem = true;
            ValueList = new List<ValueListItem>();
        }

        public string Key { get; private set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        public int Width { get; set; }
        public GanttEditTypes EditType { get; set; }
        public string DisplayFormatString { get; set; }
        public string EditFormatString { get; set; }
        public bool ShowValueForTaskItem { get; set; }
        public bool ShowValueForGroupItem { get; set; }
        public bool ShowValueForMilestone { get; set; }
        public bool ShowValueForResourceItem { get; set; }
        public bool CanEdit { get; set; }
        public bool AutoMinWidth { get; set; }
        public int MinWidth { get; set; }
        public List<ValueListItem> ValueList { get; private set; }

        internal bool ShowsValueFor(GanttItem AItem)
        {
            switch (AItem.ItemType)
            {
                case GanttItemType.Group: return ShowValueForGroupItem;
                case GanttItemType.Milestone: return ShowValueForMilestone;
                case GanttItemType.Resource: return ShowValueForResourceItem;
                default: return ShowValueForTaskItem;
            }
        }
    }

    public class GanttDataColumnCollection : Collection<GanttDataColumn>
    {
        /// <summary>Adds a column; null when the key is taken.</summary>
        public GanttDataColumn Add(string AKey, string ACaption)
        {
            if (ColumnByKey(AKey) != null) return null;
            GanttDataColumn column = new GanttDataColumn(AKey, ACaption);
            Add(column);
            return column;
        }

        public GanttDataColumn ColumnByKey(string AKey)
        {
            return this.FirstOrDefault(c => c.Key == AKey);
        }
    }

    public class GanttDataGrid : UserControl, ISupportInitialize
    {
        public enum GanttDataGridSelectionModes { FullRow }

        public delegate void BeforeEditEventHandler(object sender, GanttItemCancelEventArgs e);
        public delegate void UpdatingItemEventHandler(object sender, GanttItemCancelEventArgs e);
        public delegate void ItemUpdatedEventHandler(object sender, GanttItemEventArgs e);

        public event BeforeEditEventHandler BeforeEdit;
        public event UpdatingItemEventHandler UpdatingItem;
        public event ItemUpdatedEventHandler ItemUpdated;
        public event EventHandler SelectedRowIndexChanged;

        private const int LevelIndent = 12;
        private Gantt mGantt;
        private GanttDataColumnCollection mTaskColumns = new GanttDataColumnCollection();
        private int mSelectedRowIndex = -1, mSelectedColumnIndex, mScrollOffsetX;
        private TextBox mEditBox;
        private GanttItem mEditItem;
        private GanttDataColumn mEditColumn;
        private BackgroundStyle mGroupRowColor, mRowColor, mHeaderBackground;
        private ForegroundStyle mHeaderForeground;
        private LineStyle mHeaderBorder, mRowBorder;

        public GanttDataGrid()
        {
            SetStyle(ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            ResourceColumns = new GanttDataColumnCollection();
            GroupRowColor = RowColor = HeaderBackground = null;
            HeaderForeground = null;
            HeaderBorder = RowBorder = null;
        }

        public void BeginInit() { }
        public void EndInit() { }

        public GanttDataColumnCollection TaskColumns
        {
            get { return mTaskColumns; }
            set { mTaskColumns = value ?? new GanttDataColumnCollection(); Invalidate(); }
        }

        public GanttDataColumnCollection ResourceColumns { get; private set; }
        public GanttDataGridSelectionModes SelectionMode { get; set; }
        // Styles given by the designer's resources may be null; a null keeps a usable default.
        public BackgroundStyle GroupRowColor { get { return mGroupRowColor; } set { mGroupRowColor = value ?? new BackgroundStyle(Color.FromArgb(235, 240, 250)); } }
        public BackgroundStyle RowColor { get { return mRowColor; } set { mRowColor = value ?? new BackgroundStyle(); } }
        public GlossyBackgroundStyle HeaderBackground { get { return (GlossyBackgroundStyle)mHeaderBackground; } set { mHeaderBackground = value ?? new GlossyBackgroundStyle(); } }
        public ForegroundStyle HeaderForeground { get { return mHeaderForeground; } set { mHeaderForeground = value ?? new ForegroundStyle(); } }
        public LineStyle HeaderBorder { get { return mHeaderBorder; } set { mHeaderBorder = value ?? new LineStyle(); } }
        public LineStyle RowBorder { get { return mRowBorder; } set { mRowBorder = value ?? new LineStyle(Color.Gainsboro); } }

        /// <summary>The chart whose rows this table shows.</summary>
        public Gantt GanttControl
        {
            get { return mGantt; }
            set
            {
                if (mGantt != null) mGantt.RowsChanged -= GanttRowsChanged;
                mGantt = value;
                if (mGantt != null) mGantt.RowsChanged += GanttRowsChanged;
                Invalidate();
            }
        }

        private void GanttRowsChanged(object sender, EventArgs e)
        {
            if (mSelectedRowIndex > mGantt.MaxRowIndex) mSelectedRowIndex = mGantt.MaxRowIndex;
            Invalidate();
        }

        /// <summary>The width of the strip left of the columns.</summary>
        public int TaskIndent { get { return 16; } }

        private GanttDataColumnCollection Columns
        {
            get { return mGantt != null && mGantt.ViewMode == Gantt.ViewModes.ResourceView ? ResourceColumns : TaskColumns; }
        }

        private List<GanttDataColumn> VisibleColumns
        {
            get { return Columns.Where(c => c.Visible).ToList(); }
        }

        private int HeaderHeight { get { return mGantt == null ? GanttHeaderManager.RowHeight : mGantt.HeaderManager.Height; } }
        private int RowHeight { get { return mGantt == null ? 24 : mGantt.RowHeight; } }
        private int RowCount { get { return mGantt == null ? 0 : mGantt.MaxRowIndex + 1; } }

        public int SelectedRowIndex
        {
            get { return mSelectedRowIndex; }
            set
            {
                int row = Math.Max(-1, Math.Min(RowCount - 1, value));
                if (row == mSelectedRowIndex) return;
                mSelectedRowIndex = row;
                Invalidate();
                if (SelectedRowIndexChanged != null) SelectedRowIndexChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>The selected cell's index among the visible columns.</summary>
        public int SelectedColumnIndex
        {
            get { return mSelectedColumnIndex; }
            set { mSelectedColumnIndex = value; Invalidate(); }
        }

        /// <summary>Shared with the chart, so that both show the same rows.</summary>
        public int ScrollOffsetY
        {
            get { return mGantt == null ? 0 : mGantt.ScrollOffsetY; }
            set { if (mGantt != null) mGantt.ScrollOffsetY = value; }
        }

        /// <summary>0 or negative: how far the columns are scrolled left.</summary>
        public int ScrollOffsetX
        {
            get { return mScrollOffsetX; }
            set
            {
                mScrollOffsetX = Math.Max(Math.Min(0, Width - TaskIndent - TotalWidth()), Math.Min(0, value));
                Invalidate();
            }
        }

        public int TotalWidth()
        {
            return VisibleColumns.Sum(c => c.Width);
        }

        public Control EditControl { get { return mEditBox; } }
        public bool IsEditing { get { return mEditBox != null; } }

        public void ResetSelection()
        {
            mSelectedRowIndex = -1;
            Invalidate();
        }

        /// <summary>Selects the item's row here and the item in the chart.</summary>
        public void SelectItem(GanttItem AItem)
        {
            if (mGantt != null) mGantt.SelectGanttItem(AItem);
            SelectedRowIndex = AItem.RowIndex;
        }

        public GanttDataColumn ColumnFromColumnIndex(int AIndex)
        {
            List<GanttDataColumn> columns = VisibleColumns;
            return AIndex >= 0 && AIndex < columns.Count ? columns[AIndex] : null;
        }

        public int RowIndexFromPoint(int AY)
        {
            if (AY < HeaderHeight || RowHeight <= 0) return -1;
            int row = (AY - HeaderHeight - ScrollOffsetY) / RowHeight;
            return row < RowCount ? row : -1;
        }

        public int ColumnIndexFromPoint(int AX)
        {
            int x = TaskIndent + ScrollOffsetX;
            if (AX < TaskIndent) return -1;
            List<GanttDataColumn> columns = VisibleColumns;
            for (int i = 0; i < columns.Count; x += columns[i].Width, i++)
                if (AX >= x && AX < x + columns[i].Width) return i;
            return -1;
        }

        public GanttDataColumn ColumnFromPoint(int AX)
        {
            return ColumnFromColumnIndex(ColumnIndexFromPoint(AX));
        }

        public void EnsureColumnVisible(GanttDataColumn AColumn)
        {
            List<GanttDataColumn> columns = VisibleColumns;
            int index = columns.IndexOf(AColumn);
            if (index < 0) return;
            int left = columns.Take(index).Sum(c => c.Width), view = Width - TaskIndent;
            if (left + ScrollOffsetX < 0) ScrollOffsetX = -left;
            else if (left + AColumn.Width + ScrollOffsetX > view) ScrollOffsetX = view - left - AColumn.Width;
        }

        /// <summary>The item's value for a column key: its text, its dates, or a property.</summary>
        public object GetItemProperty(GanttItem AItem, string AKey)
        {
            switch (AKey)
            {
                case "Text": return AItem.Text;
                case "StartDate":
                case "StartTime": return AItem.StartDate;
                case "EndDate": return AItem.EndDate;
                default: return AItem.GetProperty(AKey);
            }
        }

        private string CellText(GanttItem AItem, GanttDataColumn AColumn, bool AEditing)
        {
            object value = GetItemProperty(AItem, AColumn.Key);
            if (value == null) return "";
            if (AColumn.EditType == GanttEditTypes.List)
            {
                ValueListItem entry = AColumn.ValueList.FirstOrDefault(v => v.Value != null && v.Value.ToString() == value.ToString());
                if (entry != null) return entry.Text;
            }
            string format = AEditing ? AColumn.EditFormatString ?? AColumn.DisplayFormatString : AColumn.DisplayFormatString;
            if (value is DateTime) return ((DateTime)value).ToString(string.IsNullOrEmpty(format) ? "g" : format);
            return value.ToString();
        }

        /// <summary>Starts editing a cell, as the user does with a double click, F2 or typing.</summary>
        private void BeginEdit(int ARow, int AColumn, string AText)
        {
            GanttItem item = mGantt == null ? null : mGantt.ItemByRowIndex(ARow);
            GanttDataColumn column = ColumnFromColumnIndex(AColumn);
            if (item == null || column == null || !column.CanEdit || column.EditType == GanttEditTypes.None) return;
            EndEdit(true);
            SelectedRowIndex = ARow;
            SelectedColumnIndex = AColumn;
            GanttItemCancelEventArgs args = new GanttItemCancelEventArgs(item);
            if (BeforeEdit != null) BeforeEdit(this, args);
            if (args.Cancel) return;
            mEditItem = item;
            mEditColumn = column;
            if (column.EditType == GanttEditTypes.CheckBox)
            {
                EndEdit(true);
                return;
            }
            mEditBox = new TextBox { Bounds = CellBounds(ARow, AColumn), Text = AText ?? CellText(item, column, true) };
            mEditBox.KeyDown += EditBoxKeyDown;
            Controls.Add(mEditBox);
            mEditBox.Focus();
            mEditBox.SelectionStart = mEditBox.Text.Length;
        }

        private void EditBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                EndEdit(e.KeyCode == Keys.Enter);
                Focus();
                e.Handled = true;
            }
        }

        /// <summary>Ends the edit; a commit asks UpdatingItem, writes the value and reports ItemUpdated.</summary>
        public void EndEdit(bool ACommit)
        {
            if (mEditItem == null) return;
            GanttItem item = mEditItem;
            GanttItemCancelEventArgs args = new GanttItemCancelEventArgs(item) { Cancel = !ACommit };
            if (ACommit && UpdatingItem != null) UpdatingItem(this, args);
            if (!args.Cancel) WriteValue(item, mEditColumn, mEditBox == null ? null : mEditBox.Text);
            if (mEditBox != null)
            {
                Controls.Remove(mEditBox);
                mEditBox.Dispose();
                mEditBox = null;
            }
            mEditItem = null;
            Invalidate();
            if (!args.Cancel && ItemUpdated != null) ItemUpdated(this, new GanttItemEventArgs(item));
        }

        private void WriteValue(GanttItem AItem, GanttDataColumn AColumn, string AText)
        {
            object old = GetItemProperty(AItem, AColumn.Key), value = AText;
            DateTime date;
            switch (AColumn.EditType)
            {
                case GanttEditTypes.CheckBox:
                    value = !(old is bool && (bool)old);
                    break;
                case GanttEditTypes.Date:
                case GanttEditTypes.Time:
                case GanttEditTypes.DateTime:
                    if (!DateTime.TryParseExact(AText, AColumn.EditFormatString ?? "", CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                        && !DateTime.TryParse(AText, out date)) return;
                    DateTime before = old is DateTime ? (DateTime)old : date;
                    value = AColumn.EditType == GanttEditTypes.Date ? date.Date + before.TimeOfDay
                        : AColumn.EditType == GanttEditTypes.Time ? before.Date + date.TimeOfDay : date;
                    break;
                case GanttEditTypes.List:
                    ValueListItem entry = AColumn.ValueList.FirstOrDefault(v => v.Text == AText);
                    if (entry != null) value = entry.Value;
                    break;
            }
            switch (AColumn.Key)
            {
                case "Text":
                    AItem.Text = Convert.ToString(value);
                    break;
                case "StartDate":
                case "StartTime":
                    AItem.StartDate = (DateTime)value;
                    break;
                case "EndDate":
                    AItem.EndDate = (DateTime)value;
                    break;
                default:
                    AItem.SetProperty(AColumn.Key, value);
                    break;
            }
        }

        private Rectangle CellBounds(int ARow, int AColumn)
        {
            List<GanttDataColumn> columns = VisibleColumns;
            int x = TaskIndent + ScrollOffsetX + columns.Take(AColumn).Sum(c => c.Width);
            return new Rectangle(x, HeaderHeight + ARow * RowHeight + ScrollOffsetY, columns[AColumn].Width, RowHeight);
        }

        public new void DrawToBitmap(Bitmap ABitmap, Rectangle ATargetBounds)
        {
            Gantt.PaintInto(ABitmap, ATargetBounds, Size, OnPaint);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            List<GanttDataColumn> columns = VisibleColumns;
            int header = HeaderHeight;
            for (int row = 0; row < RowCount; row++)
            {
                GanttItem item = mGantt.ItemByRowIndex(row);
                int top = header + row * RowHeight + ScrollOffsetY;
                if (top + RowHeight < header || top > Height) continue;
                Rectangle line = new Rectangle(0, top, Width, RowHeight);
                (item is GroupItem || item is ResourceItem ? GroupRowColor : RowColor).FillRectangle(g, line);
                if (row == SelectedRowIndex) new BackgroundStyle(Color.FromArgb(80, SystemColors.Highlight)).FillRectangle(g, line);
                for (int i = 0; i < columns.Count; i++)
                {
                    Rectangle cell = CellBounds(row, i);
                    if (cell.Right < TaskIndent || cell.X > Width || !columns[i].ShowsValueFor(item)) continue;
                    if (columns[i].EditType == GanttEditTypes.CheckBox)
                    {
                        object value = GetItemProperty(item, columns[i].Key);
                        ControlPaint.DrawCheckBox(g, cell.X + 4, cell.Y + (cell.Height - 13) / 2, 13, 13,
                            value is bool && (bool)value ? ButtonState.Checked : ButtonState.Normal);
                        continue;
                    }
                    if (columns[i].Key == "Text") cell = new Rectangle(cell.X + item.Level * LevelIndent, cell.Y, cell.Width - item.Level * LevelIndent, cell.Height);
                    TextRenderer.DrawText(g, CellText(item, columns[i], false), Font, cell, ForeColor,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                }
                RowBorder.DrawLine(g, 0, top + RowHeight - 1, Width, top + RowHeight - 1);
            }
            Rectangle strip = new Rectangle(0, 0, Width, header);
            HeaderBackground.FillRectangle(g, strip);
            int x = TaskIndent + ScrollOffsetX;
            foreach (GanttDataColumn column in columns)
            {
                TextRenderer.DrawText(g, column.Caption, Font, new Rectangle(x, 0, column.Width, header), HeaderForeground.Color,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                x += column.Width;
                HeaderBorder.DrawLine(g, x - 1, 0, x - 1, header);
            }
            HeaderBorder.DrawLine(g, 0, header - 1, Width, header - 1);
            base.OnPaint(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageUp:
                case Keys.PageDown:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && e.KeyData == Keys.F2) BeginEdit(SelectedRowIndex, SelectedColumnIndex, null);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // A letter with Alt alone is a shortcut, not typing.
            if (!e.Handled && !IsEditing && !char.IsControl(e.KeyChar) && (ModifierKeys & (Keys.Alt | Keys.Control)) != Keys.Alt)
                BeginEdit(SelectedRowIndex, SelectedColumnIndex, e.KeyChar.ToString());
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            int row = RowIndexFromPoint(e.Y), column = ColumnIndexFromPoint(e.X);
            if (row >= 0 && e.Button == MouseButtons.Left)
            {
                EndEdit(true);
                if (column >= 0) SelectedColumnIndex = column;
                mGantt.SelectNone();
                SelectItem(mGantt.ItemByRowIndex(row));
                if (e.Clicks == 2) BeginEdit(row, column, null);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            ScrollOffsetY += Math.Sign(e.Delta) * RowHeight * 3;
            base.OnMouseWheel(e);
        }
    }
}
