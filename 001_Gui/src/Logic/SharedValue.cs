namespace Logic
{
    /// <summary>
    /// A value several screens watch: Set and Notify announce it as an EVENT_CHANGED event (owner
    /// is this holder). The holder converts to its value where a T is expected.
    /// </summary>
    public class SharedValue<T> : AbstractData
    {
        public T Value { get; private set; }

        public SharedValue()
        {
        }

        public SharedValue(T value)
        {
            Value = value;
        }

        /// <summary>Stores the value; listeners hear of it when it differs from the old one, or always when forced.</summary>
        public void Set(T value, bool forceNotify = false)
        {
            bool changed = !object.Equals(Value, value);
            Value = value;
            if (changed || forceNotify)
                notify();
        }

        public void Notify()
        {
            notify();
        }

        public static implicit operator T(SharedValue<T> shared)
        {
            return shared.Value;
        }

        public override string ToString()
        {
            return "SharedValue(" + Value + ")";
        }
    }
}
