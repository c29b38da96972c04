/*
 * An application exception for failed HTTP calls. It carries the response status and headers, and
 * copies the inner exception's message into ExceptionMessage.
 */
using RestSharp;
using System;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace FenraLix.Core.Exceptions
{
    public class AppHttpException : ApplicationException
    {
        public HttpStatusCode StatusCode { get; set; }
        public string ExceptionMessage { get; set; }
        public IList<Parameter> HttpHeaderList { get; set; }

        public AppHttpException(string msg, Exception ex) : base(msg, ex)
        {
            // Reads ex.Message directly, so a null inner exception throws here.
            this.ExceptionMessage = ex.Message;
        }

    }
}
