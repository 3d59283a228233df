/*
 * Holds a phrase with its translation, and a typed list of phrases; both can be cloned and later
 * merged back into their source. Cloning a Phrase or Phrases copies the source's hash code into
 * the copy, so the hash lookups in Contains and IndexOf treat a copy as the same entry as its
 * source. Phrases.Synchronize merges a clone back. On a hash mismatch it returns false and changes
 * nothing. Otherwise it adds new entries, updates matched ones through Phrase.Synchronize and
 * removes entries the clone lacks, returning whether anything changed.
 */
using System;
using System.Collections;

namespace	RennoTra.VocabularyData
{	[Serializable()]
	public class Phrase : IComparable, ICloneable
	{
	
		private string m_Text = string.Empty;
		private string m_Translation = string.Empty;
		/// <summary>
		/// Set by Clone. A clone of a clone keeps the first source's hash code, because GetHashCode
		/// returns this stored value once it is set.
		/// </summary>
		private int	HashCode= -1;

		public Phrase()
		{
		}

		public Phrase( string text )
		{	this.Text = text;
		}

		public Phrase ( string text, string translation )
		{	this.Text = text;
			this.Translation = translation;
		}

		public string Text
		{	get
			{	return m_Text;
			}
			set
			{	m_Text = value;
			}
		}

		public string Translation
		{	get
			{	return m_Translation;
			}
			set
			{	m_Translation = value;
			}
		}

		/// <summary>
		/// HashCode -1 means "not a clone"; the object's own hash (negative too under Mono) is used then.
		/// </summary>
		public override int GetHashCode()
		{	if ( this.HashCode == -1 )
			{	return base.GetHashCode();
			}
			return this.HashCode;
		}

		/// <summary>
		/// Compares content (Text and Translation). This is separate from the hash code used to
		/// match entries in Phrases.
		/// </summary>
		public override bool Equals ( object obj )
		{	if ( obj is Phrase ) 
			{	Phrase _phrase= (Phrase) obj;
				if ( this.m_Text.Equals ( _phrase.m_Text ) && 
				     this.m_Translation.Equals ( _phrase.m_Translation ) )
				{	return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Returns false when both strings already match; otherwise copies them from the clone and
		/// returns true.
		/// </summary>
		public bool Synchronize ( Phrase clone )
		{	if ( this.Equals ( clone ) )
			{	return false;
			}
			this.m_Text= clone.m_Text;
			this.m_Translation= clone.m_Translation;
			return true;
		}

		/// <summary>
		/// Orders by Text only. A string argument is compared directly, and any other type gives
		/// -1.
		/// </summary>
		public int CompareTo ( object obj )
		{	if ( obj is string )
			{	return this.m_Text.CompareTo ( (string)obj );
			}
			if ( obj is Phrase )
			{	return this.m_Text.CompareTo ( ((Phrase)obj).m_Text );
			}
			return -1;
		}

		public object Clone()
		{	Phrase _phrase= new Phrase ( this.Text, this.Translation );
			// Example: a source whose hash code is 42 gives the copy HashCode 42, so IndexOf on
			// the source's list finds the source's slot for it.
			_phrase.HashCode= this.GetHashCode();
			return _phrase;
		}
	
	}

	[Serializable()]
	public class Phrases : CollectionBase, ICloneable
	{	private int	HashCode= -1;

		public Phrases()
		{
		}

		public Phrases ( Phrases value )
		{	this.AddRange ( value );
		}

		public Phrases ( Phrase[] value )
		{	this.AddRange ( value );
		}

		public Phrase	this [ int index ]
		{	get
			{	return ( Phrase ) this.List [ index ];
			}
			set 
			{	this.List [ index ] = value;
			}
		}

		public int Add ( Phrase value )
		{	return this.List.Add ( value );
		}

		public void AddRange ( Phrase[] value )
		{	for ( int i = 0; i < value.Length; i++ )
			{	this.Add ( value [ i ] );
			}
		}
		
		public void AddRange ( Phrases value )
		{	for ( int i = 0; i < value.Count; i++ )
			{	this.Add ( ( Phrase ) value.List [ i ] );
			}
		}

		public void Insert ( int index, Phrase value )
		{	this.List.Insert ( index, value );
		}

		public void Remove ( Phrase value )
		{	this.List.Remove ( value );
		}

		public bool Contains ( Phrase value ) 
		{	foreach ( Phrase _phrase in this )
			{	if ( _phrase.GetHashCode() == value.GetHashCode() )
			    {	return true;
				}
			}
			return false;
		}
		
		public int IndexOf ( Phrase value ) 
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

		public bool Synchronize ( Phrases clone )
		{	if ( this.GetHashCode() != clone.GetHashCode() )
			{	return false;
			}
			bool	_changed= false;
			int		_i;
			// Clone entries with no match are added as the clone's own instances, so they keep the
			// hash code they carry in the clone.
			foreach ( Phrase _phrase in clone )
			{	_i= this.IndexOf(_phrase);
				if ( _i<0 )
				{	this.Add ( _phrase );
					_changed= true;
					continue;
				}
				if ( this[_i].Synchronize ( _phrase ) )
				{	_changed= true;
				}
			}
			// i-- keeps the scan from skipping the entry that moves down into the removed slot.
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
		{	Phrases _phrases= new Phrases();
			// The copy takes this list's hash code, so this list's Synchronize accepts it later.
			_phrases.HashCode= this.GetHashCode();
			foreach ( Phrase _phrase in this )
			{	_phrases.List.Add ( _phrase.Clone() );
			}
			return _phrases;
		}
	}
}
