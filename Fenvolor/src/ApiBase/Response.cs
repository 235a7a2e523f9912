/*
 * The base of the API server's JSON replies (whether it succeeded and, if not, the kind of error)
 * and the check that a reply came and succeeded.
 */
namespace Fenvolor.ApiBase
{
	public class Response : IResponse
	{
		#region Fields
		public bool success;
		public string error;
		#endregion

		#region Properties
		public bool IsSuccessful
		{
			get { return success; }
		}
		#endregion
	}

	public static class ResponseHelper
	{
		/// <summary>
		/// True when there is no response or it did not succeed.
		/// </summary>
		public static bool IsNullOrUnsuccessful(IResponse response)
		{
			return response == null || !response.IsSuccessful;
		}
	}
}
