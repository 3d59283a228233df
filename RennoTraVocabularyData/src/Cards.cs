/*
 * Keeps cards sorted by direction and word. When synchronizing, it keeps each direct card and the
 * inverse cards named by its translations in step, so adding, updating or removing a card on one
 * side rewrites its mirror entries on the other. Lookups use a binary search that returns either
 * the match or the insertion point. Portions are non-synchronizing subsets that hold references to
 * cards of this list, chosen at random among cards that have no statistics or too low a test
 * score, and testing variants are drawn at random from a portion.
 */
using System;
using System.Collections;

namespace RennoTra.VocabularyData
{
    [Serializable]
    public class Cards : CollectionBase
	{
		private Cards m_Portion;
		/// <summary>
		/// When false, Add, Update and Remove leave mirror cards alone; portions and lookup results
		/// use this so that gathering cards into them never creates or deletes mirrors.
		/// </summary>
		private bool toSynchronize = true;

		public Cards()
		{
		}

		public Cards( bool IsSynchronized )
		{
			toSynchronize = IsSynchronized;
		}

		/// <summary>
		/// Copies go through Add, so they are sorted, and a card with the same direction and word
		/// as one already present is merged rather than added. Mirrors are built as well.
		/// </summary>
		public Cards( Cards value )
		{
			AddRange( value );
		}

		public Cards( Card[] value )
		{
			AddRange( value );
		}

		#region Properties

		public Card this[int index]
		{
			get
			{
				return ( ( Card )List[index] );
			}
			set
			{
				List[index] = value;
			}
		}

		#endregion
		
		#region Portions

		public Cards Portion
		{
			get
			{
				if( m_Portion == null )
				{
					m_Portion = new Cards( false );
				}
				return m_Portion;
			}
			set
			{
				m_Portion = value;
			}
		}

		/// <summary>
		/// Picks up to count cards at random from the direct cards and returns them together with
		/// the inverse cards of their translations. A card qualifies when stat has no entry for it
		/// in lang, or when its Testing bonus sum minus its penalty sum is below score.
		/// </summary>
		public Cards CreatePortion( Language lang, Statistics stat, int count, int score )
		{
			Cards portion = new Cards( false );

			Random random = new Random( DateTime.Now.Millisecond );
			Cards cards = GetCards( TranslationDirections.Direct );
			int current_count = 0;
			int start_index;
			int index;
			bool loop;
			Card card;
			StatItems item;
			Card available;
			int available_index;
			// Only picked cards count toward count; the inverse cards added alongside them do not,
			// so the result can hold more than count cards.
			while ( current_count < count && current_count < cards.Count )
			{
				// Each pass starts at a random card and walks forward, wrapping to zero, until it
				// adds one card or returns to the start.
				start_index = random.Next( 0, cards.Count );
				index = start_index;
				loop = false;
				while ( !loop )
				{
					card = this[index];
					item = stat[lang, card];
					if ( item == null )
					{
						if ( portion.GetCard( card ) < 0 )
						{
							portion.Add( card );
							current_count++;
							// Brings in each inverse card named by a translation, when this list
							// has it and the portion does not yet, so the portion covers both
							// directions.
							foreach ( Translation translation in card.Translations )
							{
								available = new Card( TranslationDirections.Inverse, translation.Text );
								if ( portion.GetCard( available ) < 0 )
								{
									available_index = GetCard( available );
									if ( available_index >= 0 )
									{
										portion.Add( this[available_index] );
									}
								}
							}
							break;
						}
					}
					else
					{
						// Example: bonus 5, penalty 2 and score 4 give 3 < 4, so the card is still
						// picked.
						if ( item.Sum( "Testing", "Bonus" ) - item.Sum( "Testing", "Penalty" ) < score )
						{
							if ( portion.GetCard( card ) < 0 )
							{
								portion.Add( card );
								current_count++;
								foreach ( Translation translation in card.Translations )
								{
									available = new Card( TranslationDirections.Inverse, translation.Text );
									if ( portion.GetCard( available ) < 0 )
									{
										available_index = GetCard( available );
										if ( available_index >= 0 )
										{
											portion.Add( this[available_index] );
										}
									}
								}
								break;
							}
						}
					}
					index++;
					if ( index == cards.Count )
					{
						index = 0;
					}
					// A full lap without adding a card means none qualify, so the outer loop stops
					// early.
					if ( index == start_index )
					{
						loop = true;
					}
				}
				if ( loop )
				{
					break;
				}
			}

			return portion;
		}

		/// <summary>
		/// Tops up an existing portion in place, using the same selection rule as CreatePortion,
		/// until it holds count direct cards. Returns it unchanged when it already has enough.
		/// </summary>
		public Cards RestorePortion( Language lang, Cards portion, Statistics stat, int count, int score )
		{
			// Only direct cards count, since the portion also holds the inverse cards added with
			// them.
			int portion_count = portion.GetCards( TranslationDirections.Direct ).Count;
			if ( portion_count >= count )
			{
				return portion;
			}

			Random random = new Random( DateTime.Now.Millisecond );
			Cards cards = GetCards( TranslationDirections.Direct );
			int start_index;
			int index;
			bool loop;
			Card card;
			StatItems item;
			Card available;
			int available_index;
			while ( portion_count < count && portion_count < cards.Count )
			{
				start_index = random.Next( 0, cards.Count );
				index = start_index;
				loop = false;
				while ( !loop )
				{
					card = this[index];
					item = stat[lang, card];
					if ( item == null )
					{
						if ( portion.GetCard( card ) < 0 )
						{
							portion.Add( card );
							portion_count++;
							foreach ( Translation translation in card.Translations )
							{
								available = new Card( TranslationDirections.Inverse, translation.Text );
								if ( portion.GetCard( available ) < 0 )
								{
									available_index = GetCard( available );
									if ( available_index >= 0 )
									{
										portion.Add( this[available_index] );
									}
								}
							}
							break;
						}
					}
					else
					{
						if ( item.Sum( "Testing", "Bonus" ) - item.Sum( "Testing", "Penalty" ) < score )
						{
							if ( portion.GetCard( card ) < 0 )
							{
								portion.Add( card );
								portion_count++;
								foreach ( Translation translation in card.Translations )
								{
									available = new Card( TranslationDirections.Inverse, translation.Text );
									if ( portion.GetCard( available ) < 0 )
									{
										available_index = GetCard( available );
										if ( available_index >= 0 )
										{
											portion.Add( this[available_index] );
										}
									}
								}
								break;
							}
						}
					}
					index++;
					if ( index == cards.Count )
					{
						index = 0;
					}
					if ( index == start_index )
					{
						loop = true;
					}
				}
				if ( loop )
				{
					break;
				}
			}
			
			return portion;
		}

		#endregion

		#region Testing variants

		/// <summary>
		/// Returns up to count distinct cards of the given direction, drawn at random from the
		/// portion, or an empty collection when portion is null.
		/// </summary>
		public Cards GetTestingVariants( Cards portion, TranslationDirections direction, int count )
		{
			Cards variants = new Cards( false );

			if ( portion == null )
			{
				return variants;
			}

			Cards portion_cards = portion.GetCards( direction );

			Random random = new Random( DateTime.Now.Millisecond );
			int start_index;
			int index;
			bool loop;
			Card card;
			while ( variants.Count < count && variants.Count < portion_cards.Count )
			{
				start_index = random.Next( 0, portion_cards.Count );
				index = start_index;
				loop = false;
				while ( !loop )
				{
					card = portion_cards[index];
					if ( variants.GetCard( card ) < 0 )
					{
						variants.Add( card );
						break;
					}
					index++;
					if ( index == portion_cards.Count )
					{
						index = 0;
					}
					if ( index == start_index )
					{
						loop = true;
					}
				}
				if ( loop )
				{
					break;
				}
			}
			return variants;
		}

		#endregion

		#region Methods

		#region Edit

		/// <summary>
		/// Finds the card's sorted position with BinarySearch. A position outside the list appends
		/// the card. If the card at that position has the same direction and word, the new card is
		/// not added, and when synchronizing its contents are merged into the stored card.
		/// Otherwise the card is inserted there. Returns the position used.
		/// </summary>
		public int Add( Card value )
		{
			int index = BinarySearch( value );
			if ( ( index < 0 ) || ( index >= Count ) )
			{
				index = List.Add( value );
				if ( toSynchronize )
				{
					SynchronizeOnAdd( value );
				}
			}
			else
			{
				if ( this[index].CompareTo( value ) == 0 )
				{
					if ( toSynchronize )
					{
						SynchronizeOnUpdate( index, value );
					}
				}
				else
				{
					List.Insert( index, value );
					if ( toSynchronize )
					{
						SynchronizeOnAdd( value );
					}
				}
			}
			return index;
		}

		/// <summary>
		/// Mirrors the edit (without synchronizing, copies it from the card's clone), then re-sorts
		/// the changed card, because its word may have changed its position.
		/// </summary>
		public int Update( int index, Card card )
		{
			if ( !this[index].Equals( card ) )
			{
				// The stored card is edited in place and then moved, so the returned index is its
				// new sorted position; a card equal to the stored one leaves the index unchanged.
				Card clone = this[index];
				if ( toSynchronize )
				{
					SynchronizeOnUpdate( index, card );
				}
				else
				{
					clone.Synchronize( card );
				}
				List.Remove( clone );
				index = BinarySearch( clone );
				if ( ( index < 0 ) || ( index >= Count ) )
				{
					index = List.Add( clone );
				}
				else
				{
					List.Insert( index, clone );
				}
			}
			return index;
		}

		public void AddRange( Card[] value )
		{
			for( int i = 0; i < value.Length; i++ )
			{
				this.Add( value[i] );
			}
		}

		public void AddRange( Cards value )
		{
			for( int i = 0; i < value.Count; i++ )
			{
				Add( value[i] );
			}
		}

		public void Remove( Card value )
		{
			List.Remove( value );
			if ( toSynchronize )
			{
				SynchronizeOnRemove( value );
			}
		}

		public void RemoveAt( int index )
		{
			// Goes through Remove so the mirror cleanup runs as well.
			Remove( this[index] );
		}

		#endregion

		#region Search

		/// <summary>
		/// Matches on the shared hash, so a card is found through its clone even after the clone's
		/// words change, while a different card with the same words is not found.
		/// </summary>
		public bool Contains( Card value )
		{
			foreach ( Card item in this )
			{
				if ( item.GetHashCode() == value.GetHashCode() )
				{
					return true;
				}
			}
			return false;
		}

		public int IndexOf( Card value )
		{
			for ( int i = 0; i < Count; i++ )
			{
				if ( this[i].GetHashCode() == value.GetHashCode() )
				{
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Returns whatever position BinarySearch gives inside the list, so without an exact match
		/// it is the first card ordered after Word rather than -1.
		/// </summary>
		public int GetCard( string Word )
		{
			int index = BinarySearch( Word );
			if ( ( index < 0 ) || ( index >= Count ) )
			{
				return -1;
			}
			else
			{
				return index;
			}
		}

		/// <summary>
		/// Returns only an exact match of direction and word; the insertion point otherwise found
		/// becomes -1.
		/// </summary>
		public int GetCard( Card card )
		{
			int index = BinarySearch( card );
			if ( ( index < 0 ) || ( index >= Count ) )
			{
				return -1;
			}
			else
			{
				if ( card.CompareTo( this[index] ) != 0 )
				{
					return -1;
				}
				else
				{
					return index;
				}
			}
		}
		
		public int GetCard( string Word, TranslationDirections Direction )
		{
			int index = BinarySearch( new Card( Direction, Word ) );
			if ( ( index < 0 ) || ( index >= Count ) )
			{
				return -1;
			}
			else
			{
				return index;
			}
		}
		
		/// <summary>
		/// Collects the cards whose word starts with Word. BinarySearch lands on the first card
		/// ordered at or after the prefix. Example: for cards "cab", "cat", "dog" and Word "ca",
		/// "cab" ties on "ca" and sorts after it, so the search returns 0 and the scan keeps "cab"
		/// and "cat", stopping at "dog".
		/// </summary>
		public Cards GetCards( string Word )
		{
			int index = BinarySearch( Word );
			Cards cards = new Cards();
			if ( index < 0 )
			{
				index = Count;
			}
			for ( int i = index; i < Count; i++ )
			{
				// Builds a string made of the prefix plus the card's own tail, so it compares
				// equal only while the card's word starts with the prefix; this, or a word shorter
				// than the prefix, ends the run of matches.
				if ( this[i].Word.Length < Word.Length ||
					this[i].CompareTo( Word + this[i].Word.Substring( Word.Length ) ) != 0 )
				{
					break;
				}
				cards.List.Add( this[i] );
			}
			return cards;
		}

		public Cards GetCards( TranslationDirections Direction )
		{
			// A probe with an empty word sorts before every other card of its direction: the
			// prefix comparison over zero characters ties, and the full comparison puts the empty
			// word first. The search therefore returns the start of that direction's run.
			Card card = new Card( Direction );
			Cards cards = new Cards();
			cards.toSynchronize = false;

			int index = BinarySearch( card );
			if ( index < 0 )
			{
				index = Count;
			}
			for ( int i = index; i < Count; i++ )
			{
				if ( this[i].Direction != Direction )
				{
					break;
				}
				cards.List.Add( this[i] );
			}
			return cards;
		}

		public Cards GetCards( string Word, TranslationDirections Direction )
		{
			// Same prefix scan as GetCards(string), but the probe carries the direction, so the
			// search starts inside that direction's run.
			Card card = new Card( Direction, Word );
			Cards cards = new Cards(); 
			cards.toSynchronize = false;

			int index = BinarySearch( card );
			if ( index < 0 )
			{
				index = Count;
			}
			for ( int i = index; i < Count; i++ )
			{
				if ( this[i].Word.Length < Word.Length ||
					this[i].CompareTo( Word + this[i].Word.Substring( Word.Length ) ) != 0 )
				{
					break;
				}
				cards.List.Add( this[i] );
			}
			return cards;
		}

		#endregion

		#region Utilities

		private int BinarySearch( object obj )
		{
			return BinarySearch( 0, Count, obj );
		}

		/// <summary>
		/// Returns the index of an element comparing equal to obj, otherwise the insertion point,
		/// which can equal Count; returns -1 for an empty range or a non-comparable element.
		/// Example: for cards with words "a", "c", "e" and "d", the middle "c" is less, so index
		/// becomes 2; then "e" is greater, so count becomes 1, and 2 is returned.
		/// </summary>
		private int BinarySearch( int index, int count, object obj )
		{
			if ( index + count > Count )
			{
				count = Count - index;
			}

			if ( count <= 0 )
			{
				return -1;
			}

			// count now holds the last index to examine, inclusive.
			count -= 1;

			int search;
			while( index <= count )
			{
				search = ( index + count ) / 2;
				if ( List[search] is IComparable )
				{
					IComparable Comparer = List[search] as IComparable;
					// The stored element compares itself to obj, so obj can be a Card, a string or
					// a Translation, following Card.CompareTo.
					int comparerValue = Comparer.CompareTo( obj );
					if ( comparerValue > 0 )
					{
						count = search - 1;
					}
					else if ( comparerValue < 0 )
					{
						index = search + 1;
					}
					else
					{
						return search;
					}
				}
				else
				{
					return -1;
				}
			}

			return index;
		}

		#endregion

		#region Synchronize

		/// <summary>
		/// Writes the card's word into the opposite-direction card of each translation. Example:
		/// adding direct "house" with translation "Haus" creates inverse "Haus" holding "house"; if
		/// "Haus" already exists, its "house" entry is updated or appended.
		/// </summary>
		private void SynchronizeOnAdd( Card card )
		{
			switch ( card.Direction )
			{
				case TranslationDirections.Direct:
					foreach ( Translation translation in card.Translations )
					{
						Card ownerCard = new Card( TranslationDirections.Inverse, translation.Text );
						int index = BinarySearch( ownerCard );
						if ( ( index < 0 ) || ( index >= Count ) )
						{
							ownerCard.Translations.Add( new Translation( card.Word,
								translation.Article,
								translation.GrammaticalTerm,
								card.Transcription,
								translation.Phrases ) );
							// Goes to the underlying list rather than to Add, so creating a mirror
							// never triggers mirroring of its own.
							List.Add( ownerCard );
						}
						else if ( ownerCard.CompareTo( this[index] ) != 0 )
						{
							ownerCard.Translations.Add( new Translation( card.Word,
								translation.Article,
								translation.GrammaticalTerm,
								card.Transcription,
								translation.Phrases ) );
							List.Insert( index, ownerCard );
						}
						else
						{
							ownerCard = this[index];
							bool exists = false;
							foreach ( Translation item in ownerCard.Translations )
							{
								if ( card.Word == item.Text )
								{
									item.Article = translation.Article;
									item.GrammaticalTerm = translation.GrammaticalTerm;
									item.Transcription = card.Transcription;
									item.Phrases = translation.Phrases;
									exists = true;
									break;
								}
							}
							if ( !exists )
							{
								ownerCard.Translations.Add( new Translation( card.Word,
									translation.Article,
									translation.GrammaticalTerm,
									card.Transcription,
									translation.Phrases ) );
							}
						}
					}
					break;
				case TranslationDirections.Inverse:
					foreach ( Translation translation in card.Translations )
					{
						// The translation's transcription belongs to the direct word, so it is set
						// on the direct card and left out of the mirror entry.
						Card relatedCard = new Card( TranslationDirections.Direct, translation.Text, translation.Transcription );
						int index = BinarySearch( relatedCard );
						if ( ( index < 0 ) || ( index >= Count ) )
						{
							relatedCard.Translations.Add( new Translation( card.Word,
								translation.Article,
								translation.GrammaticalTerm,
								translation.Phrases ) );
							List.Add( relatedCard );
						}
						else if ( relatedCard.CompareTo( this[index] ) != 0 )
						{
							relatedCard.Translations.Add( new Translation( card.Word,
								translation.Article,
								translation.GrammaticalTerm,
								translation.Phrases ) );
							List.Insert( index, relatedCard );
						}
						else
						{
							relatedCard = this[index];
							relatedCard.Transcription = translation.Transcription;
							bool exists = false;
							foreach ( Translation item in relatedCard.Translations )
							{
								if ( card.Word == item.Text )
								{
									item.Article = translation.Article;
									item.GrammaticalTerm = translation.GrammaticalTerm;
									item.Phrases = translation.Phrases;
									exists = true;
									break;
								}
							}
							if ( !exists )
							{
								relatedCard.Translations.Add( new Translation( card.Word,
									translation.Article,
									translation.GrammaticalTerm,
									translation.Phrases ) );
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Merges card into the stored card at index. The old mirrors are removed first, while the
		/// stored card's word and translations are still the old ones, and the merged card is
		/// mirrored again at the end. A card sharing the stored card's hash syncs its translation
		/// list wholesale; any other card only updates translations that compare equal and appends
		/// the rest. The card is not moved here.
		/// </summary>
		private void SynchronizeOnUpdate( int index, Card card )
		{
			Card ownerCard = this[index];
			SynchronizeOnRemove( ownerCard );
			if ( ownerCard.GetHashCode() == card.GetHashCode() )
			{
				ownerCard.Translations.Synchronize( card.Translations );
			}
			else
			{
				Translations translations = new Translations();
				bool match;
				foreach( Translation translation in card.Translations )
				{
					match = false;
					foreach( Translation ownerTranslation in ownerCard.Translations )
					{
						if ( translation.CompareTo( ownerTranslation ) == 0 )
						{
							match = true;
							ownerTranslation.Synchronize( translation );
							break;
						}
					}
					if ( !match )
					{
						translations.Add( translation );
					}
				}
				foreach( Translation translation in translations )
				{
					ownerCard.Translations.Add( translation );
				}
			}
			ownerCard.Word = card.Word;
			ownerCard.Transcription = card.Transcription;
			SynchronizeOnAdd( ownerCard );
		}

		/// <summary>
		/// Removes this card's word from each opposite-direction card named by its translations,
		/// and deletes a mirror card outright when it holds a single translation.
		/// </summary>
		private void SynchronizeOnRemove( Card card )
		{
			TranslationDirections direction = card.Direction;
			switch ( card.Direction )
			{
				case TranslationDirections.Direct:
					direction = TranslationDirections.Inverse;
					break;
				case TranslationDirections.Inverse:
					direction = TranslationDirections.Direct;
					break;
			}
			foreach ( Translation translation in card.Translations )
			{
				Card ownerCard = new Card( direction, translation.Text );
				int index = BinarySearch( ownerCard );
				// BinarySearch gives the insertion point when there is no such card, so only an
				// exact match is the mirror.
				if ( ( index >= 0 ) && ( index < Count ) && ( ownerCard.CompareTo( this[index] ) == 0 ) )
				{
					ownerCard = this[index];
					if ( ownerCard.Translations.Count > 1 )
					{
						foreach ( Translation ownerTranslation in ownerCard.Translations )
						{
							if ( ownerTranslation.Text == card.Word )
							{
								ownerCard.Translations.Remove( ownerTranslation );
								// Leaving the loop right after Remove is required, as changing the
								// collection invalidates the running enumerator.
								break;
							}
						}
					}
					else
					{
						List.Remove( ownerCard );
					}
				}
			}
		}
		#endregion
		#endregion
	}
}
