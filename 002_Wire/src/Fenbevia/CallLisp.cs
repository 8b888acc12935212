/*
 * Bridges .NET code to AutoLISP functions available in the drawing session. Each call goes through
 * Application.Invoke with a ResultBuffer whose first item is the function name as text, followed
 * by the arguments. CallLispFunction(name, args) builds that buffer by passing each argument
 * through AddValueToResultBuffer, while GetBoundingBox and GetSocketHole build it by hand so that
 * their handles arrive as one Lisp list. The helpers then read the returned buffer: some take its
 * first value, others turn every value into a string. They differ in whether a failed call throws
 * or shows an alert and returns an empty list.
 */
using System.Collections.Generic;
using System.Linq;

using System;
using System.Runtime.InteropServices;
using System.Security;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

/*挂接使用api函数*/
namespace Fenbevia
{
    public class CallLisp
    {
        /// <summary>
        /// Native library named by the acedInvoke import below.
        /// </summary>
        private const string _fileName = "accore.dll";
        [DllImport(_fileName, CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        static extern int acedInvoke(IntPtr args, out IntPtr result);
        /// <summary>
        /// args must already start with the Lisp function name as a text item. The returned buffer
        /// is whatever that function returns, and every caller here treats null as failure.
        /// </summary>
        public static ResultBuffer CallLispFunction(ResultBuffer args)
        {
            ResultBuffer resBuf = Application.Invoke(args);
            return resBuf;
        }
        /// <summary>
        /// 向ResultBuffer添加单个元素
        /// </summary>
        /// <param name="rb">原始ResultBuffer</param>
        /// <param name="obj">输入的数据，可以包含字符串、数值</param>
        private static void AddValueToResultBuffer(ref ResultBuffer rb, object obj)
        {
            //若为空，则往ResultBuffer添加一个空字符值
            if (obj == null)
            {
                // A null argument still takes a position, as an empty string, so the arguments
                // after it keep their order.
                rb.Add(new TypedValue((int)LispDataType.Text, ""));
            }

            //若为字符串，则往ResultBuffer添加一个字符值
            else if (obj is string)
            {
                rb.Add(new TypedValue((int)LispDataType.Text, (string)obj));
            }

            //点之前以特殊的字符串“_non”开始。
            else if (obj is Autodesk.AutoCAD.Geometry.Point2d)
            {
                // "_non" is the object-snap override meaning none, so when the buffer is fed to
                // the command function the point is used exactly and a running object snap cannot
                // move it. Each point therefore adds two items.
                rb.Add(new TypedValue((int)LispDataType.Text, "_non"));
                rb.Add(new TypedValue((int)LispDataType.Point2d, obj));
            }
            else if (obj is Autodesk.AutoCAD.Geometry.Point3d)
            {
                rb.Add(new TypedValue((int)LispDataType.Text, "_non"));
                rb.Add(new TypedValue((int)LispDataType.Point3d, obj));
            }
            //若为ObjectId，则添加为一个对象名
            else if (obj is Autodesk.AutoCAD.DatabaseServices.ObjectId)
            {
                rb.Add(new TypedValue((int)LispDataType.ObjectId, obj));
            }

            //若为SelectionSet，则添加为一个选择集
            else if (obj is Autodesk.AutoCAD.EditorInput.SelectionSet)
            {
                rb.Add(new TypedValue((int)LispDataType.SelectionSet, obj));
            }

            //若为double,则添加一个双精浮点数
            else if (obj is double)
            {
                rb.Add(new TypedValue((int)LispDataType.Double, obj));
            }

            //若为short则添加为短整数
            else if (obj is short)
            {
                rb.Add(new TypedValue((int)LispDataType.Int16, obj));
            }
            //若为int则添加为整数
            else if (obj is int)
            {
                rb.Add(new TypedValue((int)LispDataType.Int32, obj));
            }
            //若为TypedValue则直接添加
            else if (obj is TypedValue)
            {
                // A TypedValue is added as given, so callers can pass list markers or other codes
                // this method does not map. Any type not matched above, such as long, float or
                // bool, adds nothing and that argument is dropped.
                rb.Add(obj);
            }

        }

        /// <summary>
        /// Builds the call buffer as the function name followed by each converted argument. A
        /// string[] passed as args is taken as the params array itself, so each string becomes a
        /// separate Lisp argument; SendCommand relies on this.
        /// </summary>
        public static ResultBuffer CallLispFunction(string name, params object[] args)
        {
            ResultBuffer resBufIn = new ResultBuffer();
            resBufIn.Add(new TypedValue((int)LispDataType.Text, name));
            foreach (object obj in args)
                AddValueToResultBuffer(ref resBufIn, obj);
            return CallLispFunction(resBufIn);
        }

        /// <summary>
        /// 将字符串列表添加到ResultBuffer的末尾
        /// </summary>
        /// <param name="resBufIn"></param>
        /// <param name="strList"></param>
        /// <returns></returns>
        public static ResultBuffer AppendStringList(ResultBuffer resBufIn, List<string> strList)
        {
            // ListBegin and ListEnd wrap the strings so the Lisp function receives them as one
            // list argument instead of separate arguments. The same buffer is changed in place and
            // returned. Example: two handles add four items: ListBegin, two texts and ListEnd.
            resBufIn.Add(new TypedValue((int)LispDataType.ListBegin));
            foreach (string str in strList)
                resBufIn.Add(new TypedValue((int)LispDataType.Text, str));
            resBufIn.Add(new TypedValue((int)LispDataType.ListEnd));
            return resBufIn;
        }
        /// <summary>
        /// 获取“公司代号”变量，用于在后续的CAD命令行选择选项。
        /// </summary>
        /// <returns></returns>
        public static string GetCompanyCode()
        {
            ResultBuffer resBuf = new ResultBuffer();
            TypedValue[] tvArr = new TypedValue[0];
            // Calls checkenvfromtxt with "bianliang" and "zx-gs" and returns the first returned
            // value as text. A null or empty result throws SystemException.
            resBuf = CallLispFunction("checkenvfromtxt", "bianliang", "zx-gs");
            if (resBuf == null)
            {
                throw new System.SystemException("获取公司代号异常！"); //有错误
            }
            tvArr = resBuf.AsArray();
            if ((from TypedValue tv in tvArr select tv).Count() == 0)
            {
                throw new System.SystemException("无法取得公司的变量名！");
            }
            return tvArr[0].Value.ToString();
        }

        /// <summary>
        /// 执行Command函数，执行CAD命令
        /// </summary>
        public static void SendCommand(string[] command)
        {
            ResultBuffer resBuf = new ResultBuffer();
            // Each element of command is one token handed to the Lisp command function, in order,
            // for example a command name followed by its option answers. A null result is treated
            // as failure, and any other result is ignored.
            resBuf = CallLispFunction("command", command);
            if (resBuf == null)
            {
                throw new System.SystemException("无法初始化command函数！");
            }
        }
        /// <summary>
        /// 获取公司名。
        /// </summary>
        /// <returns></returns>
        public static string GetCompanyName()
        {

            ResultBuffer resBuf = new ResultBuffer();
            TypedValue[] tvArr = new TypedValue[0];
            // CPROFILE is the system variable holding the current profile name. Only a null result
            // is checked before the first value is read.
            resBuf = CallLispFunction("getvar", "CPROFILE");  
            if (resBuf == null)
            {
                throw new System.SystemException("\n无法取得公司的变量名。"); 
            }
            tvArr = resBuf.AsArray();
            return tvArr[0].Value.ToString();
        }
        /// <summary>
        /// 使用lisp定义的函数查询指定文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        public static string FindFile(string fileName, string comment)
        {
            string result = "";
            ResultBuffer resBuf = new ResultBuffer();
            TypedValue[] tvArr = new TypedValue[0];
            // Passes fileName and comment to zx-czwj. A null first value yields an empty string,
            // and any other value is returned as text.
            resBuf = CallLispFunction("zx-czwj", fileName, comment);
            if (resBuf == null)
            {
                throw new System.SystemException("\n无法找到文件。" + fileName);
            }
            tvArr = resBuf.AsArray();
            if (tvArr[0].Value != null)
            {
                result = tvArr[0].Value.ToString();
            }
            return result;
        }

        /// <summary>
        /// 获取电气设计使用的默认颜色。
        /// </summary>
        /// <returns></returns>
        public static string GetColor()
        {
            ResultBuffer resBuf = new ResultBuffer();
            string value = "0"; //保存最终结果的变量，用于返回给调用它的OPM代码

            HostApplicationServices harebby = HostApplicationServices.Current;
            // Reads the zx-ys environment variable through HostApplicationServices. The initial
            // "0" is overwritten by the lookup result.
            value = harebby.GetEnvironmentVariable("zx-ys");
            return value;
        }
        public static string GetYuZhuangType()
        {
            ResultBuffer resBuf = new ResultBuffer();
            string value = "0"; //保存最终结果的变量，用于返回给调用它的OPM代码

            HostApplicationServices harebby = HostApplicationServices.Current;
            // Reads the same zx-ys variable as GetColor, so both methods return the same value.
            value = harebby.GetEnvironmentVariable("zx-ys");
            return value;
        }
        /// <summary>
        /// 在设定的点上画一个本地CAD孔位图
        /// </summary>
        /// <param name="full_path">本地CAD路径</param>
        /// <param name="insert_point">给定插入点</param>
        /// <returns></returns>
        public static List<string> GetSocketHolePose(string full_path, Autodesk.AutoCAD.Geometry.Point2d insert_point)
        {
            ResultBuffer resBuf = new ResultBuffer();
            TypedValue[] tvArr = new TypedValue[0];
            // The insert point travels as one text argument, X and Y separated by a space. For
            // example, (12.5, 40) becomes "12.5 40", formatted by double.ToString in the current
            // culture.
            resBuf = CallLispFunction("wire:draw-connector-for-sharp", full_path, insert_point.X.ToString() + " " + insert_point.Y.ToString());
            List<string> result = new List<string>();
            // On failure this shows an alert and returns an empty list instead of throwing, so
            // callers must check for an empty result.
            if (resBuf == null)
            {
                Application.ShowAlertDialog("解析本地CAD后视图各孔位坐标失败！");
            }
            else
            {
                tvArr = resBuf.AsArray();
                if ((from TypedValue tv in tvArr select tv).Count() == 0)
                {
                    Application.ShowAlertDialog("解析本地CAD后视图各孔位坐标失败！");
                }
                else
                {
                    // Each returned item becomes one string in the result, in the order the Lisp
                    // function returned them.
                    foreach (TypedValue tv in tvArr)
                    {
                        result.Add(tv.Value.ToString());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取图元外包框
        /// </summary>
        /// <param name="handles">图元句柄</param>
        /// <returns></returns>
        public static List<string> GetBoundingBox(List<String> handles)
        {
            ResultBuffer resBuf = new ResultBuffer();
            TypedValue[] tvArr = new TypedValue[0];
            // The buffer is built by hand here instead of with CallLispFunction(name, args) so
            // that the handles arrive wrapped as one Lisp list.
            ResultBuffer Lstp = new ResultBuffer();
            Lstp.Add(new TypedValue((int)LispDataType.Text, "wire:bounding-box-for-sharp"));
            Lstp = CallLisp.AppendStringList(Lstp, handles);
            resBuf = CallLisp.CallLispFunction(Lstp);
            List<string> result = new List<string>();
            // Unlike GetSocketHolePose, a null or empty result throws SystemException here.
            if (resBuf == null)
            {
                throw new System.SystemException("获取图元外包框失败!");
            }
            tvArr = resBuf.AsArray();
            if ((from TypedValue tv in tvArr select tv).Count() == 0)
            {
                throw new System.SystemException("获取图元外包框失败!");
            }
            foreach (TypedValue tv in tvArr)
            {
                result.Add(tv.Value.ToString());
            }
            return result;
        }
        /// <summary>
        /// 获取孔位中心坐标
        /// </summary>
        /// <param name="handles">图元句柄</param>
        /// <returns></returns>
        public static List<string> GetSocketHole(List<String> handles)
        {
            ResultBuffer resBuf = new ResultBuffer();
            TypedValue[] tvArr = new TypedValue[0];
            ResultBuffer Lstp = new ResultBuffer();
            Lstp.Add(new TypedValue((int)LispDataType.Text, "wire:connector-hole-center-for-sharp"));
            Lstp = CallLisp.AppendStringList(Lstp, handles);
            // Same request shape as GetBoundingBox, but a failure shows an alert and returns an
            // empty list, as GetSocketHolePose does.
            resBuf = CallLisp.CallLispFunction(Lstp);
            List<string> result = new List<string>();
            if (resBuf == null)
            {
                Application.ShowAlertDialog("解析本地CAD后视图各孔位坐标失败！");
            }
            else
            {
                tvArr = resBuf.AsArray();
                if ((from TypedValue tv in tvArr select tv).Count() == 0)
                {
                    Application.ShowAlertDialog("解析本地CAD后视图各孔位坐标失败！");
                }
                else
                {
                    foreach (TypedValue tv in tvArr)
                    {
                        result.Add(tv.Value.ToString());
                    }
                }
            }
            return result;
        }
    }
}
