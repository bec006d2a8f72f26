// Stand-in for BestHTTP's HTTPRequest: the request goes to the in-process server its URL's host
// names (WebHosts); the callback runs on the main thread at the start of a later frame, with a
// null response and the exception set when the host can't be reached.
using System;
using System.Collections.Generic;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        readonly WebRequest request = new WebRequest();
        readonly OnRequestFinishedDelegate callback;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            request.Uri = uri;
            request.Method = methodType == HTTPMethods.Post ? "POST" : "GET";
            this.callback = callback;
        }

        public Uri Uri
        {
            get { return request.Uri; }
        }

        public Uri CurrentUri
        {
            get { return request.Uri; }
        }

        public Exception Exception { get; private set; }

        public void SetHeader(string name, string value)
        {
            request.Headers[name] = value;
        }

        public void AddField(string fieldName, string value)
        {
            request.Fields[fieldName] = value;
        }

        public HTTPRequest Send()
        {
            UnityEngine.Engine.Post(() =>
            {
                HTTPResponse response = null;
                try
                {
                    WebResponse answer = WebHosts.Send(request);
                    response = new HTTPResponse(answer.StatusCode, answer.Body);
                }
                catch (Exception e)
                {
                    Exception = e;
                }
                if (callback != null)
                    callback(this, response);
            });
            return this;
        }
    }
}
