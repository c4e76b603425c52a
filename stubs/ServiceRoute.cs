// Stand-in for System.ServiceModel.Activation.ServiceRoute, which Mono lacks: requests under "prefix/" go to
// Mono's own WCF handler (the one behind *.svc files), so WCF itself does all the dispatch.
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.Routing;

namespace System.ServiceModel.Activation
{
    public class ServiceRoute : Route, IRouteHandler
    {
        static readonly Dictionary<string, Tuple<ServiceHostFactoryBase, Type>> services =
            new Dictionary<string, Tuple<ServiceHostFactoryBase, Type>>();
        readonly IHttpHandler handler;

        static ServiceRoute()
        {
            // Mono takes [WebGet]/[WebInvoke] methods as operations only once this factory is made, and its WCF
            // listens through ASP.NET only once its *.svc handler factory is made.
            new WebScriptServiceHostFactory();
            Activator.CreateInstance(typeof(ServiceHostBase).Assembly.GetType("System.ServiceModel.Channels.SvcHttpHandlerFactory", true));
        }

        public ServiceRoute(string routePrefix, ServiceHostFactoryBase serviceHostFactory, Type serviceType)
            : base(routePrefix + "/{*pathInfo}", null)
        {
            RouteHandler = this;
            services[serviceType.ToString()] = Tuple.Create(serviceHostFactory, serviceType);
            handler = (IHttpHandler)Activator.CreateInstance(
                typeof(ServiceHostBase).Assembly.GetType("System.ServiceModel.Channels.SvcHttpHandler", true),
                serviceType, typeof(Factory), VirtualPathUtility.ToAbsolute("~/" + routePrefix));
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            // Mono's WCF ends the server process on an empty body typed as XML or JSON or untyped: call it raw.
            var request = requestContext.HttpContext.Request;
            if (request.ContentLength == 0)
                request.ContentType = "application/octet-stream";
            return handler;
        }

        // Mono's handler calls CreateServiceHost(serviceType.ToString(), baseAddresses) on a new instance of this
        // type; pass it on to the route's factory.
        class Factory : ServiceHostFactory
        {
            public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
            {
                var s = services[constructorString];
                var create = s.Item1.GetType().GetMethod("CreateServiceHost", BindingFlags.Instance | BindingFlags.NonPublic,
                    null, new[] { typeof(Type), typeof(Uri[]) }, null);
                return (ServiceHostBase)create.Invoke(s.Item1, new object[] { s.Item2, baseAddresses });
            }
        }
    }
}
