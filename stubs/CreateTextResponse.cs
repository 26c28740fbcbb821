/*
 * Stand-in for a part of the IIS host that Mono 6.8 lacks: WebOperationContext.CreateTextResponse.
 * Built against Mono's assemblies this extension method binds; on .NET Framework the real
 * instance method wins. Mono writes a raw reply only from its internal RawMessage type.
 */
using System;
using System.IO;
using System.Net;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Text;

namespace PrideTix
{
    public static class CreateTextResponseStub
    {
        public static Message CreateTextResponse(this WebOperationContext context, string text, string contentType, Encoding encoding)
        {
            Type rawMessage = typeof(WebOperationContext).Assembly.GetType("System.ServiceModel.Dispatcher.WebMessageFormatter+RawMessage", true);
            Message message = (Message)Activator.CreateInstance(rawMessage, new MemoryStream(encoding.GetBytes(text)));
            message.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Raw));
            HttpResponseMessageProperty http = new HttpResponseMessageProperty();
            http.Headers[HttpResponseHeader.ContentType] = contentType;
            http.StatusCode = context.OutgoingResponse.StatusCode;
            message.Properties.Add(HttpResponseMessageProperty.Name, http);
            return message;
        }
    }
}
