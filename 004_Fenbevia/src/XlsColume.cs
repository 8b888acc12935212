/*
 * Holds the description of one spreadsheet header cell: its text, column label, column and row
 * span, expression, data type and sort position. Each property simply reads and writes its own
 * private field, with no validation. The constructors that take content set a column span and an
 * order, and leave the row span, column label, expression and data type unset.
 */
namespace Fenbevia
{
    public class XlsColume
    {
        private int order;
        /// <summary>
        /// 表头顺序
        /// </summary>
        public int Order
        {
            get
            {
                return order;
            }

            set
            {
                order = value;
            }
        }
        private string colume;
        /// <summary>
        /// EXL表头列号
        /// </summary>
        public string ColumeNum
        {
            get
            {
                return colume;
            }

            set
            {
                colume = value;
            }
        }
        /// <summary>
        /// crossL backs the column span and crossR backs the row span.
        /// </summary>
        private int crossL;
        /// <summary>
        /// EXL表横跨列数
        /// </summary>
        public int CrossColumeCount
        {
            get
            {
                return crossL;
            }

            set
            {
                crossL = value;
            }
        }
        private int crossR;
        /// <summary>
        /// EXL表纵跨行数
        /// </summary>
        public int CrossRowCount
        {
            get
            {
                return crossR;
            }

            set
            {
                crossR = value;
            }
        }
        private string expression;
        /// <summary>
        /// EXL表头表达式
        /// </summary>
        public string Expression
        {
            get
            {
                return expression;
            }

            set
            {
                expression = value;
            }
        }
        /// <summary>
        /// The setter accepts any string, so nothing here limits it to the two types named in the
        /// summary.
        /// </summary>
        private string type;
        /// <summary>
        /// EXL表头数据类型  double string
        /// </summary>
        public string DataType
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }
        private string content;
        /// <summary>
        /// EXL表头内容
        /// </summary>
        public string Content
        {
            get
            {
                return content;
            }

            set
            {
                content = value;
            }
        }
        /// <summary>
        /// This constructor leaves both spans and Order at zero and every string null, so callers
        /// must set the spans themselves.
        /// </summary>
        public XlsColume()
        {
        }
        public XlsColume(string content)
        {
            Content = content;
            // A header built from content alone spans one column, while CrossRowCount stays at 0.
            CrossColumeCount = 1;
            Order = 0;
        }
        public XlsColume(string content, int crossCL)
        {
            Content = content;
            // crossCL is stored as given, so zero or negative values pass through unchanged.
            CrossColumeCount = crossCL;
            Order = 0;
        }
        public XlsColume(string content, int crossCL, int order)
        {
            Content = content;
            CrossColumeCount = crossCL;
            // Only this constructor lets the caller choose the order; the other two fix it at 0.
            Order = order;
        }
    }
}
