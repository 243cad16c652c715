/*
 * Defines the data holders a polygon clipper uses: a result tree that keeps every node in a flat
 * list alongside its child hierarchy, a comparer that orders intersection records by Y, and small
 * linked-list nodes for minima, scanbeams, maxima, output points and joins. The node classes carry
 * only fields; the logic that fills and walks them lives elsewhere.
 */
using System.Collections.Generic;
using cInt = System.Int64;

namespace ClipperLib
{
  public class PolyTree : PolyNode
  {
    /// <summary>
    /// Flat list of every node placed in the tree, separate from the nested m_Childs hierarchy;
    /// Total counts from this list.
    /// </summary>
    internal List<PolyNode> m_AllPolys = new List<PolyNode>();

    /// <summary>
    /// Each slot is set to null before the list is cleared, and then only the top-level child list
    /// is emptied.
    /// </summary>
    public void Clear()
    {
      for (var i = 0; i < m_AllPolys.Count; i++)
        m_AllPolys[i] = null;
      m_AllPolys.Clear();
      m_Childs.Clear();
    }

    public PolyNode GetFirst()
    {
      return m_Childs.Count > 0 ? m_Childs[0] : null;
    }

    public int Total
    {
      get
      {
        // Example: five nodes in the flat list, and the first top-level child is not the first
        // listed node, gives a Total of 4.
        var result = m_AllPolys.Count;
        //with negative offsets, ignore the hidden outer polygon ...
        if (result > 0 && m_Childs[0] != m_AllPolys[0]) result--;
        return result;
      }
    }
  }

  public class IntersectNode
  {
    internal TEdge Edge1;
    internal TEdge Edge2;
    internal IntPoint Pt;
  }

  public class MyIntersectNodeSort : System.Collections.Generic.IComparer<IntersectNode>
  {
    /// <summary>
    /// Sorts by descending Y: node1.Y = 10 and node2.Y = 3 gives i = -7, so node1 comes first. The
    /// long difference is reduced to -1, 0 or 1 because it cannot be returned as an int directly.
    /// </summary>
    public int Compare(IntersectNode node1, IntersectNode node2)
    {
      var i = node2.Pt.Y - node1.Pt.Y;
      if (i > 0) return 1;
      if (i < 0) return -1;
      return 0;
    }
  }
  //------------------------------------------------------------------------------
  //------------------------------------------------------------------------------

  internal class LocalMinima
  {
    internal cInt Y;
    internal TEdge LeftBound;
    internal TEdge RightBound;
    internal LocalMinima Next;
  }

  //------------------------------------------------------------------------------
  //------------------------------------------------------------------------------

  internal class Scanbeam
  {
    internal cInt Y;
    internal Scanbeam Next;
  }

  //------------------------------------------------------------------------------
  //------------------------------------------------------------------------------

  internal class Maxima
  {
    internal cInt X;
    internal Maxima Next;
    /// <summary>
    /// Prev and Next make this a doubly linked list.
    /// </summary>
    internal Maxima Prev;
  }

  //------------------------------------------------------------------------------
  //------------------------------------------------------------------------------

  internal class OutPt
  {
    internal int Idx;
    internal IntPoint Pt;
    internal OutPt Next;
    internal OutPt Prev;
  }

  //------------------------------------------------------------------------------
  //------------------------------------------------------------------------------

  internal class Join
  {
    internal OutPt OutPt1;
    internal OutPt OutPt2;
    internal IntPoint OffPt;
  }
}
