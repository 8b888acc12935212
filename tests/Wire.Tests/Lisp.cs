using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Wire.Tests
{
    /// <summary>Calls a job by its Lisp name through the stand-in's dispatch, as the host does.</summary>
    internal static class Lisp
    {
        /// <summary>
        /// Loads the commands of the assembly holding Fenbevia.CallLisp once, before the first
        /// call, so every job name resolves.
        /// </summary>
        static Lisp() { CommandRegistry.Load(typeof(Fenbevia.CallLisp).Assembly); }

        public static TypedValue Text(string s) { return new TypedValue((int)LispDataType.Text, s); }

        public static ResultBuffer Call(string name, params TypedValue[] args)
        {
            // The job name must be the first value in the buffer, with the arguments after it.
            return CadApp.Invoke(new ResultBuffer(new[] { Text(name) }.Concat(args).ToArray()));
        }

        public static string CallText(string name, params string[] args)
        {
            // Only the first returned value is read, and it must be text.
            return (string)Call(name, args.Select(Text).ToArray()).AsArray()[0].Value;
        }
    }
}
