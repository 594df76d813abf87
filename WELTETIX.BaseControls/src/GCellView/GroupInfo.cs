/*
 * Holds the per-group state of a grouped cell view: the item list behind the group, its
 * identifiers, the collapsed flag, the grid size and the layout rectangles. The header and data
 * rectangles are derived from Bounds, HeaderHeight and DataHeight, with Collapsed and
 * HeaderVisible deciding which of them come out empty. MappedGroupInfo shows only chosen list
 * indexes: they are collected with AddMapIndex and fixed by UpdateMapping, which must run before
 * any lookup. GroupInfoList accepts only GroupInfo items and sorts them through CompareTo by
 * GroupSortIdentifier.
 */
using System;
using System.Drawing;
using System.Collections;

namespace WELTETIX.BaseControls.GCellView
{
	public class GroupInfo : IComparable
	{
		private object m_GroupIdentifier;
		private object m_GroupSortIdentifier;
		private string m_DisplayName;
		
		private bool m_bCanCollapse;
		private bool m_bCollapsed;
		
		/// <summary>
		/// Backing items; in the base class each item is one cell, in list order.
		/// </summary>
		private IList	m_List;
		private int		m_XCount;
		private int		m_YCount;
		
		private bool      m_HeaderVisible;
		/// <summary>
		/// Whole area of the group, with the header on top and the data area beneath it.
		/// </summary>
		private Rectangle m_Bounds;
		
		/// <summary>
		/// The stored value is kept even while the header is hidden; only the getter reports 0
		/// then.
		/// </summary>
		private int m_HeaderHeight;
		private int m_DataHeight;
		
		//
		// Constructors and Destructors
		//
		public GroupInfo( IList AList, object GroupIdentifier, object GroupSortIdentifier, string DisplayName, bool CanCollapse )
		{
			m_List = AList;
			m_GroupIdentifier = GroupIdentifier;
			m_GroupSortIdentifier = GroupSortIdentifier;
			m_DisplayName = DisplayName;
			
			m_bCanCollapse = CanCollapse;
		}
		
		
		//
		// Group Properties
		//
		public object GroupIdentifier
		{
			get	{ return m_GroupIdentifier; }
		}
		
		public object GroupSortIdentifier
		{
			get	{ return m_GroupSortIdentifier; }
		}
		
		public string DisplayName
		{
		    get { return m_DisplayName; }
		}

		public IList	List
		{
		    get { return m_List; }
		    set { m_List = value; }
		}
		
		/// <summary>
		/// In the base class positions and indexes are the same, so both mappings return their
		/// argument unchanged.
		/// </summary>
		public virtual int IndexToPosition( int Index )
		{
		    return Index;
		}
		
		public virtual int PositionToIndex( int Position )
		{
		    return Position;
		}
		
		public int CellsX
		{
		    get { return m_XCount; }
		    set { m_XCount = value; }
		}
		
		public int CellsY
		{
		    get { return m_YCount; }
		    set { m_YCount = value; }
		}
		
		public virtual int CellCount
		{
			// A null list yields 0 cells rather than an exception.
			get
			{
				if ( m_List != null )
				    return m_List.Count;
				
				return 0;
			}
		}
		
		public bool Collapsed
		{
		    get { return m_bCollapsed; }
		    set { m_bCollapsed = value; }
		}
		
		public virtual bool HeaderVisible
		{
		    get { return m_HeaderVisible; }
		    set { m_HeaderVisible = value; }
		}
		
		public Rectangle Bounds
		{
			get	{ return m_Bounds; }
			set	{ m_Bounds = value; }
		}
		
		public int HeaderHeight
		{
			// Returning 0 for a hidden header lets callers add HeaderHeight and DataHeight without
			// checking visibility.
			get
			{
				if ( !HeaderVisible )
				    return 0;
				
				return m_HeaderHeight;
			}
			set	{ m_HeaderHeight = value; }
		}
		
		public int DataHeight
		{
		    get { return m_DataHeight; }
		    set { m_DataHeight = value; }
		}
		
		public Rectangle HeaderRectangle
		{
			// This ignores Collapsed, so a collapsed group still reports its header area.
			get
			{
				if ( HeaderVisible )
				    return new Rectangle( m_Bounds.X, m_Bounds.Y, m_Bounds.Width, m_HeaderHeight );
				
				return Rectangle.Empty;
			}
		}
		
		public Rectangle DataRectangle
		{
			// Example: Bounds (0,0,200,100), header 20 and data 80 give (0,20,200,80); with the
			// header hidden the whole Bounds is returned and DataHeight is ignored.
			get
			{
				if ( Collapsed )
				    return Rectangle.Empty;
				
				if ( HeaderVisible )
				    return new Rectangle( m_Bounds.X, m_Bounds.Y + m_HeaderHeight, m_Bounds.Width, m_DataHeight );
				
				return m_Bounds;
			}
		}
		
		public virtual bool ContainsIndex( int Index )
		{
		    // Valid indexes are 0 to CellCount - 1.
		    return ( Index >= 0 && Index < CellCount );
		}
		
		/// <summary>
		/// Groups whose own sort identifier is not IComparable count as equal to every other group;
		/// otherwise the other group's identifier must be of a type that this comparer accepts.
		/// </summary>
		public int CompareTo( object obj )
		{
			GroupInfo gi = obj as GroupInfo;

			if ( gi == null )
				throw new ArgumentException();

			IComparable c = m_GroupSortIdentifier as IComparable;

			if ( c != null )
				return c.CompareTo( gi.GroupSortIdentifier );

			return 0;
		}
	}
	
	/// <summary>
	/// A group whose cells are a chosen subset of list indexes, where cell position p shows list
	/// index m_Position2Index[p]; its header is always visible, whatever the base setter stores.
	/// </summary>
	public class MappedGroupInfo : GroupInfo
	{
	    /// <summary>
	    /// Null until the first UpdateMapping, and IndexToPosition and PositionToIndex depend on
	    /// it.
	    /// </summary>
	    int[] m_Position2Index;
	    
	    /// <summary>
	    /// Staging buffer for AddMapIndex; it stays invisible to lookups until UpdateMapping.
	    /// </summary>
	    ArrayList m_TempMap = new ArrayList();
	    
    	public MappedGroupInfo( IList AList, object GroupIdentifier, object GroupSortIdentifier, string DisplayName, bool CanCollapse ) : base( AList, GroupIdentifier, GroupSortIdentifier, DisplayName, CanCollapse )
		{
		}
    	
	    public override bool HeaderVisible
	    {
		    get { return true; }
	    }
	    
	    public override int CellCount
		{
			get
			{
			    // Counts the mapped indexes, not the list items, and gives 0 before the first
			    // UpdateMapping.
			    if ( m_Position2Index != null )
			        return m_Position2Index.Length;
				
				return 0;
			}
		}
	    
	    public override bool ContainsIndex( int Index )
	    {
		    return ( IndexToPosition( Index ) != -1 );
	    }
	    
	    public void AddMapIndex( int Index )
	    {
	        m_TempMap.Add( Index );
	    }
	    
	    public void UpdateMapping()
	    {
	        // Example: AddMapIndex(5) then AddMapIndex(2) gives position 0 → index 5 and position
	        // 1 → index 2; clearing the buffer makes the next batch build a fresh mapping.
	        m_Position2Index = (int[]) m_TempMap.ToArray( typeof( int ) );
	        m_TempMap.Clear();
	    }
	    
	    public override int IndexToPosition( int Index )
	    {
	        // Linear scan that returns the first position holding Index, or -1 when no position
	        // does.
	        for ( int Position = 0; Position < m_Position2Index.Length; Position++ )
	        {
	            if ( m_Position2Index[ Position ] == Index )
					return Position;
		    }
			
	        return -1;
	    }
	    
	    public override int PositionToIndex( int Position )
	    {
	        // There is no range check, so a position outside 0 to CellCount - 1 throws
	        // IndexOutOfRangeException.
	        return m_Position2Index[ Position ];
	    }
	}
	
	/// <summary>
	/// A typed collection of GroupInfo objects.
	/// </summary>
	public class GroupInfoList : System.Collections.CollectionBase
	{
		public GroupInfo this[ int index ]
		{
			get
			{
				return ( (GroupInfo ) List[index] );
			}

			set
			{
				List[index] = value;
			}
		}

		public int Add( GroupInfo value )
		{
			return ( List.Add( value ) );
		}

		public void AddRange( ICollection Collection )
		{
		    // The foreach casts each element, so a non-GroupInfo element throws
		    // InvalidCastException when it is reached, after the earlier elements were already
		    // added.
		    foreach (GroupInfo gi in Collection)
				List.Add( gi );
		}
		
		public int IndexOf( GroupInfo value )
		{
			return ( List.IndexOf( value ) );
		}

		public int IndexOfGroupIdentifier( object Identifier )
		{
		    // Uses Identifier's own CompareTo against each group's GroupIdentifier and returns the
		    // first match; a non-IComparable identifier always gives -1.
		    if ( Identifier is IComparable )
		    {
		        for ( int i = 0; i < List.Count; i++ )
		        {
		            if ( ( (IComparable) Identifier ).CompareTo( this[ i ].GroupIdentifier ) == 0 )
		                return i;
		        }
		    }
		    
		    return -1;
		}
		
		public void Insert( int index, GroupInfo value )
		{
			List.Insert( index, value );
		}

		public void Remove( GroupInfo value )
		{
			List.Remove( value );
		}

		public bool Contains( GroupInfo value )
		{
			// If value is not of type GroupInfo, this will return false.
			return ( List.Contains( value ) );
		}

		protected override void OnInsert( int index, Object value )
		{
			// CollectionBase calls these hooks on its List operations, so only GroupInfo objects
			// or their subclasses get in.
			if( !typeof( GroupInfo ).IsAssignableFrom( value.GetType() ) )
				throw new ArgumentException( "value must be of type GroupInfo.", "value" );
		}

		protected override void OnRemove( int index, Object value )
		{
			if( !typeof( GroupInfo ).IsAssignableFrom( value.GetType() ) )
				throw new ArgumentException( "value must be of type GroupInfo.", "value" );
		}

		protected override void OnSet( int index, Object oldValue, Object newValue )
		{
			if( !typeof( GroupInfo ).IsAssignableFrom( newValue.GetType() ) )
				throw new ArgumentException( "newValue must be of type GroupInfo.", "newValue" );
		}

		protected override void OnValidate( Object value )
		{
			if( !typeof( GroupInfo ).IsAssignableFrom( value.GetType() ) )
				throw new ArgumentException( "value must be of type GroupInfo." );
		}
		
		/// <summary>
		/// Sorts the list.
		/// </summary>
		public void Sort()
		{
		    // Sorts InnerList directly, so the On* hooks do not run; the order is ascending by
		    // GroupSortIdentifier through GroupInfo.CompareTo.
		    InnerList.Sort();
		}
	}
}
