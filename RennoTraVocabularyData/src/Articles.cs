/*
 * Keeps an unordered list of articles that can be looked up by position or by name. Membership
 * tests match by hash code rather than by value. Because Clone gives each copied article its
 * source's hash, Synchronize can pair every edited clone with its original, update it, add new
 * entries and drop those the clone no longer holds.
 */
using System;
using System.Collections;

namespace RennoTra.VocabularyData
{
    [Serializable]
    public class Articles : CollectionBase, ICloneable
	{
		private int HashCode = -1;
		#region Constructors

		public Articles()
		{
		}

		public Articles( Articles value )
		{
			this.AddRange( value );
		}

		public Articles( Article[] value )
		{
			this.AddRange( value );
		}

		#endregion

		#region Properties

		public Article this[int index]
		{
			get
			{
				return ( ( Article )List[index] );
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Returns the first article with that name, or null; the setter replaces only the first
		/// match and does nothing when none matches.
		/// </summary>
		public Article this[string name]
		{
			get
			{
				foreach( Article item in this )
				{
					if( item.Name == name )
					{
						return item;
					}
				}
				return null;
			}
			set
			{
				for( int i = 0; i < Count; i++ )
				{
					if( this[i].Name == name )
					{
						this[i] = value;
						return;
					}
				}
			}
		}

		#endregion

		#region Methods

		#region Edit

		public int Add( Article value )
		{
			return List.Add( value );
		}

		public void AddRange( Article[] value )
		{
			for( int i = 0; i < value.Length; i++ )
			{
				Add( value[i] );
			}
		}

		public void AddRange( Articles value )
		{
			for( int i = 0; i < value.Count; i++ )
			{
				Add( ( Article )value.List[i] );
			}
		}

		public void Insert( int index, Article value )
		{
			List.Insert( index, value );
		}

		public void Remove( Article value )
		{
			List.Remove( value );
		}

		#endregion

		#region Search
		
		/// <summary>
		/// Matches on the shared hash, so an article and its clone count as the same entry even
		/// after their values differ.
		/// </summary>
		public bool Contains( Article value )
		{
			foreach( Article item in this )
			{
				if( item.GetHashCode() == value.GetHashCode() )
				{
					return true;
				}
			}
			return false;
		}

		public int IndexOf( Article value )
		{
			for( int i = 0; i < Count; i++ )
			{
				if( this[i].GetHashCode() == value.GetHashCode() )
				{
					return i;
				}
			}
			return -1;
		}

		#endregion

		#region Synchronize

		public override int GetHashCode()
		{
			return HashCode == -1 ? base.GetHashCode() : HashCode;
		}

		/// <summary>
		/// Only the collection's own clone, which shares its hash, is merged. Example: with this
		/// list [A, B] and the clone [A', C], A is updated from A', C is added and B is removed,
		/// leaving [A, C] and returning true.
		/// </summary>
		public bool Synchronize( Articles clone )
		{
			if ( GetHashCode() != clone.GetHashCode() )
			{
				return false;
			}
			
			bool result = false;
			int index;
			foreach ( Article item in clone )
			{
				index = IndexOf( item );
				if ( index < 0 )
				{
					this.Add( item );
					result = true;
				}
				else if ( this[index].Synchronize( item ) )
				{
					result = true;
				};
			}
			for ( index = 0; index < Count; index++ )
			{
				if ( !clone.Contains ( this[index] ) )
				{
					this.RemoveAt( index );
					result = true;
					// Steps back after RemoveAt so the item that moved into this slot is checked
					// too.
					index--;
				}
			}
			return result;
		}

		#endregion

		#endregion

        #region ICloneable Members

        public object Clone()
        {
            Articles clone = new Articles();
            clone.HashCode = GetHashCode();
            foreach ( Article item in this )
            {
                clone.List.Add( item.Clone() );
            }
            return clone;
        }

        #endregion
    }
}
