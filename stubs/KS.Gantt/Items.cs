// Stand-in for the chart control library KS.Gantt, which can't be had here. It holds only the types and
// members that the plug-in calls, written from those calls: the item model (this file), calendars
// (Calendars.cs), styles (Styles.cs), the chart control (Gantt.cs) and the table control (GanttDataGrid.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using CultureInfo = System.Globalization.CultureInfo;
using DateTimeStyles = System.Globalization.DateTimeStyles;
using System.Linq;
using System.Xml;
using KS.Gantt.Calendars;

namespace KS.Gantt
{
    public enum GanttItemType { Task, Group, Milestone, Resource }
    public enum DateRules { Free }
    public enum Granularities { Year }
    public enum GanttEditTypes { None, Edit, Date, Time, DateTime, TimeSpan, List, CheckBox }
    public enum ResourceTypes { ExecutorWork, OneExecutor, FewExecutors, ChainExecutors }
    public enum TaskRelationTypes { StartStart, StartFinish, FinishFinish, FinishStart }
    public enum TaskRelationModes { Cascading, Soft }

    public class BaseItemText
    {
        private string mText = "";

        public string Text
        {
            get { return mText; }
            set { mText = value; Repaint(); }
        }

        /// <summary>Called when what is shown changes but not the rows.</summary>
        internal virtual void Repaint() { }
    }

    /// <summary>Text plus any number of properties kept under string keys.</summary>
    public class BaseItemTextProperties : BaseItemText
    {
        private readonly Dictionary<string, object> mProperties = new Dictionary<string, object>();

        public object GetProperty(string AKey)
        {
            object value;
            return mProperties.TryGetValue(AKey, out value) ? value : null;
        }

        public void SetProperty(string AKey, object AValue)
        {
            mProperties[AKey] = AValue;
            Repaint();
        }

        public string GetPropertiesXML()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("properties"));
            foreach (KeyValuePair<string, object> property in mProperties.Where(p => p.Value != null))
            {
                XmlElement element = (XmlElement)root.AppendChild(document.CreateElement("property"));
                element.SetAttribute("key", property.Key);
                element.SetAttribute("type", property.Value.GetType().FullName);
                element.InnerText = property.Value is DateTime ? ((DateTime)property.Value).ToString("o")
                    : Convert.ToString(property.Value, CultureInfo.InvariantCulture);
            }
            return document.OuterXml;
        }

        public void SetPropertiesXML(string AXml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(AXml);
            foreach (XmlElement property in document.DocumentElement.ChildNodes)
            {
                Type type = Type.GetType(property.GetAttribute("type"));
                mProperties[property.GetAttribute("key")] = type == typeof(DateTime)
                    ? DateTime.Parse(property.InnerText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                    : Convert.ChangeType(property.InnerText, type, CultureInfo.InvariantCulture);
            }
            Repaint();
        }
    }

    public class GanttItem : BaseItemTextProperties
    {
        private static int sNextKey;
        private DateTime mStartDate = DateTime.Today, mEndDate = DateTime.Today.AddDays(1);
        private bool mVisible = true;
        internal Gantt Owner;
        internal GroupItem Parent;

        public GanttItem()
        {
            Key = "item" + (++sNextKey);
            FormatStyle = new BarFormatStyle();
        }

        public string Key { get; private set; }
        public GroupItem ParentItem { get { return Parent; } }
        public int RowIndex { get; set; }
        public int ImageIndex { get; set; }
        public BarFormatStyle FormatStyle { get; private set; }
        public Rectangle Bounds { get; internal set; }
        public virtual GanttItemType ItemType { get { return GanttItemType.Task; } }
        public virtual int ChildCount { get { return 0; } }
        public virtual GanttItem[] ChildItems { get { return new GanttItem[0]; } }

        public virtual DateTime StartDate
        {
            get { return mStartDate; }
            set { mStartDate = value; Repaint(); }
        }

        public virtual DateTime EndDate
        {
            get { return mEndDate; }
            set { mEndDate = value; Repaint(); }
        }

        public bool Visible
        {
            get { return mVisible; }
            set { mVisible = value; Changed(); }
        }

        public bool Selected
        {
            get { return Owner != null && Owner.SelectedItems.Contains(this); }
            set
            {
                if (Owner == null || value == Selected) return;
                if (value) Owner.SelectedItems.Add(this); else Owner.SelectedItems.Remove(this);
            }
        }

        /// <summary>Called when the rows may change.</summary>
        internal void Changed()
        {
            if (Owner != null) Owner.ItemsChanged();
        }

        internal override void Repaint()
        {
            if (Owner != null) Owner.RowsMoved();
        }

        internal int Level
        {
            get { return Parent == null ? 0 : Parent.Level + 1; }
        }
    }

    public class TaskItem : GanttItem
    {
        public enum TaskPriorities { Low, BelowNormal, Normal, AboveNormal, High, Top, Medium, Least }
        public enum TaskStates { NotStarted, InProgress, Finished, OnHold, Waiting, Appointed, Confirmed, Delaed, Cancelled, InPerform }
        public enum TaskTypes { FixedWork, FixedDurationWork, FixedUnitsWork, FixedDuration }
        public enum DurationTypes { Days }

        private double mPercentDone;
        private bool mIsMilestone;

        public TaskItem()
        {
            Dependencies = new TaskRelationCollection();
            Dependencies.ListChanged += delegate { Repaint(); };
            Resources = new List<ResourceRelation>();
        }

        public TaskRelationCollection Dependencies { get; private set; }
        public List<ResourceRelation> Resources { get; private set; }
        public DateRules StartDateRule { get; set; }
        public DateRules EndDateRule { get; set; }
        public TaskPriorities Priority { get; set; }
        public TaskStates Status { get; set; }
        public TaskTypes TaskType { get; set; }
        public string CalendarKey { get; set; }

        /// <summary>The done part as a fraction, 0 to 1.</summary>
        public double PercentDone
        {
            get { return mPercentDone; }
            set { mPercentDone = value; Repaint(); }
        }

        public bool IsMilestone
        {
            get { return mIsMilestone; }
            set { mIsMilestone = value; Repaint(); }
        }

        public override GanttItemType ItemType
        {
            get { return IsMilestone ? GanttItemType.Milestone : GanttItemType.Task; }
        }

        /// <summary>The calendar whose Key is CalendarKey, in the chart's list; null when there is none.</summary>
        public Calendar Calendar
        {
            get { return Owner == null ? null : Owner.FindCalendar(CalendarKey); }
        }

        public void AddResource(ResourceItem AResource, double AUnit)
        {
            ResourceRelation relation = Resources.FirstOrDefault(r => r.Resource == AResource);
            if (relation == null) Resources.Add(new ResourceRelation(AResource, AUnit));
            else relation.Unit = AUnit;
            Changed();
        }

        public void RemoveResource(ResourceItem AResource, bool ARefresh)
        {
            Resources.RemoveAll(r => r.Resource == AResource);
            if (ARefresh) Changed();
        }
    }

    /// <summary>The relations on a dependent task; each names its predecessor.</summary>
    public class TaskRelationCollection : BindingList<TaskRelation>
    {
        public bool ContainsTask(TaskItem ATask)
        {
            return FindTask(ATask) != null;
        }

        public TaskRelation FindTask(TaskItem ATask)
        {
            return this.FirstOrDefault(r => r.Task == ATask);
        }

        public void RemoveTask(TaskItem ATask)
        {
            for (int i = Count - 1; i >= 0; i--)
                if (this[i].Task == ATask) RemoveAt(i);
        }
    }

    public class TaskRelation
    {
        public TaskRelation(TaskItem ATask)
        {
            Task = ATask;
            TaskRelationType = TaskRelationTypes.FinishStart;
        }

        public TaskItem Task { get; private set; }
        public TaskRelationTypes TaskRelationType { get; set; }
        public TaskRelationModes TaskRelationMode { get; set; }
        public bool IsCriticalPath { get; set; }
        public object Tag { get; set; }
    }

    public class GroupItem : GanttItem
    {
        internal readonly List<GanttItem> Children = new List<GanttItem>();

        public override GanttItemType ItemType { get { return GanttItemType.Group; } }
        public override int ChildCount { get { return Children.Count; } }
        public override GanttItem[] ChildItems { get { return Children.ToArray(); } }

        /// <summary>A group spans its children; an empty group keeps its own dates.</summary>
        public override DateTime StartDate
        {
            get { return Children.Count > 0 ? Children.Min(c => c.StartDate) : base.StartDate; }
            set { base.StartDate = value; }
        }

        public override DateTime EndDate
        {
            get { return Children.Count > 0 ? Children.Max(c => c.EndDate) : base.EndDate; }
            set { base.EndDate = value; }
        }

        /// <summary>Moves the item under this group, out of its old parent.</summary>
        public void AddChild(GanttItem AItem)
        {
            if (AItem.Parent != null) AItem.Parent.Children.Remove(AItem);
            else if (AItem.Owner != null) AItem.Owner.Roots.Remove(AItem);
            AItem.Parent = this;
            Children.Add(AItem);
            Changed();
        }

        public void RemoveChild(string AKey)
        {
            GanttItem child = Children.FirstOrDefault(c => c.Key == AKey);
            if (child == null) return;
            Children.Remove(child);
            child.Parent = null;
            if (child.Owner != null) child.Owner.Roots.Add(child);
            Changed();
        }
    }

    public class ResourceItem : GanttItem
    {
        private bool mExpanded = true;

        public ResourceItem()
        {
            Skills = new List<SkillItem>();
        }

        public override GanttItemType ItemType { get { return GanttItemType.Resource; } }
        public ResourceTypes ResourceType { get; set; }
        public List<SkillItem> Skills { get; private set; }
        /// <summary>Kept as the property "Role", so it reads back and shows in a "Role" column.</summary>
        public string Role { get { return (string)GetProperty("Role"); } set { SetProperty("Role", value); } }
        public string CalendarKey { get; set; }
        public double CostPerHour { get; set; }
        public bool IsExpanded { get { return mExpanded; } }

        /// <summary>The chart's tasks that this resource is assigned to.</summary>
        public TaskItem[] AssignedTasks
        {
            get
            {
                return Owner == null ? new TaskItem[0]
                    : Owner.Tasks.Where(t => t.Resources.Any(r => r.Resource == this)).ToArray();
            }
        }

        public Calendar Calendar
        {
            get { return Owner == null ? null : Owner.FindCalendar(CalendarKey); }
        }

        public void Expand() { mExpanded = true; Changed(); }
        public void Collapse() { mExpanded = false; Changed(); }
    }

    public class ResourceRelation
    {
        public ResourceRelation(ResourceItem AResource, double AUnit)
        {
            Resource = AResource;
            Unit = AUnit;
        }

        public ResourceItem Resource { get; private set; }
        public double Unit { get; internal set; }
    }

    public class SkillItem
    {
        public SkillItem(string AText) { Text = AText; }
        public string Text { get; set; }
        public string Description { get; set; }
        public double Productivity { get; set; }
    }

    /// <summary>The items of one kind in a chart; adding or removing one changes the chart.</summary>
    public class GanttItemCollection<T> : Collection<T> where T : GanttItem
    {
        private readonly Gantt mOwner;

        internal GanttItemCollection(Gantt AOwner) : base(new List<T>())
        {
            mOwner = AOwner;
        }

        public void Sort(IComparer<T> AComparer)
        {
            ((List<T>)Items).Sort(AComparer);
            mOwner.ItemsSorted(this);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.Owner = mOwner;
            if (item.Parent == null) mOwner.Roots.Add(item);
            mOwner.ItemsChanged();
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            if (!mOwner.Deleting(item)) return;
            base.RemoveItem(index);
            mOwner.Detach(item);
        }

        protected override void ClearItems()
        {
            List<T> items = this.ToList();
            base.ClearItems();
            foreach (T item in items) mOwner.Detach(item);
        }

        protected override void SetItem(int index, T item)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>The selected items of a chart, in the order they were selected.</summary>
    public class SelectedItemCollection : Collection<GanttItem>
    {
        private readonly Gantt mOwner;

        internal SelectedItemCollection(Gantt AOwner) { mOwner = AOwner; }

        protected override void InsertItem(int index, GanttItem item)
        {
            if (Contains(item)) return;
            base.InsertItem(index, item);
            mOwner.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            mOwner.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            mOwner.Invalidate();
        }
    }

    public class GanttItemEventArgs : EventArgs
    {
        public GanttItemEventArgs(GanttItem AItem) { Item = AItem; }
        public GanttItem Item { get; private set; }
    }

    public class GanttItemCancelEventArgs : GanttItemEventArgs
    {
        public GanttItemCancelEventArgs(GanttItem AItem) : base(AItem) { }
        public bool Cancel { get; set; }
    }

    public class GanttCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class GanttItemMouseEventArgs : GanttItemEventArgs
    {
        public GanttItemMouseEventArgs(GanttItem AItem, System.Windows.Forms.MouseEventArgs AMouse) : base(AItem) { Mouse = AMouse; }
        public System.Windows.Forms.MouseEventArgs Mouse { get; private set; }
    }

    public class GanttItemDrawEventArgs : GanttItemCancelEventArgs
    {
        public GanttItemDrawEventArgs(GanttItem AItem, Graphics AGraphics) : base(AItem) { Graphics = AGraphics; }
        public Graphics Graphics { get; private set; }
    }

    public class GanttRelationDrawEventArgs : EventArgs
    {
        public GanttRelationDrawEventArgs(GanttItem AItem1, GanttItem AItem2, Graphics AGraphics)
        {
            Item1 = AItem1;
            Item2 = AItem2;
            Graphics = AGraphics;
        }

        public GanttItem Item1 { get; private set; }
        public GanttItem Item2 { get; private set; }
        public Graphics Graphics { get; private set; }
        public bool Cancel { get; set; }
    }
}
