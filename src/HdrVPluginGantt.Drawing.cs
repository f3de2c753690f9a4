/*
 * Custom drawing and interaction for a Gantt view made of a diagram (GanttD) and a table (GanttDG)
 * that share panelGantt with a splitter between them. The after-draw handler paints task bars,
 * milestones and officer labels itself, using the shared style object mBFS. Relation arrows are
 * routed as right-angled segments by type in the before-draw handler. That handler also checks
 * each segment against the double-click point that GanttD_MouseDown stores in MDbClick, so a
 * double-click starts editing that relation through tmrEditRelation. The remaining public members
 * switch layouts and columns, hide finished tasks, toggle selection and move items by key through
 * GetItemByID.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RemObjects.Hydra;
using KS.Gantt;
using System.Drawing.Drawing2D;


namespace GanttPlugin
{
    public partial class HdrVPluginGantt : VisualPlugin, IGanttInterface
    {
        /// <summary>
        /// Draws each task item by hand, as a diamond if it is a milestone and otherwise as a
        /// progress-split bar, then writes the OfficerName property to the right of the item. mBFS
        /// is one shared style object whose colour and gloss are changed here on every call, so
        /// each fill sets its own colour just before it runs. Group items only get the name label.
        /// </summary>
        void GanttD_AfterDrawItem(object sender, GanttItemDrawEventArgs e)
        {
            // Horizontal gap between the item's right edge and the officer label; it grows to 5
            // when the item is selected so the label clears the enlarged selection fill.
            int textdelta = 1;
            if (e.Item is TaskItem)
            {
                TaskItem grTask = e.Item as TaskItem;
                if (grTask.IsMilestone)
                {
                    // Working copy of the bounds that the selection highlight can grow without
                    // changing the item itself.
                    Rectangle rect = e.Item.Bounds;
                    // Shifts the diamond 2 px left when not selected; a selected milestone is
                    // drawn unshifted inside its highlight.
                    int deltaMS = -2;
                    if (e.Item.Selected)
                    {
                        textdelta = 5;
                        // Highlight starts 4 px up and left and is 10 px larger, so it extends 6
                        // px past the right and bottom edges.
                        rect.X = rect.X - 4;
                        rect.Y = rect.Y - 4;
                        rect.Height = rect.Height + 10;
                        rect.Width = rect.Width + 10;
                        mBFS.BackgroundStyle.GlossGradient = false;
                        // The four plain foreground colours map to a darker shade for the
                        // selection fill.
                        if (e.Item.FormatStyle.ForegroundStyle.Color == Color.Yellow) mBFS.BackgroundStyle.Color = Color.Gold;
                        else if (e.Item.FormatStyle.ForegroundStyle.Color == Color.Blue) mBFS.BackgroundStyle.Color = Color.DarkBlue;
                        else if (e.Item.FormatStyle.ForegroundStyle.Color == Color.Red) mBFS.BackgroundStyle.Color = Color.Crimson;
                        else if (e.Item.FormatStyle.ForegroundStyle.Color == Color.Green) mBFS.BackgroundStyle.Color = Color.DarkGreen;
                        mBFS.BackgroundStyle.FillRectangle(e.Graphics, rect);
                        deltaMS = 0;
                    }
                    // Diamond fill is the item's foreground colour at alpha 200, so whatever lies
                    // under the item shows through slightly.
                    mBFS.BackgroundStyle.Color = Color.FromArgb(200, e.Item.FormatStyle.ForegroundStyle.Color);
                    mBFS.BorderStyle.Color = Color.Black;
                    //рисуем ромбик
                    Point[] points = {
                         new Point(e.Item.Bounds.X + deltaMS, e.Item.Bounds.Y + e.Item.Bounds.Height / 2),
                         new Point(e.Item.Bounds.X + e.Item.Bounds.Width / 2 + deltaMS, e.Item.Bounds.Y),
                         new Point(e.Item.Bounds.X + e.Item.Bounds.Width + deltaMS, e.Item.Bounds.Y + e.Item.Bounds.Height / 2),
                         new Point(e.Item.Bounds.X + e.Item.Bounds.Width / 2 + deltaMS, e.Item.Bounds.Y + e.Item.Bounds.Height) 
                         };
                    // The four points run left-middle, top-middle, right-middle, bottom-middle of
                    // the bounds, each shifted by deltaMS.
                    mBFS.BackgroundStyle.FillPolygon(e.Graphics, points, e.Item.Bounds);
                }
                else
                {
                    // Non-milestone task: the bar is split into an opaque completed part and a
                    // translucent remainder.
                    Rectangle rect = e.Item.Bounds;
                    mBFS.BackgroundStyle.GlossGradient = false;
                    // Alpha of the remainder, 150 normally and 140 when selected.
                    int alphaundone = 150;
                    if (e.Item.Selected)
                    {
                        alphaundone = 140;
                        textdelta = 5;
                        // Selection frame starts 6 px up and left and is 13 px larger, so it
                        // extends 7 px past the right and bottom.
                        rect.X = rect.X - 6;
                        rect.Y = rect.Y - 6;
                        rect.Height = rect.Height + 13;
                        rect.Width = rect.Width + 13;
                        if (e.Item.FormatStyle.ForegroundStyle.Color == Color.Yellow) mBFS.BackgroundStyle.Color = Color.Gold;
                        else if (e.Item.FormatStyle.ForegroundStyle.Color == Color.Blue) mBFS.BackgroundStyle.Color = Color.DarkBlue;
                        else if (e.Item.FormatStyle.ForegroundStyle.Color == Color.Red) mBFS.BackgroundStyle.Color = Color.Crimson;
                        else if (e.Item.FormatStyle.ForegroundStyle.Color == Color.Green) mBFS.BackgroundStyle.Color = Color.DarkGreen;
                        mBFS.BackgroundStyle.FillRectangle(e.Graphics, rect);
                        //сделать белым
                        mBFS.BackgroundStyle.Color = Color.White;
                        // The bar area is filled white after the frame so the translucent
                        // remainder drawn next is blended over white, not over the darker frame.
                        mBFS.BackgroundStyle.FillRectangle(e.Graphics, e.Item.Bounds);
                    }
                    mBFS.BackgroundStyle.Color = Color.FromArgb(255, e.Item.FormatStyle.ForegroundStyle.Color);
                    rect.X = e.Item.Bounds.X;
                    rect.Y = e.Item.Bounds.Y;
                    // Width of the completed part, taken from the bar width plus 1 and
                    // PercentDone. With width 99 and PercentDone 0.25 it is round(100 * 0.25) = 25
                    // px. Math.Round rounds halves to even by default.
                    int undone = (int)Math.Round((e.Item.Bounds.Width + 1) * grTask.PercentDone);
                    // Both parts are drawn one pixel taller and, together, one pixel wider than
                    // Bounds.
                    rect.Height = e.Item.Bounds.Height + 1;
                    rect.Width = undone;
                    mBFS.BackgroundStyle.FillRectangle(e.Graphics, rect);
                    mBFS.BackgroundStyle.Color = Color.FromArgb(alphaundone, e.Item.FormatStyle.ForegroundStyle.Color);
                    rect.X = e.Item.Bounds.X + undone;
                    rect.Y = e.Item.Bounds.Y;
                    rect.Height = e.Item.Bounds.Height + 1;
                    // The remainder takes the rest of the bar. With the 25 px example it starts at
                    // X + 25 and is 100 - 25 = 75 px wide.
                    rect.Width = e.Item.Bounds.Width + 1 - undone;
                    mBFS.BackgroundStyle.FillRectangle(e.Graphics, rect);
                }
                // The label comes from the item's OfficerName property and is skipped when it
                // equals the placeholder literal.
                string OfficerName = e.Item.GetProperty("OfficerName").ToString();
                if (OfficerName != "[без назначения]")
                {
                    // The font is created and disposed on each draw; the text's top-left point is
                    // at the item's right edge plus textdelta.
                    using (Font font = new Font("Verdana", 8)) e.Graphics.DrawString(OfficerName, font, Brushes.Black, new Point(e.Item.Bounds.Right + textdelta, e.Item.Bounds.Y));
                }
                // The item's own background and border styles are made transparent and Cancel is
                // set, leaving the custom shapes above as the visible rendering.
                e.Item.FormatStyle.BackgroundStyle.Color = Color.Transparent;
                e.Item.FormatStyle.BorderStyle.Color = Color.Transparent;
                e.Cancel = true;
            }
            // Groups keep their normal drawing and only get the officer label, with no extra gap.
            if (e.Item is GroupItem)
            {
                string OfficerName = e.Item.GetProperty("OfficerName").ToString();
                if (OfficerName != "[без назначения]")
                {
                    using (Font font = new Font("Verdana", 8)) e.Graphics.DrawString(OfficerName, font, Brushes.Black, new Point(e.Item.Bounds.Right, e.Item.Bounds.Y));
                }
            }
        }

        #region Common properties and methods

        /// <summary>
        /// Switches the layout. Mode 0 shows only the diagram, mode 1 only the table, and mode 2
        /// both side by side around panelSplitter. Any other value changes nothing.
        /// </summary>
        public void SetTableView(int ATableViewMode)
        {
            switch (ATableViewMode)
            {
                case 0:
                    GanttDG.Visible = false;
                    panelSplitter.Visible = false;
                    GanttD.Visible = true;
                    GanttD.Left = 0;
                    GanttD.Width = panelGantt.Width;
                    break;
                case 1:
                    // Table-only mode resets the diagram range to now through two years ahead
                    // while the diagram is hidden.
                    GanttD.StartDate = DateTime.Now;
                    GanttD.EndDate = DateTime.Now.AddYears(2);
                    GanttD.Refresh();
                    GanttD.Visible = false;
                    panelSplitter.Visible = false;
                    GanttDG.Visible = true;
                    GanttDG.Width = panelGantt.Width;
                    // Table-only mode shows every column, including those hidden by
                    // SetShortlColumnList.
                    SetLongColumnList();
                    break;
                case 2:
                    GanttDG.Visible = true;
                    GanttDG.Left = 0;
                    panelSplitter.Visible = true;
                    // Mode 2 recomputes the date range only when the diagram was hidden, so that
                    // switching from table-only mode replaces the two-year range set there.
                    if (!GanttD.Visible) {
                        SetGanttMaxMinDateRange();
                    }
                    GanttD.Visible = true;
                    // The diagram fills everything right of the splitter and the table takes the
                    // space left of it, so the splitter position decides the split.
                    GanttD.Left = panelSplitter.Left + panelSplitter.Width;
                    GanttD.Width = panelGantt.Width - GanttD.Left;
                    GanttDG.Width = panelSplitter.Left;
                    break;
            }
        }

        /// <summary>
        /// Hides column 0 and every column from index 5 on, leaving columns 1 to 4 visible. Column
        /// 0 must exist, because it is indexed without a count check.
        /// </summary>
        public void SetShortlColumnList()
        {
            GanttDG.TaskColumns[0].Visible = false;
            for (int i = 5; i < GanttDG.TaskColumns.Count; i++)
                GanttDG.TaskColumns[i].Visible = false;
        }

        /// <summary>
        /// Counterpart of SetShortlColumnList that makes the same columns visible again.
        /// </summary>
        void SetLongColumnList()
        {
            GanttDG.TaskColumns[0].Visible = true;
            for (int i = 5; i < GanttDG.TaskColumns.Count; i++)
                GanttDG.TaskColumns[i].Visible = true;
        }

        /// <summary>
        /// Shows or hides only tasks whose PercentDone is exactly 1. Other tasks keep their
        /// visibility whatever AEnabled is.
        /// </summary>
        public void SetDoneTasksView(bool AEnabled)
        {
            for (int i = 0; i < GanttD.Tasks.Count; i++)
            {
                TaskItem task = GanttD.Tasks[i];
                if (task.PercentDone == 1)
                {
                    task.Visible = AEnabled;
                }
            }
        }

        /// <summary>
        /// Stores the point of a left double-click for the relation hit test in
        /// GanttD_BeforeDrawRelation; any other press resets it to (0,0).
        /// </summary>
        void GanttD_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Clicks == 2) && (e.Button == MouseButtons.Left))
            {
                MDbClick.X = e.X;   // saves the location of MouseDown
                MDbClick.Y = e.Y;
                // Repainting makes every relation pass through BeforeDrawRelation again, which is
                // where the stored point is tested.
                GanttD.Invalidate();
            }
            else
            {
                // (0,0) is what MDbClick.IsEmpty reports as no pending double-click, so
                // IsDbClickOnRelation returns false at once.
                MDbClick.X = 0;
                MDbClick.Y = 0;
            }
            GanttD.Invalidate();
        }

        void GanttD_MouseMove(object sender, MouseEventArgs e)
        {
        

        }

        /// <summary>
        /// Tests whether the stored double-click lies on one axis-aligned relation segment. AResult
        /// works as an accumulator across all segments of one relation: once true it stays true.
        /// Diagonal segments never match.
        /// </summary>
        void IsDbClickOnRelation(System.Drawing.Point AStartP, System.Drawing.Point AEndP, ref bool AResult)
        {
            if (AResult == true) return;
            // No pending double-click means no hit.
            if (MDbClick.IsEmpty) { AResult = false; return; }
            if (AStartP.X == AEndP.X) // для вертикального соединительного отрезка
            {
                // The endpoints are swapped so that AStartP is the upper end, letting the range
                // test use a single order.
                if (AStartP.Y > AEndP.Y) { System.Drawing.Point TempP = AEndP; AEndP = AStartP; AStartP = TempP; }
                // Hit means within 2 px horizontally of the line and strictly between its ends.
                // For a segment from (100,40) to (100,10), after the swap a click at (102,25)
                // gives |2| < 3 and 10 < 25 < 40, so it hits.
                AResult = ((Math.Abs(MDbClick.X - AEndP.X) < 3) && (MDbClick.Y > AStartP.Y) && (MDbClick.Y < AEndP.Y));
            }
            else
            {
                if (AStartP.Y == AEndP.Y) // для горизонтального отрезка
                {
                    if (AStartP.X > AEndP.X) { System.Drawing.Point TempP = AEndP; AEndP = AStartP; AStartP = TempP; }
                    // Same test for a horizontal segment, within 2 px vertically and strictly
                    // between the left and right ends.
                    AResult = ((Math.Abs(MDbClick.Y - AEndP.Y) < 3) && (MDbClick.X > AStartP.X) && (MDbClick.X < AEndP.X));
                }
                else // остальные случаи - результат = не двойной клик
                    AResult = false;
            }
        }

        /// <summary>
        /// Draws each relation between e.Item1 and e.Item2 as right-angled blue segments, routed by
        /// the relation type. Only the last segment carries the bigArrow end cap. Each segment is
        /// hit-tested against the stored double-click. p1 and p2 are fields reused as the running
        /// segment ends, so the order of assignments decides every line.
        /// </summary>
        void GanttD_BeforeDrawRelation(object sender, GanttRelationDrawEventArgs e)
        {
            // A new 2 px pen is made for each relation and disposed at the end; setting its end
            // cap only affects segments drawn after that point.
            Pen p = new Pen(Color.Blue, 2);
            string from = e.Item1.GetProperty("ind").ToString();
            string to = e.Item2.GetProperty("ind").ToString();
            // The type is looked up with the target id first and the source id second.
            int reltype = GetRelationType(to, from);
            bool dbClickOnRelation = false;
            // Type 2 keeps the default arrow only for types other than 0 to 3; each of those four
            // branches sets Cancel after drawing its own route.
            if (reltype == 2) //Fishbone 
            {
                // When Item2 ends more than 19 px right of Item1's end, the route leaves Item1's
                // right edge and turns down into Item2.
                if (e.Item2.Bounds.Right - e.Item1.Bounds.Right > 19)
                {
                    //горизонтальный вверх
                    p1.X = e.Item1.Bounds.Right;
                    // Relation lines attach at Bounds.Y + 8; some arrows end at Bounds.Y + 16
                    // instead.
                    p1.Y = e.Item1.Bounds.Y + 8;
                    // If Item2 starts right of Item1's end, the turn is at Item2's start;
                    // otherwise it is 6 px past Item1's end.
                    if (e.Item2.Bounds.X > e.Item1.Bounds.Right)
                        p2.X = e.Item2.Bounds.X;
                    else
                        p2.X = p1.X + 6;
                    p2.Y = p1.Y;
                    e.Graphics.DrawLine(p, p1, p2);
                    IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                    //вертикальный вниз
                    p1.X = p2.X;
                    // The vertical leg stops at Item2's top when Item2 starts right of Item1,
                    // otherwise at Y + 16 of Item2.
                    if (e.Item2.Bounds.X > e.Item1.Bounds.X)
                        p1.Y = e.Item2.Bounds.Y;
                    else
                        p1.Y = e.Item2.Bounds.Y + 16;

                    //Draw the arrow
                    p.CustomEndCap = bigArrow;

                    e.Graphics.DrawLine(p, p2, p1);
                    IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);
                }
                else
                {
                    if (e.Item1.Bounds.X < e.Item2.Bounds.X) //1 левее, Fishbone на растояние err - вариант 1
                    {
                        // Item1 is left of Item2. With a gap over 20 px the line drops 12 px
                        // before Item2's start and then runs right into it.
                        if (e.Item2.Bounds.X - e.Item1.Bounds.X > 20)
                        {
                            //вертикальный вниз
                            p1.X = e.Item2.Bounds.X - 12;
                            // The descent starts at Y + 16 of Item1 and turns at Y + 8 of Item2.
                            p1.Y = e.Item1.Bounds.Y + 16;
                            p2.X = p1.X;
                            p2.Y = e.Item2.Bounds.Y + 8;
                            e.Graphics.DrawLine(p, p1, p2);
                            IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                            //горизонтальный вправо
                            p1.Y = p2.Y;
                            p1.X = e.Item2.Bounds.X;

                            p.CustomEndCap = bigArrow;
                            e.Graphics.DrawLine(p, p2, p1);
                            IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);
                        }
                        else // второй вариант вокруг блока
                        {
                            //горизонтальный влево
                            p1.X = e.Item1.Bounds.X;
                            // With a gap of 20 px or less the line leaves Item1's start going 10
                            // px left, drops to Item2's level, then runs right to Item2's start.
                            p1.Y = e.Item1.Bounds.Y + 8;
                            p2.X = e.Item1.Bounds.X - 10;
                            p2.Y = p1.Y;
                            e.Graphics.DrawLine(p, p1, p2);
                            IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                            //вертикальный вниз
                            p1.X = p2.X;
                            p1.Y = e.Item2.Bounds.Y + 8;
                            e.Graphics.DrawLine(p, p2, p1);
                            IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);
                            //горизонтальный вправо
                            p2.X = e.Item2.Bounds.X;
                            p2.Y = p1.Y;

                            p.CustomEndCap = bigArrow;
                            e.Graphics.DrawLine(p, p1, p2);
                            IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                        }
                    }
                    else //1 правее, Fishbone на растояние err
                    {
                        // Item1 is at or right of Item2's start. With more than 20 px between
                        // starts the line runs left to 6 px past Item2's start and drops to
                        // Item2's Y + 16.
                        if (e.Item1.Bounds.X - e.Item2.Bounds.X > 20)
                        {
                            // горизонтальный вправо

                            p1.X = e.Item1.Bounds.X;
                            p1.Y = e.Item1.Bounds.Y + 8;
                            p2.X = e.Item2.Bounds.X + 6;
                            p2.Y = p1.Y;

                            e.Graphics.DrawLine(p, p1, p2);
                            IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                            //вертинкальный вниз					
                            p1.X = p2.X;
                            p1.Y = e.Item2.Bounds.Y + 16;

                            p.CustomEndCap = bigArrow;
                            e.Graphics.DrawLine(p, p2, p1);
                            IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);
                        }
                        else //1 правее, Fishbone на растояние <= 20
                        {
                            //горизонтальный вправо
                            p1.X = e.Item1.Bounds.X;
                            // With starts 20 px or less apart the line goes to 12 px before
                            // Item2's start, drops, then runs right into Item2's start.
                            p1.Y = e.Item1.Bounds.Y + 8;
                            p2.X = e.Item2.Bounds.X - 12;
                            p2.Y = p1.Y;
                            e.Graphics.DrawLine(p, p1, p2);
                            IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                            //вертинкальный вниз					
                            p1.X = p2.X;
                            p1.Y = e.Item2.Bounds.Y + 8;
                            e.Graphics.DrawLine(p, p2, p1);
                            IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);
                            //горизонтальный вправо
                            p2.Y = p1.Y;
                            p2.X = e.Item2.Bounds.X;
                            p.CustomEndCap = bigArrow;
                            e.Graphics.DrawLine(p, p1, p2);
                            IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                        }
                    }

                }
                e.Cancel = true;
            }
            // Start-to-start routing.
            if (reltype == 3) //Начало-Начало
            {
                // When Item1 starts more than 20 px right of Item2, the line runs left from
                // Item1's start to Item2.X + 10 and drops to Item2's Y + 16.
                if ((e.Item1.Bounds.X > e.Item2.Bounds.X) && (Math.Abs(e.Item1.Bounds.X - e.Item2.Bounds.X) > 20))
                {
                    p1.X = e.Item1.Bounds.X;
                    p1.Y = e.Item1.Bounds.Y + 8;
                    p2.X = e.Item2.Bounds.X + 10;
                    p2.Y = p1.Y;
                    e.Graphics.DrawLine(p, p1, p2);
                    IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                    p.CustomEndCap = bigArrow;
                    p1.X = p2.X;
                    p1.Y = e.Item2.Bounds.Y + 16;
                    e.Graphics.DrawLine(p, p2, p1);
                    IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);
                }
                else
                {
                    // When the starts are under 40 px apart, a first horizontal leg goes to 14 px
                    // before Item2's start. Otherwise there is no such leg and the vertical starts
                    // 10 px inside Item1.
                    if (Math.Abs(e.Item1.Bounds.X - e.Item2.Bounds.X) < 40)
                    {
                        p1.X = e.Item1.Bounds.X;
                        p1.Y = e.Item1.Bounds.Y + 8;
                        p2.X = e.Item2.Bounds.X - 14;
                        p2.Y = e.Item1.Bounds.Y + 8;
                        e.Graphics.DrawLine(p, p1, p2);
                        IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                    }
                    else
                    {
                        // Example: Item1.X = 100 and Item2.X = 300 give 200 px apart, so p2 =
                        // (110, Item1.Y + 8). The line drops to Item2.Y + 8 and then runs right to
                        // x = 300.
                        p2.X = e.Item1.Bounds.X + 10;
                        p2.Y = e.Item1.Bounds.Y + 8;
                    }
                    // Shared tail of both sub-cases: drop to Item2's line level, then arrow right
                    // into Item2's start.
                    p1.X = p2.X;
                    p1.Y = e.Item2.Bounds.Y + 8;
                    e.Graphics.DrawLine(p, p2, p1);
                    IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);
                    p2.Y = p1.Y;
                    p2.X = e.Item2.Bounds.X;
                    p.CustomEndCap = bigArrow;
                    e.Graphics.DrawLine(p, p1, p2);
                    IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                }
                e.Cancel = true;
            }
            // End-to-end routing.
            if (reltype == 1) // Конец-Конец
            {
                // When the two bars overlap horizontally and Item1 ends no more than 20 px before
                // Item2's end, the line goes out 15 px past the later end, drops, and comes back
                // left to Item2's end.
                if ((e.Item1.Bounds.X < e.Item2.Bounds.Right) && (e.Item1.Bounds.Right > e.Item2.Bounds.Right - 20))
                {
                    //горизонтальный вправо
                    p1.X = e.Item1.Bounds.Right;
                    p1.Y = e.Item1.Bounds.Y + 8;
                    if (e.Item1.Bounds.Right > e.Item2.Bounds.Right)
                        p2.X = e.Item1.Bounds.Right + 15;
                    else
                        p2.X = e.Item2.Bounds.Right + 15;
                    p2.Y = p1.Y;
                    e.Graphics.DrawLine(p, p1, p2);
                    IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                    //вертикальный вниз
                    p1.X = p2.X;
                    p1.Y = e.Item2.Bounds.Y + 8;
                    e.Graphics.DrawLine(p, p2, p1);
                    IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);
                    //горизонтальный влево
                    p2.Y = p1.Y;
                    p2.X = e.Item2.Bounds.Right;
                    p.CustomEndCap = bigArrow;
                    e.Graphics.DrawLine(p, p1, p2);
                    IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                }
                else
                {
                    // Otherwise the line starts at Item1's end if Item1 starts first, else at
                    // Item1's start, and runs to 10 px before Item2's end.
                    if (e.Item1.Bounds.X < e.Item2.Bounds.X)
                        p1.X = e.Item1.Bounds.Right;
                    else
                        p1.X = e.Item1.Bounds.X;
                    p1.Y = e.Item1.Bounds.Y + 8;
                    p2.X = e.Item2.Bounds.Right - 10;
                    p2.Y = p1.Y;
                    e.Graphics.DrawLine(p, p1, p2);
                    IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);

                    p1.X = p2.X;
                    // The drop stops at Item2's top if Item2 starts later, else at Item2's Y + 16.
                    if (e.Item1.Bounds.X < e.Item2.Bounds.X)
                        p1.Y = e.Item2.Bounds.Y;
                    else
                        p1.Y = e.Item2.Bounds.Y + 16;
                    p.CustomEndCap = bigArrow;
                    e.Graphics.DrawLine(p, p2, p1);
                    IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);
                }
                e.Cancel = true;
            }
            // End-to-start routing, with three variants.
            if (reltype == 0) // Конец-Начало возможны 3 случая
            {
                /* Вариант 1 и стандартный : присутствие отрезка Вправо-Вниз-Влево */
                if ((Math.Abs(e.Item1.Bounds.Right - e.Item2.Bounds.Right) < 30) || ((e.Item2.Bounds.Width < 20) & (e.Item2.Bounds.X > e.Item1.Bounds.Right)))
                {
                    p1.X = e.Item1.Bounds.Right;
                    p1.Y = e.Item1.Bounds.Y + 8;
                    p2.X = e.Item2.Bounds.Right + 15;
                    p2.Y = e.Item1.Bounds.Y + 8;
                    e.Graphics.DrawLine(p, p1, p2);
                    IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);

                    p1.X = p2.X;
                    p1.Y = e.Item2.Bounds.Y + 8;
                    e.Graphics.DrawLine(p, p2, p1);
                    IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);

                    p2.Y = p1.Y;
                    p2.X = e.Item2.Bounds.Right;

                    p.CustomEndCap = bigArrow;
                    e.Graphics.DrawLine(p, p1, p2);
                    IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                }
                else
                    /* Вариант 2: присутствие отрезка Вправо-Вниз*/
                    if (e.Item1.Bounds.Right < e.Item2.Bounds.Right)
                    {
                        p2.X = e.Item1.Bounds.Right - 10;
                        p2.Y = e.Item1.Bounds.Y + 8;
                        p1.X = e.Item2.Bounds.Right - 10;
                        p1.Y = p2.Y;
                        e.Graphics.DrawLine(p, p2, p1);
                        IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);

                        p2.Y = e.Item2.Bounds.Y;
                        p2.X = p1.X;

                        p.CustomEndCap = bigArrow;
                        e.Graphics.DrawLine(p, p1, p2);
                        IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                    }
                    else
                    { //Вариант 3: вниз-влево
                        // Variant 3: drop from 10 px inside Item1's end to Item2's level, then an
                        // arrow left to Item2's end.
                        p2.X = e.Item1.Bounds.Right - 10;
                        p2.Y = e.Item1.Bounds.Y + 8;
                        p1.X = p2.X;
                        p1.Y = e.Item2.Bounds.Y + 8;
                        e.Graphics.DrawLine(p, p2, p1);
                        IsDbClickOnRelation(p2, p1, ref dbClickOnRelation);

                        p2.Y = p1.Y;
                        p2.X = e.Item2.Bounds.Right;

                        p.CustomEndCap = bigArrow;
                        e.Graphics.DrawLine(p, p1, p2);
                        IsDbClickOnRelation(p1, p2, ref dbClickOnRelation);
                    }
                e.Cancel = true;
            }
            // The pen is released on every path, including relation types this handler does not
            // draw.
            p.Dispose();
            // On a hit the stored point is cleared first, so later relations painted in the same
            // pass cannot match too. The two ids are kept for the timer, which starts the edit
            // after painting.
            if (dbClickOnRelation)
            {
                MDbClick.X = 0;
                MDbClick.Y = 0;
                m_EditRelationFromAct = from;
                m_EditRelationToAct = to;
                tmrEditRelation.Enabled = true;

            }
        }

        /// <summary>
        /// Looks up the item by key and, for task items only, sets the milestone flag and stores
        /// the same value in the IsMilestone property so both stay in step. Missing keys and
        /// non-task items are ignored.
        /// </summary>
        public void SetActionAsMilestone(string AKey, bool AIsMileStone)
        {
            GanttItem item = GetItemByID(GanttD, AKey);
            if ((item != null) && (item is TaskItem))
            {
                (item as TaskItem).IsMilestone = AIsMileStone;
                (item as TaskItem).SetProperty("IsMilestone", AIsMileStone);
            }
        }

        public bool IsTableEditing()
        {
            // Reports whether a table cell is currently being edited.
            return GanttDG.IsEditing;
        }

        public void TableEditingCancel()
        {
            // Passes false to the table's EndEdit to end the current edit.
            GanttDG.EndEdit(false);
        }
        

        /// <summary>
        /// Toggles the selection of the item with the given key rather than only adding it, so
        /// calling it on a selected item deselects it. A key that is not found does nothing.
        /// </summary>
        public void AddToSelected(string AActionKey)
        {
            GanttItem item = GetItemByID(GanttD, AActionKey);
            if (item != null)
            {
                if (item.Selected)
                {
                    item.Selected = false;
                }
                else
                {
                   item.Selected = true;
                }
            }
        }

        /// <summary>
        /// Reports whether the table holds keyboard focus.
        /// </summary>
        public bool IsTableFocused()
        {
            return GanttDG.Focused;
        }

        /// <summary>
        /// Reports whether the diagram holds keyboard focus.
        /// </summary>
        public bool IsDiagramFocused()
        {
            return GanttD.Focused;
        }

        string GanttD_ItemTooltip(object sender, GanttItemEventArgs e)
        {
            // Tooltip is the item text, a line break, and the start and end dates in the current
            // culture's short date format.
            return e.Item.Text + "\n" + e.Item.StartDate.ToShortDateString() + " - " + e.Item.EndDate.ToShortDateString();

        }

        /// <summary>
        /// True when GetItemByID finds an item with the key in the diagram.
        /// </summary>
        public bool IsActionExist(string AKey)
        {
            GanttItem item = GetItemByID(GanttD, AKey);
            return (item != null);

        }

        void GanttD_DeletingItem(object sender, GanttItemCancelEventArgs e)
        {
            // Reports the deleted item's "ind" value to the host through m_InterfaceEvents; the
            // deletion itself is not cancelled here.
            m_InterfaceEvents.OnItemDeleted(e.Item.GetProperty("ind").ToString());
        }

        /// <summary>
        /// Returns true only for an existing group with no children, and in that case also removes
        /// that group from the diagram. Missing keys and non-group items return false and change
        /// nothing.
        /// </summary>
        public bool IsGroupWithoutChilds(string AKey)
        {

            GanttItem item = GetItemByID(GanttD, AKey);
            if ((item != null) && (item is GroupItem))
            {
                bool result = (item as GroupItem).ChildCount == 0;
                if (result) GanttD.Groups.Remove(item as GroupItem);
                return result;
            }
            else return false;
        }

        /// <summary>
        /// Moves a task to a new parent inside a BeginUpdate/EndUpdate pair; EndUpdate runs on
        /// every normal path because there is no early return. The task is first detached from its
        /// current parent by key. An empty ANewParent makes it a top-level task. Otherwise the
        /// target becomes a group if it is a task, and the task is added as its child. Non-task
        /// items are not moved.
        /// </summary>
        public void MoveToNewParent(string AKey, string ANewParent)
        {
            BeginUpdate();
            GanttItem item = GetItemByID(GanttD, AKey);
            GanttItem newparent = GetItemByID(GanttD, ANewParent);            
            if (item != null)
            {                
                if (item is TaskItem)
                {
            
                    if ((item as TaskItem).ParentItem != null)
                        (item as TaskItem).ParentItem.RemoveChild(item.Key);
                    {
                        if (ANewParent == "") GanttD.AddTask(item as TaskItem);
                        else
                        {
                            if (newparent is TaskItem)
                                newparent = ConvertActionToGroup(GanttD, newparent as TaskItem);
                            if (newparent is GroupItem)
                                (newparent as GroupItem).AddChild(item);
                        }
                    }                    
                }
            }  
            EndUpdate();
        }
        #endregion
    }
}
