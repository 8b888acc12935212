/*
 * Calls AutoLISP functions from .NET and turns their results into strings for the rest of the
 * program. Arguments are packed into a ResultBuffer whose first item is the Lisp function name,
 * followed by each argument mapped to a Lisp type, and the buffer is passed to Application.Invoke.
 * Each helper calls one Lisp function or reads a host environment variable, checks that a buffer
 * came back and reads values from its items. Depending on the method, failures become exceptions
 * or alert dialogs. The called Lisp functions must already be defined in the running session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Fenbevia
{
    public class CallLisp
    {
        private const string _fileName = @"accore.dll";

        [System.Runtime.InteropServices.DllImport(_fileName,
            CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "acedInvoke"
            )]
        [System.Security.SuppressUnmanagedCodeSecurity]
        static extern int acedInvoke(
           IntPtr args,
           out IntPtr result);

        /// <summary>
        /// The buffer's first item must be the Lisp function name as Text. The callers below treat
        /// a null return as failure.
        /// </summary>
        public static ResultBuffer CallLispFunction(ResultBuffer args)
        {
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(args);
        }


        /// <summary>
        ///  依照object的参数类型，自动向resultbuffer内填内容
        /// </summary>
        /// <param name="rb"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        static void AddValueToResultBuffer(ref ResultBuffer rb, Object obj)
        {
            // A null argument becomes an empty string, so Lisp still receives the same number of
            // arguments.
            if (obj == null)
            {
                rb.Add(new TypedValue((int)LispDataType.Text, ""));
            }
            else
            {
                // Types are tested in this order. Anything else, such as long, float or bool,
                // matches no branch and is dropped, so Lisp receives fewer arguments than were
                // passed.
                if (obj is string)
                {
                    rb.Add(new TypedValue((int)LispDataType.Text, obj));
                }
                else if (obj is Point2d)
                {
                    // Each point is preceded by the text _non, the object-snap override for no
                    // snap, so every point adds two items to the buffer.
                    rb.Add(new TypedValue((int)LispDataType.Text, "_non"));
                    rb.Add(new TypedValue((int)LispDataType.Point2d, obj));
                }
                else if (obj is Point3d)
                {
                    rb.Add(new TypedValue((int)LispDataType.Text, "_non"));
                    rb.Add(new TypedValue((int)LispDataType.Point3d, obj));
                }
                else if (obj is ObjectId)
                {
                    rb.Add(new TypedValue((int)LispDataType.ObjectId, obj));
                }
                else if (obj is SelectionSet)
                {
                    rb.Add(new TypedValue((int)LispDataType.SelectionSet, obj));
                }
                else if (obj is double)
                {
                    rb.Add(new TypedValue((int)LispDataType.Double, obj));
                }
                else if (obj is short)
                {
                    rb.Add(new TypedValue((int)LispDataType.Int16, obj));
                }
                else if (obj is int)
                {
                    rb.Add(new TypedValue((int)LispDataType.Int32, obj));
                }
                else if (obj is TypedValue)
                {
                    // A TypedValue is added as given, which lets callers pass ListBegin and
                    // ListEnd markers or other type codes directly.
                    rb.Add(obj);
                }
            }
        }

        /// <summary>
        /// 重载CallLispFunction函数，让你更自由的调用lisp函数。
        /// </summary>
        /// <param name="name">lisp函数名</param>
        /// <param name="args">数目不定的参数，支持double/int/string/Point2d/Point3d/TypedValue/ObjectId/SelectionSet类型</param>
        /// <returns></returns>
        public static ResultBuffer CallLispFunction(string name, params object[] args)
        {
            // The name goes first and the arguments follow in order. For example,
            // CallLispFunction("getvar", "CPROFILE") builds the items Text getvar and Text
            // CPROFILE.
            ResultBuffer result = new ResultBuffer();
            result.Add(new TypedValue((int)LispDataType.Text, name));

            foreach (object obj in args)
            {
                AddValueToResultBuffer(ref result, obj);
            }

            return CallLispFunction(result);
        }

        /// <summary>
        /// 输入string列表，将其转化为resbuff表&添加到现有表
        /// </summary>
        /// <param name="resBufIn"></param>
        /// <param name="strList"></param>
        /// <returns></returns>
        public static ResultBuffer AppendStringList(ResultBuffer resBufIn, List<string> strList)
        {
            // Wraps the strings in ListBegin and ListEnd so that Lisp receives them as one list
            // argument. An empty strList gives an empty list.
            resBufIn.Add(new TypedValue((int)(LispDataType.ListBegin)));
            foreach (string s in strList)
            {
                resBufIn.Add(new TypedValue((int)LispDataType.Text, s));
            }
            resBufIn.Add(new TypedValue((int)LispDataType.ListEnd));

            // The same buffer instance is returned after being modified in place.
            return resBufIn;
        }

        #region
        /// <summary>
        /// 获取shell函数返回的公司代号
        /// </summary>
        /// <returns></returns>
        public static string GetCompanyCode()
        {
            ResultBuffer result_buffer = new ResultBuffer();
            TypedValue[] buffer_arry = new TypedValue[0];
            // Throws if Lisp returns no buffer or an empty one. A first item with a null Value
            // throws NullReferenceException at ToString.
            result_buffer = CallLispFunction("checkenvfromtxt", "bianliang", "zx-gs");
            if (result_buffer == null)
            {
                throw new SystemException("获取公司代号异常！");
            }
            else
            {
                buffer_arry = result_buffer.AsArray();
                if (buffer_arry.Count() == 0)
                {
                    throw new SystemException("无法取得公司的变量名！");
                }
                else
                {
                    return buffer_arry[0].Value.ToString();
                }
            }
        }
        #endregion

        /// <summary>
        /// 发送command提示内容。
        /// </summary>
        /// <returns></returns>
        public static void SendCommand(string[] command)
        {
            ResultBuffer result_buffer = new ResultBuffer();
            TypedValue[] buffer_arry = new TypedValue[0];
            // The string array binds directly as the params object array, so each element becomes
            // its own argument after command.
            result_buffer = CallLispFunction("command", command);
            if (result_buffer == null)
            {
                throw new SystemException("无法初始化command函数！");
            }

        }

        /// <summary>
        /// 获取公司名称
        /// </summary>
        /// <returns></returns>
        public static string GetCompanyName()
        {
            ResultBuffer result_buffer = new ResultBuffer();
            TypedValue[] buffer_arry = new TypedValue[0];
            // Reads the CPROFILE system variable through getvar. An empty result throws
            // IndexOutOfRangeException at buffer_arry[0].
            result_buffer = CallLispFunction("getvar", "CPROFILE");
            if (result_buffer == null)
            {
                throw new SystemException("\n无法取得公司的变量名。");
            }
            else
            {
                buffer_arry = result_buffer.AsArray();
                return buffer_arry[0].Value.ToString();
            }
        }

        /// <summary>
        /// 通过shell函数在txt文件中寻找文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="comment">文件说明</param>
        /// <returns></returns>
        public static string FindFile(string fileName, string comment)
        {
            string strPath = "";
            ResultBuffer result_buffer = new ResultBuffer();
            TypedValue[] buffer_arry = new TypedValue[0];
            result_buffer = CallLispFunction("zx-czwj", fileName, comment);
            if (result_buffer == null)
            {
                throw new SystemException("\n无法找到文件。" + fileName);
            }
            else
            {
                buffer_arry = result_buffer.AsArray();
                // A null first Value returns an empty string instead of throwing. An empty result
                // array still throws at index 0.
                if (buffer_arry[0].Value != null)
                    strPath = buffer_arry[0].Value.ToString();
            }
            return strPath;
        }

        /// <summary>
        /// 获取颜色
        /// </summary>
        /// <returns></returns>
        public static string GetColor()
        {
            ResultBuffer result_buffer = new ResultBuffer();
            TypedValue[] buffer_arry = new TypedValue[0];
            string color = "0";

            // Reads the zx-ys environment variable from the host application rather than calling
            // Lisp, and returns whatever GetEnvironmentVariable gives back in place of the initial
            // "0".
            HostApplicationServices service = HostApplicationServices.Current;
            color = service.GetEnvironmentVariable("zx-ys");

            return color;
        }


        /// <summary>
        /// 获取配电柜的型号
        /// </summary>
        /// <returns></returns>
        public static string GetYuZhuangType()
        {
            ResultBuffer result_buffer = new ResultBuffer();
            TypedValue[] buffer_arry = new TypedValue[0];
            string color = "0";

            HostApplicationServices service = HostApplicationServices.Current;
            color = service.GetEnvironmentVariable("zx-ys");

            return color;
        }

        /// <summary>
        /// 获取接插件子图的插孔坐标
        /// </summary>
        /// <param name="full_path">接插件文件路径</param>
        /// <param name="insert_point">接插件插入点位置</param>
        /// <returns></returns>
        public static List<string> GetSocketHolePose(string full_path, Point2d insert_point)
        {
            ResultBuffer result_buffer = new ResultBuffer();
            TypedValue[] buffer_arry = new TypedValue[0];
            // The point is passed as one string "X Y", so (12.5, 3) becomes "12.5 3".
            // double.ToString follows the current culture, so the decimal separator depends on
            // system settings.
            result_buffer = CallLispFunction("wire:draw-connector-for-sharp", full_path, insert_point.X.ToString() + " " + insert_point.Y.ToString());
            List<string> strList = new List<string>();
            // Failures here show an alert and return an empty list instead of throwing, unlike
            // GetBoundingBox.
            if (result_buffer == null)
            {
                Application.ShowAlertDialog("解析本地CAD后视图各孔位坐标失败！");
            }
            else
            {
                buffer_arry = result_buffer.AsArray();
                if (buffer_arry.Count() == 0)
                {
                    Application.ShowAlertDialog("解析本地CAD后视图各孔位坐标失败！");
                }
                else
                {
                    foreach (TypedValue tmpbuf in buffer_arry)
                    {
                        strList.Add(tmpbuf.Value.ToString());
                    }
                }
            }
            return strList;
        }

        /// <summary>
        /// 通过物件句柄获取包围框信息
        /// </summary>
        /// <param name="handles"></param>
        /// <returns></returns>
        public static List<string> GetBoundingBox(List<string> handles)
        {
            ResultBuffer result_buffer = new ResultBuffer();
            TypedValue[] buffer_arry = new TypedValue[0];
            ResultBuffer resultBufferIn = new ResultBuffer();
            // The call is built by hand so that all the handles go to Lisp as a single list
            // argument after the function name.
            resultBufferIn.Add(new TypedValue((int)LispDataType.Text, "wire:bounding-box-for-sharp"));
            resultBufferIn = CallLisp.AppendStringList(resultBufferIn, handles);

            result_buffer = CallLispFunction(resultBufferIn);
            List<string> strList = new List<string>();
            if (result_buffer == null)
            {
                // Unlike GetSocketHole, a missing or empty result here throws SystemException.
                throw new SystemException("获取图元外包框失败!");
            }
            else
            {
                buffer_arry = result_buffer.AsArray();
                if (buffer_arry.Count() == 0)
                {
                    throw new SystemException("获取图元外包框失败!");
                }
                else
                {
                    foreach (TypedValue tmpbuf in buffer_arry)
                    {
                        strList.Add(tmpbuf.Value.ToString());
                    }
                }
            }
            return strList;
        }

        /// <summary>
        /// 获取接插件的插孔中心坐标
        /// </summary>
        /// <param name="handles"></param>
        /// <returns></returns>
        public static List<string> GetSocketHole(List<string> handles)
        {
            ResultBuffer result_buffer = new ResultBuffer();
            TypedValue[] buffer_arry = new TypedValue[0];
            ResultBuffer resultBufferIn = new ResultBuffer();
            resultBufferIn.Add(new TypedValue((int)LispDataType.Text, "wire:connector-hole-center-for-sharp"));
            // Same shape as GetBoundingBox: the handles go as one Lisp list, but failures only
            // show an alert and return an empty list.
            resultBufferIn = CallLisp.AppendStringList(resultBufferIn, handles);

            result_buffer = CallLispFunction(resultBufferIn);
            List<string> strList = new List<string>();
            if (result_buffer == null)
            {
                Application.ShowAlertDialog("解析本地CAD后视图各孔位坐标失败！");
            }
            else
            {
                buffer_arry = result_buffer.AsArray();
                if (buffer_arry.Count() == 0)
                {
                    Application.ShowAlertDialog("解析本地CAD后视图各孔位坐标失败！");
                }
                else
                {
                    foreach (TypedValue tmpbuf in buffer_arry)
                    {
                        strList.Add(tmpbuf.Value.ToString());
                    }
                }
            }
            return strList;
        }


    }
}
