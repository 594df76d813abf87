using System;

namespace WELTETIX.BaseControls.GCellView
{
    /// <summary>
    /// Class that stores information about where a drag drop operation is
    /// occuring and what it is happening to.
    /// </summary>
    public class DragDropTestInfo : ICloneable
    {
        #region fields

        private int m_Index;
        private IGCell m_Cell;
        private DragDropFeedback m_Feedback;

        #endregion

        #region constructors

        /// <summary>
        /// Default constructor that sets the members to default values.
        /// </summary>
        public DragDropTestInfo()
        {
            // -1 marks that no cell index applies. The cell stays null and the feedback keeps the
            // enum's zero value.
            m_Index = -1;
        }

        /// <summary>
        /// Copy constructor that takes another instance of DragDropTestInfo and
        /// copies its contents to this instance.
        /// </summary>
        /// <param name="Info">An instance of DragDropTestInfo to be copied.</param>
        public DragDropTestInfo(DragDropTestInfo Info)
        {
            // Info must not be null; reading its properties would throw a NullReferenceException.
            // The cell reference is shared, not duplicated.
            m_Index = Info.Index;
            m_Cell = Info.Cell;
            m_Feedback = Info.DragDropFeedback;
        }

        /// <summary>
        /// Constructor that allows members to be set to specified values.
        /// </summary>
        /// <param name="Index">The index of the cell related to the drag position.</param>
        /// <param name="Cell">The reference of the cell related to the drag position.</param>
        /// <param name="Feedback">The feedback required based on the cell type and other conditions.</param>
        public DragDropTestInfo(int Index, IGCell Cell, DragDropFeedback Feedback)
        {
            // No range check is made here, so any index is accepted, including -1 to mark an
            // invalid index.
            m_Index = Index;
            m_Cell = Cell;
            m_Feedback = Feedback;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets/sets the index of the cell which is in the position used for the
        /// drag drop hittest.
        /// </summary>
        /// <remarks>
        /// A value of -1 denotes an invalid index.</remarks>
        public int Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }

        /// <summary>
        /// Gets/sets the reference of the cell that is in the position used for the
        /// drag drop hittest.
        /// </summary>
        /// <remarks>
        /// The cell reference is used to determine what should happen
        /// in the drag-drop operation when the mouse cursor reaches a
        /// specific location.</remarks>
        public IGCell Cell
        {
            get { return m_Cell; }
            set { m_Cell = value; }
        }

        /// <summary>
        /// Gets/sets the DragDropFeedback that will be provided to the user as visual
        /// cues on what is required from the drag-drop operation based on the
        /// current mouse cursor position.
        /// </summary>
        public DragDropFeedback DragDropFeedback
        {
            get { return m_Feedback; }
            set { m_Feedback = value; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Performs an equality comparison on a specified instance of DragDropTestInfo.
        /// </summary>
        /// <param name="A">An instance of DragDropTestInfo.</param>
        /// <param name="B">An instance of DragDropTestInfo.</param>
        /// <returns>Returns true if the specified instances are the same;
        /// otherwise, returns false.</returns>
        public static bool operator ==(DragDropTestInfo A, DragDropTestInfo B)
        {
            // if they are references to the same object in memory
            // then they are the same.
            if (object.ReferenceEquals(A, B))
                return true;

            // If either one is null at this stage then they cannot be the same
            if (object.ReferenceEquals(A, null) || object.ReferenceEquals(B, null))
                return false;

            // Cells are compared by reference through object, so any == overload on the cell type
            // is bypassed. Two distinct cell objects never match, even with equal contents, while
            // two null cells do match.
            return (A.Index == B.Index)
                && ((object)A.Cell == (object)B.Cell)
                && (A.DragDropFeedback == B.DragDropFeedback);
        }

        /// <summary>
        /// Performs an inequality comparison on a specified instance of DragDropTestInfo.
        /// </summary>
        /// <param name="A">An instance of DragDropTestInfo.</param>
        /// <param name="B">An instance of DragDropTestInfo</param>
        /// <returns>Returns true if the specified instances are not the same;
        /// otherwise, returns false.</returns>
        public static bool operator !=(DragDropTestInfo A, DragDropTestInfo B)
        {
            // Defined through == so that null operands and same-reference operands are handled
            // exactly as in equality.
            return !(A == B);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current
        /// System.Object.
        /// </summary>
        /// <returns>True if the specified System.Object is equal to the current
        /// System.Object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. GetHashCode is
        /// suitable for use in hashing algorithms and data structures like a hash
        /// table.
        /// </summary>
        /// <returns>Returns a hash code for the current System.Object.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a copy of this instance of DragDropTestInfo.
        /// </summary>
        /// <returns>Returns the copy of this instance.</returns>
        public object Clone()
        {
            // The copy shares the same cell object, so it compares equal to this instance under
            // ==. Equals still returns false for the pair, because Equals compares references.
            return new DragDropTestInfo(this);
        }

        #endregion
    }
}
