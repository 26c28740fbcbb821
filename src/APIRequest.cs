/*
 * Posts a request body to a URL as UTF-8 JSON and hands back the reply text through a ref string,
 * with a bool for success. A reply with a success status gives true. An error status, a network
 * failure or any other exception gives false, and the ref string then holds the error body or the
 * exception message.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace PrideTix
{
    public class APIRequest
    {
        //Post call for API    
        public Boolean callApi(string url, string requestJson, ref string responseJson)
        {
            try
            {
                HttpWebRequest objHttpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                objHttpWebRequest.Method = "POST";
                objHttpWebRequest.ContentType = "application/json";
                // The length is the UTF-8 byte count, not the character count, so it matches the
                // bytes written below; for example "é" is one character but counts as two bytes.
                objHttpWebRequest.ContentLength = System.Text.Encoding.UTF8.GetByteCount(requestJson);
                // The timeout is in milliseconds, so a call waits up to three minutes.
                objHttpWebRequest.Timeout = 180000;
                using (Stream stream = objHttpWebRequest.GetRequestStream())
                {
                    if (stream == null) return false;
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(requestJson);
                    stream.Write(data, 0, data.Length);//write stream in request
                    stream.Close();
                }
                HttpWebResponse objHttpWebResponse = null;
                try
                {
                    // GetResponse throws WebException for error HTTP statuses, so a 4xx or 5xx
                    // reply is handled in the catch below.
                    objHttpWebResponse = (HttpWebResponse)objHttpWebRequest.GetResponse();
                }
                catch (WebException e)
                {
                    HttpWebResponse errorResponse = e.Response as HttpWebResponse;
                    if (errorResponse != null)
                    {
                        using (StreamReader sr = new StreamReader(errorResponse.GetResponseStream()))
                        {
                            responseJson = sr.ReadToEnd();
                        }
                    }
                    else
                    {
                        responseJson = e.Message;
                    }
                    return false;
                }
                StreamReader objstreamReader = new StreamReader(objHttpWebResponse.GetResponseStream());
                responseJson = objstreamReader.ReadToEnd();
                // Closing the reply hands its connection back; two left open block every later call.
                objHttpWebResponse.Close();
                return true;
            }
            catch (Exception ex)
            {
                responseJson = ex.Message;
                return false;
            }
        }
    }
}
