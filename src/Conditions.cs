namespace GanttPlugin
{
    /// <summary>The condition a TaskComp starts with: 0 leaves the order as it is.</summary>
    public static class TaskCondition
    {
        public const int Default = 0;
    }

    /// <summary>The condition a ResourceComp starts with.</summary>
    public static class ResourceCondition
    {
        public const int Default = 0;
    }
}
