/*
 * Two comparers order task and resource items for sorting, and the public Condition field, set
 * before a sort, picks the rule. Condition 1 puts visible items ahead of hidden ones in both. For
 * resources, Condition 0 sorts by Text descending, and any other value sorts by Text ascending.
 */
using System;
using System.Collections.Generic;
using KS.Gantt;

namespace GanttPlugin
{
    public class TaskComp : IComparer<TaskItem>
    {
        public int Condition;
        public int Compare(TaskItem Task1, TaskItem Task2)
        {
            switch (Condition)
            {
                case 0:
                    return 0;
                case 1:
                    // With Condition 1, a visible task sorts before a hidden one. Two tasks with
                    // the same visibility compare equal.
                    if ((Task1.Visible && (!Task2.Visible)))
                    {
                        return -1;	
                    }
                    if ((!Task1.Visible) && (Task2.Visible)) 
                    { 
                        return 1; 
                    }
                    return 0;
                
                default:
                    return 0;
            }
        }
    }
    public class ResourceComp : IComparer<ResourceItem>
    {
        public int Condition;
        public int Compare(ResourceItem Resource1, ResourceItem Resource2)
        {
            switch (Condition)
            {
                case 0:
                    // The arguments are swapped, so Text order is descending: "B" comes before
                    // "A".
                    return Resource2.Text.CompareTo(Resource1.Text);
                case 1:
                    if ((Resource1.Visible ) && (!Resource2.Visible) ) 
                    {
                        return -1; 
                    }
                    if ((!Resource1.Visible) && (Resource2.Visible)) 
                    { 
                        return 1; 
                    }
                    return 0;
                default:
                    // Any Condition other than 0 or 1 sorts by Text ascending.
                    return Resource1.Text.CompareTo(Resource2.Text);
            }
        }
    }
}
