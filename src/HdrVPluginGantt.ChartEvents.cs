/*
 * Hosts the event handling and query methods for two Gantt views that share one plugin: a main
 * chart (GanttD with grid GanttDG) and a money chart (GanttDMoney with grid GanttDGMoney), and
 * most methods act on whichever one is visible. Printing runs as a pair: BeginPrint saves the
 * visible chart's dates, sizes and scroll offsets and covers the panel with a bitmap snapshot, and
 * EndPrint puts the dates and scrolling back and hides the snapshot. Mouse, paint and selection
 * handlers turn chart events into calls on m_InterfaceEvents, and every such call is skipped while
 * that field is null. The remaining public methods read or set date ranges, selections, column
 * values and task dependencies for the host.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;

using RemObjects.Hydra;
using KS.Gantt;

namespace GanttPlugin
{
    public partial class HdrVPluginGantt : VisualPlugin, IGanttInterface
    {
        /// <summary>
        /// Draws the whole panel into a bitmap and shows it in pbGanttPicture on top of the panel,
        /// so the screen keeps a still image while printing moves the live chart. Then it records
        /// the visible chart's dates and size and its grid's size and scroll offsets in
        /// m_GanttRestoreParams for RestoreCoordBeforePrint.
        /// </summary>
        private void SaveCoordBeforePrint()
        {
            Gantt ThisGantt;
            GanttDataGrid ThisGanttDG;
            if (GanttDMoney.Visible)
            {
                ThisGantt = GanttDMoney;
                ThisGanttDG = GanttDGMoney;
            }
            else
            {
                ThisGantt = GanttD;
                ThisGanttDG = GanttDG;
            }
            Bitmap bmp = new Bitmap(panelGantt.Width, panelGantt.Height);
            panelGantt.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
            // The previous snapshot is disposed before it is replaced, so repeated prints do not
            // pile up undisposed bitmaps.
            if (pbGanttPicture.BackgroundImage != null) pbGanttPicture.BackgroundImage.Dispose();
            pbGanttPicture.BackgroundImage = bmp;
            pbGanttPicture.Visible = true;
            pbGanttPicture.BringToFront();
            //--------------------------данные для вид диаграммы---------------------------
            m_GanttRestoreParams.DGHeight = ThisGanttDG.Height;
            m_GanttRestoreParams.DGWidth = ThisGanttDG.Width;
            m_GanttRestoreParams.DStartDate = ThisGantt.StartDate;
            m_GanttRestoreParams.DEndDate = ThisGantt.EndDate;
            m_GanttRestoreParams.DHeight = ThisGantt.Height;
            m_GanttRestoreParams.DWidth = ThisGantt.Width;
            m_GanttRestoreParams.DGScrollX = ThisGanttDG.ScrollOffsetX;
            m_GanttRestoreParams.DGScrollY = ThisGanttDG.ScrollOffsetY;

        }

        /// <summary>
        /// Undoes SaveCoordBeforePrint. It first runs the splitter handler with empty event args,
        /// then restores the dates and the scroll offsets of the visible pair, and only then hides
        /// the snapshot, so the live chart appears already restored.
        /// </summary>
        private void RestoreCoordBeforePrint()
        {
            EventArgs e = new EventArgs();
            panelSplitter_LocationChanged(this, e);
            Gantt ThisGantt;
            GanttDataGrid ThisGanttDG;
            if (GanttDMoney.Visible)
            {
                ThisGantt = GanttDMoney;
                ThisGanttDG = GanttDGMoney;
            }
            else
            {
                ThisGantt = GanttD;
                ThisGanttDG = GanttDG;
            }
            // The order of the two assignments keeps StartDate before EndDate at every step. With
            // a current range of days 1 to 10 and a saved range of 20 to 30, end 10 is not after
            // start 20, so the end is moved to 30 first, then the start to 20. With a current
            // range of 1 to 60 and a saved range of 20 to 30, the start moves to 20 (still before
            // 60) and then the end to 30.
            if (ThisGantt.EndDate > m_GanttRestoreParams.DStartDate)
            {
                ThisGantt.StartDate = m_GanttRestoreParams.DStartDate;
                ThisGantt.EndDate = m_GanttRestoreParams.DEndDate;
            }
            else
            {
                ThisGantt.EndDate = m_GanttRestoreParams.DEndDate;
                ThisGantt.StartDate = m_GanttRestoreParams.DStartDate;
            }
            ThisGanttDG.ScrollOffsetX = m_GanttRestoreParams.DGScrollX;
            ThisGanttDG.ScrollOffsetY = m_GanttRestoreParams.DGScrollY;
            // The chart's vertical offset is set from the grid's saved value, so that chart rows
            // line up with grid rows again.
            ThisGantt.ScrollOffsetY = m_GanttRestoreParams.DGScrollY;
            pbGanttPicture.Visible = false;
        }

        //-----------------------------Print mechanizm begin----------------------------------------

        private void printGanttDocument_BeginPrint(object sender, PrintEventArgs e)
        {
            // Resets the paging counters and flags for a new print job, snapshots the screen, and
            // takes the total height from the visible chart.
            m_CurrentPrintPage = 0;
            m_PageIndecesSize = 0;
            m_PrintInPreview = false;
            m_XNextDGPage = 0;
            m_YNextDGPage = 0;
            m_PrintedAreaHeight = 0;
            m_PrintedAreaWidth = 0;
            m_DGPrinting = false;
            SaveCoordBeforePrint();
            if (GanttDMoney.Visible)
            {
                m_TotalHeight = GanttDMoney.TotalHeight();
            }
            else
            {
                m_TotalHeight = GanttD.TotalHeight();
            }
            // This branch runs only when a preview window is open and this is not the first print.
            // It shows the printer dialog and copies the chosen printer settings. If the user
            // cancels, the job is cancelled and the page-range setup below is skipped.
            if (!m_FirstPrint && m_PreviewOpened)
            {//если поступили со скринки, то выводим диалог принтера, другими путями не идем
                m_PrintInPreview = true;
                GanttPrintDialog.Document = printGanttDocument;
                if (GanttPrintDialog.ShowDialog(this) == DialogResult.OK)
                {
                    printGanttDocument.PrinterSettings = GanttPrintDialog.PrinterSettings;
                }
                else
                {
                    e.Cancel = true;
                    m_FirstPrint = false;
                    return;
                }
            }
            // PrintRange is true only for PrintRange.SomePages. In that case page counting starts
            // at FromPage; otherwise it starts at 0.
            m_PrintParams.PrintRange = printGanttDocument.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.SomePages;
            m_PrintParams.FromPage = printGanttDocument.PrinterSettings.FromPage;
            m_PrintParams.ToPage = printGanttDocument.PrinterSettings.ToPage;
            if (m_PrintParams.PrintRange)
                m_CurrentPrintRangePage = m_PrintParams.FromPage;
            else
                m_CurrentPrintRangePage = 0;
            // Clearing the flag means the next print that starts from an open preview will show
            // the printer dialog.
            m_FirstPrint = false;
        }

        /// <summary>
        /// Always restores the on-screen chart. The host is told only when the job started from the
        /// preview, and it receives the job's cancel flag.
        /// </summary>
        private void printGanttDocument_EndPrint(object sender, PrintEventArgs e)
        {
            RestoreCoordBeforePrint();
            if (m_PrintInPreview)
            {
                if (m_InterfaceEvents != null) m_InterfaceEvents.OnPrintInPreview(e.Cancel);
            }
        }

        //-----------------------------Print mechanizm end----------------------------------------               


        public void ShowSetupPageSettings()
        {
            // The chosen page settings become the default for both the preview document and the
            // print document, and only when the dialog returns OK.
            if (pageganttSetupDialog.ShowDialog() == DialogResult.OK)
            {
                GanttPrintPreviewDialog.Document.DefaultPageSettings = pageganttSetupDialog.PageSettings;
                GanttPrintDialog.Document.DefaultPageSettings = pageganttSetupDialog.PageSettings;
            }
        }

        /// <summary>
        /// Returns the visible chart's range as OLE Automation dates, which are days counted as a
        /// double.
        /// </summary>
        public void GetGanttDateRange(out Double AStartDate, out Double AEndDate)
        {
            if (GanttDMoney.Visible)
            {
                AStartDate = GanttDMoney.StartDate.ToOADate();
                AEndDate = GanttDMoney.EndDate.ToOADate();
            }
            else
            {
                AStartDate = GanttD.StartDate.ToOADate();
                AEndDate = GanttD.EndDate.ToOADate();
            }
        }

        /// <summary>
        /// Widens the main chart's range by one day on each side of its MinDate and MaxDate. For
        /// example, a MinDate of day 5 and a MaxDate of day 10 show days 4 to 11. The money chart
        /// is not changed.
        /// </summary>
        public void SetGanttMaxMinDateRange()
        {
            GanttD.StartDate = GanttD.MinDate.AddDays(-1);
            GanttD.EndDate = GanttD.MaxDate.AddDays(+1);
        }

        private void GanttD_MouseClick(object sender, MouseEventArgs e)
        {

        }

        private void GanttD_Click(object sender, EventArgs e)
        {

        }

        private void GanttDMoney_DoubleClick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Reports a mouse release on the main chart to the host. The button is coded as 1 for
        /// left, 2 for right and 0x10 for middle, and any other button counts as left. The point is
        /// moved from chart coordinates into plugin coordinates by adding the panel and chart
        /// offsets. For example, e.X 10 with panel Left 200 and chart Left 5 becomes 215.
        /// </summary>
        private void GanttD_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_InterfaceEvents != null)
            {
                int Button;
                switch (e.Button)
                {
                    case MouseButtons.Left:
                        Button = 0x00000001;
                        break;
                    case MouseButtons.Right:
                        Button = 0x00000002;
                        break;
                    case MouseButtons.Middle:
                        Button = 0x00000010;
                        break;
                    default:
                        Button = 0x00000001;
                        break;
                }
                m_InterfaceEvents.OnDiagramMouseUp(e.X + panelGantt.Left + GanttD.Left,
                    e.Y + panelGantt.Top + GanttD.Top, Button);
            }
        }

        /// <summary>
        /// Returns the key of the selected column in the grid chosen by GanttDGMoney's visibility.
        /// It returns an empty string when the selected index is outside the column list, for
        /// example -1 when nothing is selected.
        /// </summary>
        public String GetSelectedColumn()
        {
            if (GanttDGMoney.Visible)
            {
                if (GanttDGMoney.SelectedColumnIndex >= 0 && GanttDGMoney.SelectedColumnIndex < GanttDGMoney.TaskColumns.Count)
                    return GanttDGMoney.TaskColumns[GanttDGMoney.SelectedColumnIndex].Key;
            }
            else
            {
                if (GanttDG.SelectedColumnIndex >= 0 && GanttDG.SelectedColumnIndex < GanttDG.TaskColumns.Count)
                    return GanttDG.TaskColumns[GanttDG.SelectedColumnIndex].Key;
            }
            return "";
        }

        /// <summary>
        /// Looks only in the main grid's columns. It compares each value-list entry's value text
        /// ordinally with AColumnValueText and returns that entry's display text. It returns an
        /// empty string when the column is missing or nothing matches.
        /// </summary>
        public String GetColumnListDataString(String AColumnKey, String AColumnValueText)
        {
            GanttDataColumn dc = GanttDG.TaskColumns.ColumnByKey(AColumnKey);
            if (dc != null)
            {
                foreach (ValueListItem vli in dc.ValueList)
                {
                    if (vli.Value.ToString().Equals(AColumnValueText, StringComparison.Ordinal))
                    {
                        return vli.Text;
                    }

                }
            }
            return "";
        }

        /// <summary>
        /// Removes every task assignment from the money-chart resource with key AKey, going from
        /// the last assigned task down to the first. An unknown key does nothing.
        /// </summary>
        public void ClearAssignedTasksMoney(String AKey)
        {
            ResourceItem SelResource = GetResourceByID(GanttDMoney, AKey);
            if (SelResource != null)
            {
                int i;
                for (i = SelResource.AssignedTasks.Length - 1; i >= 0; i--)
                {
                    SelResource.AssignedTasks[i].RemoveResource(SelResource, true);
                }
                SelResource.Collapse();
                SelResource.Expand();
            }
        }

        /// <summary>
        /// Maps the grid's selected row to a chart item. It returns 0 for a task, 1 for a resource
        /// in the main chart, 2 for a resource in the money chart, and -1 when there is no item or
        /// it is of another type.
        /// </summary>
        public int GetSelectedItemTypeInDG()
        {
            GanttItem ThisItem = null;
            if (GanttDMoney.Visible)
                ThisItem = GanttDMoney.ItemByRowIndex(GanttDGMoney.SelectedRowIndex);
            else
                ThisItem = GanttD.ItemByRowIndex(GanttDG.SelectedRowIndex);
            if (ThisItem != null)
            {
                if (ThisItem.ItemType == GanttItemType.Task) return 0;
                if (ThisItem.ItemType == GanttItemType.Resource)
                {
                    if (GanttDMoney.Visible) return 2;
                    return 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Sets the main chart's start to midnight of the selected task's start date, or to
        /// midnight of MinDate when no task is selected. Codes 0 to 4 set the end one day, week,
        /// month, three months or a year later. For example, code 1 with a task starting at 09:30
        /// on day 14 gives day 14 00:00 to day 21 00:00.
        /// </summary>
        public void SetTimeInterval(Int32 AInterval)
        {

            DateTime StartDate = DateTime.Now;
            String SelKey = GetSelectedItemInDG();
            GanttItem SelItem = GetItemByID(GanttD, SelKey);
            if (SelItem != null && SelItem is TaskItem)
            {
                TaskItem SelTask = SelItem as TaskItem;
                StartDate = new DateTime(SelTask.StartDate.Year, SelTask.StartDate.Month, SelTask.StartDate.Day, 0, 0, 0);
            }
            else
                StartDate = new DateTime(GanttD.MinDate.Year, GanttD.MinDate.Month, GanttD.MinDate.Day, 0, 0, 0);
            GanttD.StartDate = StartDate;
            // The money chart's end is set relative to its own StartDate, which this method does
            // not change. Code -1 only centers the main chart on now, and any other code leaves
            // both end dates unchanged.
            switch (AInterval)
            {
                case -1: GanttD.CenterNow(); break;
                case 0:
                    GanttD.EndDate = GanttD.StartDate.AddDays(1);
                    GanttDMoney.EndDate = GanttDMoney.StartDate.AddDays(1);
                    break;
                case 1:
                    GanttD.EndDate = GanttD.StartDate.AddDays(7);
                    GanttDMoney.EndDate = GanttDMoney.StartDate.AddDays(7);
                    break;
                case 2:
                    GanttD.EndDate = GanttD.StartDate.AddMonths(1);
                    GanttDMoney.EndDate = GanttDMoney.StartDate.AddMonths(1);
                    break;
                case 3:
                    GanttD.EndDate = GanttD.StartDate.AddMonths(3);
                    GanttDMoney.EndDate = GanttDMoney.StartDate.AddMonths(3);
                    break;
                case 4:
                    GanttD.EndDate = GanttD.StartDate.AddYears(1);
                    GanttDMoney.EndDate = GanttDMoney.StartDate.AddYears(1);
                    break;
            }
        }

        /// <summary>
        /// Returns the number of dependencies of the main-chart task with key ATaskToKey, or 0 when
        /// the key is unknown or the item is not a task.
        /// </summary>
        public Int32 GetRelationTaskCount(String ATaskToKey)
        {
            GanttItem ThisItem = GetItemByID(GanttD, ATaskToKey);
            if (ThisItem != null)
            {
                if (ThisItem is TaskItem)
                {
                    return (ThisItem as TaskItem).Dependencies.Count;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns true and fills the outputs only when AIndex is in range and the predecessor task
        /// has an "ind" property. ATaskFrom gets that "ind", ARelationType gets GetTaskRelationInt
        /// of the relation type, and ASoft is true for soft relations. In every other case,
        /// including an in-range index whose predecessor has no "ind", the outputs are "", -1 and
        /// true.
        /// </summary>
        public Boolean GetRelationTaskParamsByIndex(String ATaskToKey, Int32 AIndex, out String ATaskFrom, out Int32 ARelationType, out Boolean ASoft)
        {
            GanttItem ThisItem = GetItemByID(GanttD, ATaskToKey);
            if (ThisItem != null)
            {
                if (ThisItem is TaskItem)
                {
                    TaskItem ThisTaskTo = ThisItem as TaskItem;
                    if (AIndex < ThisTaskTo.Dependencies.Count && AIndex >= 0)
                    {
                        ARelationType = GetTaskRelationInt(ThisTaskTo.Dependencies[AIndex].TaskRelationType, false);
                        if (ThisTaskTo.Dependencies[AIndex].Task.GetProperty("ind") != null)
                        {
                            ATaskFrom = ThisTaskTo.Dependencies[AIndex].Task.GetProperty("ind").ToString();
                            ASoft = (ThisTaskTo.Dependencies[AIndex].TaskRelationMode == TaskRelationModes.Soft);
                            return true;
                        }
                    }
                }
            }
            ATaskFrom = "";
            ARelationType = -1;
            ASoft = true;
            return false;
        }

        /// <summary>
        /// Sorts a range into a code, testing in order: more than 0 and under 2 days gives 0, over
        /// 6 and under 8 days gives 1, a month number one higher with 28 to 31 days gives 2, and
        /// over 85 and under 95 days gives 3. A start month number above the end month number gives
        /// 6, so a 31-day span from month 12 into month 1 gets 6, not 2. After that, a year
        /// difference above 1 gives 5, a year difference of 1 with more than 363 days gives 4, any
        /// other positive span gives 7, and a zero or negative span gives 8.
        /// </summary>
        private Int32 GetTimeInterval(DateTime AStart, DateTime AEnd)
        {
            if (((AEnd - AStart).TotalDays > 0) && ((AEnd - AStart).TotalDays < 2)) return 0;
            if (((AEnd - AStart).TotalDays > 6) && ((AEnd - AStart).TotalDays < 8)) return 1;
            if (((AEnd.Month - AStart.Month) == 1) && ((AEnd - AStart).TotalDays <= 31) && ((AEnd - AStart).TotalDays >= 28)) return 2;
            if (((AEnd - AStart).TotalDays > 85) && ((AEnd - AStart).TotalDays < 95)) return 3;
            if ((AStart.Month - AEnd.Month > 0)) return 6;
            if ((AEnd.Year - AStart.Year > 1)) return 5;
            if (((AEnd.Year - AStart.Year == 1)) && (((AEnd - AStart).TotalDays > 363))) return 4;
            if (((AEnd - AStart).TotalDays > 0)) return 7;
            return 8;
        }

        /// <summary>
        /// Builds the tooltip for a grid row from the main or money chart item whose key is the
        /// row's "ind". The text is a status label, a line break and then a priority label. The
        /// in-perform status returns right after the status, without a priority line. Top and High
        /// share one label, Low and Least share another, and Medium adds nothing after the line
        /// break. The result is an empty string when the item or column is null, the row has no
        /// "ind", or the item is not a task.
        /// </summary>
        private String GetTaskIconsHint(GanttDataGrid AGrid, Gantt AGantt, GanttItem AGi, GanttDataColumn AGc)
        {
            String ThisStr = "";
            if (AGi != null && AGc != null)
            {
                Object ind = AGrid.GetItemProperty(AGi, "ind");
                if (ind != null)
                {
                    GanttItem SelItem = GetItemByID(AGantt, ind.ToString());
                    if (SelItem != null)
                    {
                        if (SelItem is TaskItem)
                        {
                            TaskItem task = SelItem as TaskItem;
                            switch (task.Status)
                            {
                                case TaskItem.TaskStates.Appointed:
                                    ThisStr += "Назначена";
                                    break;
                                case TaskItem.TaskStates.Confirmed:
                                    ThisStr += "Подтверждена";
                                    break;
                                case TaskItem.TaskStates.Delaed:
                                    ThisStr += "Отложена";
                                    break;
                                case TaskItem.TaskStates.Cancelled:
                                    ThisStr += "Отменена";
                                    break;
                                case TaskItem.TaskStates.InPerform:
                                    ThisStr += "Выполнена";
                                    return ThisStr;
                                default:
                                    ThisStr += "Назначена";
                                    break;
                            }
                            ThisStr += "\r\n";
                            switch (task.Priority)
                            {
                                case TaskItem.TaskPriorities.Top:
                                    ThisStr += "Высокий приоритет";
                                    break;
                                case TaskItem.TaskPriorities.High:
                                    ThisStr += "Высокий приоритет";
                                    break;
                                case TaskItem.TaskPriorities.Medium:
                                    break;
                                case TaskItem.TaskPriorities.Low:
                                    ThisStr += "Низкий приоритет";
                                    break;
                                case TaskItem.TaskPriorities.Least:
                                    ThisStr += "Низкий приоритет";
                                    break;
                            }
                        }
                    }
                }
            }
            return ThisStr;
        }

        /// <summary>
        /// Finds the row and column under the pointer. The hash codes of that item and column are
        /// stored, so the hint is updated only when the pointer enters a different cell, not on
        /// every move. Over the "Icons" column (any letter case) a non-empty hint is shown for 3000
        /// ms, and over any other column the hint is hidden. Outside rows or columns nothing
        /// changes, and the stored hash codes are kept.
        /// </summary>
        private void OnHintGanttDG(Gantt AGantt, GanttDataGrid AGanttDG, Int32 AX, Int32 AY)
        {
            GanttItem ThisGanttItemOver = null;
            int NewRow = AGanttDG.RowIndexFromPoint(AY);
            int NewColumn = AGanttDG.ColumnIndexFromPoint(AX);
            if (NewRow >= 0)
                ThisGanttItemOver = AGantt.ItemByRowIndex(NewRow);
            GanttDataColumn ThisGanttColumnOver;
            ThisGanttColumnOver = AGanttDG.ColumnFromPoint(AX);
            if (ThisGanttItemOver != null && ThisGanttColumnOver != null)
            {
                if (mLastHintShowedGridRow != ThisGanttItemOver.GetHashCode() || mLastHintShowedGridColumn != ThisGanttColumnOver.GetHashCode())
                {
                    mLastHintShowedGridRow = ThisGanttItemOver.GetHashCode();
                    mLastHintShowedGridColumn = ThisGanttColumnOver.GetHashCode();

                    if ("Icons".Equals(ThisGanttColumnOver.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        String HintText = GetTaskIconsHint(AGanttDG, AGantt, ThisGanttItemOver, ThisGanttColumnOver);
                        if (HintText != null && HintText != "")
                            HintControl.Show(HintText, AGanttDG, new Point(AX, AY), 3000);
                    }
                    else
                        HintControl.Hide(AGanttDG);
                }
            }
        }

        /// <summary>
        /// Each grid's handler passes its own chart, so hint lookups use the chart that owns that
        /// grid.
        /// </summary>
        private void GanttDG_MouseMove(object sender, MouseEventArgs e)
        {
            OnHintGanttDG(GanttD, GanttDG, e.X, e.Y);
        }

        private void GanttDGMoney_MouseMove(object sender, MouseEventArgs e)
        {
            OnHintGanttDG(GanttDMoney, GanttDGMoney, e.X, e.Y);
        }

        /// <summary>
        /// Uses painting to notice changes to the main chart's range. The host is told the
        /// GetTimeInterval code only when StartDate or EndDate differs from the last values seen
        /// here, and those values are then updated.
        /// </summary>
        private void GanttD_Paint(object sender, PaintEventArgs e)
        {
            if (!(mLastStartDT == GanttD.StartDate) || !(mLastEndDT == GanttD.EndDate))
            {
                mLastStartDT = GanttD.StartDate;
                mLastEndDT = GanttD.EndDate;
                if (m_InterfaceEvents != null)
                    m_InterfaceEvents.OnDateTimeIntervalChanged(GetTimeInterval(GanttD.StartDate, GanttD.EndDate));
            }
        }

        /// <summary>
        /// Keeps its own last-seen dates, so changes to the money chart are reported apart from
        /// changes to the main chart.
        /// </summary>
        private void GanttDMoney_Paint(object sender, PaintEventArgs e)
        {
            if (!(mLastStartDTMoney == GanttDMoney.StartDate) || !(mLastEndDTMoney == GanttDMoney.EndDate))
            {
                mLastStartDTMoney = GanttDMoney.StartDate;
                mLastEndDTMoney = GanttDMoney.EndDate;
                if (m_InterfaceEvents != null)
                    m_InterfaceEvents.OnDateTimeIntervalChanged(GetTimeInterval(GanttDMoney.StartDate, GanttDMoney.EndDate));
            }
        }

        /// <summary>
        /// A right click on a main-chart item that is not selected first clears the selection and
        /// selects only that item, while a right click on a selected item keeps a multi-selection.
        /// The popup request then passes false and the item's "ind".
        /// </summary>
        private void GanttD_ItemClick(object sender, GanttItemMouseEventArgs e)
        {
            if (e.Item != null)
            {
                if (e.Mouse.Button == MouseButtons.Right)
                {
                    if (m_InterfaceEvents != null)
                    {
                        if (!e.Item.Selected)
                        {
                            GanttD.SelectedItems.Clear();
                            GanttD.SelectNone();
                            AddToSelected(e.Item.GetProperty("ind").ToString());
                        }
                        m_InterfaceEvents.OnPopupMenuGanntItem(false, e.Item.GetProperty("ind").ToString());
                    }
                }
            }
        }

        /// <summary>
        /// A money-chart right click leaves the selection alone and asks the host for the popup
        /// with true.
        /// </summary>
        private void GanttDMoney_ItemClick(object sender, GanttItemMouseEventArgs e)
        {
            if (e.Item != null)
            {
                if (e.Mouse.Button == MouseButtons.Right)
                {
                    if (m_InterfaceEvents != null)
                        m_InterfaceEvents.OnPopupMenuGanntItem(true, e.Item.GetProperty("ind").ToString());
                }
            }
        }

        private void GanttDG_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Forwards the selected item's "ind" to the host, and skips items that have no "ind".
        /// </summary>
        private void GanttD_ItemSelected(object sender, GanttItemCancelEventArgs e)
        {
            if (m_InterfaceEvents != null)
            {
                if (e.Item != null)
                    if (e.Item.GetProperty("ind") != null)
                        m_InterfaceEvents.OnDiagramTaskSelected(e.Item.GetProperty("ind").ToString());
            }
        }

        private void GanttDMoney_ItemSelected(object sender, GanttItemCancelEventArgs e)
        {
            if (m_InterfaceEvents != null)
            {
                if (e.Item != null)
                    if (e.Item.GetProperty("ind") != null)
                        m_InterfaceEvents.OnDiagramTaskSelected(e.Item.GetProperty("ind").ToString());
            }
        }

        /// <summary>
        /// Selection changes in either chart produce the same host call, with no chart or item
        /// passed.
        /// </summary>
        private void GanttD_SelectionChanged(object sender)
        {
            if (m_InterfaceEvents != null)
                m_InterfaceEvents.OnDiagramSelectionChanged();
        }

        private void GanttDMoney_SelectionChanged(object sender)
        {
            if (m_InterfaceEvents != null)
                m_InterfaceEvents.OnDiagramSelectionChanged();
        }
    }
}
