/*
 * Builds the whole multipart body in memory, then sends it with HttpWebRequest in a single write,
 * after setting ContentLength to the body's size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Zensano.Data
{
    /// <summary>
    /// Posts multipart/form-data: string parts as form fields, <see cref="FileParameter"/> parts as files.
    /// </summary>
    public static class MultiPartClient
    {
        /// <summary>
        /// The scheme word placed before the token in the Authorization header.
        /// </summary>
        private const string AuthorizationChallenge = "TenantBearer";

        public static async Task<HttpWebResponse> MultipartFormDataPost(string token, string absoluteUrl, IEnumerable<KeyValuePair<string, object>> parts)
        {
            // A new GUID in "N" form adds 32 hex digits after the dashes, so the boundary is
            // unlikely to appear inside any part's content.
            var boundary = $"----------{Guid.NewGuid():N}";
            var request = (HttpWebRequest)WebRequest.Create(absoluteUrl);
            request.Method = "POST";
            request.ContentType = $"multipart/form-data; boundary={boundary}";

            // For a null or empty token no Authorization header is added, and the request goes out
            // without one.
            if (!string.IsNullOrEmpty(token))
                request.Headers.Add(Headers.Request.AUTHORIZATION, $"{AuthorizationChallenge} {token}");

            var body = GetMultipartFormData(parts, boundary);
            request.ContentLength = body.Length;

            using (var requestStream = await request.GetRequestStreamAsync())
                await requestStream.WriteAsync(body, 0, body.Length);

            // HttpWebRequest raises WebException for error status codes instead of returning them.
            // The caller owns the returned response and must dispose it.
            return (HttpWebResponse)await request.GetResponseAsync();
        }

        private static byte[] GetMultipartFormData(IEnumerable<KeyValuePair<string, object>> parts, string boundary)
        {
            var stream = new MemoryStream();
            var encoding = Encoding.UTF8;

            foreach (var part in parts)
            {
                // Each part is a delimiter line, its headers, a blank line and the content,
                // followed by CRLF. A file part uses application/octet-stream when ContentType is
                // null, and an empty body when File is null.
                if (part.Value is FileParameter file)
                {
                    var header = $"--{boundary}\r\nContent-Disposition: form-data; name=\"{part.Key}\"; filename=\"{file.FileName ?? part.Key}\"\r\nContent-Type: {file.ContentType ?? "application/octet-stream"}\r\n\r\n";
                    Write(stream, encoding.GetBytes(header));
                    Write(stream, file.File ?? new byte[0]);
                }
                else
                {
                    // Any other value goes in through string interpolation, so null becomes an
                    // empty field and everything else uses its ToString.
                    var field = $"--{boundary}\r\nContent-Disposition: form-data; name=\"{part.Key}\"\r\n\r\n{part.Value}";
                    Write(stream, encoding.GetBytes(field));
                }

                Write(stream, encoding.GetBytes("\r\n"));
            }

            // The closing delimiter ends with two dashes after the boundary.
            Write(stream, encoding.GetBytes($"--{boundary}--\r\n"));
            return stream.ToArray();
        }

        private static void Write(Stream stream, byte[] bytes) => stream.Write(bytes, 0, bytes.Length);
    }
}
