/*
 * Adds raster images or a solid-filled circle to model space inside a transaction, and exposes a
 * set of functions registered for AutoLISP. Each LISP function reads typed arguments from a
 * ResultBuffer and returns a ResultBuffer. Those functions encode text as a QR matrix or a Code
 * 128 string, convert a Julian day number to a date string, or write a byte list to a file. Others
 * post table edits or an image for text recognition over HTTP, or fetch a drawing file from a TCP
 * server. AddImageDef is the shared step for image insertion, and GetClipDataFromRemote does the
 * socket work for the clipboard fetch. Several LISP functions return a message or an empty result
 * on failure, while a few throw when input is missing.
 */
using System;
using System.Data;
using System.Text;

using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using LispDataType = Autodesk.AutoCAD.Runtime.LispDataType;

namespace Wire
{
    /// <summary>
    /// Holds only static members and keeps no state between calls; each LISP function reads its own
    /// arguments from the ResultBuffer that AutoCAD passes in.
    /// </summary>
    public class BlockSync
    {
        #region "Raster images"

        /// <summary>
        /// Add an image to the an image dictionary. If an image by the
        /// same name has already been added, return that.
        /// Note that the file must be present when we call this,
        /// otherwise raising the exception FileNotFoundException.
        /// </summary>
        /// <param name="db">Database</param>
        /// <param name="trans">Transaction</param>
        /// <param name="imageFilespec">Raster image file</param>
        public static RasterImageDef
        AddImageDef(Database db, Transaction trans, string imageFilespec)
        {
            // The existence check runs before any database change, so a missing file leaves the
            // drawing untouched.
            if (!System.IO.File.Exists(imageFilespec))
                    throw new System.IO.FileNotFoundException(imageFilespec);

            // The image dictionary may not exist in a new drawing, so it is created on demand; the
            // second null check covers the case where creation also fails.
            ObjectId id = RasterImageDef.GetImageDictionary(db);
            if (id.IsNull)
                    id = RasterImageDef.CreateImageDictionary(db);
            if (id.IsNull)
                    throw new
                    System.InvalidOperationException(
                        "failed to get or create image dictionary"
                 );

            // The dictionary is opened for read here and upgraded to write only just before the
            // SetAt call below.
            DBDictionary imageDict = trans.GetObject(
                    id, OpenMode.ForRead) as DBDictionary;
            if (imageDict == null)
                    throw new
                    System.InvalidOperationException(
                            "Failed to open image dictionary"
                    );

            // A new definition is built on every call, and its key is derived from the file name
            // by SuggestName.
            RasterImageDef imageDef = new RasterImageDef();

            try
            {
                imageDef.SourceFileName = imageFilespec;
                // Load reads the image file into the definition before it is stored, so a file
                // that cannot be loaded goes to the catch block and is never added to the
                // dictionary.
                imageDef.Load();

                string key = RasterImageDef.SuggestName(
                                imageDict, imageFilespec);
                // SetAt needs the dictionary open for write, which UpgradeOpen provides.
                imageDict.UpgradeOpen();

                // SetAt makes the dictionary the owner, and AddNewlyCreatedDBObject then ties the
                // new object to the transaction so that it is committed or rolled back with it.
                if (imageDict.SetAt(key, imageDef).IsNull)
                        throw new
                        System.InvalidOperationException(
                            "Failed to add image definition to image"
                                          + " dictionary");
                trans.AddNewlyCreatedDBObject(imageDef, true);
                return imageDef;
            }
            catch
            {
                // Any failure disposes the in-memory definition and rethrows the original
                // exception unchanged to the caller.
                imageDef.Dispose();
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Adds a RasterImage object to the model space in the currently active drawing.
        /// </summary>
        public static void RasterSampleCommand(string filename, Point3d insertpoint)
        {
            // FileInfo.Length throws FileNotFoundException when the file does not exist. A file
            // under 5000 bytes counts as a failed download: the user sees a message box and
            // nothing is drawn, so a 4999-byte file stops here while a 5000-byte file goes on.
            FileInfo fi = new FileInfo(filename);
            if (fi.Length < 5000){
                System.Windows.Forms.MessageBox.Show(filename + "中的文件下载异常，中线数据库服务器上找不到指定路径的文件！");
                return;
            }

            Autodesk.AutoCAD.ApplicationServices.Document doc =
                  Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                // Everything below runs in one transaction; an exception inside the using block
                // disposes it without Commit, so neither the definition nor the image is kept.
                using(Transaction tr =
                doc.TransactionManager.StartTransaction())
                {
                      // The image always goes to model space, whatever space is current.
                      ObjectId acObjIdActiveSpace =
                        SymbolUtilityServices.GetBlockModelSpaceId(doc.Database);//获取模型空间ID

                      BlockTableRecord space =
                      tr.GetObject(acObjIdActiveSpace, OpenMode.ForWrite) as BlockTableRecord;

                      RasterImageDef imageDef = AddImageDef(doc.Database, tr, filename);

                      // AddImageDef throws rather than returning null, so this test passes
                      // whenever that call returns.
                      if (imageDef != null)
                      {
                          RasterImage image = new RasterImage();
                          image.ImageDefId = imageDef.ObjectId;

                          // The image is appended and registered with the transaction before it is
                          // linked to its definition and positioned.
                          if (space.AppendEntity(image).IsNull)
                                  throw new Autodesk.AutoCAD.Runtime.Exception(
                                                Autodesk.AutoCAD.Runtime.ErrorStatus
                                                         .NullObjectId);

                          tr.AddNewlyCreatedDBObject(image, true);

                          // Reactors are switched on before AssociateRasterDef links the image to
                          // its definition.
                          RasterImage.EnableReactors(true);
                          image.AssociateRasterDef(imageDef);

                          // The origin is insertpoint and the two vectors give the image's width
                          // and height directions, so the picture spans 42.1 units along X and
                          // 47.3 units along Y whatever its pixel size.
                          image.Orientation = new CoordinateSystem3d(
                              insertpoint, new Vector3d(42.1, 0.0, 0.0), new Vector3d(0.0, 47.3, 0.0));
                      }
                      tr.Commit();
                }
        }

        /// <summary>
        /// 画圆
        /// </summary>
        public static void DrawCircle()
        {
            // The circle and its hatch are created in the same transaction on the active
            // document's database and committed together.
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                  Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                // Centre (5,5,0), radius 3 and normal along Z, so the circle covers x 2 to 8 and y
                // 2 to 8.
                Circle circle = new Circle(new Point3d(5, 5, 0), Vector3d.ZAxis, 3);

                // The circle is appended and registered first because its ObjectId is used as the
                // hatch boundary below.
                btr.AppendEntity(circle);
                tr.AddNewlyCreatedDBObject(circle, true);

                ObjectIdCollection loopIds = new ObjectIdCollection();
                loopIds.Add(circle.ObjectId);

                // A solid fill with colour index 5, whose single loop comes from the one circle
                // id.
                Hatch hatch = new Hatch();
                hatch.Elevation = 0;
                hatch.HatchStyle = HatchStyle.Normal;
                hatch.ColorIndex = 5;
                hatch.PatternAngle = 0;
                hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                hatch.AppendLoop(HatchLoopTypes.Default, loopIds);
                // EvaluateHatch computes the fill from the loop before the hatch is appended to
                // model space.
                hatch.EvaluateHatch(true);
                btr.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);

                tr.Commit();
            }
        }

        #region 备用
        
        /// <summary>
        /// ewm:二维码转换,输入字符串返回二进制矩阵组
        /// </summary>
        /// <param name="resbuf"></param>
        /// <returns></returns>
        /// 
        [Autodesk.AutoCAD.Runtime.LispFunction("zxcad:ewm")]
        public static ResultBuffer GetEwmMatrix(ResultBuffer resbuf)
        {
            // EWMstring stays empty when no text argument is given, and the check below turns that
            // into an exception.
            string EWMstring = string.Empty;
            ResultBuffer ret = new ResultBuffer();
            if (resbuf != null)
            {
                ResultBufferEnumerator i = resbuf.GetEnumerator();
                while (i.MoveNext())
                {
                    TypedValue j = i.Current;
                    // Only the first string argument is used,
                    // and any later ones are ignored.
                    if (j.TypeCode == (int)LispDataType.Text)
                    {
                        EWMstring = j.Value.ToString();
                        break;
                    }
                }
            }
            // A missing string and an empty string both throw SystemException, so LISP sees an
            // error rather than a result.
            if (string.IsNullOrEmpty(EWMstring))
            {
                throw new System.SystemException("二维码转换输入不能为空！");
            }

            // Every code uses error correction level M, and the matrix size depends on how much
            // text is encoded.
            Gma.QrCodeNet.Encoding.QrEncoder encoder = new Gma.QrCodeNet.Encoding.QrEncoder(Gma.QrCodeNet.Encoding.ErrorCorrectionLevel.M);
            Gma.QrCodeNet.Encoding.QrCode qr = encoder.Encode(EWMstring);
            // A QR matrix is square, so Width serves as both the row count and the column count.
            // Each row becomes one LISP list of 1/0 shorts. Note the indexing [w,
            // h]: w is the column inside row h.
            for (int h = 0; h < qr.Matrix.Width; h++)
            {
                // For a 21-module code, for instance, the buffer holds 21 lists of 21 values each.
                ret.Add(new TypedValue((int)LispDataType.ListBegin));
                for (int w = 0; w < qr.Matrix.Width; w++)
                {
                    ret.Add(new TypedValue((int)LispDataType.Int16, (qr.Matrix[w, h] ? 1 : 0)));
                }
                ret.Add(new TypedValue((int)LispDataType.ListEnd));
            }
            // The buffer is a flat run of ListBegin, Int16 and ListEnd markers, which AutoLISP
            // reads as a list of rows.
            return ret;
        }


        /// <summary>
        /// 根据儒略日转换时间
        /// </summary>
        /// <param name="resbuf"></param>
        /// <returns></returns>
        /// 
        [Autodesk.AutoCAD.Runtime.LispFunction("zxcad:getDatetimeFromJulianDate")]
        public static ResultBuffer getDatetimeFromJulianDate(ResultBuffer resbuf)
        {

            double rrr = 0;
            ResultBuffer ret = new ResultBuffer();
            if (resbuf != null)
            {
                // Only the first real argument is read. Integers are skipped because only the
                // Double type code matches, so a day number must be passed as a real such as
                // 2460000.0.
                ResultBufferEnumerator i = resbuf.GetEnumerator();
                while (i.MoveNext())
                {
                    TypedValue j = i.Current;
                    // If no real is passed, the value stays 0, out of range, and an empty list is
                    // returned.
                    if (j.TypeCode == (int)LispDataType.Double)
                    {
                        rrr = Convert.ToDouble(j.Value);    //儒略日转换值
                        break;
                    }
                }
            }
            DateTime dt;
            try
            {
                // The Julian day number less 2415018.5, the Julian day of 30 Dec 1899, is an OLE
                // Automation date; for example, 2415020.0 means 31 Dec 1899 at 12:00. FromOADate
                // throws for values outside its range, and in that case an empty list is returned.
                dt = DateTime.FromOADate(rrr - 2415018.5);//还原儒略日值
                // FromOADate yields a DateTime of unspecified kind, and ToLocalTime treats that
                // kind as UTC, so the text is shifted by the local offset. It is formatted with
                // the current culture's default pattern.
                ret.Add(new TypedValue((int)LispDataType.Text, dt.ToLocalTime().ToString()));
            }
            catch (Exception e)
            {
                
            }
            // On success the buffer holds one text item; otherwise it is empty.
            return ret;
        }



        /// <summary>
        /// genbarcode128:一维码128转换,输入字符串返回128型条码
        /// </summary>
        /// <param name="resbuf"></param>
        /// <returns></returns>
        /// 
        [Autodesk.AutoCAD.Runtime.LispFunction("zxcad:genbarcode128")]
        public static ResultBuffer generateBarcode128(ResultBuffer resbuf)
        {
            // Like the QR function, this takes only the first text argument.
            string EWMstring = string.Empty;
            ResultBuffer ret = new ResultBuffer();
            if (resbuf != null)
            {
                ResultBufferEnumerator i = resbuf.GetEnumerator();
                while (i.MoveNext())
                {
                    TypedValue j = i.Current;
                    if (j.TypeCode == (int)LispDataType.Text)
                    {
                        EWMstring = j.Value.ToString();
                        break;
                    }
                }
            }
            // Empty or missing input throws here, while a failure during encoding instead returns
            // an empty list.
            if (string.IsNullOrEmpty(EWMstring))
            {
                throw new System.SystemException("字符串输入不能为空！");
            }
            try
            {
                // Fenbevia.Code128 does the encoding, and its Encoded_Value is passed back as one
                // text item.
                Fenbevia.Code128 c128 = new Fenbevia.Code128(EWMstring);
                string tValue = c128.Encoded_Value;
                ret.Add(new TypedValue((int)LispDataType.Text, tValue));
            }
            catch (Exception e)
            {
            }

            // The buffer is empty when the encoder threw.
            return ret;
        }
       

        /// <summary>
        /// set_webdb_table_field_by_bm:根据编码提交修改和删除数据库数据接口 返回服务器响应内容
        /// </summary>
        /// <param name="resbuf"></param>
        /// <returns></returns>
        /// 
        [Autodesk.AutoCAD.Runtime.LispFunction("zxcad:set_webdb_table_field_by_bm")]
        public static ResultBuffer  Set_webdb_table_field_by_bm(ResultBuffer resbuf)
        {
            // Every path returns exactly one text item: the server's reply, an exception message,
            // or an empty string when no arguments were passed.
            ResultBuffer ret = new ResultBuffer();
            string url = string.Empty;
            string tableName = string.Empty;
            string fieldName = string.Empty;
            
            string dataValueType = string.Empty;
            string dataValue = string.Empty;
            string bm = string.Empty;//编码字段
            string responseFromServer = string.Empty;

            try
            {
                if (resbuf != null)
                {
                    TypedValue[] tvs = resbuf.AsArray();
                    // Exactly six arguments, in this order: table, field, type, value, code, url.
                    // Every one of them must be a string.
                    if (tvs.Length != 6)
                    {
                        throw new System.SystemException("修改数据库数据的参数必须为表名，字段名，字段类型，数据，过滤条件,服务器url！");
                    }
                    // Each argument is type-checked in turn; the first one that is not a string
                    // throws with its own message, and the outer catch returns that message as
                    // text.
                    if (tvs[0].TypeCode == (int)LispDataType.Text)
                    {
                        tableName = tvs[0].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("表名参数不能为空！");
                    }

                    if (tvs[1].TypeCode == (int)LispDataType.Text)
                    {
                        fieldName = tvs[1].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("字段名参数不能为空！");
                    }

                    if (tvs[2].TypeCode == (int)LispDataType.Text)
                    {
                        dataValueType = tvs[2].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("字段类型参数不能为空！");
                    }

                    if (tvs[3].TypeCode == (int)LispDataType.Text)
                    {
                        dataValue = tvs[3].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("数据值参数不能为空！");
                    }


                    if (tvs[4].TypeCode == (int)LispDataType.Text)
                    {
                        bm = tvs[4].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("过滤条件参数不能为空！");
                    }
                    if (tvs[5].TypeCode == (int)LispDataType.Text)
                    {
                        url = tvs[5].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("远程数据库url参数不能为空！");
                    }
                    // Fields are joined with $$$, and the code comes before the type, unlike the
                    // argument order. For ("pipes" "len" "str" "12" "A01" url) the payload is
                    // pipes$$$len$$$A01$$$str$$$12.
                    String str = tableName + "$$$" + fieldName + "$$$" + bm + "$$$" + dataValueType + "$$$";

                    // For "file" only the file name without its directory goes into the payload,
                    // and the bytes are sent as the body below; any other type leaves the payload
                    // ending in $$$.
                    if (dataValueType == "str")
                    {
                        str += dataValue;
                    }
                    else if (dataValueType == "file")
                    {
                        FileInfo file = new FileInfo(dataValue);
                        str += file.Name;
                    }
                    //用base64对要发送的字符串加密
                    str = Fenbevia.Base64.EncodeBase64(str);
                   
                    //这儿使用的是Post方法 要注意下面这句，这儿必须设置为Post
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url+str);

                    //文件上传 和 字符串上传 使用同样的标头，经测试使用如下的标头可以保证post远程服务器一方能够正确得到数值。
                    request.Method = "post";//文件上传 和 字符串上传 使用同样的标头，经测试使用如下的标头可以保证post远程服务器一方能够正确得到数值。
                    // The encoded payload is appended straight to url with no separator, so url
                    // has to end exactly where the payload is meant to begin.
                    request.Accept = "text/html, application/xhtml+xml, */*";
                    request.ContentType = "application/x-www-form-urlencoded";//文件上传 和 字符串上传 使用同样的标头，经测试使用如下的标头可以保证post远程服务器一方能够正确得到数值。
                    // Only file uploads write a body; a str request is sent with no body and
                    // ContentLength left unset.
                    if (dataValueType == "file"){
                        // ReadAllBytes loads the whole file into memory, and a missing file throws
                        // here so that its message is returned.
                        byte[] fileB = System.IO.File.ReadAllBytes(dataValue);
                        //给请求流设定正确的大小
                        request.ContentLength = fileB.Length;
                        //发送请求
                        using (Stream request_Stream = request.GetRequestStream())
                        {
                            //将文件的字节码发送到请求流中
                            request_Stream.Write(fileB, 0, fileB.Length);
                        }
                    }
                    //发送请求并获取相应回应数据
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    //直到request.GetResponse()程序才开始向目标网页发送Post请求
                    using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("GBK")))
                    {
                        // The reply is decoded as GBK before it is returned to LISP.
                        responseFromServer = sr.ReadToEnd();
                    }
                    
                }
            }
            catch (Exception e) {

                // Any exception ends up here, including a WebException that GetResponse raises for
                // an error HTTP status, and its message replaces the reply.
                responseFromServer = e.Message;
            }
            ret.Add(new TypedValue((int)LispDataType.Text, responseFromServer));
            return ret;
        }


        //远程HTTPS接口校验方法
        public static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // As the certificate callback, this accepts a server certificate only when no policy
            // errors were reported, so a name mismatch or an untrusted chain fails the request.
            return errors == System.Net.Security.SslPolicyErrors.None; //仅接受有效证书
        }

        /// <summary>
        /// get_ocr_from_web:从web获取图片文本信息
        /// </summary>
        /// <param name="resbuf"></param>
        /// <returns></returns>
        /// 
        [Autodesk.AutoCAD.Runtime.LispFunction("zxcad:get_ocr_from_web")]
        public static ResultBuffer  Get_webocr(ResultBuffer resbuf)
        {
            // Returns a nested list of recognised words, or an empty ResultBuffer when no
            // arguments are passed, or on any failure a buffer holding only the message text.
            ResultBuffer ret = new ResultBuffer();
            string imgFilePath = string.Empty;
            string AppCode = string.Empty;
            string responseFromServer = string.Empty;
            try
            {
                if (resbuf != null)
                {
                    TypedValue[] tvs = resbuf.AsArray();
                    // Exactly two string arguments are needed: the image path, which must exist,
                    // and the authorisation code.
                    if (tvs.Length != 2)
                    {
                        throw new System.SystemException("参数必须为图片文件路径，授权码！");
                    }
                    if (tvs[0].TypeCode == (int)LispDataType.Text)
                    {
                        imgFilePath = tvs[0].Value.ToString();
                        if (!System.IO.File.Exists(imgFilePath)) { throw new System.SystemException("指定路径文件不存在！"); }
                    }
                    else
                    {
                        throw new System.SystemException("文件路径参数不能为空！");
                    }

                    if (tvs[1].TypeCode == (int)LispDataType.Text)
                    {
                        AppCode = tvs[1].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("授权码参数不能为空！");
                    }
                    String host = "http://tysbgpu.market.alicloudapi.com";
                    String path = "/api/predict/ocr_general";
                    String method = "POST";
                    String picPath = imgFilePath; //要进行ocr的图片本地路径地址
                    //请求接口获取json
                    
                    String picStream = Convert.ToBase64String(System.IO.File.ReadAllBytes(picPath));

                    String querys = "";

                    // The configure field is itself a JSON string, hence the escaped quotes; it
                    // asks for a minimum size of 16 and for probabilities in the output.
                    String bodys = "{\"image\":\"" + picStream + "\",\"configure\":\"{\\\"min_size\\\":16,\\\"output_prob\\\":true}\"}";
                    String url = host + path;
                    HttpWebRequest httpRequest = null;
                    HttpWebResponse httpResponse = null;

                    // querys is empty, so no query string is added.
                    if (0 < querys.Length){
                        url = url + "?" + querys;
                    }

                    // The certificate callback is installed only for an https host.
                    // ServicePointManager.ServerCertificateValidationCallback is static, so once
                    // set it applies to later HTTPS requests across the process.
                    if (host.Contains("https://")){
                        ServicePointManager.ServerCertificateValidationCallback =
                        new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                        httpRequest = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
                    }else{
                        httpRequest = (HttpWebRequest)WebRequest.Create(url);
                    }
                    httpRequest.Method = method;
                    // The code goes in the Authorization header with an APPCODE prefix.
                    httpRequest.Headers.Add("Authorization", "APPCODE " + AppCode);
                    httpRequest.ContentType = "application/json; charset=UTF-8";

                    if (0 < bodys.Length){
                        // The body is written as UTF-8 before GetResponse sends the request.
                        byte[] data = Encoding.UTF8.GetBytes(bodys);
                        using (Stream stream = httpRequest.GetRequestStream()){
                            stream.Write(data, 0, data.Length);
                        }
                    }
                    // A WebException for an error status still carries the server's response,
                    // which is read and parsed like a normal one. With no response at all
                    // ex.Response is null, the next read throws, and control ends in the outer
                    // catch.
                    try{
                        httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                    }
                    catch (WebException ex){
                        httpResponse = (HttpWebResponse)ex.Response;
                    }

                    Stream st = httpResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(st, Encoding.GetEncoding("utf-8"));
                    responseFromServer = reader.ReadToEnd();

                    // The reply has to parse as a JSON object; a missing or non-boolean success
                    // field makes the cast throw.
                    Newtonsoft.Json.Linq.JObject o = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(responseFromServer);  //解析JSON      
                    List<Dictionary<string, string>> words = new List<Dictionary<string, string>>();
                    // When success is false the words list stays empty, and the result is an empty
                    // outer list.
                    if ((bool)o["success"] == true)  //请求是否成功
                    {
                        Newtonsoft.Json.Linq.JArray wordBlocks = (Newtonsoft.Json.Linq.JArray)o["ret"];
                        foreach (Newtonsoft.Json.Linq.JObject j in wordBlocks)
                        {
                            Dictionary<string, string> word = new Dictionary<string, string>();
                            // Each block supplies the text, its probability and its rect, and
                            // numeric JSON values are cast to their string form.
                            Newtonsoft.Json.Linq.JObject rect = (Newtonsoft.Json.Linq.JObject)j["rect"];  //文字区域
                            word.Add("word", (string)j["word"]);  //识别文字
                            word.Add("prob", (string)j["prob"]);//置信度
                            word.Add("angle", (string)rect["angle"]);  //平面旋转角度
                            word.Add("height", (string)rect["height"]);  //高度
                            word.Add("left", (string)rect["left"]);//左上点x坐标
                            word.Add("top", (string)rect["top"]);//左上点y坐标
                            word.Add("width", (string)rect["width"]);//宽度
                            words.Add(word);
                        }

                    }
                    // The result is a list of word entries. Each entry is a list of dotted pairs
                    // ("key" . "value"). Every value is a
                    // string, including the numbers.
                    ret.Add(new TypedValue((int)LispDataType.ListBegin));
                    foreach (Dictionary<string, string> item in words)
                    {
                        // With one block the result reads like ((("word" . "AB") ("prob" . "0.9")
                        // ... ("width" . "40"))).
                        ret.Add(new TypedValue((int)LispDataType.ListBegin));
                        foreach (KeyValuePair<string, string> kvp in item)
                        {
                            ret.Add(new TypedValue((int)LispDataType.ListBegin));
                            ret.Add(new TypedValue((int)LispDataType.Text, kvp.Key));
                            ret.Add(new TypedValue((int)LispDataType.DottedPair));
                            ret.Add(new TypedValue((int)LispDataType.Text, kvp.Value));
                            ret.Add(new TypedValue((int)LispDataType.ListEnd));
                        }
                        ret.Add(new TypedValue((int)LispDataType.ListEnd));
                    }
                    ret.Add(new TypedValue((int)LispDataType.ListEnd));
                }
            }
            catch (Exception e)
            {

                responseFromServer = e.Message;
                // The partly built buffer is dropped so that the caller receives the message
                // alone.
                ret = new ResultBuffer();
                ret.Add(new TypedValue((int)LispDataType.Text, responseFromServer));
            }
            // Any failure returns the message as text.
            return ret;
        }
        #endregion

        /// <summary>
        /// 从服务器获取剪切板数据
        /// </summary>
        /// <param name="resbuf"></param>
        [Autodesk.AutoCAD.Runtime.LispFunction("zxcad:get_clipbrd_data_from_server")]
        public static ResultBuffer GetClipbrdDataFromServer(ResultBuffer resbuf)
        {
            // Always returns two text items: a status or error message, then the cached file path,
            // which is empty unless a file was written.
            ResultBuffer ret = new ResultBuffer();
            string ipaddress = string.Empty;
            string responseFromServer = string.Empty;
            int port = 0;
            string cacheFolder = "";
            string outputfile = string.Empty;

            try
            {
                if (resbuf != null)
                {
                    TypedValue[] tvs = resbuf.AsArray();
                    // Exactly three arguments are needed: the server's IPv4 address, a port and an
                    // existing local folder.
                    if (tvs.Length != 3)
                    {
                        throw new System.SystemException("获取剪贴板参数必须为ip地址，端口号，本地缓存文件夹路径！");
                    }
                    if (tvs[0].TypeCode == (int)LispDataType.Text)
                    {
                        ipaddress = tvs[0].Value.ToString();
                    }
                    else
                    {
                        throw new System.SystemException("[获取剪切板数据]服务器IP地址不对！");
                    }

                    // LISP integers arrive as Int16 or Int32, depending
                    // on their size. Each type is unboxed to its own exact CLR type, because
                    // unboxing to any other type throws.
                    if ((tvs[1].TypeCode == (int)LispDataType.Int16) || ((tvs[1].TypeCode == (int)LispDataType.Int32)))
                    {
                        if (tvs[1].TypeCode == (int)LispDataType.Int16) { port = (System.Int16)tvs[1].Value; }
                        if (tvs[1].TypeCode == (int)LispDataType.Int32) { port = (System.Int32)tvs[1].Value; }
                    }
                    else
                    {
                        throw new System.SystemException("[获取剪切板数据]服务器端口错误！");
                    }

                    // The folder must already exist, because it is never created here.
                    if (tvs[2].TypeCode == (int)LispDataType.Text)
                    {
                        cacheFolder = tvs[2].Value.ToString();
                        if(!System.IO.Directory.Exists(cacheFolder))
                        {
                            throw new System.SystemException("[获取剪切板数据]本地缓存目录不存在！");
                        }
                    }
                    else
                    {
                        throw new System.SystemException("[获取剪切板数据]本地缓存目录参数错误！");
                    }
                    // ClipFetch is the command sent to the server, and the received bytes are
                    // cached in cacheFolder.
                    responseFromServer = BlockSync.GetClipDataFromRemote(ipaddress, port, cacheFolder, "ClipFetch", out outputfile);

                }
            }
            catch (Exception e)
            {

                responseFromServer = e.Message;
            }
            ret.Add(new TypedValue((int)LispDataType.Text, responseFromServer));
            ret.Add(new TypedValue((int)LispDataType.Text, outputfile));
            return ret;
        }

        /// <summary>
        /// 从指定服务器上获取剪贴板数据并缓存到本地。
        /// </summary>
        /// <param name="server">远程服务器地址</param>
        /// <param name="port">端口</param>
        /// <param name="localCacheFolder">本地缓存目录</param>
        /// <param name="sendcommand">发送给服务器的命令</param>
        /// <param name="outputfile">返回缓存文件名</param>
        /// <returns>获取是否成功</returns>
        public static string GetClipDataFromRemote(string server, int port,string localCacheFolder,  string sendcommand, out string outputfile)
        {
            // The failure text stays as the result when no data arrives, and outputfile then stays
            // empty.
            string result = "获取失败！";
            outputfile = string.Empty;
            // IPAddress.Parse runs before the try, so a malformed address throws to the caller
            // instead of being returned as text.
            IPAddress serverIP = IPAddress.Parse(server);
            // Uses an IPv4 TCP socket. Sends time out after 3 s and each receive after 10 s, and a
            // timeout throws into the catch below.
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sock.SendTimeout = 3000;  //3秒超时
            sock.ReceiveTimeout = 10000;  //10秒超时
            try
            {
                sock.Connect(new IPEndPoint(serverIP, port));
                // The command is sent as ASCII bytes in one Send, with no terminator or length
                // prefix.
                byte[] sendMsg = Encoding.ASCII.GetBytes(sendcommand);
                sock.Send(sendMsg);
                Byte[] recvMsg = new Byte[8192];
                // The file is created only after the first receive returns data, so an empty reply
                // writes nothing.
                int nBytes = sock.Receive(recvMsg, 8192, SocketFlags.None);
                if (nBytes > 0)
                {
                    // The name is the local time to the second, 14 digits, plus .dwg.
                    // FileMode.Create overwrites an existing file, so two fetches within one
                    // second write to the same name.
                    outputfile = System.IO.Path.Combine(localCacheFolder, DateTime.Now.ToString("yyyyMMddHHmmss") + ".dwg");
                    BinaryWriter bw = new BinaryWriter(new FileStream(outputfile, FileMode.Create));
                    bw.Write(recvMsg, 0, nBytes);
                    // Reads 8192-byte chunks until Receive returns 0, which happens only when the
                    // server closes its side. A server that keeps the connection open makes a
                    // receive time out, and the method then reports the error.
                    while (nBytes > 0)
                    {
                        nBytes = sock.Receive(recvMsg, 0, 8192, SocketFlags.None);
                        // The final pass has nBytes equal to 0 and writes nothing.
                        bw.Write(recvMsg, 0, nBytes);
                    }
                    bw.Flush();
                    bw.Close();
                    result = "获取成功";
                }
                sock.Disconnect(false);
                sock.Close();
            }
            catch (Exception err)
            {
                // On any failure the path is cleared, even if part of a file was already written,
                // and the exception message becomes the result.
                outputfile = string.Empty;
                return err.Message;
            }
            return result;
        }


        /// <summary>
        /// 将字节数组写到文件
        /// </summary>
        /// <param name="resbuf"></param>
        /// <returns>0:成功 -1:失败</returns>
        [Autodesk.AutoCAD.Runtime.LispFunction("zxcad:writebytestofile")]
        public static ResultBuffer WriteBytesToFile(ResultBuffer resbuf)
        {
            // Takes a file name string and a list of integers, such as ("out.bin" (72 105)), and
            // writes those values as bytes to the file, in this example 2 bytes.
            string filename = string.Empty;
            ResultBuffer ret = new ResultBuffer();
            System.Collections.Generic.List<Byte> byteArray = new System.Collections.Generic.List<Byte>();
            bool isArrayStartFlg = false;
            if (resbuf != null)
            {
                ResultBufferEnumerator i = resbuf.GetEnumerator();
                while (i.MoveNext())
                {
                    TypedValue j = i.Current;
                    // Each string replaces filename, so the last string seen before the list
                    // closes wins.
                    if (j.TypeCode == (int)LispDataType.Text)
                    {
                        filename = j.Value.ToString();
                        continue;
                    }
                    if (j.TypeCode == (int)LispDataType.ListBegin)
                    {
                        isArrayStartFlg = true;
                        continue;
                    }
                    // The first list close stops the scan, so anything after it is ignored.
                    if (j.TypeCode == (int)LispDataType.ListEnd)
                    {
                        isArrayStartFlg = false;
                        break;
                    }
                    // Only items between the first list open and the next list close
                    // are collected. Any string seen inside the list also replaces the file name.
                    if (isArrayStartFlg)
                    {
                        // Each item has to be an Int16 from 0 to 255. Another type makes the
                        // unboxing cast throw, and a value such as 256 or -1 makes Convert.ToByte
                        // throw OverflowException. Both escape because they happen before the try.
                        byteArray.Add(Convert.ToByte((System.Int16)j.Value));
                    }
                }
            }
            // An empty list still passes this check and produces a zero-byte file.
            if (string.IsNullOrEmpty(filename))
            {
                throw new System.SystemException("文件名不能为空！");
            }
            try
            {
                // WriteAllBytes creates or overwrites the file, and any IO failure becomes the -1
                // result instead of an exception.
                File.WriteAllBytes(filename, byteArray.ToArray());
                ret.Add(new TypedValue((int)LispDataType.Int16, 0));
            }
            catch (Exception e)
            {
                ret.Add(new TypedValue((int)LispDataType.Int16, -1));
            }
            return ret;
        }
    }
}
