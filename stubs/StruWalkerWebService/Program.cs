// Stand-in for the StruWalker licensing web service (StruWalkerWebService.asmx). It answers every
// licence question with a refusal ("false"); it never grants a licence. It listens on this machine
// only, at the address the program's settings point the licence check at.
using System;
using System.Net;
using System.Text;

namespace StruWalkerWebService
{
    public static class Program
    {
        public const string DefaultPrefix = "http://localhost:8731/StruWalkerWebService/";

        public static void Main(string[] args)
        {
            using (HttpListener listener = Start(args.Length > 0 ? args[0] : DefaultPrefix))
            {
                Console.WriteLine("Licensing stand-in listening at {0}; every request is refused. Press Enter to stop.", listener.Prefixes.Count > 0 ? string.Join(", ", listener.Prefixes) : string.Empty);
                Console.ReadLine();
            }
        }

        /// <summary>
        /// Starts answering requests under the prefix, each with "false".
        /// </summary>
        public static HttpListener Start(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(Answer, listener);
            return listener;
        }

        private static void Answer(IAsyncResult result)
        {
            HttpListener listener = (HttpListener)result.AsyncState;
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Answer, listener);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (HttpListenerException)
            {
                return;
            }
            byte[] body = Encoding.UTF8.GetBytes("false");
            context.Response.ContentType = "text/plain";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
