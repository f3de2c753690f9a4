/*
 * Declares the contract between a host application and a Gantt chart plugin built on RemObjects
 * Hydra cross-platform interfaces. The host calls IGanttInterface to fill and drive the chart, its
 * table and its two resource lists. The plugin calls back through IGanttInterfaceEvents, which the
 * host hands over with SetInterfaceEvents. Items, columns, resources and relations are addressed
 * by string keys, calendars by integer index, and dates cross the boundary as doubles. Both sides
 * bind to each interface by its Guid and member layout, so changing or reordering members means
 * rebuilding both sides.
 */
using System;
using System.Runtime.InteropServices;
using RemObjects.Hydra.CrossPlatform;

namespace GanttPlugin {
  //Библиотека управления диаграммой и ганттом
  [Guid("6F3BE1DB-00B0-4629-968C-A08042D1C4E9")]
  public interface IGanttInterface : IHYCrossPlatformInterface {
    //Инициализация компонента диаграммы ганта
    void Init();
    //Установка интерфйса события
    void SetInterfaceEvents(IGanttInterfaceEvents AInterface);
    //Очистка диаграммы ганта
    void Clear();
    void DoTestFunc(string AParam);
    /// <summary>
    /// AKey addresses the new task in later calls, and AParentTaskKey places it under an existing
    /// item. ARecordID is a second identifier of the kind DeleteItemByRecordID takes. The start and
    /// end dates arrive as doubles.
    /// </summary>
    string AddTask(string ATaskName, double AStartDate, double AEndDate, string AKey, string ARecordID, string AParentTaskKey);
    /// <summary>
    /// AddColumn, AddResourceColumn and AddResourceMoneyColumn share one signature and feed three
    /// separate column lists. The plain and Money split matches the paired resource methods found
    /// throughout this interface.
    /// </summary>
    string AddColumn(string AKey, string ACaption, int AType);
    string AddResourceColumn(string AKey, string ACaption, int AType);
    string AddResourceMoneyColumn(string AKey, string ACaption, int AType);
    //Set column Params
    void SetColumnParams(int AColDGType, string AKey, bool AAutoMinWidth, bool ACanEdit, int AMinWidth, int AWidth);
    void SetItemPropertyText(string AKey, string APropertyKey, string AText);
    void SetItemName(string AKey, string AItemName);
    /// <summary>
    /// The bitmap handle is passed as an int. The returned int is the kind of image index that
    /// SetImageIndex takes.
    /// </summary>
    int AddImage(int AhBitmap, bool Transparent);
    void SetImageIndex(string AKey, int AImageIndex);
    void SetPriority(string AKey, int ATaskPriority);
    int GetPriority(string AKey);
    void SetTaskStatus(string AKey, int ATaskStatus);
    int GetTaskStatus(string AKey);
    /// <summary>
    /// AColDGType selects the grid and AKey the column within it. The value list is built one item
    /// at a time, read back by AIndex through GetColumnValueListDataString and emptied with
    /// ClearColumnValueList.
    /// </summary>
    void AddColumnValueListItem(int AColDGType, string AKey, string AName, string AObject);
    string GetColumnValueListDataString(int AColDGType, string AKey, int AIndex);
    void ClearColumnValueList(int AColDGType, string AKey);
    /// <summary>
    /// Colors travel as plain int values, as they do in SetDeadlinedColor.
    /// </summary>
    void SetItemStyle(string AKey, int ABackColor, int ABorderColor, int ABorderWidth);
    /// <summary>
    /// AWay is an int relation code, and GetRelationType returns an int for the same pair of keys.
    /// DeleteAllRelation drops relations by a single item key instead of a pair.
    /// </summary>
    void CreateRelation(string AKeyFrom, string AKeyTo, int AWay);
    void DeleteRelation(string AKeyFrom, string AKeyTo);
    int GetRelationType(string AKeyFrom, string AKeyTo);
    void DeleteAllRelation(string AKey);
    int GetViewMode();
    void SetViewMode(int AViewMode);
    string GetResourceName(string AKey);
    string GetResourceNameMoney(string AKey);
    /// <summary>
    /// AddResource and AddResourceMoney take matching parameters but feed two separate lists. Each
    /// list has its own count, property, calendar, cost and assignment methods, so a key must be
    /// used with the matching variant.
    /// </summary>
    void AddResource(string AResourceName, double AStartDate, double AEndDate, string AKey);
    void SetResourceType(string AResourceKey, int AResourceType);
    void SetResourceTypeMoney(string AResourceKey, int AResourceType);
    int GetResourceCount();
    int GetResourceMoneyCount();
    void AddSkill(string AResourceKey, string ADescription, double AProductivity, string AText);
    /// <summary>
    /// AUnit is a double attached to the assignment. GetAssignedTaskByIndexMoney hands the same
    /// kind of value back through its out parameter.
    /// </summary>
    void AssignTask(string AResourceKey, string ATaskKey, double AUnit);
    void AssignTaskMoney(string AResourceKey, string ATaskKey, double AUnit);
    //Установка типа задачи
    void SetTaskType(string AKey, int ATaskType);
    //Установка текста поиска
    void SetFindText(string AText);
    //Получить текст поиска
    string GetFindText();
    //Получить количество задач
    int GetTasksCount();
    //Поиск задачи по тексту
    string FindByText(string AText);
    void SetItemFocus(string AKey);
    void SetResourceFocus(string AKey);
    /// <summary>
    /// BeginUpdate and EndUpdate are declared as a pair for batching changes; nothing in the
    /// interface enforces that calls to them match.
    /// </summary>
    void BeginUpdate();
    void EndUpdate();
    string GetItemPropertyText(string AKey, string APropertyKey);
    /// <summary>
    /// The ByIndex getters read tasks by position, and GetTasksCount gives the bound to iterate up
    /// to.
    /// </summary>
    string GetTaskPropertyTextByIndex(int AIndex, string APropertyKey);
    //Получить значение даты из свойства элемента
    double GetItemPropertyDateTime(string AKey, string APropertyKey);
    double GetTaskPropertyDateTimeByIndex(int AIndex, string APropertyKey);
    string GetResourcePropertyText(string AKey, string APropertyKey);
    string GetResourcePropertyTextMoney(string AKey, string APropertyKey);
    void SetResourcePropertyText(string AKey, string APropertyKey, string AText);
    void SetResourcePropertyTextMoney(string AKey, string APropertyKey, string AText);
    void SetItemPropertyDateTime(string AKey, string APropertyKey, double ADate);
    void SetItemFont(string AKey, string AFontName, int AFontStyle, int AFontSize);
    //Установка значения boolean из свойства элемента
    void SetItemPropertyBoolean(string AKey, string APropertyKey, bool AValue);
    //Получить значение boolean из свойства элемента
    bool GetItemPropertyBoolean(string AKey, string APropertyKey);
    /// <summary>
    /// GetCountSelected and GetSelectedItemByIndex together walk the current selection by position.
    /// </summary>
    int GetCountSelected();
    string GetSelectedItemByIndex(int AItemIndex);
    void SortResourcesBy(int ACondition);
    string GetTaskByIndex(int AIndex);
    string GetResourceByIndex(int AIndex);
    string GetResourceMoneyByIndex(int AIndex);
    /// <summary>
    /// AddCalendar and FindCalendarByName return an integer index. The other calendar methods take
    /// that index as ACalIndex, and DeleteCalendar removes by it.
    /// </summary>
    int GetCalendarCount();
    string GetCalendarName(int AIndex);
    int AddCalendar(string AName, string ADescription);
    int FindCalendarByName(string ACalendarText);
    bool IsWorkDayInCalendar(int ACalIndex, int ADayOfWeek);
    bool SetWorkDayInCalendar(int ACalIndex, int ADayOfWeek, bool AIs);
    /// <summary>
    /// Working hours of a day form a list. GetWorkingHourListCount gives its length, and AHourItem
    /// picks an entry whose bounds come back through the out parameters.
    /// </summary>
    int GetWorkingHourListCount(int ACalIndex, int ADayOfWeek);
    bool GetWorkingHourInDayOfCalendar(int ACalIndex, int ADayOfWeek, int AHourItem, out double AStartHour, out double AEndHour);
    bool SetWorkingHourInDayOfCalendar(int ACalIndex, int ADayOfWeek, int AHourItem, double AStartHour, double AEndHour);
    /// <summary>
    /// Calendar getters for tasks and resources return a string while SetTaskCalendar and
    /// SetResourceCalendar take an index. The ColumnValue setters take the calendar name instead.
    /// </summary>
    string GetTaskCalendar(string ATaskKey);
    void SetTaskCalendar(string ATaskKey, int ACalIndex);
    void SetTaskCalendarColumnValue(string ATaskKey, string ACalendarName);
    void SetResourceCalendarColumnValue(string AResourceKey, string ACalendarName);
    void SetResourceCalendarColumnValueMoney(string AResourceKey, string ACalendarName);
    string GetResourceCalendar(string AResourceKey);
    string GetResourceCalendarMoney(string AResourceKey);
    void SetResourceCalendar(string AResourceKey, int ACalIndex);
    void SetResourceCalendarMoney(string AResourceKey, int ACalIndex);
    void SetSplitterImage(int AhBitmap, bool Transparent);
    void AddResourceMoney(string AResourceName, double AStartDate, double AEndDate, string AKey);
    int GetAssignedTaskCount(string AResourceKey);
    int GetAssignedTaskCountMoney(string AResourceKey);
    void SetResourceCostPerHour(string AResourceKey, double ACostPerHour);
    void SetResourceCostPerHourMoney(string AResourceKey, double ACostPerHour);
    double GetCostProject(string AResourceKey);
    double GetCostProjectMoney(string AResourceKey);
    void DeleteCalendar(int ACalIndex);
    string GetSelectedResource();
    string GetSelectedResourceMoney();
    void DeleteResourceMoney(string AKey);
    void SetGrayTextFinder(string AGrayText);
    /// <summary>
    /// Table selection works both by row index and by item key, and GetItemKeyByRow maps a row to
    /// its key.
    /// </summary>
    void SelectItemDGRow(int ARowIndex);
    int GetSelectedRowIndex();
    string GetSelectedItemInDG();
    void RepaintGantt();
    void PrintGantt();
    void PrintGanttPreview();
    /// <summary>
    /// All print options are set in one call. The scale is an int, the date range two doubles and
    /// the page selection a string; the header texts are plain strings.
    /// </summary>
    void SetPrintParams(bool APrintAll, bool APrintTable, int AScale, double AStartDateRange, double AEndDateRange, string APages, bool AEverywhereHeaders, bool APageIndeces, bool AHeader, string AProjectNameText, string AProjectDescriptionText, string AProjectOrganizationNameText);
    string GetAssignedTaskByIndexMoney(string AKey, int AIndex, out double AUnit);
    double GetTaskPercentDone(string AKey);
    void SetTaskPercentDone(string AKey, double ANewPercent);
    void RefreshAll();
    // Является ли полем ввода в диаграмме ганта
    bool IsFindTextFocused();
    void SetFindTextFocus();
    void ShowSetupPageSettings();
    /// <summary>
    /// Both ends of the range come back through out parameters rather than a return value.
    /// </summary>
    void GetGanttDateRange(out double AStartDate, out double AEndDate);
    string GetSelectedColumn();
    string GetColumnListDataString(string AColumnKey, string AColumnValueText);
    void ClearAssignedTasksMoney(string AKey);
    int GetSelectedItemTypeInDG();
    void RefreshResource(string AKey);
    void SetTimeInterval(int AInterval);
    int GetRelationTaskCount(string ATaskToKey);
    /// <summary>
    /// Together with GetRelationTaskCount, this enumerates the relations that end at ATaskToKey.
    /// Each entry yields the source key, the int relation type and a soft flag, with a bool result.
    /// </summary>
    bool GetRelationTaskParamsByIndex(string ATaskToKey, int AIndex, out string ATaskFrom, out int ARelationType, out bool ASoft);
    /// <summary>
    /// Exceptions are kept per calendar index, one date at a time. ClearCalendarExceptions takes
    /// the same index.
    /// </summary>
    void AddCalendarException(int ACalendarIndex, double ADate, bool AWorkingDay);
    void ClearCalendarExceptions(int ACelandarIndex);
    int GetResourceTaskCount(string AResourceKey);
    string GetResourceTaskByIndex(string AResourceKey, int AIndex);
    void SetDeadlinedColor(int ABackColor);
    bool IsItemExists(string AItemKey);
    /// <summary>
    /// DeleteItemByRecordID matches on the record ID passed to AddTask, while DeleteItem matches on
    /// the key.
    /// </summary>
    void DeleteItemByRecordID(string ARecordID);
    void DeleteItem(string AKey);
    string GetItemParentKey(string AKey);
    /// <summary>
    /// GetTaskPrev and GetTaskNext each take a task key and return another key as a string.
    /// </summary>
    string GetTaskPrev(string AKey);
    string GetTaskNext(string AKey);
    void SetColumnVisible(string AColumnKey, bool AVisible);
    bool GetColumnVisible(string AColumnKey);
    void SetDiagramWarningMessage(string AText, bool AVisible);
    void SetTableView(int ATableViewMode);
    void SetDoneTasksView(bool AEnabled);
    int GetGroupsCount();
    void SetWorkDayOfWeek(int ADay, bool AWorked);
    void SetWorkTime(double AStartTime, double AEndTime);
    void SetActionAsMilestone(string AKey, bool AIsMileStone);
    void SetTableFocus();
    void SetDiagramFocus();
    bool IsTableEditing();
    void TableEditingCancel();
    void AddToSelected(string AActionKey);
    bool IsTableFocused();
    bool IsDiagramFocused();
    void SortTasksBy(int ACondition);
    void SetGanttMaxMinDateRange();
    void SetShortlColumnList();
    bool IsActionExist(string Akey);
    bool IsGroupWithoutChilds(string AKey);
    void MoveToNewParent(string AKey, string ANewParent);
    string GetItemKeyByRow(int ARow);
    void SelectItemDG(string AKey);
    int GetColumnWidth(string AKey);
    void SetColumnWidth(string AKey, int AWidth);
    /// <summary>
    /// The splitter position is an int that is read and written as a pair, like the column widths
    /// above it.
    /// </summary>
    int GetSplitterPosition();
    void SetSplitterPosition(int APos);
    bool IsMaxZoom();
    void EnableZoom(bool AEnabled);
    void ShowWeeks(bool ADo);
  }

  //События компонента диаграммы ганта
  [Guid("F24F4437-EA23-42FA-BF5B-012C3EC7A026")]
  public interface IGanttInterfaceEvents : IHYCrossPlatformInterface {
    //Срабатывает для обработки специально зашитых отладочных интерфейсов
    int OnDebugAction(string AParam);
    /// <summary>
    /// Coordinates and the button arrive as ints, with a bool added for the header.
    /// </summary>
    void OnDataGridMouseUp(int AX, int AY, int AButton, bool AHeader);
    //Срабатывает когда пользователь щелкнул по диаграмме мышью
    void OnDiagramMouseUp(int AX, int AY, int AButton);
    //Срабатывает когда изменился текст фильтра
    void OnFilterTextChanged(string AText);
    //Срабатывает после изменения значения параметра элемента
    void OnItemUpdated(string AKey, int AItemType, string AColumnKey);
    //Срабатывает при изменении значения элемента таблицы
    bool OnItemUpdating(string AKey, int AItemType, string AColumnKey, string ANewValue);
    /// <summary>
    /// The bool answer lets the host permit or refuse editing of one property, the same way
    /// OnItemUpdating's bool lets it accept or refuse a new value.
    /// </summary>
    bool OnCanEditItem(string AKey, int AItemType, string APropertyKey);
    //Возвращает значение, показывающее можно ли перемещать элемент по диаграмме заданной задачи
    bool OnCanMovingItems();
    //Возвращает значение, показывающее можно ли изменять размеры задачи
    bool OnCanResizingItems();
    /// <summary>
    /// These notifications return nothing, so the host cannot veto the change they report.
    /// </summary>
    void OnSelectedRowIndexChanged();
    void OnPrintInPreview(bool ACancel);
    void OnDateTimeIntervalChanged(int AInterval);
    void OnPopupMenuGanntItem(bool AMoney, string ATaskKey);
    void OnDiagramTaskSelected(string ATaskKey);
    void OnDiagramSelectionChanged();
    void OnSomeItemsMouseEdited();
    void OnDiagramMouseDown(int AX, int AY);
    /// <summary>
    /// The Do callbacks ask the host to carry out commands. DoCreateNewAction returns a string for
    /// the new item created under AParent.
    /// </summary>
    String DoCreateNewAction(string AParent);
    void DoDeleteItem();
    void OnItemDeleted(string AKey);
    /// <summary>
    /// AExitIfExist is a flag about a relation that already exists between AFrom and ATo.
    /// </summary>
    void DoEditRelation(string AFrom, string ATo, bool AExitIfExist);
    void DoCreateRelation();
    void DoIncLevel();
    void DoDecLevel();
  }
}
