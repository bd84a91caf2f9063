using System.Runtime.InteropServices;

namespace Brarario.Utils
{
    public static class StructSize
    {
        /// <summary>
        /// The marshalled size, which is what a GPU buffer's stride must match.
        /// </summary>
        public static int GetSizeInBytes<T>() where T : struct
        {
            return Marshal.SizeOf<T>();
        }
    }
}
