// Stand-in for the CAD program's API (Autodesk.AutoCAD.ApplicationServices): only what Wire calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly DocumentCollection _documents = new DocumentCollection();
        private static readonly Dictionary<string, object> _systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "CPROFILE", "<<Unnamed Profile>>" },
            { "DWGPREFIX", Environment.CurrentDirectory + System.IO.Path.DirectorySeparatorChar },
        };

        public static DocumentCollection DocumentManager { get { return _documents; } }
        public static UserConfigurationManager UserConfigurationManager { get; } = new UserConfigurationManager();

        /// <summary>Lines written by ShowAlertDialog go to standard output, prefixed so a reader sees them.</summary>
        public static void ShowAlertDialog(string message) { Console.WriteLine("[alert] " + message); }

        public static object GetSystemVariable(string name)
        {
            object value;
            return _systemVariables.TryGetValue(name, out value) ? value : null;
        }

        public static void SetSystemVariable(string name, object value) { _systemVariables[name] = value; }

        /// <summary>
        /// Calls a Lisp function: the first value names it, the rest are its arguments. A registered
        /// [LispFunction] is called; getvar and command are answered by the stand-in; any other name
        /// gives null, as a failed call does.
        /// </summary>
        public static ResultBuffer Invoke(ResultBuffer args)
        {
            TypedValue[] values = args.AsArray();
            if (values.Length == 0 || values[0].Value == null)
                return null;
            string name = values[0].Value.ToString();
            // a function called without arguments gets null, as in the CAD program
            ResultBuffer rest = values.Length > 1 ? new ResultBuffer(values.Skip(1).ToArray()) : null;
            if (CommandRegistry.IsLispFunction(name))
                return CommandRegistry.ToResultBuffer(CommandRegistry.CallLisp(name, rest));
            switch (name.ToLowerInvariant())
            {
                case "getvar":
                    return values.Length > 1 ? CommandRegistry.ToResultBuffer(GetSystemVariable(values[1].Value + "")) : null;
                case "command":
                    // Runs a registered command named in the first text; other commands of the
                    // CAD program are only echoed.
                    string[] tokens = values.Skip(1).Select(v => v.Value + "").ToArray();
                    Console.WriteLine("[command] " + string.Join(" ", tokens));
                    if (tokens.Length > 0 && CommandRegistry.IsCommand(tokens[0].TrimStart('_', '.')))
                        CommandRegistry.RunCommand(tokens[0].TrimStart('_', '.'));
                    return new ResultBuffer(new TypedValue((int)LispDataType.Nil));
                default:
                    return null;
            }
        }
    }

    public class DocumentCollection
    {
        private Document _active;

        /// <summary>Opens a drawing file of the stand-in's format, or a new drawing for null, as the active one.</summary>
        public Document Open(string fileName)
        {
            Database db = new Database(fileName == null, false);
            if (fileName != null)
                db.ReadDwgFile(fileName, System.IO.FileShare.Read, true, null);
            _active = new Document(db);
            return _active;
        }

        /// <summary>The open drawing; one is made on first use.</summary>
        public Document MdiActiveDocument
        {
            get { return _active ?? (_active = new Document()); }
            set { _active = value; }
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static Core.DocumentCollection DocumentManager { get { return Core.Application.DocumentManager; } }
        public static void ShowAlertDialog(string message) { Core.Application.ShowAlertDialog(message); }
        public static object GetSystemVariable(string name) { return Core.Application.GetSystemVariable(name); }
        public static void SetSystemVariable(string name, object value) { Core.Application.SetSystemVariable(name, value); }
        public static DatabaseServices.ResultBuffer Invoke(DatabaseServices.ResultBuffer args) { return Core.Application.Invoke(args); }

        /// <summary>Shows the real window and goes on; the script drives it afterwards.</summary>
        public static void ShowModelessDialog(System.Windows.Forms.Form form) { form.Show(); System.Windows.Forms.Application.DoEvents(); }
    }

    /// <summary>The drawing's window; the stand-in has none, so its handle is zero.</summary>
    public class Window
    {
        public IntPtr Handle { get { return IntPtr.Zero; } }
    }

    /// <summary>An open drawing: its database and its editor.</summary>
    public class Document
    {
        private readonly EditorInput.Editor _editor;

        public Document() : this(new Database(true, false)) { }

        public Document(Database database)
        {
            Database = database;
            _editor = new EditorInput.Editor(this);
        }

        public Database Database { get; private set; }
        public EditorInput.Editor Editor { get { return _editor; } }
        public DatabaseServices.TransactionManager TransactionManager { get { return Database.TransactionManager; } }
        public string Name { get { return Database.Filename ?? "Drawing1.dwg"; } }
        public bool IsNamedDrawing { get { return Database.Filename != null; } }
        public DocumentLock LockDocument() { return new DocumentLock(); }
        public Window Window { get; } = new Window();
    }

    public sealed class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }
}
