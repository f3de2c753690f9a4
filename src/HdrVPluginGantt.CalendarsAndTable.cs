/*
 * Links calendars to tasks and resources, lays out and drags the splitter between the data grids
 * and the diagrams, and handles keyboard navigation and editing in the grids. Most changes are
 * made twice: once in the main pair (GanttDG grid and GanttD diagram) and once in the money pair
 * (GanttDGMoney and GanttDMoney). The money diagram is linked back to the main one through each
 * item's "ind" property, which holds the key used by GetItemByID. The host application takes part
 * through m_InterfaceEvents, which approves edits and is told about updates. m_EditColumn carries
 * the edited column key from BeforeEdit to the UpdatingItem and ItemUpdated handlers.
 */
#pragma warning disable 1591
#pragma warning disable 0612
#pragma warning disable 108

namespace GanttPlugin
{
	using System;
	using System.Drawing;
	using RemObjects.Hydra;
	using System.Windows.Forms;
	using KS.Gantt;

	public partial class HdrVPluginGantt : VisualPlugin, IGanttInterface, RemObjects.Hydra.CrossPlatform.IHYCrossPlatformInterface
	{
		/// <summary>
		/// Applies the same working-hour range to both diagrams, but only the main diagram's result
		/// is returned, so a failure on the money diagram goes unreported.
		/// </summary>
		public bool SetWorkingHourInDayOfCalendar(int ACalIndex, int ADayOfWeek, int AHourItem, double AStartHour, double AEndHour)
		{
			SetWorkingHourInDayOfCalendarG(GanttDMoney, ACalIndex, ADayOfWeek, AHourItem, AStartHour, AEndHour);
			return SetWorkingHourInDayOfCalendarG(GanttD, ACalIndex, ADayOfWeek, AHourItem, AStartHour, AEndHour);
		}

		/// <summary>
		/// Returns "" in three cases: the key is not found, the item is not a task, or the task has
		/// no calendar.
		/// </summary>
		public string GetTaskCalendar(string ATaskKey)
		{
			GanttItem ganttItem = GetItemByID(GanttD, ATaskKey);
			if (ganttItem != null)
			{
				if (ganttItem is TaskItem)
				{
					if ((ganttItem as TaskItem).Calendar != null)
						return (ganttItem as TaskItem).Calendar.Text;
				}
			}
			return "";
		}

		/// <summary>
		/// Nothing changes unless the index is valid in both calendar lists and the key names a
		/// task in both diagrams. The same index is used in each list, so calendar 2 in the main
		/// list is paired with calendar 2 in the money list.
		/// </summary>
		public void SetTaskCalendar(string ATaskKey, int ACalIndex)
		{
			if (ACalIndex >= 0 && ACalIndex < GanttD.CalendarList.Count && ACalIndex < GanttDMoney.CalendarList.Count)
			{
				GanttItem ganttItem = GetItemByID(GanttD, ATaskKey);
				GanttItem ganttItemMoney = GetItemByID(GanttDMoney, ATaskKey);
				if (ganttItem != null && ganttItemMoney != null)
				{
					if (ganttItem is TaskItem && ganttItemMoney is TaskItem)
					{
						(ganttItem as TaskItem).CalendarKey = GanttD.CalendarList[ACalIndex].Key;
						(ganttItemMoney as TaskItem).CalendarKey = GanttDMoney.CalendarList[ACalIndex].Key;
					}
				}
			}
		}

		/// <summary>
		/// Finds the calendar by its display name and stores its key on the task in both diagrams.
		/// It also writes the calendar's position as a string in the "Calendar" property, so the
		/// third calendar gives "2".
		/// </summary>
		public void SetTaskCalendarColumnValue(string ATaskKey, string ACalendarName)
		{
			GanttItem ganttItem = GetItemByID(GanttD, ATaskKey);
			GanttItem ganttItemMoney = GetItemByID(GanttDMoney, ATaskKey);

			if (ganttItem != null && ganttItemMoney != null)
			{
				if ((ganttItem is TaskItem) && (ganttItemMoney is TaskItem))
				{
					TaskItem task = ganttItem as TaskItem;
					TaskItem taskMoney = ganttItemMoney as TaskItem;

					int idx = -1;
					// The match is ordinal and case-sensitive, and the first match wins, so
					// duplicate calendar names always resolve to the earlier entry. Only the main
					// list is searched, and the index it finds is reused for the money list.
					for (int i = 0; i < GanttD.CalendarList.Count; i++)
					{
						if (GanttD.CalendarList[i].Text.Equals(ACalendarName, StringComparison.Ordinal))
						{
							idx = i;
							break;
						}
					}

					if (idx != -1 && idx < GanttD.CalendarList.Count && idx < GanttDMoney.CalendarList.Count)
					{
						task.CalendarKey = GanttD.CalendarList[idx].Key;
						taskMoney.CalendarKey = GanttDMoney.CalendarList[idx].Key;
						task.SetProperty("Calendar", idx.ToString());
						taskMoney.SetProperty("Calendar", idx.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Looks the key up in whichever diagram is visible. If the money diagram is hidden, the
		/// main diagram is searched.
		/// </summary>
		public void RefreshResource(string AKey)
		{
			ResourceItem resource = null;
			if (GanttDMoney.Visible)
			{
				resource = GetResourceByID(GanttDMoney, AKey);
			}
			else
			{
				resource = GetResourceByID(GanttD, AKey);
			}
			RefreshResource(resource);
		}
		/// <summary>
		/// Collapses and expands the resource once each, in an order that leaves it in the expand
		/// state it started in. A null resource is ignored.
		/// </summary>
		private void RefreshResource(ResourceItem AResource)
		{
			if (AResource != null)
			{
				if (AResource.IsExpanded)
				{
					AResource.Collapse();
					AResource.Expand();
				}
				else
				{
					AResource.Expand();
					AResource.Collapse();
				}
			}
		}

		/// <summary>
		/// Changes only the resource in the main diagram, then stores the index in the "Calendar"
		/// property and refreshes the row. An unknown key or an unmatched name leaves everything as
		/// it was.
		/// </summary>
		public void SetResourceCalendarColumnValue(string AResourceKey, string ACalendarName)
		{
			ResourceItem resource = GetResourceByID(GanttD, AResourceKey);
			if (resource != null)
			{
				const string PROP_NAME = "Calendar";
				int idx = -1;
				for (int i = 0; i < GanttD.CalendarList.Count; i++)
				{
					if (GanttD.CalendarList[i].Text.Equals(ACalendarName, StringComparison.Ordinal))
					{
						idx = i;
						break;
					}
				}

				if (idx != -1 && idx < GanttD.CalendarList.Count && idx < GanttDMoney.CalendarList.Count)
				{
					resource.CalendarKey = GanttD.CalendarList[idx].Key;
					resource.SetProperty(PROP_NAME, idx.ToString());
					RefreshResource(resource);
				}
			}
		}

		/// <summary>
		/// Same as the main-diagram version, but both the search and the update use only the money
		/// diagram's calendar list and resource.
		/// </summary>
		public void SetResourceCalendarColumnValueMoney(string AResourceKey, string ACalendarName)
		{
			ResourceItem resource = GetResourceByID(GanttDMoney, AResourceKey);
			if (resource != null)
			{
				const string PROP_NAME = "Calendar";
				int idx = -1;
				for (int i = 0; i < GanttDMoney.CalendarList.Count; i++)
				{
					if (GanttDMoney.CalendarList[i].Text.Equals(ACalendarName, StringComparison.Ordinal))
					{
						idx = i;
						break;
					}
				}

				if (idx != -1 && idx < GanttDMoney.CalendarList.Count && idx < GanttDMoney.CalendarList.Count)
				{
					resource.CalendarKey = GanttDMoney.CalendarList[idx].Key;
					resource.SetProperty(PROP_NAME, idx.ToString());
					RefreshResource(resource);
				}
			}
		}

		/// <summary>
		/// Returns "" if the resource is missing or has no calendar. The two wrappers below pick
		/// the diagram.
		/// </summary>
		public string GetResourceCalendarG(Gantt AGanttD, string AResourceKey)
		{
			ResourceItem resource = GetResourceByID(AGanttD, AResourceKey);
			if (resource != null)
			{
				if (resource.Calendar != null)
					return resource.Calendar.Text;
			}
			return "";
		}

		public string GetResourceCalendar(string AResourceKey)
		{
			return GetResourceCalendarG(GanttD, AResourceKey);
		}

		public string GetResourceCalendarMoney(string AResourceKey)
		{
			return GetResourceCalendarG(GanttDMoney, AResourceKey);
		}

		/// <summary>
		/// An unknown key, or an index outside 0..Count-1, is silently ignored.
		/// </summary>
		public void SetResourceCalendarG(Gantt AGanttD, string AResourceKey, int ACalIndex)
		{
			ResourceItem resource = GetResourceByID(AGanttD, AResourceKey);
			if (resource != null)
			{
				if (ACalIndex >= 0 && ACalIndex < AGanttD.CalendarList.Count)
				{
					resource.CalendarKey = AGanttD.CalendarList[ACalIndex].Key;
				}
			}
		}

		public void SetResourceCalendar(string AResourceKey, int ACalIndex)
		{
			SetResourceCalendarG(GanttD, AResourceKey, ACalIndex);
		}

		public void SetResourceCalendarMoney(string AResourceKey, int ACalIndex)
		{
			SetResourceCalendarG(GanttDMoney, AResourceKey, ACalIndex);
		}

		/// <summary>
		/// The grid fills the space left of the splitter, and the diagram runs from the splitter's
		/// right edge to the panel's right edge. For example, with a panel 1000 wide and a splitter
		/// at Left 300 with width 6, the grid is 300 wide and the diagram starts at 306 with width
		/// 694.
		/// </summary>
		public void UpdateSplitterPanels()
		{
			if (GanttDG.Visible && panelSplitter.Visible)
			{
				GanttDG.Left = 0;
				GanttDG.Top = 0;
				GanttDG.Height = panelGantt.Height;
				GanttDG.Width = panelSplitter.Left;
			}
			if (panelSplitter.Visible)
			{
				GanttD.Left = panelSplitter.Left + panelSplitter.Width;
				GanttD.Top = 0;
				GanttD.Height = panelGantt.Height;
				GanttD.Width = panelGantt.Width - GanttD.Left;
			}
			// The money pair is laid out on every call, whatever its visibility, so it stays
			// aligned if it is shown later.
			GanttDGMoney.Left = 0;
			GanttDGMoney.Top = 0;
			GanttDGMoney.Height = panelGantt.Height;
			GanttDGMoney.Width = panelSplitter.Left;

			GanttDMoney.Left = panelSplitter.Left + panelSplitter.Width;
			GanttDMoney.Top = 0;
			GanttDMoney.Height = panelGantt.Height;
			GanttDMoney.Width = panelGantt.Width - GanttDMoney.Left;

			// Places the message as a 16-pixel strip across the bottom of the main diagram, so the
			// diagram must be positioned first.
			if (lbDiagramBottomMessage.Visible)
			{
				lbDiagramBottomMessage.Height = 16;
				lbDiagramBottomMessage.Left = GanttD.Left;
				lbDiagramBottomMessage.Top = GanttD.Bottom - lbDiagramBottomMessage.Height;
				lbDiagramBottomMessage.Width = GanttD.Width;
			}
		}

		private void panelGantt_Resize(object sender, EventArgs e)
		{
			// Keeps the splitter spanning the full height of the panel.
			panelSplitter.Top = 0;
			panelSplitter.Height = panelGantt.Height;
		}

		private void panelSplitter_MouseEnter(object sender, EventArgs e)
		{
		}

		private void panelSplitter_MouseLeave(object sender, EventArgs e)
		{
		}

		private void panelSplitter_Resize(object sender, EventArgs e)
		{
			UpdateSplitterPanels();
		}

		private void panelSplitter_SizeChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Clamps the splitter so each side keeps at least 100 pixels. With a panel 800 wide and a
		/// splitter 6 wide, Left stays within 100..694. A panel 206 wide or narrower cannot hold
		/// both margins, so no clamp is applied.
		/// </summary>
		private void panelSplitter_LocationChanged(object sender, EventArgs e)
		{
			if (panelGantt.Width > 100 + panelSplitter.Width + 100)
			{
				if (panelSplitter.Left < 100)
					panelSplitter.Left = 100;
				else if (panelSplitter.Left > panelGantt.Width - 100 - panelSplitter.Width)
					panelSplitter.Left = panelGantt.Width - 100 - panelSplitter.Width;
			}
			UpdateSplitterPanels();
		}

		private void panelSplitter_MouseDown(object sender, MouseEventArgs e)
		{
			// Starts a drag. MouseMove also requires the left button to be held.
			m_panelSplitterMove = true;
		}

		private void panelSplitter_MouseMove(object sender, MouseEventArgs e)
		{
			if (m_panelSplitterMove && e.Button == MouseButtons.Left)
			{
				// e.X is measured from the splitter's own left edge, so the formula moves the
				// splitter's centre onto the cursor. For example, with width 6, Left 300 and e.X
				// 10, the new Left is 307.
				if (panelSplitter.Left > 100 && panelSplitter.Left < panelGantt.Width - 100 - panelSplitter.Width)
					panelSplitter.Left = panelSplitter.Left + e.X - panelSplitter.Width / 2;
				else if (panelSplitter.Left <= 100)
				{
					if (e.X - panelSplitter.Width / 2 > 0)
					{
						panelSplitter.Left = panelSplitter.Left + e.X - panelSplitter.Width / 2;
					}
					else if (panelSplitter.Left != 100)
						panelSplitter.Left = 100;
				}
				else if (panelSplitter.Left >= panelGantt.Width - 100 - panelSplitter.Width)
				{
					if (e.X - panelSplitter.Width / 2 < 0)
					{
						panelSplitter.Left = panelSplitter.Left + e.X - panelSplitter.Width / 2;
					}
					else if (panelSplitter.Left != panelGantt.Width - 100 - panelSplitter.Width)
						panelSplitter.Left = panelGantt.Width - 100 - panelSplitter.Width;
				}
			}
		}

		/// <summary>
		/// The handle arrives as an int and is widened to IntPtr. MakeTransparent with no argument
		/// uses the colour of the bitmap's lower-left pixel as the transparent colour.
		/// </summary>
		public void SetSplitterImage(int AhBitmap, bool Transparent)
		{
			Bitmap LImage = Bitmap.FromHbitmap((IntPtr)AhBitmap);
			if (Transparent) LImage.MakeTransparent();
			panelSplitter.BackgroundImage = LImage;
		}

		/// <summary>
		/// The Up and Down arrows move focus from the search box into the main grid.
		/// </summary>
		private void tbFindText_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Down || e.KeyData == Keys.Up)
			{
				GanttDG.Focus();
			}
		}

		/// <summary>
		/// Navigation shared by both grids. The grid's selected cell and the diagram's selected
		/// item are kept on the same row index.
		/// </summary>
		private void HandleGanttDGKeyDown(GanttDataGrid AGanttDG, Gantt AGanttD, KeyEventArgs e)
		{
			int ri = AGanttDG.SelectedRowIndex;
			int ci = AGanttDG.SelectedColumnIndex;
			GanttDataColumnCollection dataColumns = null;
			int visibleRowCount = 0;

			// This is the number of whole rows below the header. For example, (420 - 20) / 20
			// gives 20. A zero row height leaves the count at 0, so PageUp and PageDown then
			// reselect the current row.
			if (AGanttD.RowHeight != 0)
				visibleRowCount = (AGanttD.Height - AGanttD.HeaderManager.Height) / AGanttD.RowHeight;

			// The column set depends on the diagram's view mode. An out-of-range column index is
			// reset to the first column.
			if (AGanttD.ViewMode == Gantt.ViewModes.TaskView)
				dataColumns = AGanttDG.TaskColumns;
			else
				dataColumns = AGanttDG.ResourceColumns;

			if (ci < 0 || ci >= dataColumns.Count)
			{
				ci = 0;
			}

			GanttItem taskSelected = null;
			// Ctrl+Up and Ctrl+Down fail the checks below, because KeyData then includes the
			// modifier. Those key presses are left to other handling.
			if (e.KeyData == Keys.Up && !e.Control)
			{
				if (ri > 0)
				{
					ri--;
				}

				AGanttD.SelectNone();
				taskSelected = AGanttD.ItemByRowIndex(ri);
				if (taskSelected != null)
				{
					AGanttD.SelectGanttItem(taskSelected);
					AGanttD.EnsureItemVisible(taskSelected);
				}

				AGanttDG.SelectedRowIndex = ri;
				AGanttDG.SelectedColumnIndex = ci;
				AGanttDG.EnsureColumnVisible(dataColumns[AGanttDG.SelectedColumnIndex]);
				AGanttDG.Update();
				AGanttDG.Invalidate();
			}
			else if (e.KeyData == Keys.Down && !e.Control)
			{
				if (ri < AGanttD.MaxRowIndex)
					ri++;
				else if (ri == AGanttD.MaxRowIndex)
				{
					m_InterfaceEvents.DoCreateNewAction("");
					ri = AGanttD.MaxRowIndex;
				}

				AGanttD.SelectNone();
				taskSelected = AGanttD.ItemByRowIndex(ri);
				if (taskSelected != null)
				{
					AGanttD.SelectGanttItem(taskSelected);
					AGanttD.EnsureItemVisible(taskSelected);
				}

				AGanttDG.SelectedRowIndex = ri;
				AGanttDG.SelectedColumnIndex = ci;
				AGanttDG.EnsureColumnVisible(dataColumns[AGanttDG.SelectedColumnIndex]);
				AGanttDG.Update();
				AGanttDG.Invalidate();
			}
			else if (e.KeyData == Keys.Right)
			{
				if (AGanttDG.SelectedColumnIndex < dataColumns.Count - 1)
				{
					AGanttDG.SelectedColumnIndex = AGanttDG.SelectedColumnIndex + 1;
					AGanttDG.EnsureColumnVisible(dataColumns[AGanttDG.SelectedColumnIndex]);
					AGanttDG.Invalidate();
				}
			}
			else if (e.KeyData == Keys.Left)
			{
				if (AGanttDG.SelectedColumnIndex > 0)
				{
					AGanttDG.SelectedColumnIndex = AGanttDG.SelectedColumnIndex - 1;
					AGanttDG.EnsureColumnVisible(dataColumns[AGanttDG.SelectedColumnIndex]);
					AGanttDG.Invalidate();
				}
			}
			else if (e.KeyData == Keys.Home)
			{
				if (ri > 0)
				{
					AGanttD.ScrollUp();
					AGanttD.SelectNone();
					taskSelected = AGanttD.ItemByRowIndex(0);
					if (taskSelected != null)
					{
						AGanttD.SelectGanttItem(taskSelected);
						AGanttD.EnsureItemVisible(taskSelected);
					}
					AGanttDG.SelectedRowIndex = 0;
					AGanttDG.SelectedColumnIndex = ci;
					AGanttDG.Update();
					AGanttDG.Invalidate();
				}
			}
			else if (e.KeyData == Keys.End)
			{
				if (ri < AGanttD.MaxRowIndex)
				{
					AGanttD.SelectNone();
					taskSelected = AGanttD.ItemByRowIndex(AGanttD.MaxRowIndex);
					if (taskSelected != null)
					{
						AGanttD.SelectGanttItem(taskSelected);
						AGanttD.EnsureItemVisible(taskSelected);
					}
					AGanttDG.SelectedRowIndex = AGanttD.MaxRowIndex;
					AGanttDG.SelectedColumnIndex = ci;
					AGanttDG.Update();
					AGanttDG.Invalidate();
				}
			}
			else if (e.KeyData == Keys.PageUp)
			{
				if (ri > 0)
				{
					// Moves up by one page and stops at row 0. For example, from row 5 with 20
					// visible rows, the selection goes to row 0.
					int newri = ri - visibleRowCount;
					if (newri < 0)
						newri = 0;

					AGanttD.SelectNone();
					taskSelected = AGanttD.ItemByRowIndex(newri);
					if (taskSelected != null)
					{
						AGanttD.SelectGanttItem(taskSelected);
						AGanttD.EnsureItemVisible(taskSelected);
					}

					AGanttDG.SelectedRowIndex = newri;
					AGanttDG.SelectedColumnIndex = ci;
					AGanttDG.EnsureColumnVisible(dataColumns[AGanttDG.SelectedColumnIndex]);
					AGanttDG.Update();
					AGanttDG.Invalidate();
				}
			}
			else if (e.KeyData == Keys.PageDown)
			{
				if (ri < AGanttD.MaxRowIndex)
				{
					// Moves down by one page and stops at the last row. Only PageDown also scrolls
					// the diagram afterwards.
					int newri = ri + visibleRowCount;
					if (newri > AGanttD.MaxRowIndex)
						newri = AGanttD.MaxRowIndex;

					AGanttD.SelectNone();
					taskSelected = AGanttD.ItemByRowIndex(newri);
					if (taskSelected != null)
					{
						AGanttD.SelectGanttItem(taskSelected);
						AGanttD.EnsureItemVisible(taskSelected);
					}

					AGanttDG.SelectedRowIndex = newri;
					AGanttDG.SelectedColumnIndex = ci;
					AGanttDG.EnsureColumnVisible(dataColumns[AGanttDG.SelectedColumnIndex]);
					AGanttD.ScrollDown();
					AGanttDG.Update();
					AGanttDG.Invalidate();
				}
			}
		}

		private void GanttDG_KeyDown(object sender, KeyEventArgs e)
		{
			HandleGanttDGKeyDown(GanttDG, GanttD, e);
		}

		/// <summary>
		/// Widens the "Text" task column to take up spare grid width, leaving a 30-pixel margin.
		/// With a grid 500 wide and visible columns totalling 400, the column grows by 70. A gap of
		/// less than 30 pixels makes it narrower.
		/// </summary>
		private void GanttDG_Resize(object sender, EventArgs e)
		{
			GanttDataColumn column = GanttDG.TaskColumns.ColumnByKey("Text");
			if (column == null)
				return;

			int totalWidth = 0;

			for (int i = 0; i < GanttDG.TaskColumns.Count; i++)
			{
				if (GanttDG.TaskColumns[i].Visible)
					totalWidth += GanttDG.TaskColumns[i].Width;
			}

			if (totalWidth < GanttDG.Width)
			{
				column.Width = column.Width + (GanttDG.Width - totalWidth - 30);
			}
		}

		private void GanttDGMoney_KeyDown(object sender, KeyEventArgs e)
		{
			HandleGanttDGKeyDown(GanttDGMoney, GanttDMoney, e);
		}

		/// <summary>
		/// Runs after items are moved or resized in the money diagram. Each selected task with an
		/// "ind" key copies its new dates to the matching item in the main diagram.
		/// </summary>
		private void HandleItemDateTimeChangedMoney()
		{
			GanttItem ganttItem = null;
			for (int i = 0; i < GanttDMoney.SelectedItems.Count; i++)
			{
				if (GanttDMoney.SelectedItems[i] != null)
				{
					if (GanttDMoney.SelectedItems[i].GetProperty("ind") != null && GanttDMoney.SelectedItems[i].ItemType == GanttItemType.Task)
					{
						ganttItem = GetItemByID(GanttD, GanttDMoney.SelectedItems[i].GetProperty("ind").ToString());
						if (ganttItem != null)
						{
							// The date copy is wrapped in BeginUpdateMoney and EndUpdateMoney.
							BeginUpdateMoney();
							ganttItem.StartDate = GanttDMoney.SelectedItems[i].StartDate;
							ganttItem.EndDate = GanttDMoney.SelectedItems[i].EndDate;
							EndUpdateMoney();
						}
						// The host is notified even when no matching main item was found.
						m_InterfaceEvents.OnItemUpdated(GanttDMoney.SelectedItems[i].GetProperty("ind").ToString(), GetGanttItemType(GanttDMoney.SelectedItems[i]), "StartDate");
						m_InterfaceEvents.OnItemUpdated(GanttDMoney.SelectedItems[i].GetProperty("ind").ToString(), GetGanttItemType(GanttDMoney.SelectedItems[i]), "PlanedFinish");
					}
				}
			}
		}

		private void GanttDMoney_ItemsMoved(object sender, EventArgs e)
		{
			HandleItemDateTimeChangedMoney();
		}

		private void GanttDMoney_ItemsResized(object sender, EventArgs e)
		{
			HandleItemDateTimeChangedMoney();
		}

		public void AddResourceMoney(string AResourceName, double AStartDate, double AEndDate, string AKey)
		{
			ResourceItem resource = new ResourceItem();
			resource.SetProperty("ind", AKey);
			resource.Text = AResourceName;
			// The start and end arrive as OLE Automation date numbers and are converted before
			// they are assigned.
			DateTime StartDate = DateTime.FromOADate(AStartDate);
			DateTime EndDate = DateTime.FromOADate(AEndDate);
			resource.EndDate = EndDate;
			resource.StartDate = StartDate;

			GanttDMoney.AddResource(resource);
		}

		private void GanttDGMoney_BeforeEdit(object sender, GanttItemCancelEventArgs e)
		{
			// Editing is denied by default. It is allowed only if the item has an "ind" key, a
			// column is selected and the host approves.
			e.Cancel = true;//не разрешаем редактирование в заголовках
			if (m_InterfaceEvents != null && e.Item != null)
			{
				if (e.Item.GetProperty("ind") != null)
				{
					GanttDataColumn gdc = GanttDGMoney.ColumnFromColumnIndex(GanttDGMoney.SelectedColumnIndex);
					if (gdc != null)
					{
						e.Cancel = !m_InterfaceEvents.OnCanEditItem(e.Item.GetProperty("ind").ToString(), GetGanttItemType(e.Item), gdc.Key);
						// The column key is saved for the UpdatingItem and ItemUpdated handlers
						// that follow this edit.
						m_EditColumn = gdc.Key;
					}
				}
			}
		}

		/// <summary>
		/// A true result from OnItemUpdating cancels the update. The edit control's text is passed
		/// when there is one, otherwise "" is passed. A missing host, a missing item or a missing
		/// "ind" always cancels.
		/// </summary>
		private void GanttDGMoney_UpdatingItem(object sender, GanttItemCancelEventArgs e)
		{
			if (m_InterfaceEvents != null && e.Item != null)
			{
				string val = m_EditColumn;
				if (e.Item.GetProperty("ind") != null)
				{
					if (GanttDGMoney.EditControl == null)
						e.Cancel = m_InterfaceEvents.OnItemUpdating(e.Item.GetProperty("ind").ToString(), GetGanttItemType(e.Item), val, "");
					else
						e.Cancel = m_InterfaceEvents.OnItemUpdating(e.Item.GetProperty("ind").ToString(), GetGanttItemType(e.Item), val, GanttDGMoney.EditControl.Text);
				}
				else
					e.Cancel = true;
			}
			else
				e.Cancel = true;
		}

		/// <summary>
		/// Synchronizes the main diagram first, then tells the host, using the column key saved in
		/// BeforeEdit.
		/// </summary>
		private void GanttDGMoney_ItemUpdated(object sender, GanttItemEventArgs e)
		{
			if (m_InterfaceEvents != null && e.Item != null)
			{
				string val = m_EditColumn;
				if (e.Item.GetProperty("ind") != null)
				{
					SynchronizeMoneyDiagram(e.Item.GetProperty("ind").ToString(), GetGanttItemType(e.Item), val);
					m_InterfaceEvents.OnItemUpdated(e.Item.GetProperty("ind").ToString(), GetGanttItemType(e.Item), val);
				}
			}
		}

		/// <summary>
		/// An unknown resource key leaves everything unchanged.
		/// </summary>
		public void SetResourceCostPerHourG(Gantt AGanttD, string AResourceKey, double ACostPerHour)
		{
			ResourceItem resource = GetResourceByID(AGanttD, AResourceKey);
			if (resource != null)
			{
				resource.CostPerHour = ACostPerHour;
			}
		}
	}
}
