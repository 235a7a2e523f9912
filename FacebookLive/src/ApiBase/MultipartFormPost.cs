/*
 * The body of a multipart/form-data POST: text fields and files (such as a live video's custom
 * image).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace FacebookLive.ApiBase
{
    public static class MultipartFormPost
    {
        /// <summary>
        /// A file field: its bytes, file name and MIME type.
        /// </summary>
        public class FileParameter
        {
            public byte[] File;
            public string FileName;
            public string ContentType;

            public FileParameter(byte[] file, string fileName, string contentType)
            {
                File = file;
                FileName = fileName;
                ContentType = contentType;
            }
        }

        /// <summary>
        /// Each parameter as one part; a value is a string, a number or a FileParameter.
        /// </summary>
        public static byte[] GetMultipartFormData(Dictionary<string, object> parameters, string boundary)
        {
            using (var stream = new MemoryStream())
            {
                foreach (var parameter in parameters)
                {
                    var file = parameter.Value as FileParameter;
                    var header = file != null
                        ? string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n", boundary, parameter.Key, Path.GetFileName(file.FileName ?? parameter.Key), file.ContentType ?? "application/octet-stream")
                        : string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}", boundary, parameter.Key, Convert.ToString(parameter.Value, CultureInfo.InvariantCulture));
                    Write(stream, header);
                    if (file != null)
                        stream.Write(file.File, 0, file.File.Length);
                    Write(stream, "\r\n");
                }
                Write(stream, "--" + boundary + "--\r\n");
                return stream.ToArray();
            }
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
