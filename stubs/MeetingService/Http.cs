// Stand-in for the meeting service: the HTTP plumbing (System.Net.HttpListener on 127.0.0.1):
// one listener per port, request bodies, form fields (urlencoded, multipart or a JSON object),
// the Bearer token, and JSON answers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MeetingService
{
    public class Request
    {
        public HttpListenerContext Context;
        public string Method;
        public string Path;
        public NameValueCollection Query;
        public string Body;

        private Dictionary<string, string> form;

        public static async Task<Request> Read(HttpListenerContext context)
        {
            var r = new Request
            {
                Context = context,
                Method = context.Request.HttpMethod.ToUpperInvariant(),
                Path = context.Request.Url.AbsolutePath.TrimEnd('/'),
                Query = HttpUtility.ParseQueryString(context.Request.Url.Query)
            };
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                r.Body = await reader.ReadToEndAsync();
            }
            return r;
        }

        /// <summary>The token of an "Authorization: Bearer ..." header, or null.</summary>
        public string Bearer
        {
            get
            {
                string h = Context.Request.Headers["Authorization"];
                if (h != null && h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    return h.Substring(7).Trim();
                }
                return null;
            }
        }

        public string Form(string name)
        {
            if (form == null)
            {
                form = ParseForm();
            }
            return form.TryGetValue(name, out string v) ? v : null;
        }

        public JObject JsonBody()
        {
            return Json.ParseObject(Body);
        }

        private Dictionary<string, string> ParseForm()
        {
            var result = new Dictionary<string, string>(StringComparer.Ordinal);
            string type = Context.Request.ContentType ?? "";
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
                if (b >= 0)
                {
                    ParseMultipart(type.Substring(b + 9).Trim('"', ' '), result);
                }
                return result;
            }
            JObject json = Json.ParseObject(Body);
            if (json != null)
            {
                foreach (JProperty p in json.Properties())
                {
                    result[p.Name] = p.Value.ToString();
                }
                return result;
            }
            NameValueCollection fields = HttpUtility.ParseQueryString(Body ?? "");
            foreach (string key in fields.AllKeys)
            {
                if (key != null)
                {
                    result[key] = fields[key];
                }
            }
            return result;
        }

        private void ParseMultipart(string boundary, Dictionary<string, string> result)
        {
            foreach (string part in Body.Split("--" + boundary))
            {
                int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                {
                    continue;
                }
                string headers = part.Substring(0, headerEnd);
                int n = headers.IndexOf("name=\"", StringComparison.OrdinalIgnoreCase);
                if (n < 0)
                {
                    continue;
                }
                n += 6;
                string name = headers.Substring(n, headers.IndexOf('"', n) - n);
                string value = part.Substring(headerEnd + 4);
                if (value.EndsWith("\r\n"))
                {
                    value = value.Substring(0, value.Length - 2);
                }
                result[name] = value;
            }
        }
    }

    public static class Http
    {
        /// <summary>Starts a listener on 127.0.0.1 (and the name localhost) and serves each request on the thread pool.</summary>
        public static HttpListener Listen(int port, Func<HttpListenerContext, Task> handle)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            await handle(context);
                        }
                        catch (Exception e)
                        {
                            Program.Error("Request " + context.Request.HttpMethod + " " + context.Request.Url + " failed: " + e);
                            try
                            {
                                await Send(context, 500, Json.Message("Internal error: " + e.Message));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    });
                }
            });
            return listener;
        }

        public static async Task Send(HttpListenerContext context, int status, JToken body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body == null ? "" : body.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            context.Response.Close();
            Program.Log(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> " + status);
        }
    }
}
