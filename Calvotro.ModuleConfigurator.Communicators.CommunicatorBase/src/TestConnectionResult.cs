/*
 * Pairs a connection test's success flag with a message; both are set in the constructor and
 * read-only after that.
 */
namespace Calvotro.ModuleConfigurator.Communicators.CommunicatorBase
{
    public class TestConnectionResult
    {
        public TestConnectionResult(bool testIsSuccess, string message)
        {
            TestErrorMessage = message;
            TestIsSuccess = testIsSuccess;
        }

        public string TestErrorMessage { get; }

        public bool TestIsSuccess { get; }
    }
}
