// Stand-in for the remote conversion service and storage hosts (see Program.cs). It answers as an
// HTTP proxy would forward, whatever host the request names:
//   POST multipart form (token, key, file)  -> stores the file under key, answers {"hash","key"}
//   GET  .../v1/convert?src=URL&type=T      -> starts converting the stored object src names,
//                                              answers {"code","msg","result":{"token","status"}}
//   GET  .../v1/convert?token=TOKEN         -> the job's state: status converting/success/failed,
//                                              progress, and fileurl/pdfurl once done
//   GET  /KEY                               -> the stored object (uploads and results)
// Anything else (CONNECT for https hosts included) is refused.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace ConversionService
{
    public sealed class ConversionServer : IDisposable
    {
        private readonly ConcurrentDictionary<string, byte[]> _objects = new ConcurrentDictionary<string, byte[]>();
        private readonly ConcurrentDictionary<string, Job> _jobs = new ConcurrentDictionary<string, Job>();
        private TcpListener _listener;

        public int Port { get; private set; }

        /// <summary>
        /// Listens on 127.0.0.1:port (0 picks a free port, see Port).
        /// </summary>
        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "ConversionServer" }.Start();
        }

        public void Dispose()
        {
            _listener?.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    string requestLine = ReadLine(stream);
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0)
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    byte[] body = new byte[headers.TryGetValue("Content-Length", out string length) ? int.Parse(length) : 0];
                    for (int read = 0; read < body.Length;)
                    {
                        int n = stream.Read(body, read, body.Length - read);
                        if (n <= 0) throw new IOException("The request body ended early.");
                        read += n;
                    }
                    string[] parts = (requestLine ?? "").Split(' ');
                    Response response = parts.Length < 2 ? Response.Text(400, "Bad request") : Handle(parts[0], parts[1], headers, body);
                    Write(stream, response);
                }
                catch (Exception ex)
                {
                    try { Write(stream, Response.Text(500, ex.Message)); } catch (IOException) { }
                }
            }
        }

        private Response Handle(string method, string target, Dictionary<string, string> headers, byte[] body)
        {
            // A proxied request names the whole URL; a direct one only the path.
            Uri uri = Uri.TryCreate(target, UriKind.Absolute, out Uri absolute) ? absolute : new Uri(new Uri("http://localhost"), target);
            Dictionary<string, string> query = ParseQuery(uri.Query);
            if (method == "POST" && headers.TryGetValue("Content-Type", out string contentType) && contentType.StartsWith("multipart/form-data"))
                return Upload(contentType, body);
            if (method != "GET")
                return Response.Text(405, "Method not allowed");
            if (uri.AbsolutePath.EndsWith("/v1/convert"))
            {
                if (query.TryGetValue("token", out string token))
                    return Status(token);
                return StartJob(query);
            }
            string key = Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/'));
            return _objects.TryGetValue(key, out byte[] data) ? new Response(200, "application/octet-stream", data) : Response.Text(404, "No such object: " + key);
        }

        private Response Upload(string contentType, byte[] body)
        {
            Dictionary<string, byte[]> fields = Multipart.Parse(contentType, body);
            // Only the token's form is checked here: any value with exactly three colon-separated
            // parts is accepted and its signature is never verified, whereas a real signed-upload
            // service rejects a token whose signature does not match.
            if (!fields.TryGetValue("token", out byte[] token) || Encoding.UTF8.GetString(token).Split(':').Length != 3)
                return Response.Json(401, new { error = "bad token" });
            if (!fields.TryGetValue("file", out byte[] file))
                return Response.Json(400, new { error = "file is missing" });
            string key = fields.TryGetValue("key", out byte[] keyBytes) ? Encoding.UTF8.GetString(keyBytes) : Hash(file);
            _objects[key] = file;
            return Response.Json(200, new { hash = Hash(file), key });
        }

        private Response StartJob(Dictionary<string, string> query)
        {
            if (!query.TryGetValue("src", out string src) || !Uri.TryCreate(src, UriKind.Absolute, out Uri source))
                return Response.Json(200, new { code = "400", msg = "src is missing" });
            string key = Uri.UnescapeDataString(source.AbsolutePath.TrimStart('/'));
            if (!_objects.TryGetValue(key, out byte[] input))
                return Response.Json(200, new { code = "404", msg = "The source file was not found: " + src });
            query.TryGetValue("type", out string type);
            string inputExtension = Path.GetExtension(key).TrimStart('.').ToLowerInvariant();
            // From PDF the type names the output; to PDF it names the input.
            string outputExtension = inputExtension == "pdf" ? (type ?? "docx").ToLowerInvariant() : "pdf";
            var job = new Job { Token = Guid.NewGuid().ToString("N"), Status = "converting" };
            _jobs[job.Token] = job;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    byte[] output = Converter.Convert(input, inputExtension, outputExtension);
                    string resultKey = "result/" + job.Token + "/" + Path.GetFileNameWithoutExtension(key) + "." + outputExtension;
                    _objects[resultKey] = output;
                    job.ResultUrl = "http://" + source.Authority + "/" + resultKey;
                    job.Status = "success";
                }
                catch (Exception ex)
                {
                    job.Message = ex.Message;
                    job.Status = "failed";
                }
            });
            return Response.Json(200, new { code = "200", msg = "ok", result = new { token = job.Token, status = job.Status, progress = 0 } });
        }

        private Response Status(string token)
        {
            if (!_jobs.TryGetValue(token, out Job job))
                return Response.Json(200, new { code = "404", msg = "No such task: " + token });
            bool done = job.Status == "success";
            return Response.Json(200, new
            {
                code = "200",
                msg = job.Message ?? "ok",
                result = new { token, status = job.Status, progress = done ? 100 : 0, fileurl = job.ResultUrl, pdfurl = job.ResultUrl },
            });
        }

        private static string Hash(byte[] data)
        {
            using (var sha1 = SHA1.Create())
                return BitConverter.ToString(sha1.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (string pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                result[Uri.UnescapeDataString(name)] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return result;
        }

        private static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
                bytes.Add((byte)b);
            return Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        private static void Write(Stream stream, Response response)
        {
            string head = $"HTTP/1.1 {response.Code} {(response.Code == 200 ? "OK" : "Error")}\r\nContent-Type: {response.ContentType}\r\n" +
                          $"Content-Length: {response.Body.Length}\r\nConnection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(response.Body, 0, response.Body.Length);
            stream.Flush();
        }

        private sealed class Job
        {
            public string Token;
            public volatile string Status;
            public string Message;
            public string ResultUrl;
        }

        private sealed class Response
        {
            public Response(int code, string contentType, byte[] body)
            {
                Code = code;
                ContentType = contentType;
                Body = body;
            }

            public int Code { get; }
            public string ContentType { get; }
            public byte[] Body { get; }

            public static Response Text(int code, string text) => new Response(code, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));

            public static Response Json(int code, object value) => new Response(code, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
        }
    }
}
