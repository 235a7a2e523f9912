/*
 * Base for types that wrap one string; subclasses supply it through the protected constructor, and
 * ToString returns it.
 */
namespace App.Runtime
{
    public class NamedText
    {
        protected readonly string text;
        private NamedText()
        {
        }
        protected NamedText(string text)
        {
            this.text = text;
        }
        public override string ToString()
        {
            return this.text;
        }
    }
}
