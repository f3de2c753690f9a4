using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using RemObjects.Hydra;
using KS.Gantt;

namespace GanttPlugin
{
	public partial class HdrVPluginGantt : VisualPlugin,  IGanttInterface
	{
		/// <summary>
		/// Rows outside 0..MaxRowIndex yield an empty string instead of an item lookup.
		/// </summary>
		public string GetItemKeyByRow(int ARow)
		{
			if (!((ARow < 0) || (ARow > GanttD.MaxRowIndex)))
				return GanttD.ItemByRowIndex(ARow).GetProperty("ind").ToString();
			else return "";  
		}

		/// <summary>
		/// The timer stops itself before the edit call, so one arming gives one edit. Both ends are
		/// cleared afterwards so the next arming starts empty.
		/// </summary>
		private void tmrEditRelation_Tick(object sender, EventArgs e)
		{
			tmrEditRelation.Enabled = false;
			m_InterfaceEvents.DoEditRelation(m_EditRelationFromAct, m_EditRelationToAct, false);
			m_EditRelationFromAct = "";
			m_EditRelationToAct = "";
		}
		
		/// <summary>
		/// An unknown column key reads as width 0, and SetColumnWidth ignores it.
		/// </summary>
		public int GetColumnWidth(string AKey)
		{
			var c = GanttDG.TaskColumns.ColumnByKey(AKey);
			if (c != null)
				return c.Width;
			else return 0;
		}
		public void SetColumnWidth(string AKey, int AWidth)
		{
			var c = GanttDG.TaskColumns.ColumnByKey(AKey);
			if (c != null)
				c.Width = AWidth;
		}

		public int GetSplitterPosition()
		{
			return panelSplitter.Left;
		}
		/// <summary>
		/// The panels are laid out again after the move so they follow the new divider position.
		/// </summary>
		public void SetSplitterPosition(int APos)
		{
			panelSplitter.Left = APos;
			UpdateSplitterPanels();
		}

		public Boolean IsMaxZoom()
		{
			// Months between StartDate and EndDate, ignoring days: March 2020 to January 2021
			// gives 1*12 + 1 - 3 = 10.
			var MonthRange = (GanttD.EndDate.Year - GanttD.StartDate.Year)*12 + GanttD.EndDate.Month - GanttD.StartDate.Month;
			double barwidth = 100;
			// Integer division happens before the double assignment, so a width of 439 over 10
			// months gives 43. A span of zero or fewer months keeps 100, which never counts as max
			// zoom.
			if (MonthRange > 0) barwidth = GanttD.Width/MonthRange;
            // Under 22 pixels per month counts as max zoom.
            return barwidth < 22;
		}

		public void EnableZoom(bool	AEnabled)
		{
			panelSplitter.Invalidate();
			GanttD.AllowZoom = AEnabled;
		}

		public void ShowWeeks(bool ADo)
		{
			GanttD.ShowWeeks = ADo;
			GanttD.Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if((disposing) && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		
		private void InitializeComponent()
		{
			
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HdrVPluginGantt));
			this.GanttD = new KS.Gantt.Gantt();
			this.imList = new System.Windows.Forms.ImageList(this.components);
			this.GanttDG = new KS.Gantt.GanttDataGrid();
			this.tbFindText = new System.Windows.Forms.TextBox();
			this.panelFilterText = new System.Windows.Forms.Panel();
			this.panelGantt = new System.Windows.Forms.Panel();
			this.lbDiagramBottomMessage = new System.Windows.Forms.Label();
			this.GanttDMoney = new KS.Gantt.Gantt();
			this.GanttDGMoney = new KS.Gantt.GanttDataGrid();
			this.panelSplitter = new System.Windows.Forms.Panel();
			this.pbGanttPicture = new System.Windows.Forms.PictureBox();
			this.GanttPrintDialog = new System.Windows.Forms.PrintDialog();
			this.printGanttDocument = new System.Drawing.Printing.PrintDocument();
			this.GanttPrintPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
			this.pageganttSetupDialog = new System.Windows.Forms.PageSetupDialog();
			this.HintControl = new System.Windows.Forms.ToolTip(this.components);
			this.tmrEditRelation = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.GanttD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GanttDG)).BeginInit();
			this.panelFilterText.SuspendLayout();
			this.panelGantt.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.GanttDMoney)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GanttDGMoney)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbGanttPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// GanttD
			// 
			this.GanttD.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.GanttD.BackColor = System.Drawing.Color.White;
			this.GanttD.BarAreaFormatStyle = ((KS.Gantt.BackgroundStyle)(resources.GetObject("GanttD.BarAreaFormatStyle")));
			this.GanttD.BarHeight = 18;
			this.GanttD.BarTooltips = KS.Gantt.Gantt.TooltipDisplayOptions.OnItems;
			this.GanttD.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.GanttD.DefaultBarFormatStyle = ((KS.Gantt.BarFormatStyle)(resources.GetObject("GanttD.DefaultBarFormatStyle")));
			this.GanttD.DefaultGroupLineStyle = ((KS.Gantt.BarFormatStyle)(resources.GetObject("GanttD.DefaultGroupLineStyle")));
			this.GanttD.DimmedBarFormatStyle = ((KS.Gantt.BarFormatStyle)(resources.GetObject("GanttD.DimmedBarFormatStyle")));
			this.GanttD.DurationSuffix = "д";
			this.GanttD.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.GanttD.GanttItemImages = this.imList;
			this.GanttD.Granularity = KS.Gantt.Granularities.Year;
			this.GanttD.GridLineStyle = ((KS.Gantt.LineStyle)(resources.GetObject("GanttD.GridLineStyle")));
			this.GanttD.HeaderBackgroundStyle = ((KS.Gantt.BackgroundStyle)(resources.GetObject("GanttD.HeaderBackgroundStyle")));
			this.GanttD.HourFormatStyle = ((KS.Gantt.HeaderFormatStyle)(resources.GetObject("GanttD.HourFormatStyle")));
			this.GanttD.Location = new System.Drawing.Point(228, 24);
			this.GanttD.MaxUndoLevels = 1;
			this.GanttD.MinuteFormatStyle = ((KS.Gantt.HeaderFormatStyle)(resources.GetObject("GanttD.MinuteFormatStyle")));
			this.GanttD.MonthFormatStyle = ((KS.Gantt.HeaderFormatStyle)(resources.GetObject("GanttD.MonthFormatStyle")));
			this.GanttD.Name = "GanttD";
			this.GanttD.PercentBarDeflate = new System.Drawing.Size(0, 8);
			this.GanttD.ResourceBarStyle = ((KS.Gantt.BarFormatStyle)(resources.GetObject("GanttD.ResourceBarStyle")));
			this.GanttD.RowHeight = 30;
			this.GanttD.ShowWeeks = false;
			this.GanttD.Size = new System.Drawing.Size(439, 110);
			this.GanttD.TabIndex = 0;
			this.GanttD.Text = "ganttChart";
			this.GanttD.TodayLineStyle = ((KS.Gantt.LineStyle)(resources.GetObject("GanttD.TodayLineStyle")));
			this.GanttD.WeekendFormatStyle = ((KS.Gantt.HeaderFormatStyle)(resources.GetObject("GanttD.WeekendFormatStyle")));
			this.GanttD.WeekFormatStyle = ((KS.Gantt.HeaderFormatStyle)(resources.GetObject("GanttD.WeekFormatStyle")));
			this.GanttD.WeekPrefix = "НД";
			this.GanttD.YearFormatStyle = ((KS.Gantt.HeaderFormatStyle)(resources.GetObject("GanttD.YearFormatStyle")));
			this.GanttD.ItemClick += new KS.Gantt.Gantt.ItemClickEventHandler(this.GanttD_ItemClick);
			this.GanttD.ItemSelected += new KS.Gantt.Gantt.ItemSelectedEventHandler(this.GanttD_ItemSelected);
			this.GanttD.SelectionChanged += new KS.Gantt.Gantt.SelectionChangedEventHandler(this.GanttD_SelectionChanged);
			this.GanttD.ItemTooltip += new KS.Gantt.Gantt.ItemTooltipEventHandler(this.GanttD_ItemTooltip);
			this.GanttD.DeletingItem += new KS.Gantt.Gantt.DeletingItemEventHandler(this.GanttD_DeletingItem);
			this.GanttD.AfterDrawItem += new KS.Gantt.Gantt.AfterDrawItemEventHandler(this.GanttD_AfterDrawItem);
			this.GanttD.BeforeDrawRelation += new KS.Gantt.Gantt.BeforeDrawRelationEventHandler(this.GanttD_BeforeDrawRelation);
			this.GanttD.BeforeMovingItems += new KS.Gantt.Gantt.BeforeMovingItemsEventHandler(this.GanttD_BeforeMovingItems);
			this.GanttD.ItemsMoved += new System.EventHandler(this.GanttD_ItemsMoved);
			this.GanttD.BeforeResizingItems += new KS.Gantt.Gantt.BeforeResizingItemsEventHandler(this.GanttD_BeforeResizingItems);
			this.GanttD.ItemsResized += new System.EventHandler(this.GanttD_ItemsResized);
			this.GanttD.Click += new System.EventHandler(this.GanttD_Click);
			this.GanttD.Paint += new System.Windows.Forms.PaintEventHandler(this.GanttD_Paint);
			this.GanttD.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GanttD_KeyDown);
			this.GanttD.MouseClick += new System.Windows.Forms.MouseEventHandler(this.GanttD_MouseClick);
			this.GanttD.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GanttD_MouseDown);
			this.GanttD.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GanttD_MouseMove);
			this.GanttD.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GanttD_MouseUp);
			// 
			// imList
			// 
			this.imList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imList.ImageSize = new System.Drawing.Size(16, 16);
			this.imList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// GanttDG
			// 
			this.GanttDG.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.GanttDG.BackColor = System.Drawing.Color.White;
			this.GanttDG.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.GanttDG.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.GanttDG.ForeColor = System.Drawing.SystemColors.ControlText;
			this.GanttDG.GanttControl = this.GanttD;
			this.GanttDG.GroupRowColor = ((KS.Gantt.BackgroundStyle)(resources.GetObject("GanttDG.GroupRowColor")));
			this.GanttDG.HeaderBackground = ((KS.Gantt.GlossyBackgroundStyle)(resources.GetObject("GanttDG.HeaderBackground")));
			this.GanttDG.HeaderBorder = ((KS.Gantt.LineStyle)(resources.GetObject("GanttDG.HeaderBorder")));
			this.GanttDG.HeaderForeground = ((KS.Gantt.ForegroundStyle)(resources.GetObject("GanttDG.HeaderForeground")));
			this.GanttDG.Location = new System.Drawing.Point(3, 24);
			this.GanttDG.MinimumSize = new System.Drawing.Size(100, 0);
			this.GanttDG.Name = "GanttDG";
			this.GanttDG.RowBorder = ((KS.Gantt.LineStyle)(resources.GetObject("GanttDG.RowBorder")));
			this.GanttDG.RowColor = ((KS.Gantt.BackgroundStyle)(resources.GetObject("GanttDG.RowColor")));
			this.GanttDG.Size = new System.Drawing.Size(208, 110);
			this.GanttDG.TabIndex = 0;
			this.GanttDG.TaskColumns = ((KS.Gantt.GanttDataColumnCollection)(resources.GetObject("GanttDG.TaskColumns")));
			this.GanttDG.Text = "ganttDG";
			this.GanttDG.BeforeEdit += new KS.Gantt.GanttDataGrid.BeforeEditEventHandler(this.GanttDG_BeforeEdit);
			this.GanttDG.UpdatingItem += new KS.Gantt.GanttDataGrid.UpdatingItemEventHandler(this.GanttDG_UpdatingItem);
			this.GanttDG.ItemUpdated += new KS.Gantt.GanttDataGrid.ItemUpdatedEventHandler(this.ganttDG_ItemUpdated);
			this.GanttDG.SelectedRowIndexChanged += new System.EventHandler(this.GanttDG_SelectedRowIndexChanged);
			this.GanttDG.Click += new System.EventHandler(this.GanttD_Click);
			this.GanttDG.Paint += new System.Windows.Forms.PaintEventHandler(this.GanttDG_Paint);
			this.GanttDG.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GanttDG_KeyDown);
			this.GanttDG.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GanttDG_MouseMove);
			this.GanttDG.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GanttDG_MouseUp);
			this.GanttDG.Resize += new System.EventHandler(this.GanttDG_Resize);
			// 
			// tbFindText
			// 
			this.tbFindText.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.tbFindText.ForeColor = System.Drawing.Color.Black;
			this.tbFindText.Location = new System.Drawing.Point(0, 0);
			this.tbFindText.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.tbFindText.MaxLength = 255;
			this.tbFindText.Name = "tbFindText";
			this.tbFindText.Size = new System.Drawing.Size(211, 24);
			this.tbFindText.TabIndex = 1;
			this.tbFindText.Text = "Поиск";
			this.tbFindText.WordWrap = false;
			this.tbFindText.TextChanged += new System.EventHandler(this.tbFindText_TextChanged);
			this.tbFindText.Enter += new System.EventHandler(this.tbFindText_Enter);
			this.tbFindText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbFindText_KeyDown);
			this.tbFindText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbFindText_KeyPress);
			this.tbFindText.Leave += new System.EventHandler(this.tbFindText_Leave);
			this.tbFindText.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tbFindText_MouseDown);
			// 
			// panelFilterText
			// 
			this.panelFilterText.BackColor = System.Drawing.Color.White;
			this.panelFilterText.Controls.Add(this.tbFindText);
			this.panelFilterText.Location = new System.Drawing.Point(0, 0);
			this.panelFilterText.Name = "panelFilterText";
			this.panelFilterText.Size = new System.Drawing.Size(670, 28);
			this.panelFilterText.TabIndex = 3;
			this.panelFilterText.Visible = false;
			// 
			// panelGantt
			// 
			this.panelGantt.Controls.Add(this.panelFilterText);
			this.panelGantt.Controls.Add(this.lbDiagramBottomMessage);
			this.panelGantt.Controls.Add(this.GanttDMoney);
			this.panelGantt.Controls.Add(this.GanttDGMoney);
			this.panelGantt.Controls.Add(this.panelSplitter);
			this.panelGantt.Controls.Add(this.GanttDG);
			this.panelGantt.Controls.Add(this.GanttD);
			this.panelGantt.Controls.Add(this.pbGanttPicture);
			this.panelGantt.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelGantt.Location = new System.Drawing.Point(0, 0);
			this.panelGantt.Name = "panelGantt";
			this.panelGantt.Size = new System.Drawing.Size(670, 296);
			this.panelGantt.TabIndex = 4;
			this.panelGantt.Resize += new System.EventHandler(this.panelGantt_Resize);
			// 
			// lbDiagramBottomMessage
			// 
			this.lbDiagramBottomMessage.BackColor = System.Drawing.Color.White;
			this.lbDiagramBottomMessage.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbDiagramBottomMessage.Location = new System.Drawing.Point(231, 192);
			this.lbDiagramBottomMessage.Name = "lbDiagramBottomMessage";
			this.lbDiagramBottomMessage.Size = new System.Drawing.Size(670, 16);
			this.lbDiagramBottomMessage.TabIndex = 5;
			this.lbDiagramBottomMessage.Text = "Окончание действия выпадает на выходной день";
			this.lbDiagramBottomMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lbDiagramBottomMessage.Visible = false;
			// 
			// GanttDMoney
			// 
			this.GanttDMoney.BackColor = System.Drawing.Color.White;
			this.GanttDMoney.BarAreaFormatStyle = ((KS.Gantt.BackgroundStyle)(resources.GetObject("GanttDMoney.BarAreaFormatStyle")));
			this.GanttDMoney.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.GanttDMoney.DefaultBarFormatStyle = ((KS.Gantt.BarFormatStyle)(resources.GetObject("GanttDMoney.DefaultBarFormatStyle")));
			this.GanttDMoney.DefaultGroupLineStyle = ((KS.Gantt.BarFormatStyle)(resources.GetObject("GanttDMoney.DefaultGroupLineStyle")));
			this.GanttDMoney.DimmedBarFormatStyle = ((KS.Gantt.BarFormatStyle)(resources.GetObject("GanttDMoney.DimmedBarFormatStyle")));
			this.GanttDMoney.DurationSuffix = "д";
			this.GanttDMoney.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.GanttDMoney.GanttItemImages = this.imList;
			this.GanttDMoney.Granularity = KS.Gantt.Granularities.Year;
			this.GanttDMoney.HeaderBackgroundStyle = ((KS.Gantt.BackgroundStyle)(resources.GetObject("GanttDMoney.HeaderBackgroundStyle")));
			this.GanttDMoney.HourFormatStyle = ((KS.Gantt.HeaderFormatStyle)(resources.GetObject("GanttDMoney.HourFormatStyle")));
			this.GanttDMoney.Location = new System.Drawing.Point(231, 126);
			this.GanttDMoney.MinuteFormatStyle = ((KS.Gantt.HeaderFormatStyle)(resources.GetObject("GanttDMoney.MinuteFormatStyle")));
			this.GanttDMoney.MonthFormatStyle = ((KS.Gantt.HeaderFormatStyle)(resources.GetObject("GanttDMoney.MonthFormatStyle")));
			this.GanttDMoney.Name = "GanttDMoney";
			this.GanttDMoney.PercentBarDeflate = new System.Drawing.Size(0, 8);
			this.GanttDMoney.ResourceBarStyle = ((KS.Gantt.BarFormatStyle)(resources.GetObject("GanttDMoney.ResourceBarStyle")));
			this.GanttDMoney.ShowIcons = true;
			this.GanttDMoney.Size = new System.Drawing.Size(436, 115);
			this.GanttDMoney.TabIndex = 3;
			this.GanttDMoney.Text = "Гант по деньгам";
			this.GanttDMoney.WeekFormatStyle = ((KS.Gantt.HeaderFormatStyle)(resources.GetObject("GanttDMoney.WeekFormatStyle")));
			this.GanttDMoney.WeekPrefix = "НД";
			this.GanttDMoney.YearFormatStyle = ((KS.Gantt.HeaderFormatStyle)(resources.GetObject("GanttDMoney.YearFormatStyle")));
			this.GanttDMoney.ItemClick += new KS.Gantt.Gantt.ItemClickEventHandler(this.GanttDMoney_ItemClick);
			this.GanttDMoney.ItemSelected += new KS.Gantt.Gantt.ItemSelectedEventHandler(this.GanttDMoney_ItemSelected);
			this.GanttDMoney.SelectionChanged += new KS.Gantt.Gantt.SelectionChangedEventHandler(this.GanttDMoney_SelectionChanged);
			this.GanttDMoney.BeforeMovingItems += new KS.Gantt.Gantt.BeforeMovingItemsEventHandler(this.GanttD_BeforeMovingItems);
			this.GanttDMoney.ItemsMoved += new System.EventHandler(this.GanttDMoney_ItemsMoved);
			this.GanttDMoney.BeforeResizingItems += new KS.Gantt.Gantt.BeforeResizingItemsEventHandler(this.GanttD_BeforeResizingItems);
			this.GanttDMoney.ItemsResized += new System.EventHandler(this.GanttDMoney_ItemsResized);
			this.GanttDMoney.Paint += new System.Windows.Forms.PaintEventHandler(this.GanttDMoney_Paint);
			this.GanttDMoney.DoubleClick += new System.EventHandler(this.GanttDMoney_DoubleClick);
			this.GanttDMoney.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GanttDMoney_KeyDown);
			this.GanttDMoney.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GanttD_MouseUp);
			// 
			// GanttDGMoney
			// 
			this.GanttDGMoney.BackColor = System.Drawing.Color.White;
			this.GanttDGMoney.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.GanttDGMoney.GanttControl = this.GanttDMoney;
			this.GanttDGMoney.GroupRowColor = ((KS.Gantt.BackgroundStyle)(resources.GetObject("GanttDGMoney.GroupRowColor")));
			this.GanttDGMoney.HeaderBackground = ((KS.Gantt.GlossyBackgroundStyle)(resources.GetObject("GanttDGMoney.HeaderBackground")));
			this.GanttDGMoney.HeaderForeground = ((KS.Gantt.ForegroundStyle)(resources.GetObject("GanttDGMoney.HeaderForeground")));
			this.GanttDGMoney.Location = new System.Drawing.Point(0, 126);
			this.GanttDGMoney.Name = "GanttDGMoney";
			this.GanttDGMoney.RowColor = ((KS.Gantt.BackgroundStyle)(resources.GetObject("GanttDGMoney.RowColor")));
			this.GanttDGMoney.Size = new System.Drawing.Size(208, 115);
			this.GanttDGMoney.TabIndex = 2;
			this.GanttDGMoney.TaskColumns = ((KS.Gantt.GanttDataColumnCollection)(resources.GetObject("GanttDGMoney.TaskColumns")));
			this.GanttDGMoney.Text = "Таблица Ганта по деньгам";
			this.GanttDGMoney.BeforeEdit += new KS.Gantt.GanttDataGrid.BeforeEditEventHandler(this.GanttDGMoney_BeforeEdit);
			this.GanttDGMoney.UpdatingItem += new KS.Gantt.GanttDataGrid.UpdatingItemEventHandler(this.GanttDGMoney_UpdatingItem);
			this.GanttDGMoney.ItemUpdated += new KS.Gantt.GanttDataGrid.ItemUpdatedEventHandler(this.GanttDGMoney_ItemUpdated);
			this.GanttDGMoney.SelectedRowIndexChanged += new System.EventHandler(this.GanttDG_SelectedRowIndexChanged);
			this.GanttDGMoney.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GanttDGMoney_KeyDown);
			this.GanttDGMoney.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GanttDGMoney_MouseMove);
			this.GanttDGMoney.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GanttDG_MouseUp);
			// 
			// panelSplitter
			// 
			this.panelSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.panelSplitter.BackColor = System.Drawing.Color.White;
			this.panelSplitter.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.panelSplitter.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this.panelSplitter.Location = new System.Drawing.Point(214, 6);
			this.panelSplitter.Name = "panelSplitter";
			this.panelSplitter.Size = new System.Drawing.Size(8, 273);
			this.panelSplitter.TabIndex = 0;
			this.panelSplitter.LocationChanged += new System.EventHandler(this.panelSplitter_LocationChanged);
			this.panelSplitter.SizeChanged += new System.EventHandler(this.panelSplitter_SizeChanged);
			this.panelSplitter.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelSplitter_MouseDown);
			this.panelSplitter.MouseEnter += new System.EventHandler(this.panelSplitter_MouseEnter);
			this.panelSplitter.MouseLeave += new System.EventHandler(this.panelSplitter_MouseLeave);
			this.panelSplitter.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelSplitter_MouseMove);
			this.panelSplitter.Resize += new System.EventHandler(this.panelSplitter_Resize);
			// 
			// pbGanttPicture
			// 
			this.pbGanttPicture.BackColor = System.Drawing.Color.White;
			this.pbGanttPicture.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbGanttPicture.Location = new System.Drawing.Point(0, 0);
			this.pbGanttPicture.Name = "pbGanttPicture";
			this.pbGanttPicture.Size = new System.Drawing.Size(670, 296);
			this.pbGanttPicture.TabIndex = 4;
			this.pbGanttPicture.TabStop = false;
			this.pbGanttPicture.Visible = false;
			// 
			// GanttPrintDialog
			// 
			this.GanttPrintDialog.AllowSomePages = true;
			this.GanttPrintDialog.Document = this.printGanttDocument;
			this.GanttPrintDialog.UseEXDialog = true;
			// 
			// printGanttDocument
			// 
			this.printGanttDocument.DocumentName = "Диаграмма Ганта";
			this.printGanttDocument.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printGanttDocument_BeginPrint);
			this.printGanttDocument.EndPrint += new System.Drawing.Printing.PrintEventHandler(this.printGanttDocument_EndPrint);
			this.printGanttDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printGanttDocument_PrintPage);
			// 
			// GanttPrintPreviewDialog
			// 
			this.GanttPrintPreviewDialog.AutoScrollMargin = new System.Drawing.Size(0, 0);
			this.GanttPrintPreviewDialog.AutoScrollMinSize = new System.Drawing.Size(0, 0);
			this.GanttPrintPreviewDialog.ClientSize = new System.Drawing.Size(400, 300);
			this.GanttPrintPreviewDialog.Document = this.printGanttDocument;
			this.GanttPrintPreviewDialog.Enabled = true;
			this.GanttPrintPreviewDialog.Icon = ((System.Drawing.Icon)(resources.GetObject("GanttPrintPreviewDialog.Icon")));
			this.GanttPrintPreviewDialog.Name = "GanttprintPreviewDialog";
			this.GanttPrintPreviewDialog.ShowIcon = false;
			this.GanttPrintPreviewDialog.Visible = false;
            this.GanttPrintPreviewDialog.Load += new System.EventHandler(this.GanttPrintPreviewDialog_Load);
			// 
			// pageganttSetupDialog
			// 
			this.pageganttSetupDialog.AllowPrinter = false;
			this.pageganttSetupDialog.Document = this.printGanttDocument;
			this.pageganttSetupDialog.EnableMetric = true;
			// 
			// HintControl
			// 
			this.HintControl.ShowAlways = true;
			// 
			// tmrEditRelation
			// 
			this.tmrEditRelation.Interval = 200;
			this.tmrEditRelation.Tick += new System.EventHandler(this.tmrEditRelation_Tick);
			// 
			// HdrVPluginGantt
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panelGantt);
			this.KeyPreview = true;
			this.Name = "HdrVPluginGantt";
			this.Size = new System.Drawing.Size(670, 296);
			this.Toolbars.Clear();
			((System.ComponentModel.ISupportInitialize)(this.GanttD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GanttDG)).EndInit();
			this.panelFilterText.ResumeLayout(false);
			this.panelFilterText.PerformLayout();
			this.panelGantt.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.GanttDMoney)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GanttDGMoney)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbGanttPicture)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Private Declarations
		private struct ivcGanttRestoreParams
		{
			public int		DWidth;
			public int		DHeight;
			public DateTime	DStartDate;
			public DateTime	DEndDate;
			public int		DGWidth;
			public int		DGHeight;
			public int		DGScrollX;
			public int		DGScrollY;
		}
		private struct ivcPrintParams
		{
			public bool PrintAll;
			public bool PrintTable;
			public int Scale;
			public DateTime StartDateRange;
			public DateTime EndDateRange;
			public string Pages;
			public bool EverywhereHeaders;
			public bool PageIndeces;
			public bool Header;
			public bool PrintRange;
			public int FromPage;
			public int ToPage;
			public string ProjectNameText;
			public string ProjectDescriptionText;
			public string ProjectOrganizationNameText;
		}
		#endregion

	}
}
