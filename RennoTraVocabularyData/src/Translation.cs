/*
 * Holds one translation of a word: its text, optional article and grammatical term, transcription
 * and optional phrases. Equals compares content field by field, but GetHashCode returns the hash
 * code that Clone stored, so a clone keeps reporting its source's code. Translations uses that
 * shared code to pair a clone with its source, and Synchronize then copies the clone's content
 * back into the source.
 */
using System;

namespace RennoTra.VocabularyData
{
	[Serializable]
	public class Translation : ICloneable, IComparable
	{
		private Phrases m_Phrases;
		private string m_Text	= "";
		private Article m_Article = null;
		private GrammaticalTerm m_GTerm = null;
		private string m_Transcription = "";

		public Translation()
		{
		}

		public Translation(string text)
		{
			Text = text;
		}

		public Translation(string text, Article article) : this(text)
		{
			Article = article;
		}
		public Translation(string text, Article article, string transcription) : this(text, article)
		{
			Transcription = transcription;
		}

		public Translation(string text, GrammaticalTerm grammar) : this(text)
		{
			GrammaticalTerm = grammar;
		}

		public Translation(string text, Article article, Phrases phrases): this(text, article)
		{
			Phrases = phrases;
		}
		public Translation(string text, Article article, string transcription, Phrases phrases): this(text, article, transcription)
		{
			Phrases = phrases;
		}

		public Translation(string text, Article article, GrammaticalTerm grammar, Phrases phrases) : this(text, article, phrases)
		{
			GrammaticalTerm = grammar;
		}

		public Translation(string text, Article article, GrammaticalTerm grammar, string transcription, Phrases phrases) : this(text, article, grammar, phrases)
		{
			Transcription = transcription;
		}

		#region Properties

		public string Text
		{
			get
			{
				return m_Text;
			}

			set
			{
				m_Text = value;
			}
		}

		public Article Article
		{
			get
			{
				return m_Article;
			}


			set
			{
				m_Article = value;
			}
		}

		public Phrases Phrases
		{
			get
			{
				return m_Phrases;
			}


			set
			{
				m_Phrases = value;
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

		public GrammaticalTerm GrammaticalTerm
		{
			get
			{
				return m_GTerm;
			}


			set
			{
				m_GTerm = value;
			}
		}

		#endregion

		#region Virtual functions

		/// <summary>
		/// Minus one means no code is stored, so the object's default hash code is used. Clone sets
		/// this field on the copy to the source's GetHashCode result, so clones of clones carry the
		/// first object's code. For example, if an original reports 4711, its clone and that
		/// clone's clone both report 4711.
		/// </summary>
		private int HashCode = -1;
		public override int GetHashCode()
		{
			if (HashCode == -1)
				return base.GetHashCode();
			return HashCode;
		}

		/// <summary>
		/// Articles and grammatical terms are compared with their own Equals. Phrase lists must
		/// both be null or both present. When present, they must have equal counts, and each phrase
		/// in this list must be found in the other list and equal the entry found there.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is Translation))
				return false;
			Translation tr = (Translation)obj;
			if (m_Article == null && tr.m_Article != null)
				return false;
			if (m_Article != null && !m_Article.Equals(tr.m_Article))
				return false;
			if (m_GTerm == null && tr.m_GTerm != null)
				return false;
			if (m_GTerm != null && !m_GTerm.Equals(tr.m_GTerm))
				return false;
			if (m_Phrases == null && tr.Phrases != null)
				return false;
			if (m_Phrases != null && tr.Phrases == null)
				return false;
			
			if (!this.m_Text.Equals(tr.m_Text) || !Transcription.Equals(tr.m_Transcription))
			{
				return false;
			}
			if (m_Phrases != null && tr.Phrases != null)
			{
				if (m_Phrases.Count != tr.Phrases.Count)
					return false;
				foreach (Phrase phrase in m_Phrases)
				{
					if (!tr.Phrases.Contains(phrase))
						return false;
					if (!tr.Phrases[tr.Phrases.IndexOf(phrase)].Equals(phrase))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Orders by Text alone, against either a plain string or another translation's text; any
		/// other argument gives -1.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is string)
			{
				
				return m_Text.CompareTo((string)obj);
			}
			else if (obj is Translation)
				return m_Text.CompareTo(((Translation)obj).m_Text);
			return -1;
		}

		#endregion
		/// <summary>
		/// Returns false and changes nothing when the content already equals clone's. Otherwise the
		/// scalar fields are copied, and article and term are taken by reference. The phrase list
		/// is merged in place when both sides have one; otherwise clone's list reference, possibly
		/// null, is taken.
		/// </summary>
		public bool Synchronize(Translation clone)
		{
			if (Equals(clone))
				return false;
			m_Text = clone.m_Text;
			m_Article = clone.m_Article;
			m_GTerm = clone.m_GTerm;
			m_Transcription = clone.m_Transcription;
			if (m_Phrases != null && clone.m_Phrases != null)
				m_Phrases.Synchronize(clone.m_Phrases);
			else
				m_Phrases = clone.m_Phrases;
			return true;
		}
		/// <summary>
		/// Phrases are deep-copied through their own Clone, while article and grammatical term are
		/// shared with the source.
		/// </summary>
		public object Clone()
		{
			Translation tr = null;
			if (Phrases != null)
				tr = new Translation(Text, this.Article, this.GrammaticalTerm, Transcription, (Phrases)Phrases.Clone());
			else
				tr = new Translation(Text, this.Article, this.GrammaticalTerm, Transcription, null);
			// Copying the hash code lets Translations.IndexOf and Contains still match this copy
			// to its source after the copy is edited.
			tr.HashCode	= GetHashCode();
			return tr;
		}

	}
}
