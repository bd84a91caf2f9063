using System;

namespace Brarario
{
    /// <summary>
    /// A value that may be missing. A null reference converts to None.
    /// </summary>
    public struct Option<T> where T : class
    {
        private readonly T m_value;

        public Option(T value)
        {
            m_value = value;
        }

        public static Option<T> None => default;

        public bool HasValue => m_value != null;

        public bool IsNone => m_value == null;

        public T Value => m_value ?? throw new InvalidOperationException("Option of " + typeof(T).Name + " is None.");

        public T ValueOrNull => m_value;

        public static implicit operator Option<T>(T value)
        {
            return new Option<T>(value);
        }
    }
}
