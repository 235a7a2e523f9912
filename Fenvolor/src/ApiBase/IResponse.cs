/*
 * Minimal contract for API server replies: only whether they succeeded.
 */
namespace Fenvolor.ApiBase
{
	/// <summary>
	/// A response from API server
	/// </summary>
	public interface IResponse
	{
		bool IsSuccessful { get; }
	}
}
