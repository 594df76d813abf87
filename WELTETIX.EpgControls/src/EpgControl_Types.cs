using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using WELTETIX.Misc.Util;

namespace WELTETIX.EpgControls
{
	/// <summary>
	/// Defines a position of cell in EpgControl.
	/// Position is set relatively to
	/// current ChannelLayout and TimeZone.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CellPosition
	{
		/// <summary>
		/// Value for empty CellPosition.
		/// </summary>
		public static CellPosition Empty = new CellPosition(-1, -1);

		public int ChannelIndex, EntryIndex;

		public CellPosition(int channelIndex, int entryIndex)
		{
			this.ChannelIndex = channelIndex;
			this.EntryIndex = entryIndex;
		}

		/// <summary>
		/// Gets true if current CellPosition is empty
		/// i.e. points to nowhere.
		/// </summary>
		public bool IsEmpty
		{
			// Empty requires both indices to be negative; a position with only one negative index
			// is not empty.
			get { return (ChannelIndex < 0) && (EntryIndex < 0); }
		}

		public override bool Equals(object obj)
		{
			// The unboxing cast throws for any object that is not a CellPosition, including null.
			CellPosition position = (CellPosition) obj;
			return (position.ChannelIndex == this.ChannelIndex) && (position.EntryIndex == this.EntryIndex);
		}

		public override int GetHashCode()
		{
			// Only the low 16 bits of each index are kept, channel in the high half and entry in
			// the low half. Indices that differ by 65536 give the same hash, which is allowed
			// because equal positions still hash equally.
			return ((this.ChannelIndex << 16) & unchecked((int)0xFFFF0000)) |
				(this.EntryIndex & 0xFFFF);
		}

		public static bool operator == (CellPosition left, CellPosition right)
		{
			return (left.ChannelIndex == right.ChannelIndex) && (left.EntryIndex == right.EntryIndex);
		}
	
		public static bool operator != (CellPosition left, CellPosition right)
		{
			return (left.ChannelIndex != right.ChannelIndex) || (left.EntryIndex != right.EntryIndex);
		}

		public override string ToString()
		{
			return String.Format("({0},{1})", ChannelIndex, EntryIndex);
		}
	}

	/// <summary>
	/// EventArgs class which is used with TimeRangeChangedEventHandler.
	/// </summary> 
	public class TimeRangeChangedEventArgs : EventArgs
	{
		private Range<DateTime> mTimeRange;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TimeRangeChangedEventArgs(Range<DateTime> timeRange)
		{
			mTimeRange = timeRange;
		}


		/// <summary>
		/// Gets new TimeRange.
		/// </summary>
		public Range<DateTime> TimeRange
		{
			get { return mTimeRange; }
		}
	}

	/// <summary>
	/// This class is used with EpgSourceSelector, and represents
	/// an entry which will be shown there.
	/// </summary>
	public class SourceEntry
	{
		private string mDisplayName;
		private Image mImage;
		private IEpgDataProvider mDataProvider;
		
		/// <summary>
		/// Contructor.
		/// </summary>
		public SourceEntry(string displayName, Image image)
		{
			mDisplayName = displayName;
			mImage = image;
		}

		
		/// <summary>
		/// Gets or sets display name for current source.
		/// </summary>
		public string DisplayName
		{
			get { return mDisplayName; }
			set { mDisplayName = value; }
		}

		/// <summary>
		/// Gets or sets image for current source.
		/// </summary>
		public Image Image
		{
			get { return mImage; }
			set { mImage = value; }
		}

		/// <summary>
		/// Overriden by derived class in order to let them
		/// provide their own user interface.
		/// </summary>
		public virtual Control View
		{
			// The base returns null, meaning the source has no view of its own.
			get { return null; }
		}

		/// <summary>
		/// Gets or sets source's IEpgDataProvider.
		/// </summary>
		public virtual IEpgDataProvider EpgDataProvider   
		{
			get { return mDataProvider; }
			set { mDataProvider = value; }
		}
		
		/// <summary>
		/// WillSelect.
		/// </summary>
		public virtual void WillSelect()
		{
		}

		/// <summary>
		/// WasSelected.
		/// </summary>
		public virtual void WasSelected()
		{
		}

		/// <summary>
		/// WillDeselect.
		/// </summary>
		public virtual void WillDeselect()
		{
		}

		/// <summary>
		/// WasDeselected.
		/// </summary>
		public virtual void WasDeselected()
		{
		}
	}

	/// <summary>
	/// SourceEntry-derived, provider of a full blown epg control.
	/// </summary>
	public class FullProgrammSourceEntry : SourceEntry
	{
		private EpgControl mView;

		/// <summary>
		/// Constructor.
		/// </summary>
		public FullProgrammSourceEntry(string displayName, Image image)
			:	base(displayName, image)
		{
		}

		public override IEpgDataProvider EpgDataProvider
		{
			set
			{
				base.EpgDataProvider = value;
				// An existing view is kept pointing at the new provider, so a provider set after
				// View was created still reaches it.
				if (mView != null) mView.EpgDataProvider = value;
			}
		}

		public override Control View
		{
			get
			{
				// Create new view, if not already done
				if (mView == null)
				{
					mView = new EpgControl();
					// The view is built lazily on first access and takes the provider current at
					// that moment.
					mView.EpgDataProvider = this.EpgDataProvider;
				}

				return mView;
			}
		}

		public override void WasSelected()
		{
		}

		public override void WasDeselected()
		{
			// Deselecting drops the cached view, so the next View access after reselection creates
			// a fresh EpgControl.
			mView = null;
		}
	}
}
