/*
 * Declares a REST contract with two JSON POST operations. Both return a raw Message, so the
 * implementation writes its own body text and status code instead of having a return type
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Channels;
using System.Security.Permissions;

namespace PrideTix
{
    [ServiceContract]
    public interface IService1
    {
        /// <summary>
        /// The JSON array in the request body is bound to the list of Req1 on the /Leaddetails
        /// route.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/Leaddetails",
          RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json,
          Method = "POST")]
        Message leaddetails(List<Req1> leads);

        /// <summary>
        /// The body is bound as a JSON Request and posted to /Leadstatus.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/Leadstatus",
         RequestFormat = WebMessageFormat.Json,
         ResponseFormat = WebMessageFormat.Json,
         Method = "POST")]
        Message leadstatus(Request request);

    }
}
