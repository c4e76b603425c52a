/*
 * At application start, maps the Fundamentals service onto the Fundamentals route prefix.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.Routing;
using System.ServiceModel.Activation;

namespace Algebra
{
    public class Global : System.Web.HttpApplication
    {

        private void Application_Start(object sender, EventArgs e)
        {
            RegisterRoutes();
        }

        void RegisterRoutes()
        {
            // WebServiceHostFactory hosts it with web bindings, so Sum answers at
            // Fundamentals/Sum/{x}/{y}.
            RouteTable.Routes.Add(new ServiceRoute("Fundamentals", new WebServiceHostFactory(), typeof(Fundamentals)));
        }
    }
}
