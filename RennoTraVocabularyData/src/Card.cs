/*
 * Represents one vocabulary entry: a word in a translation direction, its transcription and its
 * list of translations. Cards order by direction, then by word, which is the order the sorted
 * Cards collection relies on for its binary searches; a card can also be compared with a bare
 * string or with a translation's text. Clone deep-copies the translations and keeps the source's
 * hash code, which Synchronize requires before it copies a clone's edits back.
 */
using System;

namespace RennoTra.VocabularyData
{
    [Serializable]
	public class Card : IComparable, ICloneable
	{
		private TranslationDirections	m_Direction = TranslationDirections.Direct;
		private string					m_Word = string.Empty;
		private string					m_Transcription = string.Empty;
		/// <summary>
		/// Starts empty, so a card built with only a direction has an empty word and can serve as a
		/// search probe.
		/// </summary>
		private Translations			m_Translations = new Translations();

		private int HashCode = -1;

		#region Constructors

		public Card( TranslationDirections direction )
		{
			Direction = direction;
		}

		public Card( TranslationDirections direction, string word ):this( direction )
		{
			Word = word;
		}

		public Card( TranslationDirections direction, string word, string transcription ): this(direction, word )
		{
			Transcription = transcription;
		}

		public Card( TranslationDirections direction, string word, Translations translations ): this(direction,word)
		{
			Translations = translations;
		}

		public Card( TranslationDirections direction, string word, string transcription, Translations translations ): this( direction, word, transcription )
		{
			Translations = translations;
		}

		#endregion

		#region Properties

		public TranslationDirections Direction
		{
			get
			{
				return m_Direction;
			}
			set
			{
				m_Direction = value;
			}
		}

		public string Word
		{
			get
			{
				return m_Word;
			}
			set
			{
				m_Word = value;
			}
		}

		public string Transcription
		{
			get
			{
				return m_Transcription;
			}
			set
			{
				m_Transcription = value;
			}
		}

		public Translations Translations
		{
			get
			{
				return m_Translations;
			}
			set
			{
				m_Translations = value;
			}
		}

		#endregion

        #region IComparable Members

        /// <summary>
        /// Compares as many leading characters of both words as the argument has, then breaks a tie
        /// with a full comparison. Example: "apple" against "app" ties on "app", and the full
        /// comparison puts "apple" after it.
        /// </summary>
        public int CompareTo( object obj )
        {
            if ( obj is string )
            {
                string word = obj as string;
                int result = string.Compare( m_Word, 0,
                    word, 0, word.Length );
                if ( result == 0 )
                {
                    result = m_Word.CompareTo( word );
                }
                return result;
            }
            else if ( obj is Card )
            {
                Card card = obj as Card;

                // Direction decides first, so all cards of one direction form one contiguous run
                // in a sorted list.
                int result = m_Direction.CompareTo( card.m_Direction );
                if ( result == 0 )
                {
                    result = string.Compare( m_Word, 0,
                        card.m_Word, 0, card.m_Word.Length );
                    if ( result == 0 )
                    {
                        result = m_Word.CompareTo( card.m_Word );
                    }
                }
                return result;
            }
            else if ( obj is Translation )
            {
                Translation translation = obj as Translation;

                int result = string.Compare(m_Word, 0,
                    translation.Text, 0, translation.Text.Length);
                if (result == 0)
                {
                    result = m_Word.CompareTo(translation.Text);
                }
                return result;
            }
            return -1;
        }

        #endregion

        #region Methods

        public override int GetHashCode()
        {
            return HashCode == -1 ? base.GetHashCode() : HashCode;
        }

		/// <summary>
		/// Compares word, transcription and each translation in order; Direction is not compared,
		/// and the same translations in a different order do not count as equal.
		/// </summary>
		public override bool Equals( Object obj )
		{
			if ( !( obj is Card ) )
			{
				return false;
			}
			Card card = ( Card )obj;
			if ( m_Translations.Count != card.Translations.Count )
			{
				return false;
			}
			if ( !m_Word.Equals( card.m_Word ) ||
				!m_Transcription.Equals( card.m_Transcription ) )
			{
				return false;
			}
			for ( int i = 0; i < Translations.Count; i++ )
			{
				if ( !Translations[i].Equals( card.Translations[i] ) )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns false for a card that is not this card's clone or that already matches;
		/// otherwise copies the word and transcription and merges the translation lists.
		/// </summary>
		public bool Synchronize( Card clone )
		{
			if ( GetHashCode() != clone.GetHashCode() )
			{
				return false;
			}

            if (Equals(clone))
			{
				return false;
			}
			
			m_Word = clone.m_Word;
			m_Transcription = clone.m_Transcription;
			m_Translations.Synchronize( clone.m_Translations );

			return true;
		}

		#endregion

        #region ICloneable Members

        public object Clone()
        {
            // The translations are cloned, so editing the clone's list leaves this card's list
            // untouched until Synchronize.
            Card clone = new Card( Direction, Word, Transcription, (Translations)Translations.Clone() );
            clone.HashCode = this.GetHashCode();
            return clone;
        }

        #endregion
    }
}
