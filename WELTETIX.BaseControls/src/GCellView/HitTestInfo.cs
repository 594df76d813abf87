/*
 * Carries the outcome of a hit test on a cell view as immutable values set once in the
 * constructor: an index, a position, the hit cell, a point and whether the cell is a data cell.
 */
using System;
using System.Drawing;

namespace WELTETIX.BaseControls.GCellView
{
  public class HitTestInfo
  {
    private int m_HitIndex;
    private int m_HitPosition;
    private IGCell m_Cell;
    private Point m_CellPoint;
    private bool m_IsDataCell;

    /// <summary>
    /// The default instance holds index -1, so IsHit is false; it has no cell, an empty point and
    /// IsDataCell true.
    /// </summary>
    public HitTestInfo()
      : this(-1, -1, null, Point.Empty, true)
    {
    }

    public HitTestInfo(int Index, int Position, IGCell Cell, Point CellPoint, bool IsDataCell)
    {
      m_HitIndex    = Index;
      m_HitPosition = Position;
      m_Cell        = Cell;
      m_CellPoint   = CellPoint;
      m_IsDataCell  = IsDataCell;
    }

    /// <summary>
    /// Any non-negative index counts as a hit, including 0; only negative values mean a miss.
    /// </summary>
    public bool IsHit
    {
      get {return m_HitIndex >= 0;}
    }

    public int Index
    {
      get {return m_HitIndex;}
    }

    public int Position
    {
      get {return m_HitPosition;}
    }

    public IGCell Cell
    {
      get {return m_Cell;}
    }

    public Point CellPoint
    {
      get {return m_CellPoint;}
    }
    public bool IsDataCell
    {
      get {return m_IsDataCell;}
    }
  }
}
