/*
 * Exposes drawing helpers and LISP-callable functions to the CAD host, each working on its own:
 * inserting raster images, drawing a hatched circle, turning text into QR module matrices and Code
 * 128 strings, converting Julian dates, calling remote HTTP and socket services, writing byte
 * lists to files and refreshing block definitions. The LISP functions share one pattern: they read
 * typed arguments from the incoming ResultBuffer, do the work, and hand back a new ResultBuffer.
 * Most of them report failure as a text value or an empty buffer rather than an exception.
 * RasterSampleCommand relies on AddImageDef to register the image definition inside the caller's
 * transaction before the image entity is linked to it. The only state touched outside a call is
 * the process-wide certificate validation callback set by Get_webocr.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using BCnd = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using System.Windows.Forms;

using Fenbevia;
using System.Net;
using System.Net.Security;
using System.IO;
using Aspose.Cells;
using Gma.QrCodeNet.Encoding;

namespace Wire
{
    public class BlockSync
    {
        /// <summary>
        /// Returns a new image definition that is already in the named image dictionary and
        /// registered with the caller's transaction, so the caller's Commit or abort decides its
        /// fate; it throws rather than returning null.
        /// </summary>
        public static RasterImageDef AddImageDef(Database db, Transaction trans, string imageFilespec)
        {
            //文件不存在，则报异常
            if (!File.Exists(imageFilespec))
            {
                throw new FileNotFoundException(imageFilespec);
            }

            //Get the Image Dictionary, and create if not exist
            ObjectId dictId = RasterImageDef.GetImageDictionary(db);
            // A drawing that has never held an image has no image dictionary yet, so one is
            // created on first use.
            if (dictId.IsNull)
            {
                dictId = RasterImageDef.CreateImageDictionary(db);
            }
            if (dictId.IsNull)
            {
                throw new System.InvalidOperationException(
                    "failed to get or create image dictionary");
            }
            DBDictionary dict = trans.GetObject(dictId, OpenMode.ForRead) as DBDictionary;
            if (dict == null)
            {
                throw new System.InvalidOperationException(
                    "Failed to open image dictionary");
            }

            RasterImageDef imageDef = new RasterImageDef();
            try
            {
                //Set source file name, and call Load
                imageDef.SourceFileName = imageFilespec;
                //The Load method opens the image file to get the image width and height, which is required to work properly.
                imageDef.Load();

                // SuggestName derives a dictionary key from the file name that does not clash with
                // keys already in the dictionary.
                string name = RasterImageDef.SuggestName(dict, imageFilespec);
                // The dictionary was opened for read above; it must be upgraded before SetAt can
                // write to it.
                dict.UpgradeOpen();
                if (dict.SetAt(name, imageDef).IsNull)
                {
                    throw new System.InvalidOperationException("Failed to add image definition to image dictionary");
                }
                trans.AddNewlyCreatedDBObject(imageDef, true);
                return imageDef;
            }
            catch
            {
                // Disposing here releases the native object when registration did not complete,
                // and the rethrow keeps the original error for the caller.
                imageDef.Dispose();
                throw;
            }
        }

        // Load raster image
        // param1: image file
        // param2: insert point
        public static void RasterSampleCommand(string filename, Point3d insertpoint)
        {
            // FileInfo.Length throws if the file is absent. Files under 5000 bytes are treated as
            // a failed download: a message box is shown and nothing is inserted.
            FileInfo fi = new FileInfo(filename);
            if (fi.Length < 5000)
            {
                System.Windows.Forms.MessageBox.Show(filename + "中的文件下载异常，中线数据库服务器上找不到指定路径的文件！");
                return;
            }

            Autodesk.AutoCAD.ApplicationServices.Document doc = BCnd.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                //Opens the model space for write
                ObjectId btrId = SymbolUtilityServices.GetBlockModelSpaceId(doc.Database);
                BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForWrite) as BlockTableRecord;
                //Create the RasterImageDef
                RasterImageDef imageDef = AddImageDef(doc.Database, tr, filename);
                // AddImageDef throws instead of returning null, so on success this branch is the
                // one taken.
                if (imageDef != null)
                {
                    //Create the raster image
                    RasterImage ri = new RasterImage();
                    //Link the RasterImage to the ImageDefinition
                    ri.ImageDefId = imageDef.ObjectId;
                    //Beware: this adds the RasterImage to the database and db resident
                    if (btr.AppendEntity(ri).IsNull)
                    {
                        throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
                    }
                    // The image must be database-resident before it is associated with its
                    // definition, and reactors are enabled first so the association is tracked.
                    tr.AddNewlyCreatedDBObject(ri, true);
                    RasterImage.EnableReactors(true);
                    ri.AssociateRasterDef(imageDef);
                    // The origin is the insert point, and the two axis vectors set the image's
                    // size, so it spans 42.1 drawing units along X and 47.3 along Y.
                    ri.Orientation = new CoordinateSystem3d(insertpoint, new Vector3d(42.1, 0.0, 0.0), new Vector3d(0.0, 47.3, 0.0));
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Draws a circle of radius 3 centred at (5,5) in model space and fills it with a solid
        /// hatch of colour index 5, all inside one transaction.
        /// </summary>
        public static void DrawCircle()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = BCnd.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                //Create circle
                Circle circle = new Circle(new Point3d(5, 5, 0), Vector3d.ZAxis, 3);
                //Add circle to model space
                btr.AppendEntity(circle);
                // The circle must be added to the database before this point, because the hatch
                // loop below refers to it by ObjectId, and an unsaved entity has no valid id.
                tr.AddNewlyCreatedDBObject(circle, true);
                //Create circle border
                ObjectIdCollection border = new ObjectIdCollection();
                border.Add(circle.ObjectId);
                //Create hatch fill
                Hatch hatch = new Hatch();
                hatch.Elevation = 0;
                hatch.HatchStyle = HatchStyle.Normal;
                hatch.ColorIndex = 5;
                hatch.PatternAngle = 0;
                hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                // The loop is added after the pattern is set and before EvaluateHatch, which
                // computes the fill from that loop.
                hatch.AppendLoop(HatchLoopTypes.Default, border);
                hatch.EvaluateHatch(true);
                btr.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);
                tr.Commit();
            }
        }

        /// <summary>
        /// Takes the first text argument and returns the QR code as a list of lists of 0/1
        /// integers, one inner list per step of the outer index. A version-1 code, for example,
        /// gives 21 lists of 21 values.
        /// </summary>
        [LispFunction("valranor:ewm")]
        public static ResultBuffer GetEwmMatrix(ResultBuffer resbuf)
        {
            string EWMString = string.Empty;
            ResultBuffer result = new ResultBuffer();
            if (resbuf != null)
            {
                //Lisp传入参数
                foreach (var tp in resbuf)
                {
                    if (tp.TypeCode == (int)LispDataType.Text)
                    {
                        EWMString = tp.Value.ToString();
                        break;
                    }
                }
            }
            // Calling with no text argument, or with an empty string, raises an error to the LISP
            // caller instead of returning nil.
            if (string.IsNullOrEmpty(EWMString))
            {
                throw new System.SystemException("二维码转换输入不能为空！");
            }
            //生成二维码
            QrEncoder encoder = new QrEncoder(Gma.QrCodeNet.Encoding.ErrorCorrectionLevel.M);
            var qrCode = encoder.Encode(EWMString);
            for (int i = 0; i < qrCode.Matrix.Width; i++)
            {
                result.Add(new TypedValue((int)LispDataType.ListBegin));
                for (int j = 0; j < qrCode.Matrix.Width; j++)
                {
                    // The matrix is square, so Width serves for both indices. Each inner list
                    // holds the second index fixed and steps the first one.
                    result.Add(new TypedValue((int)LispDataType.Int16, qrCode.Matrix[j, i] ? 1 : 0));
                }
                result.Add(new TypedValue((int)LispDataType.ListEnd));
            }
            return result;
        }

        /// <summary>
        /// Takes the first real argument as a Julian day number and returns one text value with the
        /// matching local date and time, or an empty buffer if the conversion fails.
        /// </summary>
        [LispFunction("valranor:getDatetimeFromJulianDate")]
        public static ResultBuffer getDatetimeFromJulianDate(ResultBuffer resbuf)
        {
            double inputvalue = 0;
            ResultBuffer result = new ResultBuffer();
            if (resbuf != null)
            {
                foreach (TypedValue value in resbuf)
                {
                    if (value.TypeCode == (int)LispDataType.Double)
                    {
                        inputvalue = Convert.ToDouble(value.Value);
                        break;
                    }
                }
            }
            try
            {
                // Subtracting 2415018.5 turns the Julian day count into the OLE Automation day
                // count that FromOADate expects; for example, 2415020.0 becomes 1.5, which is one
                // day and twelve hours past the OA origin. With no real argument the input stays
                // 0, the result falls below FromOADate's range, the call throws, and the empty
                // buffer is returned.
                DateTime datetime = System.DateTime.FromOADate(inputvalue - 2415018.5);
                // FromOADate yields an unspecified-kind value, which ToLocalTime treats as UTC and
                // shifts by the machine's offset. The text follows the current culture's default
                // format.
                result.Add(new TypedValue((int)LispDataType.Text, datetime.ToLocalTime().ToString()));
            }
            catch
            { }
            return result;
        }

        /// <summary>
        /// 利用文本转换为128数字码
        /// </summary>
        /// <param name="resbuf"></param>
        /// <returns></returns>
        [LispFunction("valranor:genbarcode128")]
        public static ResultBuffer generateBarcode128(ResultBuffer resbuf)
        {
            string inputvalue = string.Empty;
            ResultBuffer result = new ResultBuffer();
            if (resbuf != null)
            {
                foreach (TypedValue value in resbuf)
                {
                    if (value.TypeCode == (int)LispDataType.Text)
                    {
                        inputvalue = value.Value.ToString();
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(inputvalue))
            {
                throw new System.SystemException("字符串输入不能为空！");
            }
            // Any failure inside the encoder is swallowed, so the caller then receives an empty
            // buffer, which LISP sees as nil.
            try
            {
                Code128 code128 = new Code128(inputvalue);
                string barcode128 = code128.Encoded_Value;
                result.Add(new TypedValue((int)LispDataType.Text, barcode128));
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// 根据编码更新对应的表的数字段值
        /// </summary>
        /// <param name="resbuf">
        /// 表名,字段名，字段类型，数据，过滤条件
        /// </param>
        /// <returns></returns>
        [LispFunction("valranor:set_webdb_table_field_by_bm")]
        public static ResultBuffer Set_webdb_table_field_by_bm(ResultBuffer resbuf)
        {
            // Every path returns exactly one text value: the server's reply, an exception message,
            // or an empty string when no arguments were passed.
            ResultBuffer result = new ResultBuffer();
            string url = string.Empty;
            string tablename = string.Empty;
            string fieldname = string.Empty;
            string fieldtype = string.Empty;
            string fielddata = string.Empty;
            string fieldfilter = string.Empty;
            string requestingXml = string.Empty;
            try
            {
                if (resbuf != null)
                {
                    var tpv = resbuf.AsArray();
                    // Exactly six text arguments are needed, in the order table, field, field
                    // type, data, filter, URL. Any other count or type throws, and the message is
                    // returned as the result.
                    if (tpv.Length != 6)
                    {
                        throw new System.SystemException("修改数据库数据的参数必须为表名，字段名，字段类型，数据，过滤条件,服务器url！");
                    }
                    if (tpv[0].TypeCode == (int)LispDataType.Text)
                    {
                        tablename = tpv[0].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("表名参数不能为空！");
                    }
                    if (tpv[1].TypeCode == (int)LispDataType.Text)
                    {
                        fieldname = tpv[1].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("字段名参数不能为空！");
                    }
                    if (tpv[2].TypeCode == (int)LispDataType.Text)
                    {
                        fieldtype = tpv[2].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("字段类型参数不能为空！");
                    }
                    if (tpv[3].TypeCode == (int)LispDataType.Text)
                    {
                        fielddata = tpv[3].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("数据值参数不能为空！");
                    }
                    if (tpv[4].TypeCode == (int)LispDataType.Text)
                    {
                        fieldfilter = tpv[4].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("过滤条件参数不能为空！");
                    }
                    if (tpv[5].TypeCode == (int)LispDataType.Text)
                    {
                        url = tpv[5].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("远程数据库url参数不能为空！");
                    }
                    // The filter comes before the type here, unlike the argument order. For
                    // example, table "t", field "f", type "str", data "x" and filter "id=1" give
                    // "t$$$f$$$id=1$$$str$$$x".
                    string requestingString = tablename + "$$$" + fieldname + "$$$" + fieldfilter + "$$$" + fieldtype + "$$$";
                    // For "file" only the bare file name is appended, and its bytes go in the
                    // request body below. Any other type appends nothing after the last separator.
                    if (fieldtype == "str")
                    {
                        requestingString += fielddata;
                    }
                    else if (fieldtype=="file")
                    {
                        FileInfo fi = new FileInfo(fielddata);
                        requestingString += fi.Name;
                    }
                    // The encoded string is appended straight onto the URL, so the URL argument
                    // must already end where the payload belongs.
                    requestingString = Fenbevia.Base64.EncodeBase64(requestingString);
                    //创建http请求对象
                    HttpWebRequest Myrq = (HttpWebRequest)WebRequest.Create(url + requestingString);
                    //所要提交请求的类型，Post:数据有提交，Get 数据无上传
                    Myrq.Method = "post";
                    Myrq.Accept = "text/html, application/xhtml+xml, */*";
                    //修改数据必须采用这个编码格式了
                    Myrq.ContentType = "application/x-www-form-urlencoded";
                    //上传文件，推送到服务器上
                    if (fieldtype == "file")
                    {
                        // The file is read whole into memory, and ContentLength must be set before
                        // the request stream is opened.
                        byte[] bytes = System.IO.File.ReadAllBytes(fielddata);
                        Myrq.ContentLength = bytes.Length;
                        // 将写入流写入到http的body中
                        Myrq.GetRequestStream().Write(bytes, 0, bytes.Length);
                    }
                    // 获取回复数据，用 HttpWebResponse这个类
                    HttpWebResponse Myrp = (HttpWebResponse)Myrq.GetResponse();
                    // 服务器回传的数据流没有以uft8编码，因此进行转换
                    using (StreamReader sr = new StreamReader(Myrp.GetResponseStream(), System.Text.Encoding.GetEncoding("GBK")))
                    {
                        // The reply is decoded as GBK and returned verbatim; no status or content
                        // check is made.
                        requestingXml = sr.ReadToEnd();
                    }
                }
            }
            catch(System.Exception ex)
            {
                requestingXml = ex.Message;
            }
            result.Add(new TypedValue((int)LispDataType.Text, requestingXml));
            return result;
        }

        /// <summary>
        /// Accepts a server certificate only when the TLS handshake reported no policy errors.
        /// </summary>
        public static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Takes an image path and an authorization code, posts the image to an OCR service, and
        /// returns the recognised text boxes as LISP association lists, or one text value holding
        /// an error message.
        /// </summary>
        [LispFunction("valranor:get_ocr_from_web")]
        public static ResultBuffer Get_webocr(ResultBuffer resbuf)
        {
            ResultBuffer result = new ResultBuffer();
            string filepath = string.Empty;
            string authorizecode = string.Empty;
            string currentresult = string.Empty;
            try
            {
                if (resbuf != null)
                {
                    var tpv = resbuf.AsArray();
                    if (tpv.Length != 2)
                    {
                        throw new System.SystemException("参数必须为图片文件路径，授权码！");
                    }
                    if (tpv[0].TypeCode == (int)LispDataType.Text)
                    {
                        filepath = tpv[0].Value.ToString();
                        if (!File.Exists(filepath))
                        {
                            throw new System.SystemException("指定路径文件不存在！");
                        }
                    }
                    else
                    {
                        throw new System.SystemException("文件路径参数不能为空！");
                    }
                    if (tpv[1].TypeCode == (int)LispDataType.Text)
                    {
                        authorizecode = tpv[1].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("授权码参数不能为空！");
                    }
                    // The OCR service: the host setting wire-ocr-host, else the cloud service.
                    String host = HostApplicationServices.Current.GetEnvironmentVariable("wire-ocr-host");
                    if (string.IsNullOrEmpty(host))
                    {
                        host = "http://tysbgpu.market.alicloudapi.com";
                    }
                    String path = "/api/predict/ocr_general";
                    String method = "POST";
                    String image = Convert.ToBase64String(System.IO.File.ReadAllBytes(filepath));
                    String querys = "";
                    // The image travels as Base64 inside the JSON body. The configure field is
                    // itself a JSON string, hence the doubled escaping of its inner quotes.
                    String bodys = "{\"image\":\"" + image + "\",\"configure\":\"{\\\"min_size\\\":16,\\\"output_prob\\\":true}\"}";
                    String url = host + path;
                    HttpWebRequest httpRequest = null;
                    HttpWebResponse httpResponse = null;

                    if (0 < querys.Length)
                    {
                        url = url + "?" + querys;
                    }

                    if (host.Contains("https://"))
                    {
                        // The callback is set on the process-wide ServicePointManager, so it stays
                        // in force for every later HTTPS request in the process, not only this
                        // one.
                        ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                        httpRequest = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
                    }
                    else
                    {
                        httpRequest = (HttpWebRequest)WebRequest.Create(url);
                    }
                    httpRequest.Method = method;
                    httpRequest.Headers.Add("Authorization", "APPCODE " + authorizecode);
                    httpRequest.ContentType = "application/json; charset=UTF-8";
                    //根据API的要求，定义相对应的Content-Type
                    if (0 < bodys.Length)
                    {
                        byte[] data = Encoding.UTF8.GetBytes(bodys);
                        using (Stream stream = httpRequest.GetRequestStream())
                        {
                            stream.Write(data, 0, data.Length);
                        }
                    }
                    try
                    {
                        //获取响应返回
                        httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                    }
                    catch (WebException ex)
                    {
                        // Error status codes still carry a body worth reading, so the response
                        // attached to the exception is used. When no response arrived at all it is
                        // null, the read below throws, and the outer catch returns the message.
                        httpResponse = (HttpWebResponse)ex.Response;
                    }
                    {
                        // Closing the answer frees its connection: unclosed, the third call to one host waits for a free one.
                        using (StreamReader reader = new StreamReader(httpResponse.GetResponseStream(), Encoding.GetEncoding("utf-8")))
                        {
                            currentresult = reader.ReadToEnd();
                        }
                        Newtonsoft.Json.Linq.JObject jo = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(currentresult);
                        List<Dictionary<string, string>> resultlist = new List<Dictionary<string, string>>();
                        // A reply whose success flag is false leaves the list empty, and the
                        // caller receives an empty list. A missing flag or missing fields throw
                        // and end in the error path.
                        if ((bool)jo["success"])
                        {
                            var reval = (Newtonsoft.Json.Linq.JArray)jo["ret"];
                            foreach (var ret in reval)
                            {
                                var rr = (Newtonsoft.Json.Linq.JObject)ret;
                                Dictionary<string, string> single = new Dictionary<string, string>();
                                var rect = (Newtonsoft.Json.Linq.JObject)rr["rect"];
                                single.Add("word", (string)rr["word"]);
                                single.Add("prob", (string)rr["prob"]);
                                single.Add("angle", (string)rect["angle"]);
                                single.Add("height", (string)rect["height"]);
                                single.Add("left", (string)rect["left"]);
                                single.Add("top", (string)rect["top"]);
                                single.Add("width", (string)rect["width"]);
                                resultlist.Add(single);
                            }
                        }
                        // Output shape: an outer list of entries, one per recognised text box,
                        // each a list of dotted pairs such as ("word" . text) and ("left" .
                        // value). Every value is passed on as text.
                        result.Add(new TypedValue((int)LispDataType.ListBegin));
                        foreach (var element in resultlist)
                        {
                            result.Add(new TypedValue((int)LispDataType.ListBegin));
                            foreach (var kvp in element)
                            {
                                result.Add(new TypedValue((int)LispDataType.ListBegin));
                                result.Add(new TypedValue((int)LispDataType.Text, kvp.Key));
                                result.Add(new TypedValue((int)LispDataType.Text, kvp.Value));
                                result.Add(new TypedValue((int)LispDataType.DottedPair));
                            }
                            result.Add(new TypedValue((int)LispDataType.ListEnd));
                        }
                        result.Add(new TypedValue((int)LispDataType.ListEnd));
                    }
                }
            }
            catch (System.Exception ex)
            {
                currentresult = ex.Message;
                // The buffer may already hold part of the list when an exception hits, so it is
                // replaced rather than appended to.
                result = new ResultBuffer();
                result.Add(new TypedValue((int)LispDataType.Text, currentresult));
            }
            return result;
        }

        /// <summary>
        /// Takes a server IP, a port and an existing local folder, then returns two text values: a
        /// status or error message, and the path of the saved file, which is empty when nothing was
        /// saved.
        /// </summary>
        [LispFunction("valranor:get_clipbrd_data_from_server")]
        public static ResultBuffer GetClipbrdDataFromServer(ResultBuffer resbuf)
        {
            ResultBuffer result = new ResultBuffer();
            string serveraddress = string.Empty;
            string resultstr = string.Empty;
            int serverport = 0;
            string localcachefolder = "";
            string outputfilepath = string.Empty;
            try
            {
                if (resbuf != null)
                {
                    var tpv = resbuf.AsArray();
                    if (tpv.Length != 3)
                    {
                        throw new System.SystemException("获取剪贴板参数必须为ip地址，端口号，本地缓存文件夹路径！");
                    }
                    if (tpv[0].TypeCode == (int)LispDataType.Text)
                    {
                        serveraddress = tpv[0].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("[获取剪切板数据]服务器IP地址不对！");
                    }
                    // LISP can pass the port as a short or a long integer depending on its size,
                    // and both forms are accepted.
                    if (tpv[1].TypeCode == (int)LispDataType.Int16 || tpv[1].TypeCode == (int)LispDataType.Int32)
                    {
                        if(tpv[1].TypeCode == (int)LispDataType.Int16)
                        serverport =  (short)tpv[1].Value;
                        if (tpv[1].TypeCode == (int)LispDataType.Int32)
                        serverport = (int)tpv[1].Value;
                    }
                    else
                    {
                        throw new System.SystemException("[获取剪切板数据]服务器端口错误！");
                    }
                    if (tpv[2].TypeCode == (int)LispDataType.Text)
                    {
                        localcachefolder = tpv[2].Value.ToString();
                        if(!Directory.Exists(localcachefolder))
                        {
                            throw new System.SystemException("[获取剪切板数据]本地缓存目录不存在！");
                        }
                    }
                    else
                    {
                        throw new System.SystemException("[获取剪切板数据]本地缓存目录参数错误！");
                    }
                    resultstr = GetClipDataFromRemote(serveraddress, serverport, localcachefolder, "ClipFetch", out outputfilepath);
                }
            }
            catch (System.Exception ex)
            {
                resultstr = ex.Message;
            }
            result.Add(new TypedValue((int)LispDataType.Text, resultstr));
            result.Add(new TypedValue((int)LispDataType.Text, outputfilepath));
            return result;
        }

        /// <summary>
        /// Connects over IPv4 TCP, sends the command as ASCII, and streams everything the server
        /// returns into a new .dwg file until the server closes the connection. It returns a status
        /// message, or the exception message on failure.
        /// </summary>
        public static string GetClipDataFromRemote(string server, int port, string localCacheFolder, string sendcommand, out string outputfile)
        {
            string str = "获取失败！";
            // IPAddress.Parse accepts only a literal address, not a host name; a host name throws
            // before any socket work and reaches the caller as an exception.
            IPAddress remoteip = IPAddress.Parse(server);
            System.Net.Sockets.Socket sockClient = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            sockClient.SendTimeout = 3000;
            // Each blocking Receive waits at most 10 seconds. A timeout throws, and the catch then
            // returns the error message with an empty output path.
            sockClient.ReceiveTimeout = 10000;
            outputfile = string.Empty;
            try
            {
                sockClient.Connect(new IPEndPoint(remoteip, port));
                var sendbytes = Encoding.ASCII.GetBytes(sendcommand);
                //向服务端发送
                sockClient.Send(sendbytes);
                //进入接收模式
                byte[] data = new byte[8192];
                
                //接收数据
                int length = sockClient.Receive(data, 8192, System.Net.Sockets.SocketFlags.None);
                //从服务端返回数据
                if (length > 0)
                {
                    // The file is named after the local time to the second. FileMode.Create
                    // replaces an existing file, so two fetches in the same second share a name
                    // and the later one replaces the earlier.
                    outputfile = Path.Combine(localCacheFolder, DateTime.Now.ToString("yyyyMMddHHmmss") + ".dwg");
                    BinaryWriter bwriter = new BinaryWriter(new FileStream(outputfile, FileMode.Create));
                    //输出保存到文件
                    bwriter.Write(data, 0, length);
                    // Receive returns 0 only when the server closes its side. That final
                    // zero-length Write adds nothing, and the loop then ends.
                    while (length > 0)
                    {
                        length = sockClient.Receive(data, 0, 8192, System.Net.Sockets.SocketFlags.None);
                        bwriter.Write(data, 0, length);
                    }
                    bwriter.Flush();
                    bwriter.Close();
                    str = "获取成功";
                }
                sockClient.Disconnect(false);
                sockClient.Close();
            }
            catch(System.Exception ex)
            {
                outputfile = string.Empty;
                return ex.Message;
            }
            return str;
        }

        /// <summary>
        /// Expects a file path as text and a list of small integers; writes those integers as bytes
        /// and returns 0 on success or -1 when the write fails.
        /// </summary>
        [LispFunction("valranor:writebytestofile")]
        public static ResultBuffer WriteBytesToFile(ResultBuffer resbuf)
        {
            string filepath = string.Empty;
            ResultBuffer result = new ResultBuffer();
            List<byte> bytelist = new List<byte>();
            bool needparse = false;
            if (resbuf != null)
            {
                //filepath 文件路径，后续的整数 为bytes
                foreach (TypedValue value in resbuf)
                {
                    // A later text argument replaces an earlier path, but text after the first
                    // list end is never seen, because the loop stops there.
                    if (value.TypeCode == (int)LispDataType.Text)
                    {
                        filepath = value.Value.ToString();
                    }
                    else if (value.TypeCode == (int)LispDataType.ListBegin)
                    {
                        // Only values between the first list start and the first list end become
                        // bytes, and values outside any list are ignored. For example, ("a.bin" (1
                        // 2 255)) writes a three-byte file.
                        needparse = true;
                    }
                    else if (value.TypeCode == (int)LispDataType.ListEnd)
                    {
                        needparse = false;
                        break;
                    }
                    else
                    {
                        if (needparse)
                        {
                            // Values are cast to short before conversion, so a non-short value
                            // throws a cast error, and Convert.ToByte throws for anything outside
                            // 0 to 255. Both happen outside the try block and reach the LISP
                            // caller as errors.
                            bytelist.Add(Convert.ToByte((short)value.Value));
                        }
                    }
                }
            }
            // An empty or missing path raises an error instead of returning -1.
            if (string.IsNullOrEmpty(filepath))
            {
                throw new System.SystemException("文件名不能为空！");
            }
            try
            {
                System.IO.File.WriteAllBytes(filepath, bytelist.ToArray());
                result.Add(new TypedValue((int)LispDataType.Int16, 0));
            }
            catch
            {
                result.Add(new TypedValue((int)LispDataType.Int16, -1));
            }
            return result;
        }

        /// <summary>
        /// Asks whether to pick a block on screen or type its name, then passes that name as both
        /// arguments to AttribBlock.RenewBlock.
        /// </summary>
        [CommandMethod("sharp-sxkdy")]
        public static void refreshBlockDefine()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = BCnd.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptKeywordOptions pkop = new PromptKeywordOptions("");
            pkop.Message = "\n选择属性块同步<C>: 或输入需要同步的块名<P>: ";
            pkop.Keywords.Add("Choose");
            pkop.Keywords.Add("Put");
            pkop.Keywords.Default = "Choose";
            pkop.AllowNone = false;
            PromptResult pr = doc.Editor.GetKeywords(pkop);

            Database db = doc.Database;

            if (pr.StringResult == "Put")
            {
                PromptStringOptions pio = new PromptStringOptions("\n请输入需要更新的块名:");
                PromptResult pir = doc.Editor.GetString(pio);
                // The typed name goes to RenewBlock as given, without checking the prompt status
                // or whether such a block exists.
                Fenbevia.AttribBlock.RenewBlock(pir.StringResult, pir.StringResult);
                return;
            }
            else if (pr.StringResult == "Choose")
            {
                PromptEntityOptions peo = new PromptEntityOptions("\n请选择需要更新属性的块:");
                peo.SetRejectMessage("\n只可以选择块");
                peo.AddAllowedClass(typeof(BlockReference), false);
                //Interaction with the user.
                PromptEntityResult per = ed.GetEntity(peo);
                // A cancelled or failed pick ends the command without changes.
                if (per.Status != PromptStatus.OK)
                {
                    return;
                }

                // Access the objectId.
                ObjectId btrID = per.ObjectId;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
                string selectionblockname = null;
                // The transaction only reads the reference's name and is disposed without Commit,
                // which is enough because nothing is modified.
                using (Transaction ats = tm.StartTransaction())
                {
                    BlockReference br = (BlockReference)ats.GetObject(btrID, OpenMode.ForRead);
                    selectionblockname = br.Name;
                }
                if(selectionblockname!=null)
                Fenbevia.AttribBlock.RenewBlock(selectionblockname, selectionblockname);
            }
        }

        /// <summary>
        /// Collects every text argument and passes the first two, in order, to
        /// AttribBlock.RenewBlock. Fewer than two names raise an error, and the input buffer is
        /// returned unchanged.
        /// </summary>
        [LispFunction("wire:sharp-refresh-block-define")]
        public static ResultBuffer LispRefreshBlockDefine(ResultBuffer resbuf)
        {
            StringTable st = new StringTable();
            List<string> bn = new List<string>();
            if (resbuf != null)
            {
                foreach (TypedValue value in resbuf)
                {
                    if (value.TypeCode == (int)LispDataType.Text)
                    {
                        bn.Add(value.Value.ToString());
                    }
                }
            }
            if (bn.Count < 2)
            {
                throw new System.SystemException("没有输入需要转换的新旧块名");
            }
            Fenbevia.AttribBlock.RenewBlock(bn[0], bn[1]);
            return resbuf;
        }
    }
}
