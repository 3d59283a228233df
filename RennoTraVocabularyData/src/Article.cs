/*
 * Holds a name and description pair that orders by name and counts as equal only when both strings
 * match. A clone keeps its source's hash code, so a collection can later tell which original an
 * edited clone belongs to and copy its values back with Synchronize.
 */
using System;

namespace RennoTra.VocabularyData
{
    [Serializable]
	public class Article : IComparable, ICloneable
	{
		private string	m_Name;
		private string	m_Description;

		/// <summary>
		/// -1 means no hash was inherited, so GetHashCode falls back to the object's own identity
		/// hash; Clone sets it to the source's hash.
		/// </summary>
		private int HashCode = -1;

		#region Constructors

		public Article()
		{
		}

		public Article( string Name )
		{
			this.Name = Name;
		}

		public Article( string Name, string Description )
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
			if ( obj is Article )
			{
				Article article = ( Article )obj;
				// Compared with string.Equals, as the default and one-argument constructors leave
				// Description unset.
				if ( string.Equals( m_Name, article.m_Name ) &&
					string.Equals( m_Description, article.m_Description ) )
				{
					return true;
				}
				return false;
			}
			return false;
		}
		/// <summary>
		/// Copies both fields from the other article unless they already match, and returns whether
		/// anything changed.
		/// </summary>
		public bool Synchronize( Article clone )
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
        /// Orders by Name against either a string or another article; any other argument yields -1.
        /// </summary>
        public int CompareTo( object obj )
        {
            if ( obj is string )
            {
                return m_Name.CompareTo( obj );
            }
            if ( obj is Article )
            {
                return m_Name.CompareTo( ( ( Article )obj ).m_Name );
            }
            return -1;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            Article clone = new Article( Name, Description );
            clone.HashCode = this.GetHashCode();
            return clone;
        }

        #endregion
	}
}
