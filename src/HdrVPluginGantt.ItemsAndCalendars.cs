/*
 * Implements the host-facing gantt interface over two charts, GanttD and GanttDMoney, looking
 * items up by their string "ind" or "recordid" properties and answering with those keys. Queries
 * read GanttD, except GetResourceMoneyByIndex, which reads GanttDMoney. Calendar, exception,
 * working-day and delete calls are applied to both charts, so calendar index i names the matching
 * calendar in each. Calendar index -1 selects each chart's DefaultCalendar in the
 * exception-clearing, working-day and working-hour setters. Most out-of-range indexes or unknown
 * keys produce "", false, 0 or -1 instead of an exception.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using RemObjects.Hydra;
using RemObjects.Hydra.CrossPlatform;
using KS.Gantt;
using KS.Gantt.Calendars;


namespace GanttPlugin
{
	public partial class HdrVPluginGantt : VisualPlugin, IGanttInterface, IHYCrossPlatformInterface
	{
		#region IGanttInterface Members

		/// <summary>
		/// Returns the "ind" key of the task at position AIndex in GanttD's task list, or "" when
		/// the index is outside 0..Count-1 or the task has no ind.
		/// </summary>
		public string GetTaskByIndex(int AIndex)
		{
			if ((AIndex >= 0) && (AIndex < this.GanttD.Tasks.Count))
				if (this.GanttD.Tasks[AIndex].GetProperty("ind") != null)
					return this.GanttD.Tasks[AIndex].GetProperty("ind").ToString();
			return "";
		}

		public string GetResourceByIndex(int AIndex)
		{
			if ((AIndex >= 0) && (AIndex < this.GanttD.Resources.Count))
				if (this.GanttD.Resources[AIndex].GetProperty("ind") != null)
					return this.GanttD.Resources[AIndex].GetProperty("ind").ToString();
			return "";
		}

		/// <summary>
		/// Same lookup as GetResourceByIndex, but over GanttDMoney's resource list.
		/// </summary>
		public string GetResourceMoneyByIndex(int AIndex)
		{
			if ((AIndex >= 0) && (AIndex < this.GanttDMoney.Resources.Count))
				if (this.GanttDMoney.Resources[AIndex].GetProperty("ind") != null)
					return this.GanttDMoney.Resources[AIndex].GetProperty("ind").ToString();
			return "";
		}

		public int GetCalendarCount()
		{
			return GanttD.CalendarList.Count;
		}

		public string GetCalendarName(int AIndex)
		{
			if ((AIndex >= 0) && (AIndex < this.GanttD.CalendarList.Count))
				return this.GanttD.CalendarList[AIndex].Text;
			return "";
		}

		/// <summary>
		/// Adds a calendar with an empty WorkingDays set to both charts, so their CalendarList
		/// indexes stay aligned. The returned index comes from GanttD and is then used for both
		/// charts. Example: with 2 calendars already present, both lists grow to 3 and 2 is
		/// returned.
		/// </summary>
		public int AddCalendar(string AName, string ADescription)
		{
			Calendar calendar = new Calendar();
			calendar.Text = AName;
			calendar.Description = ADescription;
			calendar.WorkingDays = new WorkingDays();
			this.GanttD.CalendarList.Add(calendar);
			Calendar calendarMoney = new Calendar();
			calendarMoney.Text = AName;
			calendarMoney.Description = ADescription;
			calendarMoney.WorkingDays = new WorkingDays();
			this.GanttDMoney.CalendarList.Add(calendarMoney);

			return (GanttD.CalendarList.Count - 1);
		}

		public void AddCalendarException(int ACalendarIndex, double ADate, bool AWorkingDay)
		{
			// Bounds are checked only against GanttD; the same index is used on GanttDMoney
			// because AddCalendar grows both lists together.
			if ((ACalendarIndex >= 0) && (ACalendarIndex < this.GanttD.CalendarList.Count))
			{
				AddCalendarException(GanttD, ACalendarIndex, ADate, AWorkingDay );
				AddCalendarException(GanttDMoney, ACalendarIndex, ADate, AWorkingDay);
			}
		}

		private void AddCalendarException(Gantt AGantt, int ACalendarIndex, double ADate, bool AWorkingDay)
		{
			CalendarException exception = new CalendarException();
			// ADate is an OLE Automation date: the integer part counts days and the fraction is
			// the time of day, so adding 0.5 to a whole day means noon.
			exception.Date = DateTime.FromOADate(ADate);
			exception.IsWorkingDay = AWorkingDay;
			if (exception.WorkingHours == null)
				exception.WorkingHours = new WorkingHourCollection();
			// A working exception gets a single 0–24 hour range covering the whole date; a
			// non-working exception keeps an empty hour list.
			if (exception.IsWorkingDay)
				exception.WorkingHours.Add(new WorkingHour(0, 24));
	
			// The calendar's exception collection is created on first use.
			if (AGantt.CalendarList[ACalendarIndex].Exceptions == null)
				AGantt.CalendarList[ACalendarIndex].Exceptions = new CalendarExceptionCollection();
			AGantt.CalendarList[ACalendarIndex].Exceptions.Add(exception);
		}

		public void ClearCalendarExceptions(int ACalendarIndex)
		{
			// -1 addresses each chart's DefaultCalendar rather than a CalendarList entry.
			if (ACalendarIndex == -1)
			{
				if (this.GanttD.DefaultCalendar.Exceptions != null)
					this.GanttD.DefaultCalendar.Exceptions.Clear();
				if (this.GanttDMoney.DefaultCalendar.Exceptions != null)
					this.GanttDMoney.DefaultCalendar.Exceptions.Clear();
			}
			else
				if ((ACalendarIndex >= 0) && (ACalendarIndex < this.GanttD.CalendarList.Count))
				{
					if (this.GanttD.CalendarList[ACalendarIndex].Exceptions != null)
						this.GanttD.CalendarList[ACalendarIndex].Exceptions.Clear();
					if (this.GanttDMoney.CalendarList[ACalendarIndex].Exceptions != null)
						this.GanttDMoney.CalendarList[ACalendarIndex].Exceptions.Clear();
				}
			// Init is called in every case, even when the index matched no calendar and nothing
			// was cleared.
			Init();
		}

		/// <summary>
		/// Counts the tasks assigned to the resource found by key in GanttD; an unknown key gives
		/// 0.
		/// </summary>
		public int GetResourceTaskCount(string AResourceKey)
		{
			ResourceItem item = GetResourceByID(this.GanttD, AResourceKey);
			if (item != null)
				return item.AssignedTasks.Length;
			else
				return 0;
		}

		/// <summary>
		/// Returns "" in four cases: the resource is unknown, the index is outside AssignedTasks,
		/// the entry is null, or the task has no ind.
		/// </summary>
		public string GetResourceTaskByIndex(string AResourceKey, int AIndex)
		{
			ResourceItem item = GetResourceByID(this.GanttD, AResourceKey);

			if (item != null)
				if ((AIndex>=0) && (AIndex < item.AssignedTasks.Length))
					if (item.AssignedTasks[AIndex] != null)
						if (item.AssignedTasks[AIndex].GetProperty("ind") != null)
							return item.AssignedTasks[AIndex].GetProperty("ind").ToString();
			return "";
		}

		public void SetDeadlinedColor(int ABackColor)
		{
			// FromWin32 reads the int as a Win32 COLORREF (0x00BBGGRR), so 0x0000FF gives red and
			// 0xFF0000 gives blue.
			this.mBFS.BackgroundStyle.Color = ColorTranslator.FromWin32(ABackColor);
		}

		public bool IsItemExists(string AItemKey)
		{
			// Existence is checked in GanttD only.
			return GetItemByID(this.GanttD, AItemKey) != null;
		}

		public void DeleteItemByRecordID(string ARecordID)
		{
			// Each chart is searched by its own recordid properties, so the item is removed from
			// whichever charts hold it.
			DeleteItemByRecordIDG(GanttD, ARecordID); 
			DeleteItemByRecordIDG(GanttDMoney, ARecordID); 
		}

		public void DeleteItem(string AKey)
		{
			DeleteItemG(GanttD, AKey);
			DeleteItemG(GanttDMoney, AKey);
		}

		private void DeleteItemG(Gantt AGantt, string AKey)
		{
			GanttItem item = GetItemByID(AGantt, AKey);

			if (item != null)
			{
				// An open grid edit is ended with EndEdit(false) before the item is removed.
				if (GanttDG.IsEditing)
					GanttDG.EndEdit(false);

				// Layout is suspended so the removal and the AutoMoveItems rearrangement are
				// applied as one batch when ResumeItemLayout runs.
				AGantt.SuspendItemLayout();
				if (item is TaskItem)
					AGantt.Tasks.Remove(item as TaskItem);
				else 
					if (item is GroupItem)
						AGantt.Groups.Remove(item as GroupItem);
				// When the chart becomes empty, the selection reset targets the grid and GanttD,
				// even when AGantt is GanttDMoney.
				if ((AGantt.Tasks.Count == 0) && (AGantt.Groups.Count == 0))
				{
					GanttDG.ResetSelection();
					GanttD.SelectNone();
				}

				AGantt.AutoMoveItems();
				AGantt.ResumeItemLayout();
			}
		}

		/// <summary>
		/// Returns the ind of the item's ParentItem. It returns "" if the key is unknown, the item
		/// has no parent, or the parent has no ind.
		/// </summary>
		public string GetItemParentKey(string AKey)
		{
			GanttItem item = GetItemByID(this.GanttD, AKey);
			if (item != null)
			{
				if (item.ParentItem != null && item.ParentItem.GetProperty("ind") != null)
					return item.ParentItem.GetProperty("ind").ToString();
			}
			return "";
		}

		/// <summary>
		/// Returns one predecessor key. The first matching relation in list order wins, so a task
		/// with several predecessors reports only one.
		/// </summary>
		public string GetTaskPrev(string AKey)
		{
			GanttItem item = GetItemByID(this.GanttD, AKey);
			if (item != null)
			{
				if (item is TaskItem)
				{
					TaskItem task = item as TaskItem;
					// The task's own FinishStart links, which hold its predecessors, are tried first. The scan
					// over the other tasks' StartFinish links to this task, which yields the linking task,
					// runs only if none of them yields an ind.
					if (task.Dependencies.Count > 0)
						foreach (TaskRelation relation in task.Dependencies)
						{
							if (relation.TaskRelationType == TaskRelationTypes.FinishStart)
								if (relation.Task != null)
									if (relation.Task.GetProperty("ind") != null)
										return relation.Task.GetProperty("ind") as string;
						}
					
					foreach (TaskItem ftask in this.GanttD.Tasks)
						if (ftask.Dependencies.Count > 0)
							foreach (TaskRelation relation in ftask.Dependencies)
							{
								if (relation.TaskRelationType == TaskRelationTypes.StartFinish)
									if (relation.Task == task)
										if (ftask.GetProperty("ind") != null)
											return ftask.GetProperty("ind") as string;
							}
				}
			}
			return "";
		}

		/// <summary>
		/// Mirrors GetTaskPrev. The task's own StartFinish links are tried first. Next, other
		/// tasks' FinishStart links that point at this task are checked, and the linking task's ind
		/// is returned. The result is "" if nothing matches or the key is not a task.
		/// </summary>
		public string GetTaskNext(string AKey)
		{
			GanttItem item = GetItemByID(this.GanttD, AKey);
			if (item != null)
			{
				if (item is TaskItem)
				{
					TaskItem task = item as TaskItem;
					if (task.Dependencies.Count > 0)
						foreach (TaskRelation relation in task.Dependencies)
						{
							if (relation.TaskRelationType == TaskRelationTypes.StartFinish)
								if (relation.Task != null)
									if (relation.Task.GetProperty("ind") != null)
										return relation.Task.GetProperty("ind") as string;
						}
					foreach (TaskItem ftask in this.GanttD.Tasks)
						if (ftask.Dependencies.Count > 0)
							foreach (TaskRelation relation in ftask.Dependencies)
							{
								if (relation.TaskRelationType == TaskRelationTypes.FinishStart)
									if (relation.Task == task)
										if (ftask.GetProperty("ind") != null)
											return ftask.GetProperty("ind") as string;
							}
				}
			}
			return "";
		}

		public void SetColumnVisible(string AColumnKey, bool AVisible)
		{
			// Unknown column keys are ignored here and read as hidden by GetColumnVisible.
			GanttDataColumn tcolumn = this.GanttDG.TaskColumns.ColumnByKey(AColumnKey);
			if (tcolumn != null)
			{
				tcolumn.Visible = AVisible;
				// Invalidate makes the grid repaint with the changed column visibility.
				this.GanttDG.Invalidate();
			}
		}

		public bool GetColumnVisible(string AColumnKey)
		{
			GanttDataColumn tcolumn = this.GanttDG.TaskColumns.ColumnByKey(AColumnKey);
			if (tcolumn != null)
				return tcolumn.Visible;
			else 
				return false;
		}

		public void SetDiagramWarningMessage(string AText, bool AVisible)
		{
			// Text and visibility are set before UpdateSplitterPanels so the panel update sees the
			// label's new state.
			lbDiagramBottomMessage.Visible = AVisible;
			lbDiagramBottomMessage.Text = AText;
			UpdateSplitterPanels();
		}
		#endregion

		/// <summary>
		/// Finds the first task whose "recordid" equals ARecordID, ignoring case ("ab12" matches
		/// "AB12"); if no task matches, groups are searched the same way. The match is then
		/// removed. Unlike DeleteItemG, this does not end a grid edit or reset the selection.
		/// </summary>
		private void DeleteItemByRecordIDG(Gantt AGantt, string ARecordID)
		{
			GanttItem item = null;
			foreach (TaskItem ltask in AGantt.Tasks)
			{
				if (ltask.GetProperty("recordid") != null)
					if ((ltask.GetProperty("recordid") as string).Equals(ARecordID, StringComparison.OrdinalIgnoreCase))
					{
						item = ltask;
						break;
					}
			}
			if (item == null)
				foreach (GroupItem lgroup in AGantt.Groups)
				{
					if (lgroup.GetProperty("recordid") != null)
						if ((lgroup.GetProperty("recordid") as string).Equals(ARecordID, StringComparison.OrdinalIgnoreCase))
						{
							item = lgroup;
							break;
						}
				}

			if (item != null)
			{
				AGantt.SuspendItemLayout();
				if (item is TaskItem)
					AGantt.Tasks.Remove(item as TaskItem);
				else 
					if (item is GroupItem)
						AGantt.Groups.Remove(item as GroupItem);
				AGantt.AutoMoveItems();
				AGantt.ResumeItemLayout();
			}
		}

		/// <summary>
		/// Searches GanttD only, with an ordinal, case-sensitive comparison. The first matching
		/// name wins, and -1 means none matched.
		/// </summary>
		public int FindCalendarByName(string ACalendarText)
		{
			for (int i = 0; i < GanttD.CalendarList.Count; i++)
				if (GanttD.CalendarList[i].Text.Equals(ACalendarText, StringComparison.Ordinal))
				{
					return i;
				}
			return -1;
		}

		/// <summary>
		/// Maps the host's day number: 0 and 7 both give Sunday, and 1–6 give Monday–Saturday. Any
		/// other value falls back to Monday, so 9 or -1 act as Monday.
		/// </summary>
		public DayOfWeek GetDayOfWeekFromInt(int ADayOfWeek)
		{
			switch (ADayOfWeek)
			{
				case 0: return DayOfWeek.Sunday;
				case 1: return DayOfWeek.Monday;
				case 2: return DayOfWeek.Tuesday;
				case 3: return DayOfWeek.Wednesday;
				case 4: return DayOfWeek.Thursday;
				case 5: return DayOfWeek.Friday;
				case 6: return DayOfWeek.Saturday;
				case 7: return DayOfWeek.Sunday;
				default : return DayOfWeek.Monday;
			};
		}

		/// <summary>
		/// Only CalendarList entries are checked. An index of -1 or any other out-of-range value,
		/// or a calendar without WorkingDays, yields false.
		/// </summary>
		public bool IsWorkDayInCalendar(int ACalIndex, int ADayOfWeek)
		{
			if ((ACalIndex >= 0) && (ACalIndex < this.GanttD.CalendarList.Count))
				if (this.GanttD.CalendarList[ACalIndex].WorkingDays != null)
					return GanttD.CalendarList[ACalIndex].WorkingDays.IsWorkingDay(GetDayOfWeekFromInt(ADayOfWeek));
			return false;
		}

		private bool SetWorkDayInCalendarG(Gantt AGanttD, int ACalIndex, int ADayOfWeek, bool AIs)
		{

			if ((ACalIndex >= 0) && (ACalIndex < AGanttD.CalendarList.Count))
			{
				if (AGanttD.CalendarList[ACalIndex].WorkingDays != null)
				{
					AGanttD.CalendarList[ACalIndex].WorkingDays.SetWorkingDay(this.GetDayOfWeekFromInt(ADayOfWeek), AIs);
					// If the day still does not report as working after SetWorkingDay(true), a
					// full 0–24 hour range is added to it.
					if (AIs)
						if (!AGanttD.CalendarList[ACalIndex].WorkingDays.IsWorkingDay(this.GetDayOfWeekFromInt(ADayOfWeek)))
						{
							WorkingHour hour = new WorkingHour(0, 24);
							AGanttD.CalendarList[ACalIndex].WorkingDays.AddWorkingHour(GetDayOfWeekFromInt(ADayOfWeek), hour);
						}
					return true;
				}
			}
			else
				if (ACalIndex == -1)
				{
					// The -1 branch repeats the same steps on the chart's DefaultCalendar.
					AGanttD.DefaultCalendar.WorkingDays.SetWorkingDay(this.GetDayOfWeekFromInt(ADayOfWeek), AIs);
					if (AIs)
						if (!AGanttD.DefaultCalendar.WorkingDays.IsWorkingDay(this.GetDayOfWeekFromInt(ADayOfWeek)))
						{
							WorkingHour hour = new WorkingHour(0, 24);
							AGanttD.DefaultCalendar.WorkingDays.AddWorkingHour(GetDayOfWeekFromInt(ADayOfWeek), hour);
						}
					return true;
				}
			return false;
		}

		public bool SetWorkDayInCalendar(int ACalIndex, int ADayOfWeek, bool AIs)
		{
			// GanttDMoney is updated first and its result is discarded; the returned value
			// reflects only GanttD.
			SetWorkDayInCalendarG(GanttDMoney, ACalIndex, ADayOfWeek, AIs);
			return SetWorkDayInCalendarG(GanttD, ACalIndex, ADayOfWeek, AIs);
		}

		public int GetWorkingHourListCount(int ACalIndex, int ADayOfWeek)
		{
			if ((ACalIndex >= 0) && (ACalIndex < this.GanttD.CalendarList.Count))
				if (GanttD.CalendarList[ACalIndex].WorkingDays != null)
				{
					return GanttD.CalendarList[ACalIndex].WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek)).Count;
				}
			// -1 signals an invalid calendar, which is distinct from 0 for a valid day with no
			// hour ranges.
			return -1;
		}

		public bool GetWorkingHourInDayOfCalendar(int ACalIndex, int ADayOfWeek, int AHourItem, out double AStartHour, out double AEndHour)
		{
			if ((ACalIndex >= 0) && (ACalIndex < this.GanttD.CalendarList.Count))
				if (GanttD.CalendarList[ACalIndex].WorkingDays != null)
				{
					if ((AHourItem >= 0) && (AHourItem < GanttD.CalendarList[ACalIndex].WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek)).Count))
					{
						AStartHour = GanttD.CalendarList[ACalIndex].WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek))[AHourItem].StartHour;
						AEndHour = GanttD.CalendarList[ACalIndex].WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek))[AHourItem].EndHour;
						return true;
					}
				}
			// On any invalid calendar or range index, both outputs are set to 0 and false is
			// returned.
			AStartHour = 0;
			AEndHour = 0;
			return false;
		}

		private bool SetWorkingHourInDayOfCalendarG(Gantt AGanttD, int ACalIndex, int ADayOfWeek, int AHourItem, double AStartHour, double AEndHour)
		{
			if ((ACalIndex >= 0) && (ACalIndex < AGanttD.CalendarList.Count))
			{
				if (AGanttD.CalendarList[ACalIndex].WorkingDays != null)
				{
					// A range whose start equals its end is rejected. An AHourItem at or past the
					// end appends a new range, so with 2 ranges any index from 2 upward appends at
					// position 2. An index in 0..Count-1 overwrites that range in place, and a
					// negative index returns false.
					if ((AStartHour != AEndHour))
					{
						if (AHourItem >= AGanttD.CalendarList[ACalIndex].WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek)).Count)
						{
							WorkingHour hour = new WorkingHour(AStartHour, AEndHour);
							AGanttD.CalendarList[ACalIndex].WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek)).Add(hour);
							return true;
						}
						else
						if (AHourItem >= 0)
						{
							AGanttD.CalendarList[ACalIndex].WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek))[AHourItem].StartHour = AStartHour;
							AGanttD.CalendarList[ACalIndex].WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek))[AHourItem].EndHour = AEndHour;
							return true;
						}
					}
				}
			}
			else 
				if (ACalIndex == -1)
				{
					// -1 applies the same append-or-overwrite rule to the DefaultCalendar's hours
					// for that day.
					if ((AStartHour != AEndHour))
					{
						if (AHourItem >= AGanttD.DefaultCalendar.WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek)).Count)
						{
							WorkingHour hour = new WorkingHour(AStartHour, AEndHour);
							AGanttD.DefaultCalendar.WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek)).Add(hour);
							return true;
						}
						else
						if (AHourItem >= 0)
						{
							AGanttD.DefaultCalendar.WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek))[AHourItem].StartHour = AStartHour;
							AGanttD.DefaultCalendar.WorkingDays.WorkingHours(GetDayOfWeekFromInt(ADayOfWeek))[AHourItem].EndHour = AEndHour;
							return true;
						}
					}
				}
			return false;
		}
	}
}
