// A replacement for the parts of Gma.QrCodeNet that Wire calls: the square module matrix.
using System.Collections;
using System.Collections.Generic;

namespace Gma.QrCodeNet.Encoding
{
    public class BitMatrix
    {
        private readonly bool[,] _modules;

        private BitMatrix(bool[,] modules)
        {
            _modules = modules;
        }

        /// <summary>The modules per side, without the quiet zone.</summary>
        public int Width { get { return _modules.GetLength(0); } }

        /// <summary>True for a dark module; i is the column (x), j the row (y), from the top left.</summary>
        public bool this[int i, int j] { get { return _modules[i, j]; } }

        /// <summary>QRCoder's rows (each a BitArray of columns), whose quiet zone surrounds the symbol evenly.</summary>
        internal static BitMatrix FromModules(List<BitArray> rows, int size)
        {
            int quiet = (rows.Count - size) / 2;
            bool[,] modules = new bool[size, size];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                    modules[x, y] = rows[y + quiet][x + quiet];
            return new BitMatrix(modules);
        }
    }
}
