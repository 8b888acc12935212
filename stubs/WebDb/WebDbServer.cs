// Stand-in for the web database service that valranor:set_webdb_table_field_by_bm (BlockSync.cs)
// posts to: not the real service. The request is the URL it is given followed by the Base64 of the
// GB2312 text "table$$$field$$$code$$$type$$$value" (for type "file" the value is the file name and
// the body holds the file's bytes); the service sets that field of the row with that code (bm) in
// the table it keeps and answers "OK" as GBK text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Stubs
{
    public class WebDbServer : HttpStub
    {
        // table -> code (bm) -> field -> value; a file's bytes are kept as Base64 under "field:content".
        private Dictionary<string, Dictionary<string, Dictionary<string, string>>> _tables =
            new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
        private string _tableFile;

        /// <summary>The URL to give valranor:set_webdb_table_field_by_bm.</summary>
        public string Url { get { return "http://127.0.0.1:" + Port + "/webdb?data="; } }

        /// <summary>Listens on 127.0.0.1 (port 0: a free one); tableFile, if given, is loaded and saved after each update.</summary>
        public int Start(int port, string tableFile)
        {
            _tableFile = tableFile;
            if (tableFile != null && File.Exists(tableFile))
                _tables = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>(File.ReadAllText(tableFile));
            return Start(port);
        }

        /// <summary>The value of a field in a table's row with the given code, or null.</summary>
        public string Get(string table, string bm, string field)
        {
            lock (_tables)
            {
                Dictionary<string, Dictionary<string, string>> rows;
                Dictionary<string, string> row;
                string value;
                return _tables.TryGetValue(table, out rows) && rows.TryGetValue(bm, out row) && row.TryGetValue(field, out value) ? value : null;
            }
        }

        protected override int Answer(HttpRequest request, out string contentType, out byte[] body)
        {
            int status = 200;
            string answer;
            try { answer = Update(request); }
            catch (Exception e) { status = 400; answer = "ERROR: " + e.Message; }
            Console.WriteLine(request.Method + " " + request.Target + " -> " + answer);
            contentType = "text/html; charset=GBK";
            body = Encoding.GetEncoding("GBK").GetBytes(answer);
            return status;
        }

        private string Update(HttpRequest request)
        {
            if (!string.Equals(request.Method, "POST", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("POST only");
            // The Base64 text ends the URL: the whole query, or what follows its first "name=".
            string query = request.Target.IndexOf('?') < 0 ? "" : request.Target.Substring(request.Target.IndexOf('?') + 1);
            int eq = query.IndexOf('=');
            string payload = Uri.UnescapeDataString(eq > 0 && eq < query.TrimEnd('=').Length ? query.Substring(eq + 1) : query);
            string text = Encoding.GetEncoding("GB2312").GetString(Convert.FromBase64String(payload));
            string[] parts = text.Split(new[] { "$$$" }, 5, StringSplitOptions.None);
            if (parts.Length != 5 || parts[0].Length == 0 || parts[1].Length == 0 || parts[2].Length == 0)
                throw new FormatException("expected table$$$field$$$code$$$type$$$value, got \"" + text + "\"");
            if (parts[3] != "str" && parts[3] != "file")
                throw new FormatException("unknown field type \"" + parts[3] + "\"");
            lock (_tables)
            {
                Dictionary<string, Dictionary<string, string>> rows;
                if (!_tables.TryGetValue(parts[0], out rows))
                    _tables[parts[0]] = rows = new Dictionary<string, Dictionary<string, string>>();
                Dictionary<string, string> row;
                if (!rows.TryGetValue(parts[2], out row))
                    rows[parts[2]] = row = new Dictionary<string, string>();
                row[parts[1]] = parts[4];
                if (parts[3] == "file")
                    row[parts[1] + ":content"] = Convert.ToBase64String(request.Body);
                if (_tableFile != null)
                    File.WriteAllText(_tableFile, JsonConvert.SerializeObject(_tables, Formatting.Indented));
            }
            return "OK";
        }

        /// <summary>WebDb.exe [port [tablefile]]: serves until the process is ended.</summary>
        public static void Main(string[] args)
        {
            WebDbServer server = new WebDbServer();
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? args[1] : null);
            Console.WriteLine("WebDb listening, url: " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
