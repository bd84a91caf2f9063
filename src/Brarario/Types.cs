using System;

namespace Brarario
{
    /// <summary>
    /// A number of simulation ticks.
    /// </summary>
    public struct Duration
    {
        public const int TICKS_PER_SEC = 10;
        public readonly int Ticks;

        public Duration(int ticks)
        {
            Ticks = ticks;
        }

        public static Duration FromMin(float minutes)
        {
            return new Duration(BrararioMath.RoundToInt(minutes * 60 * TICKS_PER_SEC));
        }
    }

    public struct Percent
    {
        public static readonly Percent Zero = new Percent(0);
        public readonly int Value;

        public Percent(int value)
        {
            Value = value;
        }

        public static Percent operator -(Percent p) => new Percent(-p.Value);
        public static Percent operator +(Percent p) => p;
    }

    /// <summary>
    /// A fixed-point number with 16 fractional bits.
    /// </summary>
    public struct Fix32
    {
        public const int ONE = 1 << 16;
        public readonly int RawValue;

        public Fix32(int rawValue)
        {
            RawValue = rawValue;
        }
    }

    public struct RelTile1i
    {
        public readonly int Value;

        public RelTile1i(int value)
        {
            Value = value;
        }
    }

    public struct HeightTilesI
    {
        public readonly int Value;

        public HeightTilesI(int value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// One of the four axis directions, as quarter turns from +X.
    /// </summary>
    public struct Direction90
    {
        private static readonly string[] s_names = { "+X", "+Y", "-X", "-Y" };
        public static readonly Direction90 MinusX = new Direction90(2);
        private readonly int m_quarterTurns;

        private Direction90(int quarterTurns)
        {
            m_quarterTurns = quarterTurns;
        }

        /// <summary>
        /// Parses "+X", "-X", "+Y" or "-Y"; anything else gives null.
        /// </summary>
        public static Direction90? FromString(string str)
        {
            int index = Array.IndexOf(s_names, str);
            return index < 0 ? null : new Direction90(index);
        }
    }

    /// <summary>
    /// A localized string, known here by its id.
    /// </summary>
    public class LocStr
    {
        public readonly string Id;

        public LocStr(string id)
        {
            Id = id;
        }
    }

    public class BuildInfoData
    {
        public readonly bool IsDevBuild;
        public readonly bool IsEditor;
        public readonly bool IsMod;
        public readonly bool IsRelease;
        public readonly bool IsDebug;

        public BuildInfoData(bool isDevBuild, bool isEditor, bool isMod, bool isRelease, bool isDebug)
        {
            IsDevBuild = isDevBuild;
            IsEditor = isEditor;
            IsMod = isMod;
            IsRelease = isRelease;
            IsDebug = isDebug;
        }
    }

    /// <summary>
    /// Marks a method that holds a debugging breakpoint; a release build must have none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DebugBreakAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a member that is called from outside, for example by Unity, though nothing here calls it.
    /// </summary>
    public sealed class PublicAPIAttribute : Attribute
    {
        public PublicAPIAttribute(string comment)
        {
        }
    }
}
