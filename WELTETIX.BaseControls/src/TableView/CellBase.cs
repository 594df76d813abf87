/*
 * Implements a table cell that reads values by position, formats them for display and runs editing
 * through its IData, while routing mouse, key and focus events to a collection of behaviors. A
 * cell is bound to an IDataView through BindToView before editing or invalidation. StartEdit and
 * EndEdit bracket an edit that the IData holds, and the edit start and end events are passed back
 * to the view.
 */
using System;
using System.Drawing;


namespace WELTETIX.BaseControls.TableView
{
	public class CellBase : ICell , ICloneable, ICellToolTip
	{
		/// <summary>
		/// Null until BindToView. StartEdit checks it, but Invalidate and the edit event methods
		/// use it directly.
		/// </summary>
		private IDataView m_DataView;
		private IVisual m_Visual;
		private IData m_Data;

		string m_ToolTipText;

		/// <summary>
		/// The copy constructor shares this collection rather than copying it. Every event handler
		/// below walks it in list order.
		/// </summary>
		BehaviorCollection m_Behavior = new BehaviorCollection();
				
		#region Public members
		/// <summary>
		/// Starts with a tooltip behavior, so a new default cell has one behavior.
		/// </summary>
		public CellBase()
		{
			m_Behavior.Add(new BehaviorToolTip());
		}

		/// <summary>
		/// Clones the visual but shares the source's Data object and behavior collection. The view
		/// binding and tooltip text are not carried over, so the copy starts unbound.
		/// </summary>
		public CellBase(CellBase Source)
		{
			if (Source.m_Visual != null)
				m_Visual = (IVisual)Source.m_Visual.Clone();
			else
				m_Visual = null;

			if (Source.m_Data != null)
				m_Data = Source.Data; 
			else
				m_Data = null;

			m_Behavior = Source.m_Behavior; 
		}

		public Object Clone()
		{
			return new CellBase(this);  
		}
		
		public IDataView DataView
		{
			get
			{	
				return m_DataView;
			}
		}

		public void BindToView(IDataView DataView)
		{
			m_DataView = DataView;
			OnAddToDataView(EventArgs.Empty);

		}

		public void UnBindFromView()
		{
			m_DataView = null;
			OnRemoveFromDataView(EventArgs.Empty);
		}

		public virtual object GetValue(Position Position)
		{	
			return null;
		}

		public virtual void SetValue(Position Position, object Value)
		{	
		}

		/// <summary>
		/// Formats through Data when it is present, else with ToString. A null value gives an empty
		/// string, and any exception is returned as "Error: " plus its message instead of
		/// propagating.
		/// </summary>
		public virtual string GetDisplayText(Position Position)
		{	
			try
			{
				object val = GetValue(Position);
				if (val == null)
					return "";

				if (Data == null)
					return val.ToString();

				return Data.ValueToDisplayString(val);
			}
			catch (Exception ex)
			{
				return "Error: " + ex.Message;
			}

		}

		public virtual Image GetDisplayImage(Position Position)
		{	
			return null;
		}

		public IVisual Visual
		{
			get
			{
				return m_Visual;
			}
			set
			{
				m_Visual = value;
			}
		}

		/// <summary>
		/// True only when every behavior allows focus, and an empty collection gives true. With
		/// three behaviors where the second returns false, the result is false and the third is not
		/// queried because &amp;&amp; short-circuits.
		/// </summary>
		public bool CanReceiveFocus
		{
			get
			{
				bool ret = true;
				for (int i=0; i<m_Behavior.Count; i++)
					ret = ret && m_Behavior[i].CanReceiveFocus  ;
				return ret;	
			}
		}

		/// <summary>
		/// A cell without a visual reports a zero size.
		/// </summary>
		public virtual Size GetRequiredSize(Position Position, System.Drawing.Graphics g)
		{
			if (Visual != null)
				return Visual.GetRequiredSize(g, this, Position).ToSize();
			else
				return new Size();		
		}

		public IData Data
		{
			get
			{
				return m_Data;  
			}
			set
			{
				m_Data = value;
			}
		}

		/// <summary>
		/// Delegates to Data. Without Data the getter returns false and the setter does nothing.
		/// </summary>
		public virtual bool EnableEdit
		{
			get
			{
				return (Data != null) && Data.EnableEdit;
			}
			set
			{
				if (Data != null)
					Data.EnableEdit = value;
			}

		}

		/// <summary>
		/// The guards must pass in turn: a bound view, Data present, not already editing this
		/// position, editing enabled, focus moved to Pos, and the EditStarting handlers not
		/// cancelling. Only then does Data begin the edit.
		/// </summary>
		public void StartEdit(Position Pos, object StartEditValue)
		{
			if ((DataView != null) && (Data != null))
			{
				if (!IsEditing(Pos))
				{
					if (Data.EnableEdit)
					{

						if (DataView.SetFocusCell(Pos))
						{
							PositionCancelEventArgs e = new PositionCancelEventArgs(Pos, this);
							OnEditStarting(e);
							if (!e.Cancel)
							{
								Data.InternalStartEdit(this, Pos, StartEditValue);      
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true when nothing is being edited. Otherwise it returns Data's result and raises
		/// EditEnded only when that result is true, carrying the Cancel flag.
		/// </summary>
		public bool EndEdit(bool Cancel)
		{
			if ((Data!= null) && Data.IsEditing)
			{
				// Read before ending the edit, because the event below reports the position that
				// was being edited.
				Position Pos = Data.EditPosition;

				bool ret = Data.InternalEndEdit(Cancel);
				if (ret)
				{
					PositionCancelEventArgs e = new PositionCancelEventArgs(Pos, this);
					e.Cancel = Cancel;
					OnEditEnded(e);
				}

				return ret;   
			}
			else
				return true;
		}

		/// <summary>
		/// True only for this exact cell instance at this position, since Data holds the single
		/// active edit.
		/// </summary>
		public bool IsEditing(Position Position)
		{
			return ((Data != null)
				&& (Data.IsEditing)
				&& ((Data.EditCell == this))
				&& (Data.EditPosition == Position)); 
		}

		/// <summary>
		/// Each of these handlers passes the event to every behavior in collection order.
		/// Subclasses that override them must call base to keep the behaviors working.
		/// </summary>
		public virtual void OnContextMenuPopUp(PositionContextMenuEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnContextMenuPopUp(e);     
		}

		public virtual void OnMouseDown(PositionMouseEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnMouseDown(e);
		}

		public virtual void OnMouseUp(PositionMouseEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnMouseUp(e);
		}

		public virtual void OnMouseMove(PositionMouseEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnMouseMove(e);
		}

		public virtual void OnMouseEnter(PositionEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnMouseEnter(e);
		}

		public virtual void OnMouseLeave(PositionEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnMouseLeave(e);
		}

		public virtual void OnKeyUp(PositionKeyEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnKeyUp(e);
		}

		public virtual void OnKeyDown(PositionKeyEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnKeyDown(e);
		}

		public virtual void OnKeyPress(PositionKeyPressEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnKeyPress(e);
		}

		public virtual void OnDoubleClick(PositionEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnDoubleClick(e);
		}

		public virtual void OnClick(PositionEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnClick(e);
		}

		public virtual void OnFocusLeaving(PositionCancelEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnFocusLeaving(e);
		}

		public virtual void OnFocusLeft(PositionEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnFocusLeft(e);
		}

		public virtual void OnFocusEntering(PositionCancelEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnFocusEntering(e);
		}

		public virtual void OnFocusEntered(PositionEventArgs e)
		{
			for (int i=0; i<m_Behavior.Count; i++)
				m_Behavior[i].OnFocusEntered(e); 
		}

		public virtual void OnValueChanged(PositionEventArgs e)
		{
		}

		/// <summary>
		/// StartEdit checks e.Cancel after this returns, so the view's handlers can stop the edit.
		/// </summary>
		public virtual void OnEditStarting(PositionCancelEventArgs e)
		{
			DataView.OnEditStarting(e);
		}

		public virtual void OnEditEnded(PositionCancelEventArgs e)
		{
			DataView.OnEditEnded(e);
		}

		public BehaviorCollection Behaviors
		{
			get
			{
				return m_Behavior;
			}
		}

		/// <summary>
		/// Requires a bound view. It asks the view to repaint this position.
		/// </summary>
		public void Invalidate(Position Position)
		{
			DataView.InvalidateCell(Position);  
		}
		#endregion

		#region Public - ToolTip
		public virtual string ToolTipText
		{
			get
			{
				return m_ToolTipText;
			}
			set
			{
				m_ToolTipText = value;
			}
		}

		/// <summary>
		/// Ignores the position, so every position that shares this cell gets the same text.
		/// </summary>
		public virtual string GetToolTipText(Position p_Position)
		{
			return m_ToolTipText;
		}
		#endregion

		#region Protected members
		/// <summary>
		/// Called after m_DataView is set, so overrides can read DataView. The remove hook runs
		/// after it has been cleared.
		/// </summary>
		protected virtual void OnAddToDataView(EventArgs e)
		{
		}

		protected virtual void OnRemoveFromDataView(EventArgs e)
		{
		}
		#endregion
	}
}
