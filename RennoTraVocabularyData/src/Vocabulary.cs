/*
 * Holds a vocabulary's descriptive data, transcription font settings, articles, grammatical terms,
 * and languages with their cards, and stores all of it as a BinaryFormatter stream or as an XML
 * document. Each save writes to the FileName field, which the string overloads set first. A save
 * clears Modified before writing and restores it if writing fails. The loaders build a new
 * Vocabulary instead of filling the current one, set its FileName on success and return null on
 * any exception. In XML, translations name their article and grammatical term, and portion entries
 * name a card by word and direction, which the loader resolves against what it has already read.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace RennoTra.VocabularyData
{
	public enum StatPlaces {UserProfile, ProgramProfile}
	/// <summary>
	/// Direction of a card; SaveXml writes it as its integer value.
	/// </summary>
	public enum TranslationDirections {Direct, Inverse}
	[Serializable]
	public class Vocabulary
	{
		private string mName;
		private string mAuthor;
		private string mCompany;
		private string mEmail;
		private string mHomepage;
		private string mDescription;
		private string mFile;
		private bool mModified;
		/// <summary>
		/// The transcription font is kept as name, size and style, and FontTranscription builds a
		/// Font from them on each read.
		/// </summary>
		private string		m_FontName;
		private float		m_FontSize;
		private FontStyle	m_FontStyle;
		private Articles mArticles;
		private Languages mLangs;
		private Cards mPortion;
		private Language mNativeLanguage;
		private Grammar mGrammar;

		/// <summary>
		/// A new vocabulary has an empty file name, so a parameterless save fails and returns false
		/// until FileName is set.
		/// </summary>
		public Vocabulary()
		{
			mName = "New Vocabulary";
			mAuthor = "";
			mCompany = "";
			mEmail = "";
			mHomepage = "";
			mDescription = "";
			mFile = "";
			mModified = false;
			m_FontName		= "PhoneticTM";
			m_FontSize		= 8f;
			m_FontStyle		= FontStyle.Regular;
			mArticles = new Articles();
			mLangs = new Languages();
			mNativeLanguage = new Language();
			mGrammar = new Grammar();
		}

		#region Public properties
		public bool Modified
		{
			get
			{
				return mModified;
			}
			set
			{
				mModified = value;
			}
		}

		/// <summary>
		/// Each read returns a new Font. If building it throws, an 8-point regular default font is
		/// returned instead and the stored settings stay as they were. The setter copies only name,
		/// size and style.
		/// </summary>
		public Font FontTranscription
		{
			get
			{
				try
				{
					return new Font(m_FontName, m_FontSize, m_FontStyle);
				}
				catch
				{
					return new Font("Microsoft Sans Serif", 8f, FontStyle.Regular);
				}
			}
			set
			{
				m_FontName	= value.Name;
				m_FontSize	= value.Size;
				m_FontStyle	= value.Style;
			}
		}

		public string FileName
		{
			get
			{
				return mFile;
			}
			set
			{
				mFile = value;
			}
		}

		public string Name
		{
			get
			{
				return mName;
			}
			set
			{
				mName = value;
			}
		}

		public string Company
		{
			get
			{
				return mCompany;
			}
			set
			{
				mCompany = value;
			}
		}
		public string Author
		{
			get
			{
				return mAuthor;
			}
			set
			{
				mAuthor = value;
			}
		}
		public string Email
		{
			get
			{
				return mEmail;
			}
			set
			{
				mEmail = value;
			}
		}
		public string Homepage
		{
			get
			{
				return mHomepage;
			}
			set
			{
				mHomepage = value;
			}
		}
		public string Description
		{
			get
			{
				return mDescription;
			}
			set
			{
				mDescription = value;
			}
		}

		public Articles Articles
		{
			get
			{
				return mArticles;
			}
			set
			{
				mArticles = value;
			}
		}

		public Grammar Grammar
		{
			get
			{
				return mGrammar;
			}
			set
			{
				mGrammar = value;
			}
		}

		public Languages Languages
		{
			get
			{
				return mLangs;
			}
			set
			{
				mLangs = value;
			}
		}

		public Language NativeLanguage
		{
			get
			{
				return mNativeLanguage;
			}
			set
			{
				mNativeLanguage = value;
			}
		}
		#endregion

		#region Save and (Load
		/// <summary>
		/// Saves the vocabulary object to its file name in binary format.
		/// </summary>
		/// <returns>
		/// True - success, false - a mistake when recording
		/// </returns>
		public bool SaveBinary()
		{
			// Modified is cleared before serializing so the stored copy reads as unmodified when
			// loaded. The earlier value is restored if opening or writing the file throws.
			bool modif = mModified;
			try
			{
				mModified = false;
				// FileMode.Create overwrites any existing file at that path.
				using (Stream stream = File.Open(mFile, FileMode.Create, FileAccess.ReadWrite))
				{
					BinaryFormatter formatter = new BinaryFormatter();
					formatter.Serialize(stream, this);
				}
				return true;
			}
			catch
			{
				mModified = modif;
				return false;
			}
		}
		/// <summary>
		/// Stores existing vocabulary object in the file of binary format.
		/// </summary>
		/// <param name="file">File name</param>
		/// <returns>
		/// True - success, false - a mistake when recording
		/// </returns>
		public bool SaveBinary(string file)
		{
			mFile = file;
			return SaveBinary();
		}

		/// <summary>
		/// Returns a new object read from FileName and leaves this instance unchanged; null means
		/// the read failed.
		/// </summary>
		public Vocabulary LoadBinary()
		{
			return LoadBinary(mFile);
		}

		public static Vocabulary LoadBinary(string file)
		{
			try
			{
				Vocabulary obj;
				using (Stream stream = File.Open(file, FileMode.Open, FileAccess.Read))
				{
					BinaryFormatter formatter = new BinaryFormatter();
					// Any type the binder rejects throws a SerializationException, which ends in
					// the null return below.
					formatter.Binder = new VocabularyBinder();
					obj	= (Vocabulary) formatter.Deserialize(stream);
				}
				// Replaces the path stored inside the stream with the one actually read, so later
				// parameterless saves write back to this file.
				if (obj != null)
					obj.FileName = file;
				return obj;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Binds only the types a saved vocabulary is made of, so a file can't have the formatter
		/// build an object of any other type.
		/// </summary>
		private sealed class VocabularyBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				// Only the type name is used, looked up in this vocabulary's own assembly;
				// assemblyName is ignored. ArrayList and FontStyle lie outside that assembly and
				// are the only outside types accepted.
				Type type = typeof(Vocabulary).Assembly.GetType(typeName);
				if (type == null && typeName == typeof(ArrayList).FullName)
					type = typeof(ArrayList);
				if (type == null && typeName == typeof(FontStyle).FullName)
					type = typeof(FontStyle);
				if (type == null)
					throw new SerializationException(typeName);
				return type;
			}
		}
		#endregion

		#region SaveXml, LoadXml

		public bool SaveXml(string file)
		{
			mFile = file;
			return SaveXml();
		}

		/// <summary>
		/// Builds the whole document in memory and writes it in one Save call. Only that call is
		/// inside the try, so Modified is cleared and restored around the write alone.
		/// </summary>
		public bool SaveXml()
		{
			bool mod = mModified;
			XmlDocument doc = new XmlDocument();

			// The root element carries the descriptive data as attributes. Its children follow in
			// a fixed order: FontTranscription, NativeLanguage, the Article elements, the
			// GrammaticalTerm elements, then the Language elements.
			doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", ""));
			XmlNode nVoc = doc.AppendChild(doc.CreateNode(XmlNodeType.Element, "Vocabulary", ""));
			nVoc.Attributes.Append(doc.CreateAttribute("Name")).Value		= this.Name;
			nVoc.Attributes.Append(doc.CreateAttribute("Author")).Value		= this.Author;
			nVoc.Attributes.Append(doc.CreateAttribute("Company")).Value	= this.Company;
			nVoc.Attributes.Append(doc.CreateAttribute("Email")).Value		= this.Email;
			nVoc.Attributes.Append(doc.CreateAttribute("Homepage")).Value	= this.Homepage;
			nVoc.Attributes.Append(doc.CreateAttribute("Description")).Value= this.Description;

			//Font
			XmlNode nCur = nVoc.AppendChild(doc.CreateNode(XmlNodeType.Element, "FontTranscription", ""));
			nCur.Attributes.Append(doc.CreateAttribute("Name")).Value	= this.m_FontName;
			// Size and style are written as text and as an integer, matching the parses in
			// LoadXml.
			nCur.Attributes.Append(doc.CreateAttribute("Size")).Value	= this.m_FontSize.ToString();
			nCur.Attributes.Append(doc.CreateAttribute("Style")).Value	= ((int)this.m_FontStyle).ToString();
			
			nCur = nVoc.AppendChild(doc.CreateNode(XmlNodeType.Element, "NativeLanguage", ""));
			nCur.Attributes.Append(doc.CreateAttribute("Name")).Value	= this.mNativeLanguage.Name;
			nCur.Attributes.Append(doc.CreateAttribute("Keyboard")).Value	= this.mNativeLanguage.Keyboard;
			nCur.Attributes.Append(doc.CreateAttribute("FontName")).Value	= this.mNativeLanguage.Font.Name;
			nCur.Attributes.Append(doc.CreateAttribute("FontSize")).Value	= this.mNativeLanguage.Font.Size.ToString();
			nCur.Attributes.Append(doc.CreateAttribute("FontStyle")).Value	= ((int)this.mNativeLanguage.Font.Style).ToString();
			nCur.Attributes.Append(doc.CreateAttribute("RightToLeft")).Value	= this.mNativeLanguage.RightToLeft.ToString();

			//Articles
			foreach (Article art in mArticles)
			{
				nCur = nVoc.AppendChild(doc.CreateNode(XmlNodeType.Element, "Article", ""));
				nCur.Attributes.Append(doc.CreateAttribute("Name")).Value			= art.Name;
				nCur.Attributes.Append(doc.CreateAttribute("Description")).Value	= art.Description;
			}
			foreach (GrammaticalTerm term in mGrammar)
			{
				nCur = nVoc.AppendChild(doc.CreateNode(XmlNodeType.Element, "GrammaticalTerm", ""));
				nCur.Attributes.Append(doc.CreateAttribute("Name")).Value			= term.Name;
				nCur.Attributes.Append(doc.CreateAttribute("Description")).Value	= term.Description;
			}

			//Languages
			XmlNode nCard, nTrans, nPhrase;
			// Each Language element holds Card elements with their Translation and Phrase
			// children, followed by Portion elements that name the cards in that language's
			// portion.
			foreach (Language lang in mLangs)
			{
				nCur = nVoc.AppendChild(doc.CreateNode(XmlNodeType.Element, "Language", ""));
				nCur.Attributes.Append(doc.CreateAttribute("Name")).Value			= lang.Name;
				nCur.Attributes.Append(doc.CreateAttribute("Keyboard")).Value		= lang.Keyboard;
				nCur.Attributes.Append(doc.CreateAttribute("FontName")).Value		= lang.Font.Name;
				nCur.Attributes.Append(doc.CreateAttribute("FontSize")).Value		= lang.Font.Size.ToString();
				nCur.Attributes.Append(doc.CreateAttribute("FontStyle")).Value		= ((int)lang.Font.Style).ToString();
				nCur.Attributes.Append(doc.CreateAttribute("RightToLeft")).Value	= lang.RightToLeft.ToString();
				foreach (Card card in lang.Cards)
				{
					// Writing stops at the first inverse card, so only the direct cards listed
					// before it are saved; LoadXml creates every loaded card as direct.
					if (card.Direction == TranslationDirections.Inverse)
						break;
					nCard = nCur.AppendChild(doc.CreateNode(XmlNodeType.Element, "Card", ""));
					nCard.Attributes.Append(doc.CreateAttribute("Word")).Value					= card.Word;
					nCard.Attributes.Append(doc.CreateAttribute("Transcription")).Value			= card.Transcription;
					foreach (Translation trans in card.Translations)
					{
						nTrans	= nCard.AppendChild(doc.CreateNode(XmlNodeType.Element, "Translation", ""));
						nTrans.Attributes.Append(doc.CreateAttribute("Text")).Value				= trans.Text;
						nTrans.Attributes.Append(doc.CreateAttribute("Transcription")).Value	= trans.Transcription;
						// Article and term are saved by name only, and only when set; LoadXml
						// looks them up by that name among the Article and GrammaticalTerm
						// elements.
						if (trans.Article != null)
							nTrans.Attributes.Append(doc.CreateAttribute("Article")).Value		= trans.Article.Name;
						if (trans.GrammaticalTerm != null)
							nTrans.Attributes.Append(doc.CreateAttribute("GrammaticalTerm")).Value	= trans.GrammaticalTerm.Name;
						// Phrase elements are written only for a non-null list, so a translation
						// with an empty list and one with no list both produce no Phrase children
						// and both load back with no list.
						if (trans.Phrases != null)
						{
							foreach (Phrase phrase in trans.Phrases)
							{
								nPhrase	= nTrans.AppendChild(doc.CreateNode(XmlNodeType.Element, "Phrase", ""));
								nPhrase.Attributes.Append(doc.CreateAttribute("Text")).Value		= phrase.Text;
								nPhrase.Attributes.Append(doc.CreateAttribute("Translation")).Value= phrase.Translation;
							}
						}
					}
				}
				foreach(Card card in lang.Cards.Portion)
				{
					// A portion entry stores only the word and the direction, and LoadXml resolves
					// it to a card of the same language.
					nCard = nCur.AppendChild(doc.CreateNode(XmlNodeType.Element, "Portion", ""));
					nCard.Attributes.Append(doc.CreateAttribute("Word")).Value				= card.Word;
					nCard.Attributes.Append(doc.CreateAttribute("Direction")).Value			= ((int)card.Direction).ToString();
				}
			}

			try
			{
				mModified = false;
				doc.Save(mFile);
				return true;
			}
			catch
			{
				mModified = mod;
				return false;
			}
		}

		/// <summary>
		/// Like the parameterless LoadBinary, returns a separate object read from FileName and
		/// leaves this one unchanged.
		/// </summary>
		public Vocabulary LoadXml()
		{
			return Vocabulary.LoadXml(mFile);
		}
		/// <summary>
		/// Any missing required attribute or unparsable value outside the font blocks ends in a
		/// null result through the outer catch.
		/// </summary>
		public static Vocabulary LoadXml(string file)
		{
			try
			{
				Vocabulary voc = new Vocabulary();
				XmlDocument doc = new XmlDocument();
				// With no resolver, external DTDs and entities named in the file are not fetched.
				doc.XmlResolver = null;
				doc.Load(file);
				XmlNode nVoc = doc.DocumentElement;
				
				voc.mName				= nVoc.Attributes["Name"].Value;
				voc.mAuthor				= nVoc.Attributes["Author"].Value;
				voc.mCompany			= nVoc.Attributes["Company"].Value;
				voc.mEmail				= nVoc.Attributes["Email"].Value;
				voc.mHomepage			= nVoc.Attributes["Homepage"].Value;
				voc.mDescription		= nVoc.Attributes["Description"].Value;

				XmlNode nCur = nVoc.SelectSingleNode("FontTranscription");
				// The element is optional. If any value fails to parse, the constructor defaults
				// remain for the fields not yet set, but a name read before the failure is kept.
				if (nCur != null)
				{
					try
					{
						voc.m_FontName			= nCur.Attributes["Name"].Value;
						voc.m_FontSize			= System.Single.Parse(nCur.Attributes["Size"].Value);
						voc.m_FontStyle			= (FontStyle)int.Parse(nCur.Attributes["Style"].Value);
					}
					catch
					{
					}
				}

				
				// When this element exists, Name, Keyboard and RightToLeft must be present; only
				// the font part may fail silently, keeping the native language's current font.
				nCur = nVoc.SelectSingleNode("NativeLanguage");
				if (nCur != null)
				{
					voc.NativeLanguage.Name		= nCur.Attributes["Name"].Value;

					voc.NativeLanguage.Keyboard = nCur.Attributes["Keyboard"].Value;
					voc.NativeLanguage.RightToLeft = bool.Parse(nCur.Attributes["RightToLeft"].Value);
					try
					{
						voc.NativeLanguage.Font		= new Font(nCur.Attributes["FontName"].Value, 
																Single.Parse(nCur.Attributes["FontSize"].Value), 
																(FontStyle)int.Parse(nCur.Attributes["FontStyle"].Value));
					}
					catch
					{
					}
				}

				// Articles and terms are read before any language, whatever their order in the
				// file, so the translations below can look them up by name.
				XmlNodeList nArts = nVoc.SelectNodes("Article");
				for (int i = 0;i < nArts.Count; i++)
				{
					voc.Articles.Add(new Article(nArts[i].Attributes["Name"].Value, nArts[i].Attributes["Description"].Value));
				}
				nArts = nVoc.SelectNodes("GrammaticalTerm");
				for (int i = 0;i < nArts.Count; i++)
				{
					voc.Grammar.Add(new GrammaticalTerm(nArts[i].Attributes["Name"].Value, nArts[i].Attributes["Description"].Value));
				}


				XmlNodeList nLangs = nVoc.SelectNodes("Language");
				for (int i = 0; i < nLangs.Count; i++)
				{
					Language lang = new Language(nLangs[i].Attributes["Name"].Value, nLangs[i].Attributes["Keyboard"].Value);
					lang.RightToLeft = bool.Parse(nLangs[i].Attributes["RightToLeft"].Value);
					try
					{
						lang.Font		= new Font(nLangs[i].Attributes["FontName"].Value, 
													Single.Parse(nLangs[i].Attributes["FontSize"].Value), 
													(FontStyle)int.Parse(nLangs[i].Attributes["FontStyle"].Value));
					}
					catch
					{
					}

					XmlNodeList nCards = nLangs[i].SelectNodes("Card");
					for (int j = 0; j < nCards.Count; j++)
					{
						Card card			= new Card(TranslationDirections.Direct, nCards[j].Attributes["Word"].Value, nCards[j].Attributes["Transcription"].Value);
						XmlNodeList nTrans	= nCards[j].SelectNodes("Translation");
						for(int k = 0; k < nTrans.Count; k++)
						{
							XmlAttribute attArticle	= nTrans[k].Attributes["Article"];
							// The article is looked up by name among the articles read above.
							Translation trans	= new Translation(nTrans[k].Attributes["Text"].Value, attArticle != null ? voc.Articles[attArticle.Value] : null);
							XmlAttribute attTerm	= nTrans[k].Attributes["GrammaticalTerm"];
							if (attTerm != null)
								trans.GrammaticalTerm	= voc.Grammar[attTerm.Value];
							// Transcription is optional here and keeps its empty default when
							// absent.
							XmlAttribute attTranscription	= nTrans[k].Attributes["Transcription"];
							if (attTranscription != null)
								trans.Transcription	= attTranscription.Value;
							XmlNodeList nPhrases	= nTrans[k].SelectNodes("Phrase");
							// A list is created only when at least one Phrase element exists;
							// otherwise the loaded translation's Phrases stays null.
							if (nPhrases.Count > 0)
								trans.Phrases = new Phrases();
							for (int l = 0; l < nPhrases.Count; l++)
							{
								trans.Phrases.Add(new Phrase(nPhrases[l].Attributes["Text"].Value, nPhrases[l].Attributes["Translation"].Value));
							}
							card.Translations.Add(trans);
						}
						lang.Cards.Add(card);
					}
					XmlNodeList nPort = nLangs[i].SelectNodes("Portion");
					// Portion entries are taken from lang.Cards by index, which is why every Card
					// element of the language is read first.
					Cards cards = lang.Cards.Portion;
					for (int j = 0; j < nPort.Count; j++)
					{
						// An entry whose lookup gives a negative index is skipped without error.
						int x = lang.Cards.GetCard(nPort[j].Attributes["Word"].Value, (TranslationDirections)int.Parse(nPort[j].Attributes["Direction"].Value));
						if (x >= 0)
							cards.Add(lang.Cards[x]);
					}				
					voc.Languages.Add(lang);
				}
				// Set only after everything has parsed; on failure the caller gets null rather
				// than a partly filled vocabulary.
				voc.FileName	= file;
				return voc;
			}
			catch
			{
				return null;
			}
		}

		#endregion
	}//public class Vocabulary
}//namespace RennoTra
