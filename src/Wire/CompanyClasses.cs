using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    // The company classes that the choice by company code names and no file holds. Nothing in
    // the code sets them apart from the base classes, so they draw as the base classes do.

    /// <summary>The connector views of the Teltador work positions (TeltadorWorkFix).</summary>
    public class TeltadorConnectorFix : ConnectorFix
    {
        public TeltadorConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }
    }

    /// <summary>The connector views of the Alvotro work positions (AlvotroWorkFix).</summary>
    public class AlvotroConnectorFix : ConnectorFix
    {
        public AlvotroConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }
    }

    /// <summary>The pre-assembly drawing of company code 34.</summary>
    public class BrarenixPreFix : PreFix
    {
    }

    /// <summary>The pre-assembly drawing of company code 35.</summary>
    public class FenvotoPreFix : PreFix
    {
    }

    /// <summary>
    /// The spin and sheath cards of company code 43, which SpinSheathMain sets up as it sets up
    /// code 31's, reading the wire table from the drawing.
    /// </summary>
    public class WelnomexSpinSheathMain : IxnotixSpinSheathMain
    {
    }
}
