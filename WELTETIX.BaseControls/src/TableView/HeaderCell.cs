/*
 * A header cell for the table that stores its display text as its value and is built with a header
 * visual and context-menu and unselectable behaviors, plus sorting only when marked sortable. Its
 * context menu comes from the owning data view when that view is a table view.
 */
using System.Windows.Forms;

namespace WELTETIX.BaseControls.TableView
{
  public class HeaderCell : CellBase, ICellContextMenu
  {
    private string          m_DisplayText;
    private bool            m_bSortable;
    //-------------------------------------------------------------------------
    public HeaderCell() : this((string)null, false)
    {
    }
    //-------------------------------------------------------------------------
    public HeaderCell(string DisplayText, bool bSortable)
    {
      m_DisplayText = DisplayText;
      m_bSortable = bSortable;
      Visual = new VisualHeader(m_bSortable);
      Behaviors.Add(new BehaviorContextMenu());
      Behaviors.Add(new BehaviorUnSelectable());
      // The sort behavior is added only for sortable headers, matching the flag passed to the
      // header visual.
      if (m_bSortable)
      {
        Behaviors.Add(new BehaviorSort());
      }
    }
    //-------------------------------------------------------------------------
    public HeaderCell(string DisplayText) : this(DisplayText, false)
    {
    }
    //-------------------------------------------------------------------------
    public HeaderCell(HeaderCell Source) : base(Source)
    {
      m_DisplayText = Source.m_DisplayText;
      m_bSortable = Source.m_bSortable;
    }
    //-------------------------------------------------------------------------
    public override object GetValue(Position Position)
    {
      // Position is ignored, so every position reads the same text.
      return m_DisplayText;
    }
    //-------------------------------------------------------------------------
    public override void SetValue(Position Position, object Value)
    {
      // Any non-string value, such as 5, sets the text to null.
      m_DisplayText = Value as string;
    }
    //-------------------------------------------------------------------------
    public GalrozaMenuItemList GetContextMenu(Position Position)
    {
      ITableView TableView = this.DataView as ITableView;

      // When the data view is not an ITableView, null is returned and no menu is offered.
      if (TableView != null)
      {
        return TableView.GetShowHideColumnMenu();
      }
      return (null);
    }
  }
}
