/*
 * Defines the success flag and error text an API response exposes.
 */
namespace Wowza
{
    public interface IResponse
    {
        bool IsSuccessful { get; }
        string ErrorMessage { get; }
    }
}
