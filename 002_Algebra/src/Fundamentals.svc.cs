/*
 * Web operations bound to URI templates: one adds two numbers parsed from path segments, the other
 * returns a Rect holding two segments from a POST.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace Algebra
{
    /// <summary>
    /// PerCall creates a fresh service instance for every request, so no state carries between
    /// calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class Fundamentals
    {
        [WebGet(UriTemplate = "Sum/{x}/{y}")]
        public double Sum(string x, string y)
        {
            // Parsing follows the current culture and throws on non-numeric text; Sum/2/3.5 yields
            // 5.5.
            return Convert.ToDouble(x) + Convert.ToDouble(y);
        }

        [WebInvoke(UriTemplate = "Create/Rectangle/{x}/{y}", Method = "POST")]
        public Rect CreateRect(string x, string y)
        {
            // Segments are stored as unparsed strings.
            var result = new Rect();
            result.X = x;
            result.Y = y;
            return result;
        }
    }
}
