/*
 * Keeps a typed list of Language objects that can be cloned and later merged back into its source.
 * Clone gives the copy the source list's hash code, and Synchronize goes ahead only when the two
 * hash codes are equal. Items are matched by GetHashCode rather than Equals, so an edited copy can
 * be folded back into the list it came from.
 */
using System;
using System.Collections;

namespace	RennoTra.VocabularyData
{	[Serializable()]
	public class Languages : CollectionBase, ICloneable
	{	private int			HashCode= -1;

		public Languages()
		{
		}

		public Languages ( Languages value )
		{	this.AddRange ( value );
		}

		public Languages ( Language[] value )
		{	this.AddRange ( value );
		}

		public Language	this [ int index ]
		{	get
			{	return ( Language ) this.List [ index ];
			}
			set 
			{	this.List [ index ] = value;
			}
		}

		public int Add ( Language value )
		{	return this.List.Add ( value );
		}

		public void AddRange ( Language[] value )
		{	for ( int i = 0; i < value.Length; i++ )
			{	this.Add ( value [ i ] );
			}
		}
		
		public void AddRange ( Languages value )
		{	for ( int i = 0; i < value.Count; i++ )
			{	this.Add ( ( Language ) value.List [ i ] );
			}
		}

		public void Insert ( int index, Language value )
		{	this.List.Insert ( index, value );
		}

		public void Remove ( Language value )
		{	this.List.Remove ( value );
		}

		/// <summary>
		/// Matches by hash code, not Equals, so a cloned item counts as present when it carries its
		/// source's hash code.
		/// </summary>
		public bool Contains ( Language value ) 
		{	foreach ( Language _lang in this )
			{	if ( _lang.GetHashCode() == value.GetHashCode() )
			    {	return true;
				}
			}
			return false;
		}
		
		public int IndexOf ( Language value ) 
		{	for ( int i = 0; i < this.Count; i++ )
			{	if ( this[i].GetHashCode() == value.GetHashCode() )
				{	return i;
				}
			}
			return -1;
		}

		public override int GetHashCode()
		{	if ( this.HashCode == -1 )
			{	return base.GetHashCode();
			}
			return this.HashCode;
		}

		public bool Synchronize ( Languages clone )
		{	if ( this.GetHashCode() != clone.GetHashCode() )
			{	return false;
			}
			bool	_changed= false;
			int		_i;
			// Items found by hash code are updated in place through Language.Synchronize. Clone
			// items with no match are added as the same instances, not as copies.
			foreach ( Language _lang in clone )
			{	_i= this.IndexOf(_lang);
				if ( _i<0 )
				{	this.Add ( _lang );
					_changed= true;
					continue;
				}
				if ( this[_i].Synchronize ( _lang ) )
				{	_changed= true;
				}
			}
			// Drops items the clone lacks. i-- checks again the slot the next item moved into:
			// removing index 1 of [A,B,C] moves C to index 1.
			for ( int i = 0; i < this.Count; i++ )
			{	if ( !clone.Contains ( this[i] ) )
				{	this.RemoveAt ( i );
					_changed= true;
					i--;
				}
			}
			return _changed;
		}

		public object Clone()
		{	Languages _langs= new Languages();
			// Giving the copy the source's hash code lets a later Synchronize on the source accept
			// this copy.
			_langs.HashCode= this.GetHashCode();
			foreach ( Language _lang in this )
			{	_langs.List.Add ( _lang.Clone() );
			}
			return _langs;
		}
	}
}
