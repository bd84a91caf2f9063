/*
 * Wraps a prototype's string id in a struct, and a default ID holds a null Value.
 */
namespace Brarario.Core.Prototypes
{
    public class Proto
    {
        public struct ID
        {
            public readonly string Value;

            public ID(string value)
            {
                Value = value;
            }
        }
    }
}
