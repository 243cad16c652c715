// Replacement for the Clipper 6 library members this plug-in calls; the work is
// handed to the NuGet package Clipper2. The rest of Clipper 6 (PolyTree, ...)
// lives in src/ClipperLib/myClipper.cs, which is compiled together with this file.
using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
  public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }
  public enum PolyType { ptSubject, ptClip }
  public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }
  public enum JoinType { jtSquare, jtRound, jtMiter }
  public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound }

  public struct IntPoint
  {
    public long X;
    public long Y;

    public IntPoint(long x, long y)
    {
      X = x;
      Y = y;
    }
  }

  // Only referenced as a field type by myClipper.cs.
  internal class TEdge
  {
  }

  public class PolyNode
  {
    internal PolyNode m_Parent;
    internal List<IntPoint> m_polygon = new List<IntPoint>();
    internal List<PolyNode> m_Childs = new List<PolyNode>();

    public List<IntPoint> Contour
    {
      get { return m_polygon; }
    }

    public List<PolyNode> Childs
    {
      get { return m_Childs; }
    }

    // A node is a hole when it sits an odd number of levels below the tree root.
    public bool IsHole
    {
      get
      {
        var result = true;
        for (var node = m_Parent; node != null; node = node.m_Parent)
          result = !result;
        return result;
      }
    }
  }

  public class Clipper
  {
    private readonly Paths64 m_Subject = new Paths64();
    private readonly Paths64 m_Clip = new Paths64();

    /// <summary>
    /// Unlike Clipper 6, this stub ignores the closed flag and adds every path as a closed polygon.
    /// Clipper 6 keeps open subject paths open and throws on an open clip path. This stub also adds
    /// every path unchanged and returns nothing, whereas Clipper 6 drops duplicate vertices and
    /// rejects closed paths of fewer than three points by returning false.
    /// </summary>
    public void AddPath(List<IntPoint> path, PolyType polyType, bool closed)
    {
      (polyType == PolyType.ptClip ? m_Clip : m_Subject).Add(ToPath64(path));
    }

    public void AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
    {
      foreach (var path in paths)
        AddPath(path, polyType, closed);
    }

    public bool Execute(ClipType clipType, List<List<IntPoint>> solution,
      PolyFillType subjFillType, PolyFillType clipFillType)
    {
      FillRule fillRule;
      var result = new Paths64();
      var done = Prepare(subjFillType, clipFillType, out fillRule).Execute(ToClipType(clipType), fillRule, result);
      solution.Clear();
      foreach (var path in result)
        solution.Add(FromPath64(path));
      return done;
    }

    public bool Execute(ClipType clipType, PolyTree polytree,
      PolyFillType subjFillType, PolyFillType clipFillType)
    {
      FillRule fillRule;
      var tree = new PolyTree64();
      var done = Prepare(subjFillType, clipFillType, out fillRule).Execute(ToClipType(clipType), fillRule, tree);
      FillPolyTree(polytree, tree);
      return done;
    }

    public static double Area(List<IntPoint> poly)
    {
      return Clipper2Lib.Clipper.Area(ToPath64(poly));
    }

    // Each node before its children (as Clipper 6 does).
    public static List<List<IntPoint>> PolyTreeToPaths(PolyTree polytree)
    {
      var result = new List<List<IntPoint>>();
      AddNodeToPaths(polytree, result);
      return result;
    }

    private static void AddNodeToPaths(PolyNode node, List<List<IntPoint>> paths)
    {
      if (node.m_polygon.Count > 0)
        paths.Add(node.m_polygon);
      foreach (var child in node.m_Childs)
        AddNodeToPaths(child, paths);
    }

    // Clipper2 has one fill rule for both sets. When the two Clipper 6 fill types
    // differ, each set is first resolved with its own rule into plain polygons
    // (outer contours positive, holes negative), which NonZero then reads right.
    private Clipper64 Prepare(PolyFillType subjFillType, PolyFillType clipFillType, out FillRule fillRule)
    {
      var clipper = new Clipper64 { PreserveCollinear = false };
      if (subjFillType == clipFillType)
      {
        fillRule = ToFillRule(subjFillType);
        clipper.AddSubject(m_Subject);
        clipper.AddClip(m_Clip);
      }
      else
      {
        fillRule = FillRule.NonZero;
        clipper.AddSubject(Clipper2Lib.Clipper.Union(m_Subject, ToFillRule(subjFillType)));
        clipper.AddClip(Clipper2Lib.Clipper.Union(m_Clip, ToFillRule(clipFillType)));
      }
      return clipper;
    }

    // Fills m_Childs (top-level contours) and m_AllPolys (every node, in the
    // order visited, so m_AllPolys[0] is m_Childs[0]).
    internal static void FillPolyTree(PolyTree polytree, PolyPath64 source)
    {
      polytree.Clear();
      AddChildren(polytree, polytree, source);
    }

    private static void AddChildren(PolyTree polytree, PolyNode parent, PolyPath64 source)
    {
      for (var i = 0; i < source.Count; i++)
      {
        var child = source[i];
        var node = new PolyNode { m_Parent = parent, m_polygon = FromPath64(child.Polygon) };
        parent.m_Childs.Add(node);
        polytree.m_AllPolys.Add(node);
        AddChildren(polytree, node, child);
      }
    }

    internal static Path64 ToPath64(List<IntPoint> path)
    {
      var result = new Path64(path.Count);
      foreach (var p in path)
        result.Add(new Point64(p.X, p.Y));
      return result;
    }

    internal static Paths64 ToPaths64(List<List<IntPoint>> paths)
    {
      var result = new Paths64(paths.Count);
      foreach (var path in paths)
        result.Add(ToPath64(path));
      return result;
    }

    internal static List<IntPoint> FromPath64(Path64 path)
    {
      var result = new List<IntPoint>(path.Count);
      foreach (var p in path)
        result.Add(new IntPoint(p.X, p.Y));
      return result;
    }

    private static Clipper2Lib.ClipType ToClipType(ClipType clipType)
    {
      switch (clipType)
      {
        case ClipType.ctIntersection: return Clipper2Lib.ClipType.Intersection;
        case ClipType.ctUnion: return Clipper2Lib.ClipType.Union;
        case ClipType.ctDifference: return Clipper2Lib.ClipType.Difference;
        default: return Clipper2Lib.ClipType.Xor;
      }
    }

    private static FillRule ToFillRule(PolyFillType fillType)
    {
      switch (fillType)
      {
        case PolyFillType.pftNonZero: return FillRule.NonZero;
        case PolyFillType.pftPositive: return FillRule.Positive;
        case PolyFillType.pftNegative: return FillRule.Negative;
        default: return FillRule.EvenOdd;
      }
    }
  }

  public class ClipperOffset
  {
    private const double DefaultArcTolerance = 0.25;
    private readonly double m_ArcTolerance;
    private readonly Clipper2Lib.ClipperOffset m_Offset;

    public ClipperOffset(double miterLimit = 2.0, double arcTolerance = DefaultArcTolerance)
    {
      m_ArcTolerance = arcTolerance;
      // Clipper 6 treats miter limits below 2 as 2.
      m_Offset = new Clipper2Lib.ClipperOffset(Math.Max(miterLimit, 2.0));
    }

    public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
    {
      m_Offset.AddPaths(Clipper.ToPaths64(paths), ToJoinType(joinType), ToEndType(endType));
    }

    public void Clear()
    {
      m_Offset.Clear();
    }

    public void Execute(ref List<List<IntPoint>> solution, double delta)
    {
      var result = new Paths64();
      m_Offset.ArcTolerance = ArcToleranceFor(delta);
      m_Offset.Execute(delta, result);
      if (solution == null)
        solution = new List<List<IntPoint>>();
      solution.Clear();
      foreach (var path in result)
        solution.Add(Clipper.FromPath64(path));
    }

    public void Execute(ref PolyTree solution, double delta)
    {
      var tree = new PolyTree64();
      m_Offset.ArcTolerance = ArcToleranceFor(delta);
      m_Offset.Execute(delta, tree);
      if (solution == null)
        solution = new PolyTree();
      Clipper.FillPolyTree(solution, tree);
    }

    // Both libraries take the arc tolerance in coordinate units; this applies
    // Clipper 6's rules: 0 or less means 0.25, and at most a quarter of |delta|.
    private double ArcToleranceFor(double delta)
    {
      if (m_ArcTolerance <= 0.0)
        return DefaultArcTolerance;
      return Math.Min(m_ArcTolerance, Math.Abs(delta) * DefaultArcTolerance);
    }

    private static Clipper2Lib.JoinType ToJoinType(JoinType joinType)
    {
      switch (joinType)
      {
        case JoinType.jtSquare: return Clipper2Lib.JoinType.Square;
        case JoinType.jtRound: return Clipper2Lib.JoinType.Round;
        default: return Clipper2Lib.JoinType.Miter;
      }
    }

    private static Clipper2Lib.EndType ToEndType(EndType endType)
    {
      switch (endType)
      {
        case EndType.etClosedLine: return Clipper2Lib.EndType.Joined;
        case EndType.etOpenButt: return Clipper2Lib.EndType.Butt;
        case EndType.etOpenSquare: return Clipper2Lib.EndType.Square;
        case EndType.etOpenRound: return Clipper2Lib.EndType.Round;
        default: return Clipper2Lib.EndType.Polygon;
      }
    }
  }
}
