using System.Web.Http;

namespace ControllerLib
{
    /// <summary>
    /// Controller class that adds two numbers
    /// </summary>
    public class CalculatorController : ApiController
    {
        // GET api/calculator
        public int Get(int a, int b)
        {
            // Int addition is unchecked by default, so sums beyond int range wrap.
            return a + b;
        }
    }
}
