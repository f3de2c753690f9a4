using System;
using System.Drawing;
using RemObjects.Hydra;
using RemObjects.Hydra.CrossPlatform;
using KS.Gantt;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GanttPlugin
{
	public partial class HdrVPluginGantt : VisualPlugin, IGanttInterface, IHYCrossPlatformInterface
	{
		#region API for GanttD plugin
		/// <summary>
		/// Установка режима отображения
		/// </summary>
		/// <param name="AViewMode">Режим отображения</param>
		public void SetViewMode(int AViewMode)
		{
			switch (AViewMode)
			{
				// Week Row-event list
				case 1:
					// Each case does its work only when the requested view is not already shown,
					// so calling it again leaves the selection and filter untouched.
					if (!(GanttD.Visible && (GanttD.ViewMode == Gantt.ViewModes.TaskView)))
					{
    					GanttD.ViewMode = Gantt.ViewModes.TaskView;

    					// Selects the first row after changing the view mode, so it is the row of
    					// the new view.
    					SelectItemDGRow(0);
    					GanttD.HeaderManager.WeekHeader.Visible = true;
    					GanttD.HeaderManager.MonthHeader.Visible = true;
    					GanttDMoney.Visible = false;
    					GanttDGMoney.Visible = false;
    					GanttD.Visible = true;
    					GanttDG.Visible = true;
					}
                break;
                // Day Offices-event list
				case 2:
					// Before switching to ResourceView, clears any search filter by making all
					// tasks and resources visible again.
					if (!(GanttD.Visible && (GanttD.ViewMode == Gantt.ViewModes.ResourceView))) 
					{
						panelFilterText.Visible = false;
					    int i = 0;
					    // Показ всех заданий
					    while (i < GanttD.Tasks.Count)
					    {
						    GanttD.Tasks[i].Visible = true;
						    i++;
    					}
    					// Показ всех исполнителей
					    i = 0;
					    while (i < GanttD.Resources.Count)
					    {
						    GanttD.Resources[i].Visible = true;
						    i++;
    					}				

    					// Установка режима просмотр списка событий
					    GanttD.ViewMode = Gantt.ViewModes.ResourceView;

    					GanttDMoney.Visible = false;
    					GanttDGMoney.Visible = false;
    					GanttD.Visible = true;
    					GanttDG.Visible = true;
					}
				break;
                // Month Row-event normal
                case 3:
                    // Both cases 3 and 9500 use the second chart; they differ only in its view
                    // mode.
                    if (!(GanttDMoney.Visible && GanttDGMoney.Visible && (GanttDMoney.ViewMode == Gantt.ViewModes.ResourceView)))
                    {
                        GanttDMoney.Visible = true;
                        GanttDGMoney.Visible = true;
                        GanttD.Visible = false;
                        GanttDG.Visible = false;
                        panelFilterText.Visible = false;
                        GanttDMoney.ViewMode = Gantt.ViewModes.ResourceView;
                    }
                break;
                // Month Row-event List full
                case 9500:
                    if (!(GanttDMoney.Visible && GanttDGMoney.Visible && (GanttDMoney.ViewMode == Gantt.ViewModes.TaskView)))
                    {
                        GanttDMoney.Visible = true;
                        GanttDGMoney.Visible = true;
                        GanttD.Visible = false;
                        GanttDG.Visible = false;
                        panelFilterText.Visible = false;
                        GanttDMoney.ViewMode = Gantt.ViewModes.TaskView;
                    }
                break;
            }
		}

		/// <summary>
		/// Добавление исполнителя
		/// </summary>
		/// <param name="AResourceName">Имя или описание исполнителя</param>
		/// <param name="AStartDate">Дата и время начала работ</param>
		/// <param name="AEndDate">Дата и время окончания работ</param>
		/// <param name="AKey">Уникальный идентификатор</param>
		public void AddResource(string AResourceName, double AStartDate, double AEndDate, string AKey)
		{
			ResourceItem ri = new ResourceItem();
			ri.SetProperty("ind", AKey);
			ri.Text = AResourceName;
			// Dates arrive as OLE Automation values, counted in days, for example 1.5 is noon on
			// 31 Dec 1899.
			DateTime dtBegin = DateTime.FromOADate(AStartDate) ;
			DateTime dtEnd = DateTime.FromOADate(AEndDate) ;
			ri.EndDate = dtEnd;
			ri.StartDate = dtBegin;
			GanttD.AddResource(ri);
		}

		/// <summary>
		/// Получение имени исполнителя
		/// </summary>
		/// <param name="AGanttD">Диаграмма</param>
		/// <param name="AKey">Идентификатор исполнителя</param>
		/// <returns>Имя исполнителя</returns>
		public string GetResourceNameG(Gantt AGanttD,  string AKey)
		{
			ResourceItem ri = GetResourceByID(AGanttD, AKey);
			if (ri != null) {
				if (ri.Text != null) {
					return ri.Text; }}
			return "";
		}

		/// <summary>
		/// Получение имени исполнителя для диаграммы TaskView (первая)
		/// </summary>
		/// <param name="AKey">Идентификатор исполнителя</param>
		/// <returns>Имя исполнителя</returns>
		public string GetResourceName(string AKey)
		{
			return GetResourceNameG(GanttD, AKey);
		}

		/// <summary>
		/// Получение имени исполнителя для диаграммы EventView (вторая)
		/// </summary>
		/// <param name="AKey">Идентификатор исполнителя</param>
		/// <returns>Имя исполнителя</returns>
		public string GetResourceNameMoney(string AKey)
		{
			return GetResourceNameG(GanttDMoney, AKey);
		}

		/// <summary>
		/// Получение ссылки объект исполнителя
		/// </summary>
		/// <param name="AGanttD">Диаграмма</param>
		/// <param name="AResourceKey">Идентификатор исполнителя</param>
		/// <returns>Объект исполнителя</returns>
		public ResourceItem GetResourceByID(Gantt AGanttD, string AResourceKey) 
		{
			if (AResourceKey != null) {
				// Null or empty keys never match, even when a resource has an empty "ind".
				if (!(AResourceKey == "")) {
					int i = 0;
					while (i < AGanttD.Resources.Count) {
						if ((AGanttD.Resources[i].GetProperty("ind") != null)) {
							// Ordinal comparison, so letter case counts: "A1" and "a1" are
							// different keys.
							if (AGanttD.Resources[i].GetProperty("ind").ToString().Equals(AResourceKey, StringComparison.Ordinal)) {
								return AGanttD.Resources[i];
							}
						}
						i++;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Смена типа работы
		/// </summary>
		/// <param name="AGanttD">Диаграмма</param>
		/// <param name="AResourceKey">Идентификационный номер</param>
		/// <param name="AResourceType">Новый тип - 0 = Работа, 1 = Одно подразделение, 2 = Несколько подразделений, 3 = Цепочка подразделений </param>
		void SetResourceTypeG(Gantt AGanttD, string AResourceKey, int AResourceType) 
		{
			ResourceItem ri = GetResourceByID(AGanttD, AResourceKey) ;
			if (ri != null) {
				switch (AResourceType){
					case 0:
						ri.ResourceType = ResourceTypes.ExecutorWork ;
						break;
					
					case 1:
						ri.ResourceType = ResourceTypes.OneExecutor ;
						break;
					
					case 2:
						ri.ResourceType = ResourceTypes.FewExecutors ;
						break;

					case 3:
						ri.ResourceType = ResourceTypes.ChainExecutors ;
						break;
					
					// Any unknown type code falls back to ExecutorWork, the same as 0.
					default:
						ri.ResourceType = ResourceTypes.ExecutorWork ;
						break;
				}
			}
		}
		/// <summary>
		/// Смена типа работы для диаграммы TaskView (первая)
		/// </summary>
		/// <param name="AResourceKey">Идентификационный номер</param>
		/// <param name="AResourceType">Новый тип - 0 = Работа, 1 = Одно подразделение, 2 = Несколько подразделений, 3 = Цепочка подразделений </param>
		public void SetResourceType(string AResourceKey, int AResourceType) 
		{
			SetResourceTypeG(GanttD, AResourceKey, AResourceType);
		}

		/// <summary>
		/// Смена типа работы для диаграммы EventView (вторая)
		/// Параметры см SetResourceType
		/// </summary>
		/// <param name="AResourceKey"></param>
		/// <param name="AResourceType"></param>
		public void SetResourceTypeMoney(string AResourceKey, int AResourceType) 
		{
			SetResourceTypeG(GanttDMoney, AResourceKey, AResourceType);
		}

		/// <summary>
		/// Получение количества строк исполнителя
		/// </summary>
		/// <returns>Кол-во исполнителей</returns>
		public int GetResourceCount()
		{
			return GanttD.Resources.Count;
		}

		/// <summary>
		/// Получение количества строк исполнителей 
		/// </summary>
        /// <returns>Кол-во исполнителей диаграммы EventView (вторая) </returns> 
		public int GetResourceMoneyCount()
		{
			return GanttDMoney.Resources.Count;
		}
		
		/// <summary>
		/// Добавление услуги (навыка)
		/// </summary>
		/// <param name="AResourceKey">Идентификатор исполнителя</param>
		/// <param name="ADescription">Описание</param>
		/// <param name="AText">Имя</param>
		/// <param name="AProductivity">Производительность</param>
		public void AddSkill(string AResourceKey, string ADescription, double AProductivity, string AText) 
		{				
			// Skills are added only to resources of the first chart; an unknown key is ignored.
			ResourceItem ri = GetResourceByID(GanttD ,AResourceKey);
			if (ri != null) {
				SkillItem skill = new SkillItem(AText);
				skill.Description = ADescription ;
				skill.Productivity = AProductivity;
				ri.Skills.Add(skill);					
			}
		}
		
		/// <summary>
		/// Получение количества работ у указанного исполнителя
		/// </summary>
		/// <param name="AGanttD">Диаграмма</param>
		/// <param name="AResourceKey">Идентификатор исполнителя</param>
		/// <returns></returns>
		public int GetAssignedTaskCountG(Gantt AGanttD, string AResourceKey) 
		{
			ResourceItem ri = GetResourceByID(AGanttD, AResourceKey);
			if (ri != null) {
				return ri.AssignedTasks.Length;
			}
			return 0;
		}

		/// <summary>
		/// Получение количества работ у указанного исполнителя диаграммы TaskView (первая)
		/// </summary>
		/// <param name="AResourceKey">Идентификатор исполнителя</param>
		/// <returns>Количество работ</returns>
		public int GetAssignedTaskCount(string AResourceKey)
		{
			return GetAssignedTaskCountG(GanttD, AResourceKey);
		}

		/// <summary>
		/// Получение количества работ у указанного исполнителя диаграммы EventView (вторая)
		/// </summary>
		/// <param name="AResourceKey">Идентификатор исполнителя</param>
		/// <returns>Количество работ</returns>
		public int GetAssignedTaskCountMoney(string AResourceKey)
		{
			return GetAssignedTaskCountG(GanttDMoney, AResourceKey);
		}

		/// <summary>
		/// Добавление требований исполнителей
		/// </summary>
		/// <param name="AGanttD">Диаграмма</param>
		/// <param name="AResourceKey">Идентификатор исполнителя</param>
		/// <param name="ATaskKey">Уникальный идентификатор работы</param>
		/// <param name="AUnit">Величина непрерывной работы усл. ед.</param>
		public void AssignTaskG(Gantt AGanttD, string AResourceKey, string ATaskKey, double AUnit) 
		{
			ResourceItem ri = GetResourceByID(AGanttD, AResourceKey);
			GanttItem ganttItem = GetItemByID(AGanttD, ATaskKey);
			// Nothing happens unless both keys exist and the item is a task; groups cannot take
			// resources.
			if (ri != null && ganttItem != null){
					if (ganttItem is TaskItem)	{
					((TaskItem)ganttItem).AddResource(ri, AUnit);
				}
			}
		}

		/// <summary>
		/// Добавление требований исполнителей для диаграммы TaskView (первая)
		/// </summary>
		/// <param name="AResourceKey">Идентификатор исполнителя</param>
		/// <param name="ATaskKey">Уникальный идентификатор работы</param>
		/// <param name="AUnit">Величина непрерывной работы усл. ед.</param>
		public void AssignTask(string AResourceKey, string ATaskKey, double AUnit)
		{
			AssignTaskG(GanttD, AResourceKey, ATaskKey, AUnit);
		}

		/// <summary>
		/// Добавление требований исполнителей для диаграммы EventView (Вторая)
		/// </summary>
		/// <param name="AResourceKey">Идентификатор исполнителя</param>
		/// <param name="ATaskKey">Уникальный идентификатор работы</param>
		/// <param name="AUnit">Величина непрерывной работы усл. ед.</param>
		public void AssignTaskMoney(string AResourceKey, string ATaskKey, double AUnit)
		{
			AssignTaskG(GanttDMoney, AResourceKey, ATaskKey, AUnit);
		}
		#endregion
		void SetGanttDefaults(Gantt AGanttD, GanttDataGrid AGanttDG)
		{
			// Основные настройки
			AGanttD.SetDefaultStyles();

			// Цвет линии связи
			AGanttD.RelationLineStyle.Color = Color.Blue;
			AGanttD.RelationLineStyle.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid ;
			
			// Стиль ячейки при отображении выходных дней
			AGanttD.WeekendFormatStyle.BackgroundStyle.Gradient = false;
			AGanttD.WeekendFormatStyle.BackgroundStyle.Color = Color.FromArgb(255, 232, 232, 232);
			AGanttD.WeekendFormatStyle.TopLineStyle.Color = Color.Gray;
			AGanttD.WeekendFormatStyle.BottomLineStyle.Color = Color.Gray;
			
			// Скрыть линию текущей даты
			AGanttD.TodayLineVisible = false;

			// Использование линий начала и окончания минимального и максимального родительского задания для подзадач
			AGanttD.MinMaxLineStyle.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			AGanttD.MinMaxLinesVisible = true;
			AGanttD.MinMaxLineStyle.Color = Color.LightGray;
			
			// Стиль ячейки в режиме просмотра дней
			AGanttD.DayFormatStyle.BackgroundStyle.Gradient = false;
			AGanttD.DayFormatStyle.BackgroundStyle.GlossGradient = false;
			AGanttD.DayFormatStyle.TopLineStyle.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			AGanttD.DayFormatStyle.VerticalLineStyle.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			
			// Цвет линий ячеек в режиме просмотра дней
			AGanttD.DayFormatStyle.VerticalLineStyle.Color = Color.Transparent;
			AGanttD.HourFormatStyle.VerticalLineStyle.Color = Color.Transparent;
			AGanttD.MinuteFormatStyle.VerticalLineStyle.Color = Color.Transparent;
			
			AGanttD.DefaultDurationType = TaskItem.DurationTypes.Days;
			AGanttD.DefaultTaskType = TaskItem.TaskTypes.FixedWork;
			AGanttD.MaxZoomLevel = Gantt.ZoomLevels.Minutes;
			AGanttD.ResourceViewFilter = Gantt.ResourceViewFilters.ShowAll;
			
			// Выключение сетки диаграммы
			AGanttD.GridLines = false;
			AGanttD.ItemTextDisplay = Gantt.ItemTextDisplayModes.Left;
			
			// Показ для установленных работ подсказок
			AGanttD.BarTooltips = Gantt.TooltipDisplayOptions.Item;
			
			// Настройка размеров полосок
			AGanttD.BarHeight = 16;
			AGanttD.RowHeight = 24;

			// Настройка отображения изображений
			AGanttD.ShowIcons = false;

			// Список изображений для диаграммы
			AGanttD.GanttItemImages = imList;

            // Устанавливаем границы.
            AGanttD.StartDate = DateTime.Now.AddMonths(-1);

            AGanttD.EndDate = DateTime.Now.AddMonths(2);

            AGanttD.WeekPrefix = "НД ";

            AGanttD.ShowWeeks = false;

            AGanttD.ShowWorkingHours = false;

			AGanttDG.BackColor = Color.White;
			AGanttDG.SelectionMode = GanttDataGrid.GanttDataGridSelectionModes.FullRow;

			// Очистка колонок сетки
			AGanttDG.TaskColumns.Clear();
			AGanttDG.ResourceColumns.Clear();

			AGanttD.AllowItemAddNew = false;
		}
		/// <summary>
		/// Смена типа работы
		/// </summary>
		/// <param name="AKey">Идентификационный номер</param>
		/// <param name="ATaskType">Новый тип - 0 = Фиксированная работа, 1 = Фиксированный трудозатраты, 2 = Фиксированная продолжительность, 3 = Фиксированное количество ресурсов </param>
		public void SetTaskType(string AKey, int ATaskType)
		{
			GanttItem ganttItem = GetItemByID(GanttD, AKey) ;
			GanttItem ganttItemM = GetItemByID(GanttDMoney, AKey) ;
			// The task type changes only when the key exists as a task in both charts, and the
			// second chart then gets the same type as the first.
			if (ganttItem != null && ganttItemM != null){
				if (ganttItem is TaskItem && ganttItemM is TaskItem){
					TaskItem ti = ganttItem as TaskItem;
					TaskItem tim = ganttItemM as TaskItem;
					switch (ATaskType){
						case 0:
							ti.TaskType = TaskItem.TaskTypes.FixedWork;
							break;
						case 1:
							ti.TaskType = TaskItem.TaskTypes.FixedDurationWork;
							break;
						case 2:
							ti.TaskType = TaskItem.TaskTypes.FixedDuration;
							break;
						case 3:
							ti.TaskType = TaskItem.TaskTypes.FixedUnitsWork;
							break;
						// Unknown codes fall back to FixedWork, the same as 0.
						default:
							ti.TaskType = TaskItem.TaskTypes.FixedWork;
							break;
					}
					tim.TaskType = ti.TaskType;
				}
			}
		}
		private void tbFindText_TextChanged(object sender, EventArgs e)
		{
			if (m_InterfaceEvents != null && m_textFilterEnabled){
				m_InterfaceEvents.OnFilterTextChanged(tbFindText.Text);
			}
		}
		/// <summary>
		/// Задать текст
		/// </summary>
		/// <param name="AText"></param>
		public void SetFindText(string AText)
		{
			if (AText == null) {
				tbFindText.Text = "";
			} else {
				tbFindText.Text = AText;
			}
			// When the search box ends up empty, the grey "Поиск" hint is shown.
			if (tbFindText.Text == "") SetGrayTextFinder("Поиск");
		}

		/// <summary>
		/// Получить текста
		/// </summary>
		/// <returns></returns>
		public string GetFindText()
		{
			return tbFindText.Text ;
		}

		/// <summary>
		/// Количество работ 
		/// </summary>
		/// <returns></returns>
		public int GetTasksCount()
		{
			return GanttD.Tasks.Count ;
		}

		/// <summary>
		/// Количество групп
		/// </summary>
		/// <returns></returns>
		public int GetGroupsCount()
		{
			return GanttD.Groups.Count ;
		}

		/// <summary>
		/// Сравнивает
		/// Соответствует ли текст тексту элемента
		/// </summary>
		/// <param name="AItem"></param>
		/// <returns></returns>
		bool IsMatchItemForSearch(GanttItem AItem, string AText)
		{
			// An empty or null search text matches every item.
			if (AText == null || AText == "") return true;
			
			// While the first chart is visible only the item text is compared. Otherwise the key,
			// dates, other properties and percent done are compared as well, and each of those
			// properties must be present on the item, since ToString is called on it directly.
			if (GanttD.Visible) 
				return (AItem.Text.ToLower().IndexOf(AText.ToLower()) > -1);

            string PercentDone = "";

			// Проверка текста и других полей
            if (AItem is TaskItem) PercentDone = ((TaskItem)AItem).PercentDone * 100+"";
            
            if ((AItem.Text.ToLower().IndexOf(AText.ToLower()) > -1) ||
                (AItem.GetProperty("ind").ToString().ToLower().IndexOf(AText.ToLower()) > -1) ||
                (AItem.StartDate.ToString().ToLower().IndexOf(AText.ToLower()) > -1) ||
                (AItem.EndDate.ToString().ToLower().IndexOf(AText.ToLower()) > -1) ||
                (AItem.GetProperty("OfficerName").ToString().ToLower().IndexOf(AText.ToLower()) > -1) ||
                (GetColumnListDataString("Difficult", AItem.GetProperty("Difficult").ToString()).ToLower().IndexOf(AText.ToLower()) > -1) ||
                (GetColumnListDataString("Priority", AItem.GetProperty("Priority").ToString()).ToLower().IndexOf(AText.ToLower()) > -1) ||
                (AItem.GetProperty("Profit").ToString().ToLower().IndexOf(AText.ToLower()) > -1) ||
                (AItem.GetProperty("Duration_").ToString().ToLower().IndexOf(AText.ToLower()) > -1) ||
                (AItem.GetProperty("Comment").ToString().ToLower().IndexOf(AText.ToLower()) > -1) ||
                (PercentDone.ToLower().IndexOf(AText.ToLower()) > -1))
                return true;

			return false ;
		}
		
		/// <summary>
		/// Текст поиска
		/// </summary>
		/// <param name="AText"></param>
		/// <returns></returns>
		public string FindByText(string AText)
		{
			// Works only in TaskView; in other modes nothing is filtered and an empty string is
			// returned. The layout is still suspended and resumed.
			BeginUpdate();

            string mustOpenKey = "";

            if (GanttD.ViewMode == Gantt.ViewModes.TaskView)
			{
				// Для списка событий
				List<string> groupKeysForShow = new List<string>();
				List<string> taskKeysForShow = new List<string>();

				// Проверяем задания
				for (int i = 0;i < GanttD.Tasks.Count;i++)
				{
					bool IsMatch = IsMatchItemForSearch(GanttD.Tasks[i], AText);
					if (IsMatch)
					{
						taskKeysForShow.Add(GanttD.Tasks[i].GetProperty("ind").ToString());

						GanttItem parent = GanttD.Tasks[i].ParentItem;
						while (parent != null)
						{
							// Every ancestor of a matching task is remembered, so its groups stay
							// visible even when their own text does not match.
							groupKeysForShow.Add(parent.GetProperty("ind").ToString());
							parent = parent.ParentItem ;
						}
					}

					// Each task is hidden first; only the matching ones are shown again at the
					// end.
					GanttD.Tasks[i].Visible = false;
				}

				// Проверяем группы
				for(int i = 0; i < GanttD.Groups.Count; i++)
				{
					bool IsMatch = groupKeysForShow.Contains(GanttD.Groups[i].GetProperty("ind").ToString()) || IsMatchItemForSearch(GanttD.Groups[i], AText);
					if (IsMatch)
					{
						// Показываем всю иерархию до верхнего родителя
						GanttItem parent = GanttD.Groups[i];
						while (parent != null)
						{
							parent.Visible = true;

							// Скрываем задания группы, подходящие будут показаны ниже
							for (int j = 0 ; j < parent.ChildCount ; j++)
								if (parent.ChildItems[j] is TaskItem)
									parent.ChildItems[j].Visible = false;

							parent = parent.ParentItem;
						}
					}
					else GanttD.Groups[i].Visible = false;
				}
				
				// Показываем задания, которые удовлетворяют
				for (int i = 0; i < taskKeysForShow.Count; i++)
				{
					GanttItem tmp = GetItemByID(GanttD, taskKeysForShow[i]);
                    if (tmp != null) tmp.Visible = true;
				}
				
                // The key to open is the first matching task, otherwise the first remembered
                // group; if nothing matched it stays empty.
                if (taskKeysForShow.Count > 0) mustOpenKey = taskKeysForShow[0];
                else if (groupKeysForShow.Count > 0)
                    mustOpenKey = groupKeysForShow[0];
			}
			
			EndUpdate();

            return mustOpenKey;
		}

		/// <summary>
		/// Сортировать работы по критерию
		/// </summary>
		/// <param name="ACondition"></param>
		public void SortTasksBy(int ACondition)
		{
			// Сортируем
			m_tc.Condition = ACondition;
			// Sorts only the first chart; the comparer is shared, so its Condition holds the last
			// value used.
			GanttD.Tasks.Sort(m_tc);
		}

		/// <summary>
		/// Отсортировать исполнителей по критерию
		/// </summary>
		/// <param name="ACondition"></param>
		public void SortResourcesBy(int ACondition)
		{
			m_rc.Condition = ACondition;
			GanttD.Resources.Sort(m_rc);
		}
		
		/// <summary>
		/// Установить Focus на работе с ключом AKey
		/// </summary>
		/// <param name="AKey"></param>
		public void SetItemFocus(string AKey)
		{
			GanttItem gi;
			
			gi = GetItemByID(GanttD, AKey);
			if (gi != null)
			{
				// Focus на работе, показываем эту работу
				GanttDG.ResetSelection();
				GanttD.SelectNone();
				GanttDG.SelectItem(gi);
				GanttD.EnsureItemVisible(gi);
			}
			
			// The grid gets focus even when the key is not found.
			GanttDG.Focus();
		}
		
		/// <summary>
		/// Выбирает и показывает строку в GanttD по индексу
		/// </summary>
		/// <param name="ARowIndex">Выбрать работу в GanttD по индексу строки ARowIndex</param>
		public void SelectItemDGRow(int ARowIndex)
		{
			GanttItem gi;
            // Selects in the grid only; an index with no item does nothing.
            gi = GanttD.ItemByRowIndex(ARowIndex);
            if (gi != null)
			{
				// Focus на работе, показываем эту работу
				GanttDG.ResetSelection();
				GanttD.SelectNone();
				GanttDG.SelectItem(gi);

				// The empty suspend and resume pair is there to make both charts re-arrange after
				// the selection.
				BeginUpdate();

				EndUpdate();
			}
		}
		
		/// <summary>
		/// Выбирает и показывает строку в GanttD с ключом AKey
		/// </summary>
		/// <param name="AKey">Выбрать работу в GanttD по ключу AKey</param>
		public void SelectItemDG(string AKey)
		{
			GanttItem gi;
			
			gi = GetItemByID(GanttD, AKey);
			if (gi != null)
			{
				// Focus на работе, показываем эту работу
				GanttDG.ResetSelection();
				GanttD.SelectNone();
				GanttDG.SelectItem(gi);
				BeginUpdate();
				EndUpdate();
			}
		}
		
		/// <summary>
		/// Количество выделенных элементов
		/// </summary>
		/// <returns></returns>
		public int GetCountSelected()
		{
			if (GanttD.SelectedItems != null) return GanttD.SelectedItems.Count;
			else return 0 ;
		}
		
		/// <summary>
		/// Получить выделенный элемент по индексу
		/// </summary>
		/// <param name="AItemIndex">Выбрать работу в GanttD по индексу AItemIndex
		/// </param>
		/// <returns></returns>
		public string GetSelectedItemByIndex(int AItemIndex)
		{
            if (GanttD.SelectedItems != null)
            {
                if (AItemIndex >= 0 && AItemIndex < GanttD.SelectedItems.Count)
                {
                    if (GanttD.SelectedItems[AItemIndex] != null)
                    {
                        if (GanttD.SelectedItems[AItemIndex].GetProperty("ind") != null)
                            return GanttD.SelectedItems[AItemIndex].GetProperty("ind").ToString();
                    }
                }
            }

            return "";
		}
		
		/// <summary>
		/// Фокус на исполнителя с ключом AKey GanttD
		/// </summary>
		/// <param name="AKey"></param>
		public void SetResourceFocusG(Gantt AGanttD, string AKey)
		{
			ResourceItem ri;
			
			ri = GetResourceByID(AGanttD, AKey);
			if (ri != null)
			{
				// Focus на работе, показываем эту работу
				GanttD.SelectGanttItem(ri);
				GanttDG.SelectItem(ri);
			}
		}

		/// <summary>
		/// Фокус на исполнителя с ключом AKey GanttD (первая)
		/// </summary>
		/// <param name="AKey"></param>
		public void SetResourceFocus(string AKey)
		{
			SetResourceFocusG(GanttD,  AKey);
		}

		/// <summary>
		/// Установить начальную точку для отрисовки смены
		/// </summary>
		void BeginUpdateMoney()
		{
			GanttDMoney.SuspendItemLayout();
		}
		
		/// <summary>
		/// Отображения на основе указанной начальной точки
		/// </summary>
		void EndUpdateMoney()
		{
			// Изменение расположения Gantt
			GanttDMoney.AutoMoveItems() ;
			GanttDMoney.ZoomToFit();

			GanttDMoney.ResumeItemLayout();
		}
		
		/// <summary>
		/// Установить начальную точку для отрисовки
		/// </summary>
		void BeginUpdateTasks()
		{
			// Despite the name, this suspends the second chart; the pair is used when dates are
			// copied into it.
			GanttDMoney.SuspendItemLayout() ;
		}
		
		/// <summary>
		/// Отображения на основе указанной начальной точки
		/// </summary>
		void EndUpdateTasks()
		{
			GanttDMoney.ZoomToFit();

			GanttDMoney.ResumeItemLayout();
		}
		
		/// <summary>
		/// Установить начальную точку для отрисовки
		/// </summary>
		public void BeginUpdate()
		{
			GanttD.SuspendItemLayout() ;
			BeginUpdateMoney() ;
		}
		
		/// <summary>
		/// Отображения на основе указанной начальной точки
		/// </summary>
		public void EndUpdate()
		{
			// Авторасстановка
			GanttD.AutoArrangeRows();
			
			// Изменение расположения Gantt
            GanttD.AutoMoveItems();

			GanttD.ResumeItemLayout();

			GanttDMoney.AutoMoveItems();
			GanttDMoney.ResumeItemLayout();
		}

		private void
		tbFindText_MouseDown(object sender, MouseEventArgs e)
		{
			tbFindText.Focus();
		}

		private void
		GanttDG_BeforeEdit(object sender, GanttItemCancelEventArgs e)
		{
			// Start cancelled so the edit is refused when no host callback is set, the item is
			// null, it has no "ind" key or no column is selected; only the host's answer can allow
			// it.
			e.Cancel = true;
			if (m_InterfaceEvents != null)
			{
				GanttDataColumn gdc;
				if (e.Item != null)
				{
					if (e.Item.GetProperty("ind") != null)
					{
						gdc = GanttDG.ColumnFromColumnIndex(GanttDG.SelectedColumnIndex);
						if (gdc != null)
						{
							e.Cancel = !m_InterfaceEvents.OnCanEditItem(e.Item.GetProperty("ind").ToString(), GetGanttItemType(e.Item), gdc.Key);
							// The column key is remembered here because the later UpdatingItem
							// handler reports it to the host; an edit that was not let through
							// here leaves the previous key in place.
							m_EditColumn = gdc.Key;
						}
					}
				}
			}
		}

		private void
		GanttD_BeforeMovingItems(object sender, GanttCancelEventArgs e)
		{
			// Moving is refused unless a host callback exists and OnCanMovingItems returns true.
			e.Cancel = true;
			
			if (m_InterfaceEvents != null)
			{
				e.Cancel = !m_InterfaceEvents.OnCanMovingItems();
			}
		}
		
		private void
		GanttD_BeforeResizingItems(object sender, GanttCancelEventArgs e)
		{
			// Resizing is refused unless a host callback exists and OnCanResizingItems returns
			// true.
			e.Cancel = true;
			if (m_InterfaceEvents != null)
			{
				e.Cancel = !m_InterfaceEvents.OnCanResizingItems();
			}
		}

		private void
		GanttDG_UpdatingItem(object sender, GanttItemCancelEventArgs e)
		{
			string ColumnKey;
			
			if (m_InterfaceEvents != null && e.Item != null)
			{
				ColumnKey = m_EditColumn;
                if (e.Item.GetProperty("ind") != null)
				{
					if (GanttDG.EditControl == null)
						e.Cancel = m_InterfaceEvents.OnItemUpdating(e.Item.GetProperty("ind").ToString(), GetGanttItemType(e.Item), ColumnKey, "");
                    else
                        e.Cancel = m_InterfaceEvents.OnItemUpdating(e.Item.GetProperty("ind").ToString(), GetGanttItemType(e.Item), ColumnKey, GanttDG.EditControl.Text);
					return;
				}
			}
			// Reached when there is no host callback, no item or no "ind" key; the update is then
			// always cancelled.
			e.Cancel = true;
		}
		private void
		ItemMouseEdited()
		{
			if (m_InterfaceEvents != null) m_InterfaceEvents.OnSomeItemsMouseEdited();
		}
		private void
		HandleItemDateTimeChanged()
		{
			// For each selected item of the first chart, copies the new start and end to the item
			// with the same key on the second chart, then reports both date fields to the host.
			// Items with no key, or with no host callback, are skipped entirely.
			GanttItem task;
            for (int i = 0; i < GanttD.SelectedItems.Count; i++)
                if (GanttD.SelectedItems[i] != null)
				{
					if (m_InterfaceEvents != null && GanttD.SelectedItems[i].GetProperty("ind") != null)
					{
						task = GetItemByID(GanttDMoney, GanttD.SelectedItems[i].GetProperty("ind").ToString()) ;
						if (task != null)
						{
							// The copy into the second chart happens between suspend and resume so
							// its layout is rebuilt and zoomed once per item.
							BeginUpdateTasks();
                            task.StartDate = GanttD.SelectedItems[i].StartDate;
                            task.EndDate = GanttD.SelectedItems[i].EndDate;
							EndUpdateTasks() ;
						}
						
						// The host is told about the change even when the second chart has no item
						// with this key.
						m_InterfaceEvents.OnItemUpdated(GanttD.SelectedItems[i].GetProperty("ind").ToString(), GetGanttItemType(GanttD.SelectedItems[i]), "StartDate");
						m_InterfaceEvents.OnItemUpdated(GanttD.SelectedItems[i].GetProperty("ind").ToString(), GetGanttItemType(GanttD.SelectedItems[i]), "PlanedFinish");
					}
				}
		}
		
		private void
		GanttD_ItemsResized(object sender, EventArgs e)
		{
			// The dates are synced and reported first, and the general "mouse edited" notice
			// follows.
			HandleItemDateTimeChanged();
			ItemMouseEdited();
		}
		private void
		GanttD_ItemsMoved(object sender, EventArgs e)
		{
			HandleItemDateTimeChanged();
			ItemMouseEdited();
		}
	}
}
