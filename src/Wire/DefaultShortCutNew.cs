/*
 * Exposes an AutoCAD command and a LISP function that each create a drawing object, call Draw and
 * then Pack on it. The command uses AllShortCut with no input. The LISP entry parses its argument
 * buffer into a table, uses the first row as the tile content and gathers the rows that carry an
 * ACI color key into a color dictionary.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Fenbevia;
using System.Linq;
namespace Wire
{
    public class DefaultShortCutNew
    {
        [CommandMethod("sharp-dcdlx")]
        public  static void DrawShortCuts()
        {
            AllShortCut allShortCut = new AllShortCut();
            allShortCut.Draw();
            allShortCut.Pack();
        }
        [LispFunction("wire:sharp-dcdlx")]
        public static ResultBuffer LispDrawShortCuts(ResultBuffer resbuf)
        {
            try
            {
                StringTable param = LispData.ParseParam(resbuf);
                StringPair targetSymDict = new StringPair();
                // An empty parameter table is raised as an exception, which the catch below turns
                // into a message box.
                if(param.Count == 0)
                {
                    throw new System.Exception("\n没有向导出短路的lisp函数传入有效的参数，退出");
                }
                // The first row is always the tile content, and it is also added to the color
                // table if it has the ACI key.
                targetSymDict = param[0];
                StringTable colorTable = new StringTable();
                foreach (StringPair line in param)
				{
                    if(line.Keys.Contains("ACI色码值"))
                    {
                        colorTable.Add(line);
                    }
				}
                {
                    AllShortCutNew allShortCut = new AllShortCutNew();

                    // colorDict is assigned only when at least one row had the ACI key, so
                    // otherwise AllShortCutNew keeps its own value.
                    if (colorTable.Count != 0)
                    {
                        WireColor colorDict = new WireColor(colorTable);
                        allShortCut.colorDict = colorDict;

                    }
                    allShortCut.tilesContent = targetSymDict;

                    allShortCut.Draw();
                    allShortCut.Pack();

                }
            }
            catch (System.Exception ex)
            {
                // Failures in parsing, drawing or packing are shown to the user here and do not
                // reach the LISP caller.
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);


            }
            // The input buffer is returned unchanged, on success and on failure alike.
            return resbuf;

        }
    }
}
