/*
 * Base of the typed string keys: a fixed set of instances, each wrapping one string.
 */
namespace UStreamAddIn
{
    internal abstract class TypeSafeStringEnum
    {
        protected TypeSafeStringEnum(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
