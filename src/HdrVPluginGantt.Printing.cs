/*
 * Exposes the plugin's host-facing operations on two parallel Gantt views: a main diagram with its
 * grid (GanttD, GanttDG) and a money diagram with its grid (GanttDMoney, GanttDGMoney). It also
 * prints whichever of the two is visible. Some calls keep data in step across both diagrams, such
 * as calendars and task percent done. Printing flows from printGanttDocument_PrintPage into
 * PrintGanttPage, which renders bitmaps from the live controls via GetPrintHeaderArea and
 * GetPrintMainArea and then calls NextGanttPage to scroll them to the next slice. Page state is
 * held in fields such as m_DGPrinting, m_XNextDGPage, m_YNextDGPage, m_PrintedAreaHeight and
 * m_AllPrintedDGArea, so pages must be produced in order from index 0, where PrepareDiagram sets
 * up the layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using KS.Gantt;
using System.Windows.Forms;
using RemObjects.Hydra;

namespace GanttPlugin
{
	public partial class HdrVPluginGantt : VisualPlugin, IGanttInterface
	{
		#region IGanttInterface Members

		public void SetResourceCostPerHour(string AResourceKey, double ACostPerHour)
		{
			// Only the main diagram receives this rate; the money diagram is set separately
			// through SetResourceCostPerHourMoney.
			SetResourceCostPerHourG(GanttD, AResourceKey, ACostPerHour);
		}

		public void SetResourceCostPerHourMoney(string AResourceKey, double ACostPerHour)
		{
			SetResourceCostPerHourG(GanttDMoney, AResourceKey, ACostPerHour);
		}

		public double GetCostProject(string AResourceKey)
		{
			ResourceItem res;
			// A null or empty key asks for the whole-project cost, while a key that matches no
			// resource yields 0 rather than the total.
			if (AResourceKey != null && AResourceKey != "")
			{
				res = GetResourceByID(GanttD, AResourceKey);
				if (res != null)
					return GanttD.CalcProjectCost(res);
				else return 0;
			}
			else
			{
				return GanttD.CalcProjectCost();
			}
		}

		public double GetCostProjectMoney(string AResourceKey)
		{
			ResourceItem res;
			// Same rules as GetCostProject, but the cost is computed on the money diagram.
			if (AResourceKey != null && AResourceKey != "")
			{
				res = GetResourceByID(GanttDMoney, AResourceKey);
				if (res != null)
				{
					return GanttDMoney.CalcProjectCost(res);
				}
				else return 0;
			}
			else
			{
				return GanttDMoney.CalcProjectCost();
			}
		}

		public void DeleteCalendar(int ACalIndex)
		{
			// Removes the same index from both diagrams, so the two calendar lists must stay
			// index-aligned. The bounds are checked only against GanttD's list, and index 0 is
			// never removed.
			if (ACalIndex > 0 && ACalIndex < GanttD.CalendarList.Count)
			{
				GanttD.CalendarList.RemoveAt(ACalIndex);
				GanttDMoney.CalendarList.RemoveAt(ACalIndex);
			}
		}

		public string GetSelectedResourceMoney()
		{
			// Returns the "ind" property only when the selected row is a resource. Task rows, no
			// selection or a missing property all give "".
			GanttItem item = GanttDMoney.ItemByRowIndex(GanttDGMoney.SelectedRowIndex);
			if (item != null)
			{
				if (item.ItemType == GanttItemType.Resource)
				{
					if (item.GetProperty("ind") != null)
						return item.GetProperty("ind").ToString();
				}
			}
			return "";
		}

		public string GetSelectedResource()
		{
			GanttItem item = GanttD.ItemByRowIndex(GanttDG.SelectedRowIndex);
			if (item != null)
			{
				if (item.ItemType == GanttItemType.Resource)
				{
					if (item.GetProperty("ind") != null)
						return item.GetProperty("ind").ToString();
				}
			}
			return "";
		}

		public void DeleteResourceMoney(string AKey)
		{
			// The resource is removed from the money diagram only, and RefreshResource is then
			// given the removed object.
			ResourceItem res = GetResourceByID(GanttDMoney, AKey);
			if (res != null)
			{
				GanttDMoney.Resources.Remove(res);
				RefreshResource(res);
			}
		}

		/// <summary>
		/// Sets the search box text without triggering the filter. m_textFilterEnabled is cleared
		/// around the assignment. Black text means the user typed it, gray means a placeholder.
		/// </summary>
		public void SetGrayTextFinder(string AGrayText)
		{
			// An empty argument clears the box and marks it black as user text; Enter and KeyPress
			// call it this way to leave placeholder mode.
			if (AGrayText == null || AGrayText == "")
			{
				tbFindText.ForeColor = Color.Black;
				m_textFilterEnabled = false;
				tbFindText.Text = ("");
				m_textFilterEnabled = true;
			}
			else
			{
				tbFindText.ForeColor = Color.Gray;
				m_textFilterEnabled = false;
				tbFindText.Text = AGrayText;
				m_textFilterEnabled = true;
			}
		}

		private void tbFindText_Leave(object sender, EventArgs e)
		{
			// An empty box on leave gets its placeholder back, and focus and selection return to
			// the first cell of the main grid.
			if (tbFindText.Text == "" || tbFindText.Text == null)
			{
				SetGrayTextFinder("Поиск");
				GanttDG.Focus();
				GanttDG.SelectedRowIndex = 0;
				GanttDG.SelectedColumnIndex = 0;
			}
		}

		private void tbFindText_Enter(object sender, EventArgs e)
		{
			// Any non-black colour means the placeholder is showing, so it is cleared before the
			// user types.
			if (tbFindText.ForeColor != Color.Black)
			{
				SetGrayTextFinder("");
			}
			if (pbGanttPicture.Visible) pbGanttPicture.Visible = false;
		}

		public int GetSelectedRowIndex()
		{
			return GanttDG.SelectedRowIndex;
		}

		public string GetSelectedItemInDG()
		{
			GanttItem item = null;
			// Reads the grid that matches the visible diagram. Unlike GetSelectedResource, this
			// returns null rather than "" when there is no selection or no "ind", and it accepts
			// any item type.
			if (GanttDMoney.Visible)
				item = GanttDMoney.ItemByRowIndex(GanttDGMoney.SelectedRowIndex);
			else
				item = GanttD.ItemByRowIndex(GanttDG.SelectedRowIndex);
			if (item != null)
			{
				if (item.GetProperty("ind") != null)
					return item.GetProperty("ind").ToString(); 
			}
			return null;
		}

		private void GanttD_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyData includes modifier keys, so the zoom only reacts to the keypad plus and minus
			// keys pressed without Shift, Ctrl or Alt.
			if (e.KeyData == Keys.Add)
				GanttD.ZoomIn();
			else
				if (e.KeyData == Keys.Subtract)
					GanttD.ZoomOut();
		}

		private void GanttDMoney_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Add)
				GanttDMoney.ZoomIn();
			else
				if (e.KeyData == Keys.Subtract)
					GanttDMoney.ZoomOut();
		}

		public void RepaintGantt()
		{
			GanttD.Invalidate();
			GanttDG.Invalidate();
		}

		private void GanttDG_SelectedRowIndexChanged(object sender, EventArgs e)
		{
			// The splitter is repainted and the host notified only once an event sink is
			// registered.
			if (m_InterfaceEvents != null)
			{
				panelSplitter.Invalidate();
				m_InterfaceEvents.OnSelectedRowIndexChanged();
			}
		}

		#endregion

		#region PrintGanttInterface

		public void PrintGantt()
		{
			// Page generation happens in printGanttDocument_PrintPage, which the Print call raises
			// once per page.
			GanttPrintDialog.Document = printGanttDocument;
			if (GanttPrintDialog.ShowDialog(this) == DialogResult.OK)
			{
				printGanttDocument.PrinterSettings = GanttPrintDialog.PrinterSettings;
				printGanttDocument.Print();
			}
		}

		private void PrintDocument_PrintPage(Object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{

		}

		public void PrintGanttPreview()
		{
			// m_PreviewOpened is true only while the modal preview is open. The print range is
			// forced to all pages so the preview renders every page.
			m_FirstPrint = true;
			m_PreviewOpened = true;
			printGanttDocument.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.AllPages;
			GanttPrintPreviewDialog.ShowIcon = false;
			GanttPrintPreviewDialog.ShowDialog(this);
			m_PreviewOpened = false;
		}

		public void SetPrintParams(bool APrintAll, bool APrintTable, int AScale, double AStartDateRange, double AEndDateRange, string APages, bool AEverywhereHeaders,
							 bool APageIndeces, bool AHeader, string AProjectNameText, string AProjectDescriptionText, string AProjectOrganizationNameText)
		{
			m_PrintParams.PrintAll = APrintAll;
			m_PrintParams.PrintTable = APrintTable;
			m_PrintParams.Scale = AScale;
			// Dates arrive as OLE Automation doubles. PrepareDiagram and NextGanttPage treat a
			// range end whose ToOADate() is 0 as no range.
			m_PrintParams.StartDateRange = DateTime.FromOADate(AStartDateRange);
			m_PrintParams.EndDateRange = DateTime.FromOADate(AEndDateRange);
			m_PrintParams.Pages = APages;
			m_PrintParams.EverywhereHeaders = AEverywhereHeaders;
			m_PrintParams.PageIndeces = APageIndeces;
			m_PrintParams.Header = AHeader;
			m_PrintParams.ProjectNameText = AProjectNameText;
			m_PrintParams.ProjectDescriptionText = AProjectDescriptionText;
			m_PrintParams.ProjectOrganizationNameText = AProjectOrganizationNameText;
		}
		#endregion

		#region ResourcesInterface
		public string GetAssignedTaskByIndexMoney(string AKey, int AIndex, out double AUnit)
		{
			// Finds the relation linking the task at AIndex back to this resource to report its
			// Unit; if several match, the last one wins. AUnit is 0 when there is no relation. The
			// result is "" when the resource is missing, the index is out of range or the task has
			// no "ind".
			ResourceItem res = GetResourceByID(GanttDMoney, AKey);
			ResourceRelation rel=null;
			if (res != null)
			{
				if (AIndex >= 0 && AIndex < res.AssignedTasks.Length)
				{
					for (int i = 0; i < res.AssignedTasks[AIndex].Resources.Count; i++)
						if (res.AssignedTasks[AIndex].Resources[i].Resource == res)
							rel = res.AssignedTasks[AIndex].Resources[i];
					if (rel != null) AUnit = rel.Unit;
					else AUnit = 0;
					if (res.AssignedTasks[AIndex].GetProperty("ind") != null)
						return (res.AssignedTasks[AIndex].GetProperty("ind").ToString());
					else return "";
				}
			}
			AUnit = 0;
			return "";
		}


		#endregion

		#region TasksInterface
		public double GetTaskPercentDone(string AKey)
		{
			// Reads the value as stored. SetTaskPercentDone divides by 100, so passing 50 there
			// reads back here as 0.5.
			GanttItem item = GetItemByID(GanttD, AKey);
			if (item != null)
			{
				if (item is TaskItem)
				{
					return (item as TaskItem).PercentDone;
				}
			}
			return 0;
		}

		public void SetTaskPercentDone(string AKey, double ANewPercent)
		{
			GanttItem item = GetItemByID(GanttD, AKey);
			GanttItem resItem = GetItemByID(GanttDMoney, AKey);
			// Both diagrams change only if the key resolves to a TaskItem in each of them;
			// otherwise neither changes, which keeps them consistent.
			if (item != null && resItem != null)
			{
				if (item is TaskItem && resItem is TaskItem)
				{
					(item as TaskItem).PercentDone = ANewPercent / 100;
					(resItem as TaskItem).PercentDone = ANewPercent / 100;
				}
			}
		}
		#endregion

		public void RefreshAll()
		{
			GanttD.Refresh();
			GanttDMoney.Refresh();
		}

		public bool IsFindTextFocused()
		{
			return tbFindText.Focused;
		}

		public void SetFindTextFocus()
		{
			tbFindText.Focus();
		}

		public void SetTableFocus()
		{
			GanttDG.Focus();
		}

		public void SetDiagramFocus()
		{
			GanttD.Focus();
		}

		private void GanttPrintPreviewDialog_Load(object sender, EventArgs e)
		{

		}

		private void tbFindText_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Typing while the placeholder shows clears it first, so the keystroke starts a fresh
			// search text.
			if (tbFindText.ForeColor != Color.Black)
			{
				SetGrayTextFinder("");
			}
		}

		private Bitmap GetPrintHeaderArea(int ACurrentPageIndex, Rectangle APrintArea)
		{
			Gantt ThisGantt = null;
			GanttDataGrid ThisGanttDG = null;
			Bitmap resBitmap;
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
			// The header is drawn on every page with EverywhereHeaders. Otherwise it is drawn only
			// while the diagram is scrolled to the top, and null means no header strip is printed.
			if (m_PrintParams.EverywhereHeaders || ThisGantt.ScrollOffsetY == 0)
			{
				resBitmap = null;
				if (!m_DGPrinting)
				{
					resBitmap = new Bitmap(APrintArea.Width, ThisGantt.HeaderManager.Height);
					ThisGantt.DrawToBitmap(resBitmap, new Rectangle(0, 0, resBitmap.Width, resBitmap.Height));
				}
				else
				{
					if (ThisGanttDG.ScrollOffsetX != 0)
					{
						// A horizontally scrolled grid is drawn TaskIndent wider and then cropped
						// from x = TaskIndent + (ScrollOffsetX - m_XNextDGPage). For example, with
						// TaskIndent 20 and an offset equal to m_XNextDGPage, the crop starts at
						// 20. Clone returns a new bitmap, so the source can be disposed.
						resBitmap = new Bitmap(APrintArea.Width + ThisGanttDG.TaskIndent, ThisGantt.HeaderManager.Height);
						ThisGanttDG.DrawToBitmap(resBitmap, new Rectangle(0, 0, resBitmap.Width, resBitmap.Height));
						Rectangle rec = new Rectangle(ThisGanttDG.TaskIndent + (ThisGanttDG.ScrollOffsetX - m_XNextDGPage), 0, resBitmap.Width - ThisGanttDG.TaskIndent - (ThisGanttDG.ScrollOffsetX - m_XNextDGPage), resBitmap.Height);
						using (resBitmap) return resBitmap.Clone(rec, System.Drawing.Imaging.PixelFormat.Undefined);
					}
					else
					{
						resBitmap = new Bitmap(APrintArea.Width, ThisGantt.HeaderManager.Height);
						ThisGanttDG.DrawToBitmap(resBitmap, new Rectangle(0, 0, resBitmap.Width, resBitmap.Height));
					}
				}
				return resBitmap;
			}
			return null;
		}

		private Bitmap GetPrintMainArea(int ACurrentPageIndex, Rectangle APrintArea)
		{
			Gantt ThisGantt = null;
			GanttDataGrid ThisGanttDG = null;
			Bitmap resBitmap;
			int delta;
			Rectangle rec;
			Rectangle rec2;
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
			resBitmap = null;
			if (!m_DGPrinting)
			{
				// Height is the print area plus the header, capped at m_TotalHeight plus the
				// header so a short diagram is not padded.
				resBitmap = new Bitmap(APrintArea.Width, Math.Min(APrintArea.Height + ThisGantt.HeaderManager.Height, m_TotalHeight + ThisGantt.HeaderManager.Height));
				ThisGantt.DrawToBitmap(resBitmap, new Rectangle(0, 0, resBitmap.Width, resBitmap.Height));
				// The crop skips the header strip and any rows already printed. For example, if
				// m_YNextDGPage is -800 but scrolling stopped at -700, the crop starts 100 pixels
				// below the header.
				rec = new Rectangle(0, ThisGantt.HeaderManager.Height + (ThisGantt.ScrollOffsetY - m_YNextDGPage), resBitmap.Width, resBitmap.Height - ThisGantt.HeaderManager.Height - (ThisGantt.ScrollOffsetY - m_YNextDGPage));
				using (resBitmap) return resBitmap.Clone(rec, System.Drawing.Imaging.PixelFormat.Undefined);
			}
			else
			{
				// delta is nonzero when the grid could not scroll the full requested step. The
				// bitmap height is then m_TotalHeight + ScrollOffsetY, so with a total of 1000 and
				// an offset of -700 it is 300.
				delta = ThisGantt.ScrollOffsetY - m_YNextDGPage;
				if (ThisGanttDG.ScrollOffsetX != 0)
				{
					if (delta != 0)
					{
						resBitmap = new Bitmap(APrintArea.Width + ThisGanttDG.TaskIndent, m_TotalHeight + ThisGantt.ScrollOffsetY);
					}
					else resBitmap = new Bitmap(APrintArea.Width + ThisGanttDG.TaskIndent, Math.Min(APrintArea.Height + ThisGantt.HeaderManager.Height, m_TotalHeight + ThisGantt.HeaderManager.Height));
					ThisGanttDG.DrawToBitmap(resBitmap, new Rectangle(0, 0, resBitmap.Width, resBitmap.Height));
					rec = new Rectangle(ThisGanttDG.TaskIndent + (ThisGanttDG.ScrollOffsetX - m_XNextDGPage), ThisGantt.HeaderManager.Height + delta, resBitmap.Width - ThisGanttDG.TaskIndent - (ThisGanttDG.ScrollOffsetX - m_XNextDGPage), resBitmap.Height - ThisGantt.HeaderManager.Height - delta);
					using (resBitmap) return resBitmap.Clone(rec, System.Drawing.Imaging.PixelFormat.Undefined);
				}
				else
				{
					if (delta != 0)
					{
						resBitmap = new Bitmap(APrintArea.Width, m_TotalHeight + ThisGantt.ScrollOffsetY);
					}
					else resBitmap = new Bitmap(APrintArea.Width, Math.Min(APrintArea.Height + ThisGantt.HeaderManager.Height, m_TotalHeight + ThisGantt.HeaderManager.Height));
					ThisGanttDG.DrawToBitmap(resBitmap, new Rectangle(0, 0, resBitmap.Width, resBitmap.Height));
					rec2 = new Rectangle(0, ThisGantt.HeaderManager.Height + delta, resBitmap.Width, resBitmap.Height - ThisGantt.HeaderManager.Height - delta);
					using (resBitmap) return resBitmap.Clone(rec2, System.Drawing.Imaging.PixelFormat.Undefined);
				}
			}
		}

		/// <summary>
		/// Does work only for page 0: it sizes the controls to the print area, clears selection
		/// and, with PrintAll, scrolls to the top and zooms to fit. It records the starting scroll
		/// offsets that later crops are measured against.
		/// </summary>
		private void PrepareDiagram(int ACurrentPageIndex, Rectangle APrintArea)
		{
			Gantt ThisGantt = null;
			GanttDataGrid ThisGanttDG = null;
			DateTime startDate, endDate;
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
			if (ACurrentPageIndex == 0)
			{
				m_DGPrinting = false;
				ThisGantt.Width = APrintArea.Width;
				ThisGanttDG.Width = APrintArea.Width + ThisGanttDG.TaskIndent;
				// With EverywhereHeaders the header fits inside the print area because every page
				// repeats it; otherwise the controls get extra room for it.
				if (m_PrintParams.EverywhereHeaders)
				{
					ThisGantt.Height = APrintArea.Height;
					ThisGanttDG.Height = APrintArea.Height;
				}
				else
				{
					ThisGantt.Height = APrintArea.Height + ThisGantt.HeaderManager.Height;
					ThisGanttDG.Height = APrintArea.Height + ThisGantt.HeaderManager.Height;
				}
				ThisGanttDG.ResetSelection();
				ThisGantt.SelectNone();
				if (m_PrintParams.PrintAll)
				{
					ThisGantt.ScrollOffsetY = 0;
					ThisGantt.ZoomToFit();
					// A date range is applied only when both ends are set, and it is truncated to
					// whole days. m_OnePage is cleared only in this case.
					if (m_PrintParams.StartDateRange.ToOADate() != 0 && m_PrintParams.EndDateRange.ToOADate() != 0)
					{
						startDate = new DateTime(m_PrintParams.StartDateRange.Year, m_PrintParams.StartDateRange.Month, m_PrintParams.StartDateRange.Day);
						ThisGantt.StartDate = startDate;
						endDate = new DateTime(m_PrintParams.EndDateRange.Year, m_PrintParams.EndDateRange.Month, m_PrintParams.EndDateRange.Day);
						ThisGantt.EndDate = endDate;
						m_OnePage = false;
					}
				}
				m_XNextDGPage = ThisGanttDG.ScrollOffsetX;
				m_YNextDGPage = ThisGantt.ScrollOffsetY;
			}
		}

		private bool NextGanttPage(int ACurrentPageIndex, Rectangle APrintArea)
		{
			Gantt ThisGantt = null;
			GanttDataGrid ThisGanttDG = null;
			int YStart;
			DateTime startSDiagr, endSDiagr, nstartSDiagr, nendSDiagr;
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
			// In the diagram phase without PrintAll, only one diagram page is produced and control
			// moves to the grid phase. With PrintAll, the diagram scrolls down by the printed
			// height.
			if (!m_DGPrinting)
			{
				if (!m_PrintParams.PrintAll)
				{
					if (m_PrintedAreaHeight == 0) return m_PrintParams.PrintTable;
				}
				else
				{
					YStart = ThisGantt.ScrollOffsetY;
					m_YNextDGPage = ThisGanttDG.ScrollOffsetY - m_PrintedAreaHeight;
					ThisGantt.ScrollOffsetY -= m_PrintedAreaHeight;
					// A changed offset means rows remain below. Otherwise the diagram returns to
					// the top and its date window moves one page to the right. Pages continue
					// while StartDate is before MaxDate and, if a range is set, before its end
					// with m_OnePage false.
					if (YStart != ThisGantt.ScrollOffsetY)
					{
						return true;
					}
					else
					{
						ThisGantt.ScrollOffsetY = 0;
						m_YNextDGPage = 0;
						startSDiagr = ThisGantt.x2Date(APrintArea.Width);
						endSDiagr = ThisGantt.x2Date(APrintArea.Width + ThisGantt.Width);
						nstartSDiagr = new DateTime(startSDiagr.Year, startSDiagr.Month, startSDiagr.Day);
						ThisGantt.StartDate = nstartSDiagr;
						nendSDiagr = new DateTime(endSDiagr.Year, endSDiagr.Month, endSDiagr.Day);
						ThisGantt.EndDate = nendSDiagr;
						if (ThisGantt.StartDate.ToOADate() < ThisGantt.MaxDate.ToOADate())
						{
							if (m_PrintParams.StartDateRange.ToOADate() != 0 && m_PrintParams.EndDateRange.ToOADate() != 0)
							{
								if (ThisGantt.StartDate.ToOADate() < m_PrintParams.EndDateRange.ToOADate() && !m_OnePage)
								{
									return true;
								}
							}
							else
							{
								return true;
							}
						}
					}
				}
			}
			// Grid phase. On the call that switches into it, the vertical step just above is
			// undone: the grid is reset, its controls are enlarged by the header plus 100, and
			// m_DGPrinting is set.
			if (m_PrintParams.PrintTable)
			{
				if (m_PrintParams.PrintAll)
				{
					m_YNextDGPage = ThisGanttDG.ScrollOffsetY - m_PrintedAreaHeight;
					ThisGanttDG.ScrollOffsetY -= m_PrintedAreaHeight;
					m_AllPrintedDGArea += m_PrintedAreaHeight;
				}
				if (!m_DGPrinting)
				{
					m_AllPrintedDGArea = 0;
					if (m_PrintParams.PrintAll)
						ThisGanttDG.ScrollOffsetY = 0;
					m_YNextDGPage = ThisGanttDG.ScrollOffsetY;
					ThisGanttDG.ScrollOffsetX = 0;
					ThisGantt.Height = APrintArea.Height + ThisGantt.HeaderManager.Height + 100;
					ThisGanttDG.Height = APrintArea.Height + ThisGantt.HeaderManager.Height + 100;
					m_DGPrinting = true;
					return true;
				}
				// There is 5 pixels of slack. With m_TotalHeight 1000 and a header of 40, vertical
				// grid pages continue while the accumulated height is at most 955.
				if ((m_AllPrintedDGArea <= m_TotalHeight - ThisGantt.HeaderManager.Height - 5) && m_PrintParams.PrintAll)
				{
					return true;
				}
				// Scroll offsets are negative, so -ScrollOffsetX is the distance scrolled. With
				// TotalWidth 1500 and Width 800, another column strip follows while less than 700
				// has been scrolled; it restarts from the top row.
				if ((ThisGanttDG.TotalWidth() - ThisGanttDG.Width > 0) && (-ThisGanttDG.ScrollOffsetX < ThisGanttDG.TotalWidth() - ThisGanttDG.Width))
				{
					ThisGanttDG.ScrollOffsetY = 0;
					m_YNextDGPage = 0;
					m_XNextDGPage = ThisGanttDG.ScrollOffsetX - m_PrintedAreaWidth;
					ThisGanttDG.ScrollOffsetX -= m_PrintedAreaWidth;
					m_AllPrintedDGArea = 0;
					return true;
				}
			}
			return false;
		}

		private Rectangle GetPrintArea(Rectangle AMarginBounds)
		{
			// Converts the margins to unscaled control pixels. At Scale 50 a 700-wide margin gives
			// 1400, and drawing later multiplies by Scale/100 to return to 700.
			return new Rectangle(AMarginBounds.X, AMarginBounds.Y, AMarginBounds.Width * 100 / m_PrintParams.Scale, AMarginBounds.Height * 100 / m_PrintParams.Scale);
		}

		/// <summary>
		/// With APrintToPage false the page is laid out and the controls are advanced without
		/// drawing text or images. The result is NextGanttPage's answer, or false when there is no
		/// main bitmap.
		/// </summary>
		private bool PrintGanttPage(int ACurrentPageIndex, System.Drawing.Printing.PrintPageEventArgs e, bool APrintToPage)
		{
			Rectangle marginBounds = e.MarginBounds;
			SizeF ms;
			Rectangle printArea;
			float pS;
			bool firstStep;
			Bitmap headerPArea, printBitmap;
			if (m_PrintParams.PageIndeces)
			{
				// The page number sits at the bottom right. Its height is reserved even when it is
				// not drawn, so skipped pages keep the same layout as drawn ones.
				ms = e.Graphics.MeasureString(ACurrentPageIndex.ToString(), new Font("verdana", 8, FontStyle.Regular));
				if (APrintToPage) e.Graphics.DrawString(ACurrentPageIndex.ToString(), new Font("verdana", 8, FontStyle.Regular), Brushes.Black,
									  e.MarginBounds.Right - ms.Width,
									  e.MarginBounds.Bottom - ms.Height
									 );
				marginBounds.Height -= (int)ms.Height;
				m_PageIndecesSize = (int)ms.Height;
			}

			printArea = GetPrintArea(marginBounds);

			PrepareDiagram(ACurrentPageIndex, printArea);

			if (ACurrentPageIndex == 0 && m_PrintParams.Header)
			{
				pS = 0;
				ms = new SizeF(0, 0);
				if (m_PrintParams.ProjectNameText != null)
				{
					ms = e.Graphics.MeasureString(m_PrintParams.ProjectNameText, new Font("verdana", 8, FontStyle.Regular));
					firstStep = true;
					// The first step drops one character and appends "...". Each later step drops
					// four characters, which are the dots plus one more, and re-appends the dots.
					// So "ABCDEFG" becomes "ABCDEF..." then "ABCDE...". The shortened text stays
					// in m_PrintParams.
					while (ms.Width > printArea.Width - 10 && m_PrintParams.ProjectNameText.Length > 2)
					{
						if (firstStep)
						{
							firstStep = false;
							m_PrintParams.ProjectNameText = m_PrintParams.ProjectNameText.Substring(0, m_PrintParams.ProjectNameText.Length - 1) + "...";
						}
						else m_PrintParams.ProjectNameText = m_PrintParams.ProjectNameText.Substring(0, m_PrintParams.ProjectNameText.Length - 4) + "...";
						ms = e.Graphics.MeasureString(m_PrintParams.ProjectNameText, new Font("verdana", 8, FontStyle.Regular));
					}
					// Text of two characters or fewer is neither drawn nor given space.
					if (m_PrintParams.ProjectNameText.Length > 2)
					{
						if (APrintToPage) e.Graphics.DrawString(m_PrintParams.ProjectNameText, new Font("verdana", 8, FontStyle.Regular), Brushes.Black, (float)(printArea.X + 5), (float)(printArea.Y));
						pS = ms.Height;
					}
				}
				if (m_PrintParams.ProjectDescriptionText != null)
				{
					ms = e.Graphics.MeasureString(m_PrintParams.ProjectDescriptionText, new Font("verdana", 8, FontStyle.Regular));
					firstStep = true;
					while (ms.Width > printArea.Width - 10 && m_PrintParams.ProjectDescriptionText.Length > 2)
					{
						if (firstStep)
						{
							firstStep = false;
							m_PrintParams.ProjectDescriptionText = m_PrintParams.ProjectDescriptionText.Substring(0, m_PrintParams.ProjectDescriptionText.Length - 1) + "...";
						}
						else m_PrintParams.ProjectDescriptionText = m_PrintParams.ProjectDescriptionText.Substring(0, m_PrintParams.ProjectDescriptionText.Length - 4) + "...";
						ms = e.Graphics.MeasureString(m_PrintParams.ProjectDescriptionText, new Font("verdana", 8, FontStyle.Regular));
					}
					if (m_PrintParams.ProjectDescriptionText.Length > 2)
					{
						if (APrintToPage) e.Graphics.DrawString(m_PrintParams.ProjectDescriptionText, new Font("verdana", 8, FontStyle.Regular), Brushes.Black, (float)(printArea.X + 5), (float)(printArea.Y + pS));
						pS += ms.Height;
					}
				}
				if (m_PrintParams.ProjectOrganizationNameText != null)
				{
					ms = e.Graphics.MeasureString(m_PrintParams.ProjectOrganizationNameText, new Font("verdana", 8, FontStyle.Regular));
					firstStep = true;
					while (ms.Width > printArea.Width - 10 && m_PrintParams.ProjectOrganizationNameText.Length > 2)
					{
						if (firstStep)
						{
							m_PrintParams.ProjectOrganizationNameText = m_PrintParams.ProjectOrganizationNameText.Substring(0, m_PrintParams.ProjectOrganizationNameText.Length - 1) + "...";
							firstStep = false;
						}
						else m_PrintParams.ProjectOrganizationNameText = m_PrintParams.ProjectOrganizationNameText.Substring(0, m_PrintParams.ProjectOrganizationNameText.Length - 4) + "...";
						ms = e.Graphics.MeasureString(m_PrintParams.ProjectOrganizationNameText, new Font("verdana", 8, FontStyle.Regular));
					}
					if (m_PrintParams.ProjectOrganizationNameText.Length > 2)
					{
						if (APrintToPage) e.Graphics.DrawString(m_PrintParams.ProjectOrganizationNameText, new Font("verdana", 8, FontStyle.Regular), Brushes.Black, (float)(printArea.X + 5), (float)(printArea.Y + pS));
						pS += ms.Height;
					}
				}
				// A 5-pixel gap follows the project lines only if at least one line was placed.
				if (pS > 0) pS += 5;
				printArea.Y += (int)pS;
				printArea.Height -= (int)pS;
			}
			headerPArea = GetPrintHeaderArea(ACurrentPageIndex, printArea);
			e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			if (headerPArea != null)
			{
				if (APrintToPage)
					e.Graphics.DrawImage(headerPArea, new Rectangle(printArea.X, printArea.Y, headerPArea.Width * m_PrintParams.Scale / 100, headerPArea.Height * m_PrintParams.Scale / 100), new Rectangle(0, 0, headerPArea.Width, headerPArea.Height), GraphicsUnit.Pixel);
				// The layout advances by the header's scaled height, because the bitmap is in
				// control pixels.
				printArea.Y += headerPArea.Height * m_PrintParams.Scale / 100;
				printArea.Height -= headerPArea.Height * m_PrintParams.Scale / 100;
				headerPArea.Dispose();
			}

			printBitmap = GetPrintMainArea(ACurrentPageIndex, printArea);
			if (printBitmap != null)
			{
				// The white background is filled whether or not APrintToPage is set.
				e.Graphics.FillRectangle(Brushes.White, new Rectangle(printArea.Left, printArea.Top, printBitmap.Width * m_PrintParams.Scale / 100, printBitmap.Height * m_PrintParams.Scale / 100));
				if (APrintToPage) e.Graphics.DrawImage(printBitmap, new Rectangle(printArea.Left, printArea.Top, printBitmap.Width * m_PrintParams.Scale / 100, printBitmap.Height * m_PrintParams.Scale / 100), new Rectangle(0, 0, printBitmap.Width, printBitmap.Height), GraphicsUnit.Pixel);
				// The unscaled bitmap size becomes the scroll step NextGanttPage uses.
				// NextGanttPage gets a fresh print area without the header offsets.
				m_PrintedAreaHeight = printBitmap.Height;
				m_PrintedAreaWidth = printBitmap.Width;
				printBitmap.Dispose();

				return NextGanttPage(ACurrentPageIndex, GetPrintArea(marginBounds));
			}
			else return false;
		}

		private void printGanttDocument_PrintPage(Object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			// In range mode, each event lays out the earlier pages undrawn and draws only page
			// m_CurrentPrintRangePage, because layout is what advances the scroll state. With
			// pages 0 and 1 pending and a range page of 2, pages 0 and 1 are skipped and page 2 is
			// drawn. Printing stops after ToPage.
			if (m_PrintParams.PrintRange)
			{
				do
				{
					e.HasMorePages = PrintGanttPage(m_CurrentPrintPage, e, m_CurrentPrintPage == m_CurrentPrintRangePage);
					m_CurrentPrintPage++;
				} while (m_CurrentPrintPage <= m_CurrentPrintRangePage && e.HasMorePages);
				m_CurrentPrintRangePage++;
				e.HasMorePages = e.HasMorePages && !(m_CurrentPrintRangePage > m_PrintParams.ToPage);
			}
			else
			{
				// Otherwise each event draws exactly the next page in sequence.
				e.HasMorePages = PrintGanttPage(m_CurrentPrintPage, e, true);
				m_CurrentPrintPage++;
			}
		}

		
	}
}
