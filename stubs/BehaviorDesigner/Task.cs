// Stand-in for Behavior Designer: tasks, their status and the editor attributes on them.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    public abstract class Task
    {
        private bool _running;

        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        public virtual void OnEnd() { }
        public virtual void OnPause(bool paused) { }
        public virtual float GetPriority() => 0f;

        // One visit: OnStart on entry, OnUpdate, OnEnd when it stops running.
        internal TaskStatus Run()
        {
            Enter();
            TaskStatus status = OnUpdate();
            if (status != TaskStatus.Running)
            {
                _running = false;
                OnEnd();
            }
            return status;
        }

        // Entry (OnStart) unless already running.
        internal void Enter()
        {
            if (!_running)
            {
                _running = true;
                OnStart();
            }
        }

        internal virtual void Abort()
        {
            if (_running)
            {
                _running = false;
                OnEnd();
            }
        }

        internal virtual void Pause(bool paused)
        {
            if (_running) OnPause(paused);
        }
    }

    public abstract class Action : Task
    {
    }

    public abstract class Conditional : Task
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskCategoryAttribute : Attribute
    {
        /// <summary>
        /// These attributes throw their text away in this stub; in Behavior Designer the category,
        /// description and tooltip are kept for the editor to show.
        /// </summary>
        public TaskCategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskDescriptionAttribute : Attribute
    {
        public TaskDescriptionAttribute(string description) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}
