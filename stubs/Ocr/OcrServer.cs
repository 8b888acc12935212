// Stand-in for the OCR web service that valranor:get_ocr_from_web (BlockSync.cs) posts to: not the
// real service. POST /api/predict/ocr_general with "Authorization: APPCODE <code>" and the JSON
// body {"image": <Base64 picture>, "configure": "{\"min_size\":16,\"output_prob\":true}"}; the
// picture is read by Debian's tesseract-ocr (its TSV word boxes and confidences), and the answer is
// {"request_id": …, "ret": [{"word": …, "prob": …, "rect": {"angle", "height", "left", "top", "width"}}], "success": true}.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class OcrServer : HttpStub
    {
        public const string ApiPath = "/api/predict/ocr_general";
        private string _language;

        /// <summary>The host to give the plug-in's OCR host setting.</summary>
        public string Host { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>Listens on 127.0.0.1 (port 0: a free one); language is tesseract's -l (null: its default, eng).</summary>
        public int Start(int port, string language)
        {
            _language = language;
            return Start(port);
        }

        protected override int Answer(HttpRequest request, out string contentType, out byte[] body)
        {
            contentType = "application/json; charset=UTF-8";
            int status = 200;
            JObject answer;
            string auth;
            if (!request.Target.StartsWith(ApiPath) || !string.Equals(request.Method, "POST", StringComparison.OrdinalIgnoreCase))
                answer = Error(status = 404, "no such api: " + request.Method + " " + request.Target);
            else if (!request.Headers.TryGetValue("Authorization", out auth) || !auth.StartsWith("APPCODE ") || auth.Trim().Length <= "APPCODE".Length)
                answer = Error(status = 401, "missing APPCODE authorization");
            else
            {
                try { answer = Read(JObject.Parse(Encoding.UTF8.GetString(request.Body))); }
                catch (Exception e) { answer = Error(status = 400, e.Message); }
            }
            Console.WriteLine(request.Method + " " + request.Target + " -> " + status);
            body = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            return status;
        }

        private static JObject Error(int status, string message)
        {
            return new JObject { { "success", false }, { "error_code", status }, { "error_msg", message } };
        }

        private JObject Read(JObject request)
        {
            JObject configure = request["configure"] != null ? JObject.Parse((string)request["configure"]) : new JObject();
            int minSize = configure["min_size"] != null ? (int)configure["min_size"] : 0;
            bool outputProb = configure["output_prob"] != null && (bool)configure["output_prob"];
            string picture = Path.GetTempFileName();
            try
            {
                byte[] image = Convert.FromBase64String((string)request["image"]);
                // tesseract reads a file that is no picture as a list of picture paths: refuse it here.
                if (!IsPicture(image))
                    throw new FormatException("the image is not a PNG, JPEG, BMP, GIF or TIFF picture");
                File.WriteAllBytes(picture, image);
                JArray words = new JArray();
                // TSV columns: level page block par line word left top width height conf text; level 5 is a word.
                foreach (string line in Tesseract(picture).Split('\n'))
                {
                    string[] c = line.TrimEnd('\r').Split('\t');
                    double conf;
                    if (c.Length < 12 || c[0] != "5" || c[11].Trim().Length == 0 || !double.TryParse(c[10], NumberStyles.Float, CultureInfo.InvariantCulture, out conf) || conf < 0)
                        continue;
                    if (int.Parse(c[9]) < minSize)
                        continue;
                    JObject word = new JObject { { "word", c[11] } };
                    if (outputProb)
                        word["prob"] = Math.Round(conf / 100, 4);
                    word["rect"] = new JObject { { "angle", 0 }, { "height", int.Parse(c[9]) }, { "left", int.Parse(c[6]) }, { "top", int.Parse(c[7]) }, { "width", int.Parse(c[8]) } };
                    words.Add(word);
                }
                return new JObject { { "request_id", Guid.NewGuid().ToString() }, { "ret", words }, { "success", true } };
            }
            finally
            {
                File.Delete(picture);
            }
        }

        private static bool IsPicture(byte[] b)
        {
            return b.Length > 8 && ((b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') || (b[0] == 0xFF && b[1] == 0xD8) ||
                (b[0] == 'B' && b[1] == 'M') || (b[0] == 'G' && b[1] == 'I' && b[2] == 'F') ||
                (b[0] == 'I' && b[1] == 'I' && b[2] == 42 && b[3] == 0) || (b[0] == 'M' && b[1] == 'M' && b[2] == 0 && b[3] == 42));
        }

        private string Tesseract(string picture)
        {
            ProcessStartInfo info = new ProcessStartInfo("tesseract", "\"" + picture + "\" stdout" + (_language != null ? " -l " + _language : "") + " tsv")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            using (Process process = Process.Start(info))
            {
                string error = null;
                Thread stderr = new Thread(() => error = process.StandardError.ReadToEnd());
                stderr.Start();
                string tsv = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                stderr.Join();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("tesseract: " + error.Trim());
                return tsv;
            }
        }

        /// <summary>Ocr.exe [port [language]]: serves until the process is ended.</summary>
        public static void Main(string[] args)
        {
            OcrServer server = new OcrServer();
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? args[1] : null);
            Console.WriteLine("Ocr listening, host: " + server.Host);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
