// Stand-in for System.ServiceModel.Activation.ServiceRoute, which Mono lacks: requests under "prefix/" go to
// Mono's own internal WCF handler (the one behind *.svc files), so WCF itself does all the dispatch.
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.Routing;

namespace System.ServiceModel.Activation
{
    public class ServiceRoute : Route, IRouteHandler
    {
        static readonly Dictionary<string, KeyValuePair<ServiceHostFactoryBase, Type>> services =
            new Dictionary<string, KeyValuePair<ServiceHostFactoryBase, Type>>();
        readonly IHttpHandler handler;

        static ServiceRoute()
        {
            // Like .NET 4, count [WebGet]/[WebInvoke] methods as operations without [OperationContract]:
            // Mono does so only once a WebScriptServiceHostFactory has been made (it adds a global hook).
            new WebScriptServiceHostFactory();
            // Make Mono's WCF listen through ASP.NET, not on an HttpListener of its own: its *.svc handler
            // factory sets that global flag when made.
            Activator.CreateInstance(typeof(ServiceHostBase).Assembly.GetType("System.ServiceModel.Channels.SvcHttpHandlerFactory", true));
        }

        public ServiceRoute(string routePrefix, ServiceHostFactoryBase serviceHostFactory, Type serviceType)
            : base(routePrefix + "/{*pathInfo}", null)
        {
            RouteHandler = this;
            lock (services)
                services[serviceType.ToString()] = new KeyValuePair<ServiceHostFactoryBase, Type>(serviceHostFactory, serviceType);
            handler = (IHttpHandler)Activator.CreateInstance(
                typeof(ServiceHostBase).Assembly.GetType("System.ServiceModel.Channels.SvcHttpHandler", true),
                serviceType, typeof(Factory), VirtualPathUtility.ToAbsolute("~/" + routePrefix));
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            // Mono's WCF throws on an empty body typed as XML or JSON, or with no type at all, on a thread
            // of its own, which ends the whole server process; an empty body holds nothing, so call it raw.
            var request = requestContext.HttpContext.Request;
            if (request.ContentLength == 0)
                request.ContentType = "application/octet-stream";
            return handler;
        }

        // Mono's SvcHttpHandler makes a new instance of the factory type it is given and calls
        // CreateServiceHost(serviceType.ToString(), baseAddresses), which Mono's ServiceHostFactory leaves
        // unimplemented; pass the call on to the factory given to the route.
        class Factory : ServiceHostFactory
        {
            public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
            {
                KeyValuePair<ServiceHostFactoryBase, Type> s;
                lock (services)
                    s = services[constructorString];
                var create = s.Key.GetType().GetMethod("CreateServiceHost", BindingFlags.Instance | BindingFlags.NonPublic,
                    null, new[] { typeof(Type), typeof(Uri[]) }, null);
                return (ServiceHostBase)create.Invoke(s.Key, new object[] { s.Value, baseAddresses });
            }
        }
    }
}
