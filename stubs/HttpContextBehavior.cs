/*
 * Stand-in for a part of the IIS host that Mono 6.8 lacks: HttpContext.Current inside a WCF
 * operation. Registered in Web.config as the endpoint behavior "httpContext", it sets
 * HttpContext.Current from the URL the caller posted to for the length of each call.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;

namespace PrideTix
{
    public class HttpContextBehavior : BehaviorExtensionElement, IEndpointBehavior, ICallContextInitializer
    {
        public override Type BehaviorType { get { return typeof(HttpContextBehavior); } }

        protected override object CreateBehavior() { return new HttpContextBehavior(); }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (DispatchOperation operation in endpointDispatcher.DispatchRuntime.Operations)
                operation.CallContextInitializers.Add(this);
        }

        public object BeforeInvoke(InstanceContext instanceContext, IClientChannel channel, Message message)
        {
            Uri to = message.Headers.To;
            HttpContext.Current = new HttpContext(new HttpRequest("", to.GetLeftPart(UriPartial.Path), to.Query.TrimStart('?')), new HttpResponse(TextWriter.Null));
            return null;
        }

        public void AfterInvoke(object correlationState)
        {
            HttpContext.Current = null;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }
}
