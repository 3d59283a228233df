/*
 * Describes a grammatical term by name and description; terms order by name and are equal when
 * both strings match. Clone keeps the source's hash code, which lets Grammar pair an edited copy
 * with its original and copy the edits back through Synchronize.
 */
using System;

namespace RennoTra.VocabularyData
{
    [Serializable]
	public class GrammaticalTerm : IComparable, ICloneable
	{
		private string	m_Name;
		private string	m_Description;

		/// <summary>
		/// Stays -1 for terms built directly, which then use the object's identity hash; clones
		/// receive their source's value.
		/// </summary>
		private int HashCode = -1;

		#region Constructors

		public GrammaticalTerm()
		{
		}

		public GrammaticalTerm( string Name )
		{
			this.Name = Name;
		}

		public GrammaticalTerm( string Name, string Description )
		{
			this.Name = Name;
			this.Description = Description;
		}

		#endregion

		#region Properties

		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}

		public string Description
		{
			get
			{
				return m_Description;
			}
			set
			{
				m_Description = value;
			}
		}

		#endregion

		#region Methods

		public override int GetHashCode()
		{
			return HashCode == -1 ? base.GetHashCode() : HashCode;
		}

		public override bool Equals( Object obj )
		{
			if ( obj is GrammaticalTerm )
			{
				GrammaticalTerm g = ( GrammaticalTerm )obj;
				// Compared with string.Equals, as the shorter constructors leave Name or Description
				// unset.
				if ( string.Equals( m_Name, g.m_Name ) &&
					string.Equals( m_Description, g.m_Description ) )
				{
					return true;
				}
				return false;
			}
			return false;
		}
		/// <summary>
		/// Overwrites the name and description from the other term only if they differ, and reports
		/// whether it did.
		/// </summary>
		public bool Synchronize( GrammaticalTerm clone )
		{
			if ( Equals( clone ) )
			{
				return false;
			}
			m_Name = clone.m_Name;
			m_Description = clone.m_Description;
			return true;
		}

		#endregion

        #region IComparable Members

        /// <summary>
        /// Works with a string or another term; any other argument yields -1.
        /// </summary>
        public int CompareTo( object obj )
        {
            if ( obj is string )
            {
                return m_Name.CompareTo( obj );
            }
            if ( obj is GrammaticalTerm )
            {
                return m_Name.CompareTo( ( ( GrammaticalTerm )obj ).m_Name );
            }
            return -1;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            GrammaticalTerm clone = new GrammaticalTerm( Name, Description );
            clone.HashCode = GetHashCode();
            return clone;
        }

        #endregion
	}
}
