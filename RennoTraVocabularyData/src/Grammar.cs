/*
 * Keeps an unordered list of grammatical terms, addressable by position or by name. Terms are
 * matched by hash code, not by value. Clone copies each term and keeps its hash, so Synchronize
 * can map the edited copy back: matching terms are updated, new ones added and ones missing from
 * the copy removed.
 */
using System;
using System.Collections;

namespace RennoTra.VocabularyData
{
    [Serializable]
    public class Grammar : CollectionBase, ICloneable
	{
		private int HashCode = -1;
		#region Constructors

		public Grammar()
		{
		}

		public Grammar( Grammar value )
		{
			this.AddRange( value );
		}

		public Grammar( GrammaticalTerm[] value )
		{
			this.AddRange( value );
		}

		#endregion

		#region Properties

		public GrammaticalTerm this[int index]
		{
			get
			{
				return ( ( GrammaticalTerm )List[index] );
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Linear scan for the first term with that name, returning null when there is none.
		/// Setting a name that no term has changes nothing.
		/// </summary>
		public GrammaticalTerm this[string name]
		{
			get
			{
				foreach( GrammaticalTerm item in this )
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

		public int Add( GrammaticalTerm value )
		{
			return List.Add( value );
		}

		public void AddRange( GrammaticalTerm[] value )
		{
			for( int i = 0; i < value.Length; i++ )
			{
				Add( value[i] );
			}
		}

		public void AddRange( Grammar value )
		{
			for( int i = 0; i < value.Count; i++ )
			{
				Add( ( GrammaticalTerm )value.List[i] );
			}
		}

		public void Insert( int index, GrammaticalTerm value )
		{
			List.Insert( index, value );
		}

		public void Remove( GrammaticalTerm value )
		{
			List.Remove( value );
		}		

		#endregion

		#region Search
		
		/// <summary>
		/// Since clones inherit their source's hash, a term and its copy match here even when their
		/// names or descriptions differ.
		/// </summary>
		public bool Contains( GrammaticalTerm value )
		{
			foreach( GrammaticalTerm item in this )
			{
				if( item.GetHashCode() == value.GetHashCode() )
				{
					return true;
				}
			}
			return false;
		}

		public int IndexOf( GrammaticalTerm value )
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
		/// Returns false at once unless clone came from this collection's Clone. Example: this list
		/// [X, Y] and clone [X', Z] give X updated from X', Z appended and Y removed, returning
		/// true.
		/// </summary>
		public bool Synchronize( Grammar clone )
		{
			if ( GetHashCode() != clone.GetHashCode() )
			{
				return false;
			}
			
			bool result = false;
			int index;
			foreach ( GrammaticalTerm item in clone )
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
					// Re-examines the slot after a removal, as the next term shifted into it.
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
            Grammar clone = new Grammar();
            clone.HashCode = GetHashCode();
            foreach ( GrammaticalTerm item in this )
            {
                clone.List.Add( item.Clone() );
            }
            return clone;
        }

        #endregion
    }
}
