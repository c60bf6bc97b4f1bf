/*
 * Holds a status string together with a parsed JSON body.
 */
using Newtonsoft.Json.Linq;

namespace WpfApplication19
{
    class Response
    {
        public string status;
        public JObject jsonBody;
    }
}
