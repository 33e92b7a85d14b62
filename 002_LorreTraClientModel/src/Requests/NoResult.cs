/*
 * Shared marker result for requests with nothing to return. The private constructor stops outside
 * code from creating more objects than Instance.
 */
namespace LorreTra.ClientModel.Requests
{
    public class NoResult
    {
        private NoResult()
        {
        }

        public override string ToString()
        {
            return "NoResult";
        }

        public static NoResult Instance { get; } = new NoResult();
    }
}
