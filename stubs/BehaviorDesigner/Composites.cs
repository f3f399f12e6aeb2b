// Stand-in for Behavior Designer: the composites and decorator the bots' tree uses.
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Only None and LowerPriority exist in this stub; Behavior Designer's AbortType also has Self
    /// and Both.
    /// </summary>
    public enum AbortType
    {
        None,
        LowerPriority
    }

    public abstract class ParentTask : Task
    {
        public List<Task> children = new List<Task>();

        internal override void Abort()
        {
            foreach (Task child in children) child.Abort();
            base.Abort();
        }

        internal override void Pause(bool paused)
        {
            foreach (Task child in children) child.Pause(paused);
            base.Pause(paused);
        }
    }

    public abstract class Composite : ParentTask
    {
        protected int _index;

        public override void OnStart()
        {
            _index = 0;
        }
    }

    public class Sequence : Composite
    {
        public AbortType abortType;

        public override TaskStatus OnUpdate()
        {
            for (; _index < children.Count; _index++)
            {
                TaskStatus status = children[_index].Run();
                if (status != TaskStatus.Success) return status;
            }
            return TaskStatus.Success;
        }

        // The leading conditionals, run afresh; returns how many there are when all succeed, else 0.
        internal int CheckGuard()
        {
            int n = 0;
            for (; n < children.Count && children[n] is Conditional; n++)
            {
                if (children[n].Run() != TaskStatus.Success)
                {
                    children[n].Abort();
                    return 0;
                }
            }
            return n;
        }

        internal void EnterAfterGuard(int guardCount)
        {
            Enter();
            _index = guardCount;
        }
    }

    public class Selector : Composite
    {
        public override TaskStatus OnUpdate()
        {
            // Conditional abort (LowerPriority): while a later child runs, an earlier sequence whose
            // leading conditionals now all succeed takes over, and the running branch ends.
            for (int i = 0; i < _index && _index < children.Count; i++)
            {
                if (children[i] is Sequence sequence && sequence.abortType == AbortType.LowerPriority)
                {
                    int guardCount = sequence.CheckGuard();
                    if (guardCount > 0)
                    {
                        children[_index].Abort();
                        _index = i;
                        sequence.EnterAfterGuard(guardCount);
                        break;
                    }
                }
            }
            for (; _index < children.Count; _index++)
            {
                TaskStatus status = children[_index].Run();
                if (status != TaskStatus.Failure) return status;
            }
            return TaskStatus.Failure;
        }
    }

    public class Inverter : ParentTask
    {
        public override TaskStatus OnUpdate()
        {
            TaskStatus status = children[0].Run();
            if (status == TaskStatus.Success) return TaskStatus.Failure;
            if (status == TaskStatus.Failure) return TaskStatus.Success;
            return status;
        }
    }
}
