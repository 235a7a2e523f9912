/*
 * STAND-IN for outside libraries that no served package covers (see README): only the namespaces
 * and members the add-ins name.
 */

namespace Vestris
{
    /// <summary>The resource library's namespace is imported by an add-in; nothing in it is used.</summary>
    public static class ResourceLibPlaceholder
    {
    }
}
