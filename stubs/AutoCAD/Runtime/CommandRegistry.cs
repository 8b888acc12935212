// Stand-in for the CAD program's API: the part of the CAD program that loads a plug-in, finds its
// [CommandMethod] and [LispFunction] entry points and calls them. Not part of the real API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    public static class CommandRegistry
    {
        private static readonly Dictionary<string, MethodInfo> _commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, MethodInfo> _lispFunctions = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();


        /// <summary>Registers every public command and Lisp function of the assembly, as NETLOAD does.</summary>
        public static void Load(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (Type type in types.Where(t => !t.IsNested || t.IsNestedPublic))
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    foreach (CommandMethodAttribute a in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                        _commands[a.GlobalName] = method;
                    foreach (LispFunctionAttribute a in method.GetCustomAttributes(typeof(LispFunctionAttribute), false))
                        _lispFunctions[a.GlobalName] = method;
                }
            }
        }

        public static bool IsCommand(string name) { return _commands.ContainsKey(name); }
        public static bool IsLispFunction(string name) { return _lispFunctions.ContainsKey(name); }

        /// <summary>Runs a registered command; false when no command has that name.</summary>
        public static bool RunCommand(string name)
        {
            MethodInfo method;
            if (!_commands.TryGetValue(name, out method))
                return false;
            Call(method, new object[0]);
            return true;
        }

        /// <summary>Calls a registered Lisp function and gives back what it returns.</summary>
        public static object CallLisp(string name, ResultBuffer args)
        {
            MethodInfo method;
            if (!_lispFunctions.TryGetValue(name, out method))
                throw new ArgumentException("no function definition: " + name);
            return Call(method, new object[] { args });
        }

        private static object Call(MethodInfo method, object[] args)
        {
            object target = null;
            // Instance methods share one object per class for the whole process, created on first
            // call and kept, unlike AutoCAD, which creates one per document.
            if (!method.IsStatic && !_instances.TryGetValue(method.DeclaringType, out target))
            {
                target = Activator.CreateInstance(method.DeclaringType, true);
                _instances[method.DeclaringType] = target;
            }
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? new object[0] : args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Turns what a Lisp function returns into the values Lisp receives.</summary>
        public static ResultBuffer ToResultBuffer(object value)
        {
            if (value == null) return null;
            if (value is ResultBuffer) return (ResultBuffer)value;
            if (value is TypedValue) return new ResultBuffer((TypedValue)value);
            if (value is TypedValue[]) return new ResultBuffer((TypedValue[])value);
            if (value is bool) return new ResultBuffer(new TypedValue((int)((bool)value ? LispDataType.T_atom : LispDataType.Nil)));
            if (value is string) return new ResultBuffer(new TypedValue((int)LispDataType.Text, value));
            if (value is short) return new ResultBuffer(new TypedValue((int)LispDataType.Int16, value));
            if (value is int) return new ResultBuffer(new TypedValue((int)LispDataType.Int32, value));
            if (value is double || value is float) return new ResultBuffer(new TypedValue((int)LispDataType.Double, Convert.ToDouble(value)));
            if (value is Geometry.Point3d) return new ResultBuffer(new TypedValue((int)LispDataType.Point3d, value));
            if (value is Geometry.Point2d) return new ResultBuffer(new TypedValue((int)LispDataType.Point2d, value));
            if (value is ObjectId) return new ResultBuffer(new TypedValue((int)LispDataType.ObjectId, value));
            return new ResultBuffer(new TypedValue((int)LispDataType.Text, value.ToString()));
        }
    }
}
