/*
 * Exposes the Gantt plugin's items, resources, grid columns and task relations to a host as plain
 * strings, ints and OLE Automation date doubles. Two charts, GanttD and GanttDMoney, hold items
 * under the same keys. Most item setters look the key up in both and write only when it is found
 * in both, so the charts stay in step. Item getters read GanttD alone. Priority, status and
 * relation types cross the interface as small int codes, and each setter's code table matches its
 * getter's. Relation changes go through CreateRelationTasks and DeleteRelationTasks once per
 * chart.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using RemObjects.Hydra;
using RemObjects.Hydra.CrossPlatform;
using KS.Gantt;

namespace GanttPlugin
{
    public partial class HdrVPluginGantt : VisualPlugin, IGanttInterface, IHYCrossPlatformInterface
    {
        /// <summary>
        /// Returns a property of the GanttD item with key AKey as text, or "" when the item, the
        /// key or the property is missing. "Text" and "PercentDone" are handled specially; any
        /// other key is read from the item's property bag with ToString.
        /// </summary>
        public string GetItemPropertyText(string AKey, string APropertyKey)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            if ((LItem != null) && (APropertyKey != null))
            {
                if ( APropertyKey.Equals("Text", StringComparison.Ordinal) )
                {
                    return LItem.Text;
                }
                else
                if ( APropertyKey.Equals("PercentDone", StringComparison.Ordinal) )
                {
                    // PercentDone is stored as a fraction and returned as a percentage, so 0.5
                    // comes back as "50". For any item that is not a TaskItem, the value comes
                    // from GetGroupPercentDone on the item cast to GroupItem.
                    if ( LItem is TaskItem )
                       return ((LItem as TaskItem).PercentDone * 100).ToString();
                    else
                       return (GetGroupPercentDone(LItem as GroupItem) * 100).ToString();
                }
                else
                if (  LItem.GetProperty(APropertyKey) != null )
                {
                    return LItem.GetProperty(APropertyKey).ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// The value stored under APropertyKey must be a boxed bool, or the cast throws. A missing
        /// item, a null key or an unset property all give false.
        /// </summary>
        public bool GetItemPropertyBoolean(string AKey, string APropertyKey)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            if ((LItem != null) && (APropertyKey != null))
            {
                if (LItem.GetProperty(APropertyKey) != null)
                {
                    if ((bool)(LItem.GetProperty(APropertyKey))) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shared by the work and money resource getters through AGanttD. "Text" reads the
        /// resource's Text; any other key is read from its property bag. A miss of any kind gives
        /// "".
        /// </summary>
        public string GetResourcePropertyTextG(Gantt AGanttD, string AKey, string APropertyKey)
        {
            ResourceItem LItem = GetResourceByID(AGanttD, AKey);
            if ((LItem != null) && (APropertyKey != null))
            {
                if (APropertyKey.Equals("Text", StringComparison.Ordinal))
                {
                    return LItem.Text;
                }
                else
                if (LItem.GetProperty(APropertyKey) != null)
                {
                    return LItem.GetProperty(APropertyKey).ToString();
                }
            }
            return "";
        }

        public string GetResourcePropertyText(string AKey, string APropertyKey)
        {
            return GetResourcePropertyTextG(GanttD, AKey, APropertyKey);
        }
        
        public string GetResourcePropertyTextMoney(string AKey, string APropertyKey)
        {
            return GetResourcePropertyTextG(GanttDMoney, AKey, APropertyKey);
        }

        /// <summary>
        /// Reads the task at position AIndex in GanttD.Tasks rather than by key. An index outside
        /// 0..Count-1 gives "", so a host can walk indices without first asking for the count.
        /// </summary>
        public string GetTaskPropertyTextByIndex(int AIndex, string APropertyKey)
        {
            if ((AIndex >= 0) && (AIndex < GanttD.Tasks.Count) && (APropertyKey != null))
            {
                TaskItem LTaskItem = GanttD.Tasks[AIndex];
                if (LTaskItem != null)
                {
                    if (APropertyKey.Equals("Text", StringComparison.Ordinal))
                    {
                        return LTaskItem.Text;
                    }
                    else
                    if (APropertyKey.Equals("PercentDone", StringComparison.Ordinal))
                    {
                        // Same fraction-to-percent scaling as in GetItemPropertyText, for example
                        // 0.25 becomes "25".
                        return (LTaskItem.PercentDone * 100).ToString();
                    }
                    else
                    if (LTaskItem.GetProperty(APropertyKey) != null)
                    {
                        return LTaskItem.GetProperty(APropertyKey).ToString();
                    }
                }
            }
            return "";
        }


        /// <summary>
        /// Works out the end date an item is drawn with: the later of its planned finish and its
        /// actual finish. Each is turned into an OA double, with 0 standing for "not set". If both
        /// are missing, the current time is used.
        /// </summary>
        private DateTime GetActualItemEndDateTime(GanttItem AItem)
        {
            double LOADateFinish = 0, LOADateActualFinish = 0;
            if (AItem.GetProperty("PlanedFinish") != null) LOADateFinish = ((DateTime)AItem.GetProperty("PlanedFinish")).ToOADate();
            if (AItem.GetProperty("FactEndTime") != null) LOADateActualFinish = ((DateTime)AItem.GetProperty("FactEndTime")).ToOADate();
            // Example: if the planned finish is two days before the actual finish, Max picks the
            // actual finish. With only one of them set, the 0 of the other loses.
            double LOADateTask = Math.Max(LOADateFinish, LOADateActualFinish);
            // A date that converts to exactly 0, the OA epoch, is treated the same as an unset
            // property here.
            if (LOADateTask == 0) LOADateTask = DateTime.Now.ToOADate();
            return DateTime.FromOADate(LOADateTask);
        }
       

        /// <summary>
        /// ADate is an OLE Automation date: whole days plus a fraction of a day, so a fraction of
        /// .25 is 6 hours. Nothing is written unless the key exists on both charts.
        /// </summary>
        public void SetItemPropertyDateTime(string AKey, string APropertyKey, double ADate)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            GanttItem LItemMoney = GetItemByID(GanttDMoney, AKey);
            DateTime date = DateTime.FromOADate(ADate);

            
            if ((LItem !=null) && (LItemMoney !=null) )
            {
                // "StartDate" and "StartTime" both go to the item's StartDate, so there is no
                // separate start time.
                if  ( APropertyKey.Equals("StartDate",StringComparison.Ordinal) )
                {
                      LItem.StartDate = date;
                      LItemMoney.StartDate = date;
                }
                else
                if  ( APropertyKey.Equals("StartTime",StringComparison.Ordinal) ) 
                {
                      LItem.StartDate = date;
                      LItemMoney.StartDate = date;
                }
                else
                if (APropertyKey.Equals("PlanedFinish", StringComparison.Ordinal))
                {
                     // The planned finish is written under both the date and the time key, so
                     // either key reads back the same stored value.
                     LItem.SetProperty("PlanedFinish",date);
                     LItemMoney.SetProperty("PlanedFinish", date);
                     LItem.SetProperty("PlanedFinishTime", date);
                     LItemMoney.SetProperty("PlanedFinishTime", date);
                     // Each property must be set before GetActualItemEndDateTime runs, because it
                     // reads them back to pick the later finish. The money item's EndDate is also
                     // computed from the GanttD item, whose properties were just given the same
                     // values.
                     LItem.EndDate = GetActualItemEndDateTime(LItem);
                     LItemMoney.EndDate = GetActualItemEndDateTime(LItem);
                }
                else
                if (APropertyKey.Equals("FactEndTime", StringComparison.Ordinal))
                {
                     LItem.SetProperty(APropertyKey, date);
                     LItemMoney.SetProperty(APropertyKey, date);
                     LItem.EndDate = GetActualItemEndDateTime(LItem);
                     LItemMoney.EndDate = GetActualItemEndDateTime(LItem);
                }
                else
                if (APropertyKey.Equals("FactEndDate", StringComparison.Ordinal))
                {
                     LItem.SetProperty(APropertyKey, date);
                     LItemMoney.SetProperty(APropertyKey, date);
                     // GetActualItemEndDateTime reads only "FactEndTime". The actual end date is
                     // therefore copied there too, or it would not move the bar's end.
                     LItem.SetProperty("FactEndTime", date);
                     LItemMoney.SetProperty("FactEndTime", date);
                     LItem.EndDate = GetActualItemEndDateTime(LItem);
                     LItemMoney.EndDate = GetActualItemEndDateTime(LItem);
                }
                else
                {
                    // Any other key is stored as a DateTime in both items' property bags with no
                    // effect on drawing.
                    LItem.SetProperty(APropertyKey, date);
                    LItemMoney.SetProperty(APropertyKey, date);
                }
            }
        }

        /// <summary>
        /// Returns an OA date double, or 0 when the item or property is missing. "PlanedFinish" and
        /// "PlanedFinishTime" return EndDate rather than the stored property. After
        /// SetItemPropertyDateTime, they therefore give the later of the planned and actual finish.
        /// </summary>
        public double GetItemPropertyDateTime(string AKey, string APropertyKey)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            if (LItem != null)
            {
                if (APropertyKey.Equals("StartDate", StringComparison.Ordinal))
                {
                    return LItem.StartDate.ToOADate();
                }
                else
                if (APropertyKey.Equals("PlanedFinish", StringComparison.Ordinal))
                {
                    return LItem.EndDate.ToOADate();
                }
                else
                if (APropertyKey.Equals("StartTime", StringComparison.Ordinal))
                {
                    return LItem.StartDate.ToOADate();
                }
                else
                if (APropertyKey.Equals("PlanedFinishTime", StringComparison.Ordinal))
                {
                    return LItem.EndDate.ToOADate();
                }
                else
                if (LItem.GetProperty(APropertyKey) != null)
                {
                    // A property read through this path must hold a DateTime; any other stored
                    // type makes the cast throw.
                    DateTime date = (DateTime)LItem.GetProperty(APropertyKey);
                    return date.ToOADate();
                }
            }
            return 0;
        }

        /// <summary>
        /// The index-based form of GetItemPropertyDateTime, over GanttD.Tasks. Only "StartDate" and
        /// "PlanedFinish" are mapped to the bar dates here. An out-of-range index gives 0.
        /// </summary>
        public double GetTaskPropertyDateTimeByIndex(int AIndex, string APropertyKey)
        {
            if ((AIndex >= 0) && (AIndex < GanttD.Tasks.Count))
            {
                TaskItem LTaskItem = GanttD.Tasks[AIndex];
                if (LTaskItem != null)
                {
                    if (APropertyKey.Equals("StartDate", StringComparison.Ordinal))
                    {
                        return LTaskItem.StartDate.ToOADate();
                    }
                    else
                    if (APropertyKey.Equals("PlanedFinish", StringComparison.Ordinal))
                    {
                        return LTaskItem.EndDate.ToOADate();
                    }
                    else
                    if (LTaskItem.GetProperty(APropertyKey) != null)
                    {
                        DateTime date = (DateTime)LTaskItem.GetProperty(APropertyKey);
                        return date.ToOADate();
                    }
                }
            }
            return 0;
        }


        /// <summary>
        /// Writes a text property on the resource with key AKey in AGanttD. A null AText is stored
        /// as "", so later reads never see null from this path.
        /// </summary>
        public void SetResourcePropertyTextG(Gantt AGanttD, string AKey, string APropertyKey, string AText)
        {
            ResourceItem LItem = GetResourceByID(AGanttD, AKey);
            if ((LItem != null) && (APropertyKey != null))
            {
                // "Text" and "Resource" are two names for the same field, the resource's displayed
                // Text.
                if (APropertyKey.Equals("Text", StringComparison.Ordinal) || APropertyKey.Equals("Resource", StringComparison.Ordinal)) 
                {
                    if (AText == null) LItem.Text = ""; else LItem.Text = AText;
                }
                else
                if ( APropertyKey.Equals("Role", StringComparison.Ordinal) )
                {
                    if (AText == null) LItem.Role = ""; else LItem.Role = AText;
                 }
                else
                {
                    if (AText == null) LItem.SetProperty(APropertyKey, ""); else LItem.SetProperty(APropertyKey, AText);
                }
                
            }
        }

        public void SetResourcePropertyText(string AKey, string APropertyKey, string AText)
        {
            SetResourcePropertyTextG(GanttD, AKey, APropertyKey, AText);
        }
        
        public void SetResourcePropertyTextMoney(string AKey, string APropertyKey, string AText)
        {
            SetResourcePropertyTextG(GanttDMoney, AKey, APropertyKey, AText);
        }
  

        /// <summary>
        /// Copies the bitmap behind the GDI handle AhBitmap, passed as an int, into imList. It
        /// returns the new image's index, which is what SetImageIndex expects: the first image
        /// added gets 0, the next 1.
        /// </summary>
        public int AddImage(int AhBitmap, bool Transparent)
        {
            Bitmap LImage = Bitmap.FromHbitmap((IntPtr)AhBitmap);
            // MakeTransparent with no argument uses the bitmap's default transparent color.
            if (Transparent) LImage.MakeTransparent();
            imList.Images.Add(LImage);
            return imList.Images.Count - 1;
        }

        /// <summary>
        /// Renames the item on both charts. A null name is ignored rather than stored, as is a key
        /// missing from either chart.
        /// </summary>
        public void SetItemName(string AKey, string AItemName)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            GanttItem LItemMoney = GetItemByID(GanttDMoney, AKey);
            if ((LItem != null) && (AItemName != null) && (LItemMoney != null))
            {
                LItem.Text = AItemName;
                LItemMoney.Text = AItemName;
            }
        }

        /// <summary>
        /// AImageIndex is written as given to both charts' items. It is meant to be an index
        /// returned by AddImage.
        /// </summary>
        public void SetImageIndex(string AKey, int AImageIndex)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            GanttItem LItemMoney = GetItemByID(GanttDMoney, AKey);
            if ((LItem != null) && (LItemMoney != null))
            {
                LItem.ImageIndex = AImageIndex;
                LItemMoney.ImageIndex = AImageIndex;
            }
        }

        /// <summary>
        /// Codes 0 to 4 run from Low to High. Any other code becomes Normal, the same as code 2.
        /// Only task items on both charts are changed.
        /// </summary>
        public void SetPriority(string AKey, int ATaskPriority)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            GanttItem LItemMoney = GetItemByID(GanttDMoney, AKey);
            if ((LItem != null) && (LItemMoney != null))
            {
               if ( (LItem is TaskItem)  && (LItemMoney is TaskItem) )
                {
                    TaskItem LTaskItem = LItem as TaskItem;
                    TaskItem LTaskItemMoney = LItemMoney as TaskItem;
                    switch (ATaskPriority)
                    {
                        case 0:
                            LTaskItem.Priority = TaskItem.TaskPriorities.Low;
                            break;
                        case 1:
                            LTaskItem.Priority = TaskItem.TaskPriorities.BelowNormal;
                            break;
                        case 2:
                            LTaskItem.Priority = TaskItem.TaskPriorities.Normal;
                            break;
                        case 3:
                            LTaskItem.Priority = TaskItem.TaskPriorities.AboveNormal;
                            break;
                        case 4:
                            LTaskItem.Priority = TaskItem.TaskPriorities.High;
                            break;
                        default:
                            LTaskItem.Priority = TaskItem.TaskPriorities.Normal;
                            break;
                    }
                    // The money task copies the priority already resolved on the work task, so the
                    // two cannot differ after this call.
                    LTaskItemMoney.Priority = LTaskItem.Priority;
                }
            }
        }

        /// <summary>
        /// Inverse of SetPriority's table. A missing key, a non-task item or a priority outside the
        /// five mapped values all give 2, the Normal code.
        /// </summary>
        public int GetPriority(string AKey)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            if (LItem != null)
            {
               if (LItem is TaskItem)
                {
                    TaskItem LTaskItem = LItem as TaskItem;
                    switch (LTaskItem.Priority)
                    {
                        case TaskItem.TaskPriorities.Low:
                            return 0;
                        case TaskItem.TaskPriorities.BelowNormal:
                            return 1;
                        case TaskItem.TaskPriorities.Normal:
                            return 2;
                        case TaskItem.TaskPriorities.AboveNormal:
                            return 3;
                        case TaskItem.TaskPriorities.High:
                            return 4;
                    }
                }
            }
            return 2;
        }

        /// <summary>
        /// Codes 0 NotStarted, 1 InProgress, 2 Finished, 3 OnHold, 4 Waiting. Any other code falls
        /// back to NotStarted, and the money task then copies the resolved status.
        /// </summary>
        public void SetTaskStatus(string AKey, int AItemStatus)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            GanttItem LItemMoney = GetItemByID(GanttDMoney, AKey);
            if ((LItem != null) && (LItemMoney != null))
            {
                if ( (LItem is TaskItem)  && (LItemMoney is TaskItem) )
                {
                    TaskItem LTaskItem = LItem as TaskItem;
                    TaskItem LTaskItemMoney = LItemMoney as TaskItem;
                    switch (AItemStatus)
                    {
                        case 0:
                            LTaskItem.Status = TaskItem.TaskStates.NotStarted;
                            break;
                        case 1:
                            LTaskItem.Status = TaskItem.TaskStates.InProgress;
                            break;
                        case 2:
                            LTaskItem.Status = TaskItem.TaskStates.Finished;
                            break;
                        case 3:
                            LTaskItem.Status = TaskItem.TaskStates.OnHold;
                            break;
                        case 4:
                            LTaskItem.Status = TaskItem.TaskStates.Waiting;
                            break;
                        default:
                            LTaskItem.Status = TaskItem.TaskStates.NotStarted;
                            break;
                    }
                    LTaskItemMoney.Status = LTaskItem.Status;
                }
            }
        }

        /// <summary>
        /// Returns -1 for a missing key or a non-task item, and 0 for a status outside the five
        /// mapped ones. A caller can tell "no such task" from "not started" only by the -1.
        /// </summary>
        public int GetTaskStatus(string AKey)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            if (LItem != null)
            {
               if (LItem is TaskItem)
                {
                    TaskItem LTaskItem = LItem as TaskItem;
                    switch (LTaskItem.Status)
                    {
                        case TaskItem.TaskStates.NotStarted:
                            return 0;
                        case TaskItem.TaskStates.InProgress:
                            return 1;
                        case TaskItem.TaskStates.Finished:
                            return 2;
                        case TaskItem.TaskStates.OnHold:
                            return 3;
                        case TaskItem.TaskStates.Waiting:
                            return 4;
                        default:
                            return 0;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// AColDGType selects the grid column: 0 is the task column of that key in both grids, 1
        /// the resource column in GanttDG only, 2 the resource column in GanttDGMoney only. Any
        /// other value does nothing.
        /// </summary>
        public void AddColumnValueListItem(int AColDGType, string AKey, string AName, string AObject)
        {
            GanttDataColumn LItem = null;
            GanttDataColumn LItemM = null;
            switch (AColDGType)
            {
                case 0:
                    LItem = GanttDG.TaskColumns.ColumnByKey(AKey);
                    LItemM = GanttDGMoney.TaskColumns.ColumnByKey(AKey);
                    break;
                    case 1:
                    LItem = GanttDG.ResourceColumns.ColumnByKey(AKey);
                    break;
                    case 2:
                    LItem = GanttDGMoney.ResourceColumns.ColumnByKey(AKey);
                    break;
                default:
                    return;
            }
            if (LItem != null)
            {
                // Each grid gets its own ValueListItem instance, not one shared object.
                ValueListItem LValueListItem = new ValueListItem(AName, AObject);
                LItem.ValueList.Add(LValueListItem);
            }
            if (LItemM != null)
            {
                ValueListItem LValueListItem = new ValueListItem(AName, AObject);
                LItemM.ValueList.Add(LValueListItem);
            }
        }

        /// <summary>
        /// Reads the text of entry AIndex in a column's value list from GanttDG only. Codes 0 and 1
        /// are the task and resource columns, and anything else gives "". AIndex is not
        /// range-checked here.
        /// </summary>
        public string GetColumnValueListDataString(int AColDGType, string AKey, int AIndex)
        {
            GanttDataColumn  LItem = null;
            switch (AColDGType)
            {
                case 0:
                   LItem = GanttDG.TaskColumns.ColumnByKey(AKey);
                   break;
                case 1:
                   LItem = GanttDG.ResourceColumns.ColumnByKey(AKey);
                   break;
                default:
                    return "";
            }
            if (LItem != null)
            {
               return LItem.ValueList[AIndex].Text;
            }
            return "";
        }

        /// <summary>
        /// Unlike AddColumnValueListItem, code 1 clears the resource column in both grids. There is
        /// no code 2.
        /// </summary>
        public void ClearColumnValueList(int AColDGType, string AKey)
        {
            GanttDataColumn LItem = null;
            GanttDataColumn LItemMoney = null;
            switch (AColDGType)
            {
                case 0:
                    LItem = GanttDG.TaskColumns.ColumnByKey(AKey);
                    LItemMoney = GanttDGMoney.TaskColumns.ColumnByKey(AKey);
                   break;
                case 1:
                   LItem = GanttDG.ResourceColumns.ColumnByKey(AKey);
                   LItemMoney = GanttDGMoney.ResourceColumns.ColumnByKey(AKey);
                   break;
                default:
                    return;
            }
            if (LItem != null) LItem.ValueList.Clear();
            if (LItemMoney != null) LItemMoney.ValueList.Clear();
        }

        /// <summary>
        /// Colors are Win32 COLORREF ints decoded by ColorTranslator.FromWin32, laid out as
        /// 0x00BBGGRR, so 0x0000FF is red. ABackColor fills both the foreground and the background,
        /// and the gloss gradient is switched off so the flat color shows.
        /// </summary>
        public void SetItemStyle(string AKey, int ABackColor, int ABorderColor, int ABorderWidth)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            GanttItem LItemMoney = GetItemByID(GanttDMoney, AKey);
            if ((LItem != null) && (LItemMoney != null))
            {
                LItem.FormatStyle.ForegroundStyle.Color = ColorTranslator.FromWin32(ABackColor); 
                LItem.FormatStyle.BackgroundStyle.Color = ColorTranslator.FromWin32(ABackColor);
                LItem.FormatStyle.BorderStyle.Color = ColorTranslator.FromWin32(ABorderColor); 
                LItem.FormatStyle.BorderStyle.LineWidth = ABorderWidth;
                LItem.FormatStyle.BackgroundStyle.GlossGradient = false;

                LItemMoney.FormatStyle.ForegroundStyle.Color = ColorTranslator.FromWin32(ABackColor);
                LItemMoney.FormatStyle.BackgroundStyle.Color = ColorTranslator.FromWin32(ABackColor);
                LItemMoney.FormatStyle.BorderStyle.Color = ColorTranslator.FromWin32(ABorderColor);
                LItemMoney.FormatStyle.BorderStyle.LineWidth = ABorderWidth;
                LItemMoney.FormatStyle.BackgroundStyle.GlossGradient = false;

            }
        }

        public void SetItemFont(string AKey, string AFontName, int AFontStyle, int AFontSize)
        {
            GanttItem LItem = GetItemByID(GanttD, AKey);
            GanttItem LItemMoney = GetItemByID(GanttDMoney, AKey);
            if ((LItem != null) && (LItemMoney != null))
            {
                 // AFontStyle is cast straight to the FontStyle flags, so 1 is bold, 2 italic, and
                 // 3 bold italic. AFontSize is in points. Each chart gets its own Font object.
                 LItem.FormatStyle.ForegroundStyle.Font = new Font(AFontName, AFontSize, (FontStyle)AFontStyle,
                    GraphicsUnit.Point, ((byte)(204)));
                 LItemMoney.FormatStyle.ForegroundStyle.Font = new Font(AFontName, AFontSize, (FontStyle)AFontStyle,
                    GraphicsUnit.Point, ((byte)(204)));
            }
        }

        /// <summary>
        /// Creates the same relation on both charts. AWay uses the codes that CreateRelationTasks
        /// maps and GetRelationType returns.
        /// </summary>
        public void CreateRelation(string AKeyFrom, string AKeyTo, int AWay)
        {
            CreateRelationTasks(GanttD, AKeyFrom, AKeyTo, AWay); 
            CreateRelationTasks(GanttDMoney, AKeyFrom, AKeyTo, AWay); 
        }

        
        public void DeleteRelation(string AKeyFrom, string AKeyTo)
        {
            DeleteRelationTasks(GanttD, AKeyFrom, AKeyTo); 
            DeleteRelationTasks(GanttDMoney, AKeyFrom, AKeyTo); 
        }

        
        /// <summary>
        /// Removes any relation between the two tasks on one chart, in either direction. The chart
        /// is refreshed and repainted even when a key is not found.
        /// </summary>
        public void DeleteRelationTasks(Gantt AGantt, string AKeyFrom, string AKeyTo)
        {
            GanttItem LItem = GetItemByID(AGantt, AKeyFrom);
            GanttItem LItem2 = GetItemByID(AGantt, AKeyTo);
            if ((LItem != null) && (LItem2 != null))
            {
                if ((LItem is TaskItem) && (LItem2 is TaskItem))
                {
                    DeleteAllTaskRelations((LItem2 as TaskItem), (LItem as TaskItem));
                }
            }
            AGantt.Refresh();
            AGantt.Invalidate();
        }

        /// <summary>
        /// Turns a relation type into the int codes CreateRelationTasks takes: 0 StartStart, 1
        /// StartFinish, 2 FinishFinish, 3 FinishStart, with 1 for anything else. With AInvert set,
        /// codes 1 and 2 swap, so FinishFinish gives 1 and StartFinish gives 2. Codes 0 and 3 are
        /// unchanged.
        /// </summary>
        public int GetTaskRelationInt(TaskRelationTypes ATaskRelationType, bool AInvert)
        {
            int LUnInvertedValue = 1;
            switch (ATaskRelationType)
            {
                case TaskRelationTypes.StartStart:
                    LUnInvertedValue = 0;
                    break;
                case TaskRelationTypes.StartFinish:
                    LUnInvertedValue = 1;
                    break;
                case TaskRelationTypes.FinishFinish:
                    LUnInvertedValue = 2;
                    break;
                case TaskRelationTypes.FinishStart:
                    LUnInvertedValue = 3;
                    break;
                default:
                    LUnInvertedValue = 1;
                    break;
            }
            if (AInvert)
            {
                if (LUnInvertedValue == 1) LUnInvertedValue = 2; else if (LUnInvertedValue == 2) LUnInvertedValue = 1;
            }
            return LUnInvertedValue;
        }

        /// <summary>
        /// Looks for a relation between the two GanttD tasks in both directions and returns its
        /// code without inversion, or -1 if there is none. CreateRelationTasks stores a relation in
        /// the target task's dependencies, so relations made that way are found by the second
        /// check.
        /// </summary>
        public int GetRelationType(string AKeyFrom, string AKeyTo)
        {
            GanttItem LItem = GetItemByID(GanttD, AKeyFrom);
            GanttItem LItem2 = GetItemByID(GanttD, AKeyTo);
            if ((LItem2 != null) && (LItem != null))
            {
                if ((LItem2 is TaskItem) && (LItem is TaskItem))
                {
                    TaskItem LTaskFrom = LItem as TaskItem;
                    TaskItem LTaskTo = LItem2 as TaskItem;
                    if (LTaskFrom.Dependencies.ContainsTask(LTaskTo))
                    {
                        TaskRelation lTaskRelation = LTaskFrom.Dependencies.FindTask(LTaskTo);
                        if (lTaskRelation != null)
                            return GetTaskRelationInt(lTaskRelation.TaskRelationType, false);
                    }
                    if (LTaskTo.Dependencies.ContainsTask(LTaskFrom))
                    {
                        TaskRelation lTaskRelation = LTaskTo.Dependencies.FindTask(LTaskFrom);
                        if (lTaskRelation != null)
                            return GetTaskRelationInt(lTaskRelation.TaskRelationType, false);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Clears the link in both directions, so after this call neither task lists the other
        /// whatever order the arguments come in.
        /// </summary>
        private void DeleteAllTaskRelations(TaskItem ATaskTo, TaskItem ATaskFrom)
        {
            if (ATaskTo.Dependencies.ContainsTask(ATaskFrom)) ATaskTo.Dependencies.RemoveTask(ATaskFrom);
            if (ATaskFrom.Dependencies.ContainsTask(ATaskTo)) ATaskFrom.Dependencies.RemoveTask(ATaskTo);
        }

        /// <summary>
        /// A new relation first wipes any existing one between the pair in either direction. That
        /// leaves at most one relation per pair, which GetRelationType relies on to return a single
        /// code. The relation points at the source task and is added to the target task's
        /// dependencies.
        /// </summary>
        public void CreateRelationTasks(Gantt AGanttD, string AKeyFrom, string AKeyTo, int AWay)
        {
            GanttItem LItem = GetItemByID(AGanttD, AKeyFrom);
            GanttItem LItem2 = GetItemByID(AGanttD, AKeyTo);
            if ((LItem != null) && (LItem2 != null))
            {
                if ((LItem is TaskItem) && (LItem2 is TaskItem))
                {
                    TaskItem LTaskFrom = LItem as TaskItem;
                    TaskItem LTaskTo = LItem2 as TaskItem;
                    DeleteAllTaskRelations(LTaskTo, LTaskFrom);
                    TaskRelation LTaskRelation = new TaskRelation(LTaskFrom);
                    LTaskRelation.IsCriticalPath = true;
                    LTaskRelation.Tag = 1;
                    // AWay codes 0 to 3 give StartStart, StartFinish, FinishFinish and
                    // FinishStart. Anything else gives StartFinish, the same as 1.
                    switch (AWay)
                    {
                        case 0:
                            LTaskRelation.TaskRelationType = TaskRelationTypes.StartStart;
                            break;
                        case 1:
                            LTaskRelation.TaskRelationType = TaskRelationTypes.StartFinish;
                            break;
                        case 2:
                            LTaskRelation.TaskRelationType = TaskRelationTypes.FinishFinish;
                            break;
                        case 3:
                            LTaskRelation.TaskRelationType = TaskRelationTypes.FinishStart;
                            break;
                        default:
                            LTaskRelation.TaskRelationType = TaskRelationTypes.StartFinish;
                            break;
                    }
                    // Cascading mode lets a move of the source task push the target task.
                    LTaskRelation.TaskRelationMode = TaskRelationModes.Cascading;
                    LTaskTo.Dependencies.Add(LTaskRelation);
                    AGanttD.Refresh();
                    AGanttD.Invalidate();
                }
            }
            // Items are auto-moved and rows re-arranged after every call, including one where a
            // key was not found or an item was not a task.
            AGanttD.AutoMoveItems();
            AGanttD.AutoArrangeRows();
        }

        /// <summary>
        /// Clears only the dependency list of this task on both charts. Relations stored in other
        /// tasks' lists that point at this task are not touched here.
        /// </summary>
        public void DeleteAllRelation(string AKey)
        {
            GanttItem LItemMoney = GetItemByID(GanttDMoney, AKey);
            GanttItem LItem = GetItemByID(GanttD, AKey);
            if ((LItem != null ) && (LItemMoney != null) )
            {
                if ((LItem is TaskItem) && (LItemMoney is TaskItem))
                {
                    TaskItem LTaskItem = LItem as TaskItem;
                    TaskItem LTaskItemMoney = LItemMoney as TaskItem;
                    LTaskItem.Dependencies.Clear();
                    LTaskItemMoney.Dependencies.Clear();
                }
             }
        }

        /// <summary>
        /// Returns 1 for the task view and 2 for the resource view, the codes SetViewMode takes. 3
        /// means the work chart is hidden.
        /// </summary>
        public int GetViewMode()
        {
            if (GanttD.Visible)
            {
                if (GanttD.ViewMode == Gantt.ViewModes.TaskView) return 1;
                if (GanttD.ViewMode == Gantt.ViewModes.ResourceView) return 2;
            }
            else return 3;
            // 0 comes back when GanttD is visible but in a view mode other than the task or
            // resource view.
            return 0;
        }

        /// <summary>
        /// Forwards grid mouse-ups to the host's event sink, if one is attached. Left maps to 1,
        /// right to 2 and middle to 16, and any other button is reported as left.
        /// </summary>
        private void GanttDG_MouseUp(object sender, MouseEventArgs e)
        {
            int LButton;
            if (m_InterfaceEvents != null)
            {
                switch (e.Button)
                {
                    case MouseButtons.Left:
                        LButton = 1;
                        break;
                    case MouseButtons.Right:
                        LButton = 2;
                        break;
                    case MouseButtons.Middle:
                        LButton = 16;
                        break;
                    default:
                        LButton = 1;
                        break;
                }

                // Coordinates are shifted by panelGantt's Left and Top. The last argument is true
                // when the click lies within the header height of the visible chart: with a
                // 40-pixel header, e.Y of 10 gives true and 50 gives false.
                if (GanttD.Visible) m_InterfaceEvents.OnDataGridMouseUp(e.X+panelGantt.Left,e.Y+panelGantt.Top,LButton,(e.Y<=GanttD.HeaderManager.Height));
                else m_InterfaceEvents.OnDataGridMouseUp(e.X + panelGantt.Left, e.Y + panelGantt.Top, LButton, (e.Y <= GanttDMoney.HeaderManager.Height));
            }
        }
    }

}
