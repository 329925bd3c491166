/*
 * Template Web API controller: both GETs return constant sample values, and POST, PUT and DELETE
 * accept their parameters without storing anything.
 */
using System.Collections.Generic;
using System.Web.Http;

namespace WebAPI_RC1.Controllers
{
    public class ValuesController : ApiController
    {
        // GET api/values
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        // GET api/values/5
        public string Get(int id)
        {
            return "value";
        }

        // POST api/values
        public void Post(string value)
        {
        }

        // PUT api/values/5
        public void Put(int id, string value)
        {
        }

        // DELETE api/values/5
        public void Delete(int id)
        {
        }
    }
}
