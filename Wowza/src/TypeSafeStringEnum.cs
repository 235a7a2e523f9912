/*
 * Base of a string-valued enumeration: a class whose static instances each wrap a fixed string.
 */
namespace Wowza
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
