/*
 * Lets code check values without stopping. Assert.That wraps a value, its checks build a failure
 * message for Fail, and Fail raises AssertFired with an Error entry and a stack trace. With no
 * handler attached, a failed check does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Brarario.Logging;

namespace Brarario
{
    /// <summary>
    /// Checks that report a failure as an Error entry through AssertFired and go on.
    /// </summary>
    public static class Assert
    {
        public static event Action<LogEntry> AssertFired;

        public static AssertValue<T> That<T>(T value)
        {
            return new AssertValue<T>(value);
        }

        internal static void Fail(string message)
        {
            // Skipping two frames drops Fail and the AssertValue check, so the trace begins at the
            // code that called IsNotNull or IsEqualTo.
            AssertFired?.Invoke(new LogEntry(LogType.Error, "Assert failed: " + message, new StackTrace(2, true).ToString()));
        }
    }

    public struct AssertValue<T>
    {
        private readonly T m_value;

        public AssertValue(T value)
        {
            m_value = value;
        }

        public void IsNotNull(string message)
        {
            if (m_value == null)
                Assert.Fail("value of " + typeof(T).Name + " is null. " + message);
        }

        public void IsEqualTo(T expected)
        {
            // Uses the default equality of T, so Assert.That(3).IsEqualTo(4) reports "3 is not
            // equal to 4."
            if (!EqualityComparer<T>.Default.Equals(m_value, expected))
                Assert.Fail(string.Format("{0} is not equal to {1}.", m_value, expected));
        }
    }
}
