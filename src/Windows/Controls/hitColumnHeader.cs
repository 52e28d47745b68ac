using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

#region hitColumnHeader

// A hitColumnHeader object stores information about a column of the list view,
// such as sort type information
namespace ZalsaVel.Windows.Controls 
{
	/// <summary>
	/// Represents a column (header) in a hitListView.
	/// </summary>
	/// <remarks>This class implements additional properties for the column header.</remarks>
	public class hitColumnHeader
	{
		#region Constructors and Destructors
		/// <summary>
		/// Initializes a new instance of the hitColumnHeader class.
		/// </summary>
		public hitColumnHeader()
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the hitColumnHeader class.
		/// </summary>
		///<param name="SortType">The sort type to use.</param>
		public hitColumnHeader(SortColumnType SortType)
		{
			// Alignment is fixed to Left here; the parameterless constructor leaves both SortType
			// and Alignment at their enum default values.
			_SortType = SortType;
            _Alignment = HorizontalAlignment.Left;
		}

		/// <summary>
		/// Initializes a new instance of the hitColumnHeader class.
		/// </summary>
		/// <param name="SortType">The sort type to use.</param>
		/// <param name="Alignment">The alignment of the column.</param>
		public hitColumnHeader (SortColumnType SortType, 
			HorizontalAlignment Alignment)
		{
			_SortType = SortType;
			_Alignment = Alignment;
		}

		#endregion

		#region Properties
		[Description("Set the sort type of the column.")]
		public SortColumnType SortType
		{
			get
			{
				return _SortType;
			}
			set
			{
				_SortType = value;
			}
		}

		[Description("Set the alignment of the column.")]
		public HorizontalAlignment Alignment
		{
			get
			{
				return _Alignment;
			}
			set
			{
				_Alignment=value;
			}
		}
		#endregion

		#region private members
		SortColumnType	_SortType;		
		HorizontalAlignment	_Alignment;
		#endregion
	}
    #endregion

    #region hitColumnHeaderCollection
    /// <summary>
    /// Represents a collection of header columns.
    /// </summary>
    public class hitColumnHeaderCollection : System.Collections.CollectionBase, ICloneable
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the hitColumnHeaderCollection class.
        /// </summary>
        public hitColumnHeaderCollection()
            : base()
        {

        }
        #endregion

        #region Public Methods

        /// Add a ColumnHeader to the collection.
        public hitColumnHeader Add(hitColumnHeader value)
        {
            // Returns the same instance that was passed in, so a caller can add a header and keep
            // using it in one step.
            this.List.Add(value);
            return value;
        }

        /// Add an array of ColumnHeader objects to the collection.
        public void AddRange(hitColumnHeader[] values)
        {
            // Headers are added in array order; a null array throws before anything is added.
            foreach (hitColumnHeader itm in values)
            {
                Add(itm);
            }
        }

        /// Remove a ColumnHeader from the collection.
        public void Remove(hitColumnHeader value)
        {
            this.List.Remove(value);
        }

        /// Add a ColumnHeader at a specified position in the collection.
        public void Insert(int index, hitColumnHeader value)
        {
            // Index may range from 0 to Count; Count appends at the end.
            this.List.Insert(index, value);
        }

        /// Find out if a ColumnHeader is already in the collection.
        public bool Contains(hitColumnHeader value)
        {
            return this.List.Contains(value);
        }

        /// Get the ColumnHeader object that is stored in a specified index of the collection.
        public hitColumnHeader this[int index]
        {
            get
            {
                // An empty collection yields null for any index, but once it holds items an index
                // outside 0..Count-1 throws instead of returning null.
                if (this.Count >= 1)
                {
                    return this.List[index] as hitColumnHeader;
                }
                else
                    return null;

            }
        }

        /// Get the index of a specific object within the collection
        public int IndexOf(hitColumnHeader value)
        {
            return this.List.IndexOf(value);
        }

        public object Clone()
        {
            // This is a shallow copy: the clone holds the same hitColumnHeader instances, so
            // changing SortType on one of its items also changes it here.
            hitColumnHeaderCollection clone = new hitColumnHeaderCollection();
            foreach (hitColumnHeader hch in List)
            {
                clone.Add(hch);
            }
            return clone;
        }
        #endregion
    }
    #endregion
}
