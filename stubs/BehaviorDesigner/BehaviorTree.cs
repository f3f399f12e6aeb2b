// Stand-in for Behavior Designer: the tree asset, the BehaviorTree component that runs it, and the tick interval.
using System;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorManager
    {
        public static BehaviorManager instance = new BehaviorManager();

        public float UpdateIntervalSeconds { get; set; } = 0.1f;
    }

    // The tree as stored in the .asset file; each BehaviorTree builds its own tasks from it.
    public abstract class ExternalBehavior : ScriptableObject
    {
        public class VariableData
        {
            public string name;
            public string type;
        }

        public class TaskData
        {
            public string task;
            // task field name -> tree variable name
            public Dictionary<string, string> shared;
            public AbortType abortType;
            public List<TaskData> children;
        }

        public List<VariableData> variables = new List<VariableData>();
        public TaskData root;
    }

    public class ExternalBehaviorTree : ExternalBehavior
    {
    }

    public class BehaviorTree : MonoBehaviour
    {
        private ExternalBehavior _externalBehavior;
        private readonly Dictionary<string, SharedVariable> _variables = new Dictionary<string, SharedVariable>();
        private readonly List<(Task task, FieldInfo field, string name)> _bindings = new List<(Task, FieldInfo, string)>();
        private Task _root;
        private float _clock;
        private float _nextTick;
        private bool _paused;

        public ExternalBehavior ExternalBehavior
        {
            get => _externalBehavior;
            set
            {
                _root?.Abort();
                _root = null;
                _variables.Clear();
                _bindings.Clear();
                _externalBehavior = value;
                if (value == null) return;
                foreach (ExternalBehavior.VariableData data in value.variables)
                {
                    var variable = (SharedVariable)Activator.CreateInstance(ResolveType(data.type));
                    _variables[data.name] = variable;
                }
                if (value.root != null) _root = Build(value.root);
            }
        }

        public SharedVariable GetVariable(string name) => _variables.TryGetValue(name, out SharedVariable v) ? v : null;

        // Replaces the variable: every task field bound to this name now refers to the given object.
        public void SetVariable(string name, SharedVariable item)
        {
            _variables[name] = item;
            foreach ((Task task, FieldInfo field, string bound) in _bindings)
            {
                if (bound == name) field.SetValue(task, item);
            }
        }

        private void Update()
        {
            _clock += Time.deltaTime;
            if (_root == null || _clock + 1e-4f < _nextTick) return;
            _nextTick = _clock + BehaviorManager.instance.UpdateIntervalSeconds;
            // A finished tree starts again from its root on the next tick.
            _root.Run();
        }

        private void OnEnable()
        {
            if (!_paused) return;
            _paused = false;
            _root?.Pause(false);
        }

        private void OnDisable()
        {
            if (_root == null || _paused) return;
            _paused = true;
            _root.Pause(true);
        }

        private Task Build(ExternalBehavior.TaskData data)
        {
            Type type = ResolveType(data.task);
            var task = (Task)Activator.CreateInstance(type);
            if (data.shared != null)
            {
                foreach (KeyValuePair<string, string> pair in data.shared)
                {
                    FieldInfo field = type.GetField(pair.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (field == null || !typeof(SharedVariable).IsAssignableFrom(field.FieldType))
                        throw new InvalidOperationException($"Behavior tree: {type.Name} has no shared field {pair.Key}");
                    if (!_variables.TryGetValue(pair.Value, out SharedVariable variable))
                        throw new InvalidOperationException($"Behavior tree: no variable {pair.Value}");
                    field.SetValue(task, variable);
                    _bindings.Add((task, field, pair.Value));
                }
            }
            // Unbound shared fields get their own default variable, as the editor would give them.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (typeof(SharedVariable).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(task) == null)
                    field.SetValue(task, Activator.CreateInstance(field.FieldType));
            }
            if (data.abortType != AbortType.None)
            {
                // Only Sequence accepts an abortType in this stub; in Behavior Designer any
                // composite task, such as Selector or Parallel, can take a conditional abort.
                if (!(task is Sequence sequence)) throw new InvalidOperationException("Behavior tree: abortType is only supported on Sequence");
                sequence.abortType = data.abortType;
            }
            if (task is ParentTask parent)
            {
                if (data.children == null || data.children.Count == 0)
                    throw new InvalidOperationException($"Behavior tree: {type.Name} has no children");
                foreach (ExternalBehavior.TaskData child in data.children) parent.children.Add(Build(child));
            }
            else if (data.children != null && data.children.Count > 0)
            {
                throw new InvalidOperationException($"Behavior tree: {type.Name} cannot have children");
            }
            return task;
        }

        // Full names ("Ns.Type, Assembly") or the short name of a task of this library ("Selector").
        private static Type ResolveType(string name)
        {
            Type type = Type.GetType(name) ?? typeof(Task).Assembly.GetType("BehaviorDesigner.Runtime.Tasks." + name);
            return type ?? throw new InvalidOperationException("Behavior tree: unknown type " + name);
        }
    }
}
