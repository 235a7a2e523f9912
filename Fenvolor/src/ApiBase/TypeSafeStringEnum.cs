/*
 * Base of the string-valued enumerations: each instance wraps one fixed string.
 */
namespace Fenvolor.ApiBase
{
	public abstract class TypeSafeStringEnum
	{
		#region Properties
		public string Value { get; private set; }
		#endregion

		#region Constructor
		protected TypeSafeStringEnum(string value)
		{
			Value = value;
		}
		#endregion
	}
}
