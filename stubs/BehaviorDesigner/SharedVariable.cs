// Stand-in for Behavior Designer: shared variables, the values a tree's tasks share by name.
namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {
        public abstract object GetValue();
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        protected T mValue;

        public T Value
        {
            get => mValue;
            set => mValue = value;
        }

        public override object GetValue() => mValue;
        public override string ToString() => mValue == null ? "null" : mValue.ToString();
    }

    [System.Serializable]
    public class SharedFloat : SharedVariable<float>
    {
    }
}
