/*
 * Base of the typed string keys: each instance wraps one fixed string.
 */
namespace Sina
{
    internal abstract class TypeSafeStringEnum
    {
        protected TypeSafeStringEnum(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }

        public override string ToString()
        {
            return Value;
        }
    }
}
