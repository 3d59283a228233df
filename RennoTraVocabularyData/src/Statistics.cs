/*
 * Keeps study statistics per word, grouped by language and translation direction, and saves them
 * to and loads them from an XML file in either the user's local application data folder or a
 * per-user folder under the working directory. StatItem holds an action name, a StatValues
 * dictionary of named values, an aggregate flag and optional child StatItems. StatItems groups
 * items by action and keeps running int totals, which stay correct only while items are added and
 * removed through its own Add and Remove. Loading runs LoadStatistics, then LoadStatFromXML, then
 * GetStatItems, which rebuilds each item and adds it through StatItems.Add. Saving runs
 * SaveStatistics, then SaveStatToXML, then AddStatItems, and SaveLog writes the separate m_Stats
 * tree the same way.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace	RennoTra.VocabularyData
{	[Serializable()]
	public class StatItem
	{	private string		m_Action;
		/// <summary>
		/// Null until children are assigned; HasChildren treats null and an empty collection alike.
		/// </summary>
		private StatItems	m_SChilds;
		private StatValues	m_SValues;
		/// <summary>
		/// Decides whether StatItems.Add and Remove fold this item's int values into the per-action
		/// totals.
		/// </summary>
		private bool		m_Aggregate= false;

		/// <summary>
		/// Every constructor chains here, so Values always starts as an empty dictionary rather
		/// than null.
		/// </summary>
		public StatItem()
		{	this.m_Action= string.Empty;
			this.m_SChilds= null;
			this.m_SValues= new StatValues();
		}

		public StatItem ( string action ) : this()
		{	this.Action= action;
		}

		public StatItem ( string action, bool aggregate ) : this ( action )
		{	this.isAggregate= aggregate;
		}

		/// <summary>
		/// Replaces the empty dictionary made by this() with the caller's instance; the reference
		/// is stored, so later edits by the caller show up here.
		/// </summary>
		public StatItem ( string action, StatValues values ) : this ( action )
		{	this.Values= values;
		}

		public StatItem ( string action, bool aggregate, StatValues values ) : this ( action, aggregate )
		{	this.Values= values;
		}

		/// <summary>
		/// Puts one named value into the fresh dictionary, for example action "Test" with
		/// "Right"=1.
		/// </summary>
		public StatItem ( string action, string dataname, object datavalue ) : this ( action )
		{	this.Values.Add ( dataname, datavalue );
		}

		public StatItem ( string action, bool aggregate, string dataname, object datavalue ) : this ( action, aggregate )
		{	this.Values.Add ( dataname, datavalue );
		}

		/// <summary>
		/// Stores the caller's StatItems reference as the children; it is not copied.
		/// </summary>
		public StatItem ( string action, StatItems childstatitems ) : this ( action )
		{	this.ChildStatItems= childstatitems;
		}

		public string Action
		{	get
			{	return this.m_Action;
			}
			set
			{	this.m_Action= value;
			}
		}

		public StatItems ChildStatItems
		{	get
			{	return m_SChilds;
			}
			set
			{	m_SChilds= value;
			}
		}

		/// <summary>
		/// Set this before the item is added to a StatItems. Add and Remove read the flag at that
		/// moment to decide whether to touch the totals.
		/// </summary>
		public bool isAggregate
		{	get
			{	return m_Aggregate;
			}
			set
			{	m_Aggregate= value;
			}
		}

		/// <summary>
		/// Totals are computed from the values present when the item is added and reduced by the
		/// values present when it is removed. Keep them unchanged in between so the totals stay
		/// balanced.
		/// </summary>
		public StatValues Values
		{	get
			{	return this.m_SValues;
			}
			set
			{	this.m_SValues= value;
			}
		}

		public bool HasChildren
		{	get
			{	if ( this.m_SChilds == null )
				{	return false;
				}
				if ( this.m_SChilds.Count == 0 )
				{	return false;
				}
				return true;
			}
		}
	}

	[Serializable()]
	public class StatItems : DictionaryBase
	{	private Hashtable		m_Sums;

		/// <summary>
		/// Holds running totals keyed by action, a NUL character and the value name, each mapped to
		/// a boxed int.
		/// </summary>
		public StatItems()
		{	this.m_Sums= new Hashtable();
		}

		public System.Collections.ICollection	Actions
		{	get
			{	return this.Dictionary.Keys;
			}
		}

		/// <summary>
		/// Each value is an ArrayList of StatItem for one action, not a single StatItem.
		/// </summary>
		public System.Collections.ICollection	Stats
		{	get
			{	return this.Dictionary.Values;
			}
		}

		/// <summary>
		/// An action with no entry yields a null list and the call throws, so check
		/// Contains(action) first.
		/// </summary>
		public StatItem[]	this[string action]
		{	get
			{	return ((ArrayList)this.Dictionary[action]).ToArray ( typeof ( StatItem ) ) as StatItem[];
			}
		}

		/// <summary>
		/// True from the first Add of the action until its last item is removed or Remove(action)
		/// runs.
		/// </summary>
		public bool Contains ( string action )
		{	return this.Dictionary.Contains ( action );
		}

		/// <summary>
		/// Clearing the items (a card's statistics cleared in the editor) drops their totals too.
		/// </summary>
		protected override void OnClear()
		{	this.m_Sums.Clear();
		}

		/// <summary>
		/// Returns 0 when no aggregate int has been added for this pair. Example: two aggregate
		/// "Test" items with "Right"=2 and 3 give Sum("Test","Right") = 5.
		/// </summary>
		public int Sum ( string action, string dataname )
		{	if ( !this.m_Sums.ContainsKey ( action+"\0"+dataname ) )
			{	return 0;
			}
			return (int) this.m_Sums [ action+"\0"+dataname ];
		}

		/// <summary>
		/// Creates an empty list only when the action is new; an existing list and its items are
		/// kept.
		/// </summary>
		public void Add ( string action )
		{	if ( !this.Dictionary.Contains ( action ) )
			{	this.Dictionary.Add ( action, new ArrayList() );
			}
		}

		public void Add ( StatItem statitem )
		{	if ( statitem == null )
			{	return;
			}
			// Makes sure the action's list exists before it is read back from the dictionary.
			this.Add ( statitem.Action );
			// Items are grouped per action in an ArrayList, so several entries may share one
			// action.
			ArrayList	_statitems= ( ArrayList ) this.Dictionary [ statitem.Action ];
			_statitems.Add ( statitem );
			// Only aggregate items feed the running totals, and only their int values; other value
			// types are stored but not summed. Key is action and value name with a NUL between, so
			// "ab"+"c" and "a"+"bc" keep totals of their own.
			if ( statitem.isAggregate )
			{	foreach ( DictionaryEntry _value in statitem.Values )
				{	string _sum= statitem.Action + "\0" + _value.Key.ToString();
					// Only boxed ints count: a value of 5L or "5" is stored with the item but adds
					// nothing to the total.
					if ( _value.Value is int )
					{	if ( !this.m_Sums.Contains ( _sum ) )
						{	this.m_Sums.Add ( _sum, _value.Value );
						}
						else
						{	this.m_Sums [ _sum ]= (int) this.m_Sums [ _sum ] + (int) _value.Value;	// do summary
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops the action's whole list no matter how many items it holds, together with every
		/// total for that action.
		/// </summary>
		public void Remove ( string action )
		{	this.Dictionary.Remove ( action );
			// Keys are copied first because removing from the Hashtable while enumerating it would
			// throw. The prefix takes the NUL after the action, so other actions keep their totals.
			foreach ( object _key in new ArrayList ( this.m_Sums.Keys ) )
			{	if ( _key.ToString().StartsWith ( action + "\0", StringComparison.Ordinal ) )
				{	this.m_Sums.Remove ( _key );	// remove summary
				}
			}
		}

		/// <summary>
		/// StatItem does not override Equals, so the list lookup below matches this exact instance,
		/// not an item with the same content.
		/// </summary>
		public void Remove ( StatItem statitem )
		{	if ( statitem == null )
			{	return;
			}
			if ( !this.Dictionary.Contains ( statitem.Action ) ||
			     !((ArrayList)this.Dictionary [ statitem.Action ]).Contains ( statitem ) )
			{	return;
			}
			((ArrayList)this.Dictionary [ statitem.Action ]).Remove ( statitem );
			// Totals are only reduced, never removed, so after removing every item a total can
			// remain at 0.
			if ( statitem.isAggregate )
			{	foreach ( DictionaryEntry _value in statitem.Values )
				{	string _sum= statitem.Action + "\0" + _value.Key.ToString();
					// With totals built from "Right"=2 and 3 (sum 5), removing the item holding 3
					// leaves a total of 2.
					if ( _value.Value is int && 
					     this.m_Sums.Contains ( _sum ) )
					{	this.m_Sums [ _sum ]= (int) this.m_Sums [ _sum ] - (int) _value.Value;	// cut summary
					}
				}
			}
			// The action entry disappears with its last item, so Contains(action) then returns
			// false.
			if ( ( (ArrayList) this.Dictionary [ statitem.Action ] ).Count==0 )
			{	this.Dictionary.Remove ( statitem.Action );
			}
		}

	}

	[Serializable()]
	public class StatValues : DictionaryBase
	{
		public StatValues()
		{
		}

		/// <summary>
		/// Reading a missing name returns null rather than throwing; assigning adds the name or
		/// replaces its value.
		/// </summary>
		public object	this [ string name ]
		{	get
			{	return this.Dictionary [ name ];
			}
			set
			{	this.Dictionary [ name ]= value;
			}
		}

		public System.Collections.ICollection	Names
		{	get
			{	return this.Dictionary.Keys;
			}
		}

		public System.Collections.ICollection	Data
		{	get
			{	return this.Dictionary.Values;
			}
		}

		public bool Contains ( string name )
		{	return this.Dictionary.Contains ( name );
		}

		/// <summary>
		/// Throws if the name is already present, unlike the indexer setter, which overwrites.
		/// </summary>
		public void Add ( string name, object data )
		{	this.Dictionary.Add ( name, data );
		}

		public void Remove ( string name )
		{	this.Dictionary.Remove ( name );
		}

	}

	/// <summary>
	/// Outer keys are "LANGUAGE:Direction" with the name upper-cased; each maps to a Hashtable of
	/// lower-cased words to StatItems. m_Stats is a separate log tree written only by SaveLog.
	/// </summary>
	[Serializable()]
	public class Statistics : DictionaryBase
	{	private	StatItems		m_Stats;

		/// <summary>
		/// m_Stats is kept apart from the language tables held in the base dictionary;
		/// SaveStatistics never writes it.
		/// </summary>
		public Statistics()
		{	this.m_Stats= new StatItems();
		}

		public StatItems	Stats
		{	get
			{	return m_Stats;
			}
		}

		/// <summary>
		/// A null language falls back to a search by word over every language and direction.
		/// Otherwise the key is the upper-cased name, a colon and the direction, such as
		/// "ENGLISH:Direct" for a language named English.
		/// </summary>
		public StatItems	this [ Language lang, TranslationDirections direction, string word ]
		{	get
			{	if ( lang == null )
				{	return this [ word ];
				}
				// Keys are built the same way everywhere; changing the case rule here breaks
				// lookups of saved data.
				if ( !this.Dictionary.Contains ( lang.Name.ToUpper() + ":" + direction.ToString() ) )
				{	return null;
				}
				// Words are stored lower-cased with the current culture, so "House" and "house"
				// share one entry.
				if ( !((Hashtable)this.Dictionary [ lang.Name.ToUpper() + ":" + direction.ToString() ]).Contains ( word.ToLower() ) )
				{	return null;
				}
				return ((Hashtable)this.Dictionary [ lang.Name.ToUpper() + ":" + direction.ToString() ]) [ word.ToLower() ] as StatItems;
			}
			set
			{	if ( this.Add ( lang, direction, word ) == null )
				{	return;
				}
				((Hashtable)this.Dictionary [ lang.Name.ToUpper() + ":" + direction.ToString() ]) [ word.ToLower() ]= value;
			}
		}

		/// <summary>
		/// A null card reads as null, and a null language searches every language by the card's
		/// direction and word.
		/// </summary>
		public StatItems	this [ Language lang, Card card ]
		{	get
			{	if ( card == null )
				{	return null;
				}
				if ( lang == null )
				{	return this [ card ];
				}
				return this [ lang, card.Direction, card.Word ];
			}
			set
			{	if ( card == null )
				{	return;
				}
				this [ lang, card.Direction, card.Word ]= value;
			}
		}

		/// <summary>
		/// Returns the first language and direction holding the word; with several, Hashtable order
		/// decides which.
		/// </summary>
		public StatItems	this [ string word ]
		{	get
			{	foreach ( DictionaryEntry _entry in this.Dictionary )
				{	if ( ((Hashtable)_entry.Value).ContainsKey ( word.ToLower() ) )
					{	return ((Hashtable)_entry.Value) [ word.ToLower() ] as StatItems;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The direction is read as the second colon-separated part of the outer key, and the first
		/// table holding the word wins.
		/// </summary>
		public StatItems	this [ TranslationDirections direction, string word ]
		{	get
			{	foreach ( DictionaryEntry _entry in this.Dictionary )
				{	if ( ((string)_entry.Key).Split ( ':' ).Length>1 )
					{	if ( ((string)_entry.Key).Split ( ':' ) [ 1 ] == direction.ToString() )
						{	if ( ((Hashtable)_entry.Value).ContainsKey ( word.ToLower() ) )
							{	return ((Hashtable)_entry.Value) [ word.ToLower() ] as StatItems;
							}
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Ignores language and returns the first match for the card's direction and word.
		/// </summary>
		public StatItems	this [ Card card ]
		{	get
			{	if ( card == null )
				{	return null;
				}
				return this [ card.Direction, card.Word ];
			}
		}

		/// <summary>
		/// True as soon as either direction table exists, even when it holds no words, because
		/// removing words leaves the tables in place.
		/// </summary>
		public bool Contains ( Language lang )
		{	if ( lang == null )
			{	return false;
			}
			if ( this.Dictionary.Contains ( lang.Name.ToUpper() + ":" + TranslationDirections.Direct.ToString() ) )
			{	return true;
			}
			if ( this.Dictionary.Contains ( lang.Name.ToUpper() + ":" + TranslationDirections.Inverse.ToString() ) )
			{	return true;
			}
			return false;
		}

		/// <summary>
		/// Searches every language and direction, using the same lower-casing as Add.
		/// </summary>
		public bool Contains ( string word )
		{	foreach ( DictionaryEntry  _entry in this.Dictionary )
			{	if ( ((Hashtable)_entry.Value).ContainsKey ( word.ToLower() ) )
				{	return true;
				}
			}
			return false;
		}

		public bool Contains ( TranslationDirections direction, string word )
		{	foreach ( DictionaryEntry _entry in this.Dictionary )
			{	if ( ((string)_entry.Key).Split ( ':' ).Length>1 )
				{	if ( ((string)_entry.Key).Split ( ':' ) [ 1 ] == direction.ToString() )
					{	if ( ((Hashtable)_entry.Value).ContainsKey ( word.ToLower() ) )
						{	return true;
						}
					}
				}
			}
			return false;
		}

		public bool Contains ( Card card )
		{	if ( card == null )
			{	return false;
			}
			return this.Contains ( card.Direction, card.Word );
		}

		/// <summary>
		/// A null language widens the check to every language with that direction.
		/// </summary>
		public bool Contains ( Language lang, TranslationDirections direction, string word )
		{	if ( lang == null )
			{	return this.Contains ( direction, word );
			}
			if ( !this.Dictionary.Contains ( lang.Name.ToUpper() + ":" + direction.ToString() ) )
			{	return false;
			}
			if ( !((Hashtable)this.Dictionary [ lang.Name.ToUpper() + ":" + direction.ToString() ]).ContainsKey ( word.ToLower() ) )
			{	return false;
			}
			return true;
		}

		/// <summary>
		/// Tries Direct first and then Inverse, and returns true if either holds the word.
		/// </summary>
		public bool Contains ( Language lang, string word )
		{	if ( lang == null )
			{	return this.Contains ( word );
			}
			if ( this.Contains ( lang, TranslationDirections.Direct, word ) )
			{	return true;
			}
			if ( this.Contains ( lang, TranslationDirections.Inverse, word ) )
			{	return true;
			}
			return false;
		}

		public bool Contains ( Language lang, Card card )
		{	if ( card == null )
			{	return false;
			}
			return this.Contains ( lang, card.Direction, card.Word );
		}

		/// <summary>
		/// Returns null for a null language or empty word; otherwise returns the existing StatItems
		/// or a new empty one, never replacing data.
		/// </summary>
		public StatItems Add ( Language lang, TranslationDirections direction, string word )
		{	StatItems _stats= null;
			// An empty word or a null language creates nothing, so the indexer setter ignores such
			// assignments.
			if ( lang==null || word.Length==0 )
			{	return null;
			}
			// Creates the table for this language and direction on first use. The first Add for
			// "English", Direct, "House" creates "ENGLISH:Direct" holding "house".
			if ( !this.Dictionary.Contains ( lang.Name.ToUpper() + ":" + direction.ToString() ) )
			{	this.Dictionary.Add ( lang.Name.ToUpper() + ":" + direction.ToString() , new Hashtable() );
			}
			Hashtable _list= ((Hashtable)this.Dictionary [ lang.Name.ToUpper() + ":" + direction.ToString() ]);
			if ( !_list.ContainsKey ( word.ToLower() ) )
			{	_list.Add ( word.ToLower(), _stats= new StatItems() );
			}
			else
			{	_stats= (StatItems) _list [ word.ToLower() ];
			}
			return _stats;
		}

		public StatItems Add ( Language lang, Card card )
		{	if ( card==null )
			{	return null;
			}
			return this.Add ( lang, card.Direction, card.Word );
		}

		/// <summary>
		/// Removes the word under both directions in every language.
		/// </summary>
		public void Remove ( string word )
		{	this.Remove ( TranslationDirections.Direct, word );
			this.Remove ( TranslationDirections.Inverse, word );
		}

		/// <summary>
		/// Removes the word from every language's table for this direction; emptied tables stay in
		/// the dictionary.
		/// </summary>
		public void Remove ( TranslationDirections direction, string word )
		{	foreach ( DictionaryEntry _entry in this.Dictionary )
			{	if ( ((string)_entry.Key).Split ( ':' ).Length>1 )
				{	if ( ((string)_entry.Key).Split ( ':' ) [ 1 ] == direction.ToString() )
					{	if ( ((Hashtable)_entry.Value).ContainsKey ( word.ToLower() ) )
						{	((Hashtable)_entry.Value).Remove ( word.ToLower() );
						}
					}
				}
			}
		}

		public void Remove ( Card card )
		{	if ( card == null )
			{	return;
			}
			this.Remove ( card.Direction, card.Word );
		}

		/// <summary>
		/// Drops both direction tables of the language, with every word and its statistics.
		/// </summary>
		public void Remove ( Language lang )
		{	if ( lang == null )
			{	return;
			}
			if ( this.Dictionary.Contains ( lang.Name.ToUpper() + ":" + TranslationDirections.Direct.ToString() ) )
			{	this.Dictionary.Remove ( lang.Name.ToUpper() + ":" + TranslationDirections.Direct.ToString() );
			}
			if ( this.Dictionary.Contains ( lang.Name.ToUpper() + ":" + TranslationDirections.Inverse.ToString() ) )
			{	this.Dictionary.Remove ( lang.Name.ToUpper() + ":" + TranslationDirections.Inverse.ToString() );
			}
		}

		/// <summary>
		/// A null language removes the word for this direction from every language.
		/// </summary>
		public void Remove ( Language lang, TranslationDirections direction, string word )
		{	if ( lang == null )
			{	this.Remove ( direction, word );
				return;
			}
			if ( this.Contains ( lang, direction, word ) )
			{	((Hashtable)this.Dictionary [ lang.Name.ToUpper() + ":" + direction.ToString() ]).Remove ( word.ToLower() );
			}
		}

		/// <summary>
		/// Removes the word from both direction tables of this language only.
		/// </summary>
		public void Remove ( Language lang, string word )
		{	if ( lang == null )
			{	this.Remove ( word );
				return;
			}
			this.Remove ( lang, TranslationDirections.Direct, word );
			this.Remove ( lang, TranslationDirections.Inverse, word );
		}

		/// <summary>
		/// A null card removes the whole language, not nothing.
		/// </summary>
		public void Remove ( Language lang, Card card )
		{	if ( card == null )
			{	this.Remove ( lang );
				return;
			}
			this.Remove ( lang, card.Direction, card.Word );
		}

		/// <summary>
		/// Returns false when the file is absent or any step throws. A failure partway through may
		/// leave tables partly merged. An unlisted place leaves the path empty, so FileInfo throws
		/// and the method returns false.
		/// </summary>
		public bool LoadStatistics ( StatPlaces place )
		{	bool _loaded= false;
			string _statfilepath= string.Empty;
			switch ( place )
			{	case StatPlaces.UserProfile:
						_statfilepath= System.Environment.GetFolderPath ( Environment.SpecialFolder.LocalApplicationData ) + 
						               @"\RennoTra\" + @"\" + @"RennoTra.stat";
						break;
				case StatPlaces.ProgramProfile:
						// Per-user files under the working folder are named domain.user, so users
						// on one machine stay apart.
						_statfilepath= System.Environment.CurrentDirectory + @"\Profiles\" + @"\" + 
						               System.Environment.UserDomainName + @"." + System.Environment.UserName + 
						               @"\RennoTra.stat";
						break;
			}
			try
			{	FileInfo	_statfile= new FileInfo ( _statfilepath );
				if ( _statfile.Exists )
				{	XmlDocument		_xml= new XmlDocument();
					// A null resolver stops the parser from fetching external DTDs or entities
					// while loading.
					_xml.XmlResolver= null;
					_xml.Load ( _statfilepath );
					this.LoadStatFromXML ( _xml );
					_loaded= true;
				}
			}
			catch
			{	return _loaded;
			}
			return _loaded;
		}

		/// <summary>
		/// Each root child is a Language element whose Key is the outer dictionary key, and its
		/// children are Card elements keyed by the already lower-cased word. A missing Key
		/// attribute throws, which LoadStatistics turns into false.
		/// </summary>
		private void LoadStatFromXML ( XmlDocument xml )
		{	XmlNode _root= xml.DocumentElement;
			foreach ( XmlNode _language in _root.ChildNodes )
			{	string _key= _language.Attributes.GetNamedItem ( "Key" ).Value;
				Hashtable _list= new Hashtable();
				// Loading merges into existing tables instead of replacing them, so loading twice
				// doubles the items and their totals.
				if ( !this.Dictionary.Contains ( _key ) )
				{	this.Dictionary.Add ( _key, _list );
				}
				else
				{	_list= (Hashtable) this.Dictionary [ _key ];
				}
				foreach ( XmlNode _card in _language.ChildNodes )
				{	_key= _card.Attributes.GetNamedItem ( "Key" ).Value;
					StatItems _items= new StatItems();
					if ( !_list.Contains ( _key ) )
					{	_list.Add ( _key, _items );
					}
					else
					{	_items= (StatItems) _list [ _key ];
					}
					this.GetStatItems ( _card, _items );
				}
			}
		}

		/// <summary>
		/// The action name comes from the enclosing StatItems element. isAggregate is parsed by
		/// Convert.ToBoolean, which accepts the "True" and "False" written by bool.ToString.
		/// </summary>
		private void GetStatItems ( XmlNode root, StatItems stitems )
		{	foreach ( XmlNode _statitems in root.SelectNodes ( "StatItems" ) )
			{	foreach ( XmlNode _statitem in _statitems.ChildNodes )
				{	StatItem _stitem= new StatItem ( _statitems.Attributes.GetNamedItem ( "Action" ).Value,
					                                 Convert.ToBoolean ( _statitem.Attributes.GetNamedItem ( "isAggregate" ).Value ) );
					// A value that is no int was stored from another type and is kept as its text.
					foreach ( XmlNode _value in _statitem.SelectNodes ( "Value" ) )
					{	string _data= _value.Attributes.GetNamedItem ( "Data" ).Value;
						// Data "12" reloads as int 12 and "abc" stays a string, so a string value
						// that looked like a number comes back as an int.
						int _int;
						_stitem.Values.Add ( _value.Attributes.GetNamedItem ( "Name" ).Value,
						                     int.TryParse ( _data, out _int ) ? (object) _int : _data );
					}
					// Children are nested StatItems elements written by AddStatItems for items
					// with children.
					if ( _statitem.SelectNodes ( "StatItems" ).Count > 0 )
					{	_stitem.ChildStatItems= new StatItems();
						this.GetStatItems ( _statitem, _stitem.ChildStatItems );
					}
					// Adding through StatItems.Add rebuilds the running totals for aggregate
					// items; totals are never read from the file.
					stitems.Add ( _stitem );
				}
			}
		}

		/// <summary>
		/// Builds a document with a "log" root holding only the m_Stats tree, in the same StatItems
		/// layout as the statistics file.
		/// </summary>
		private XmlDocument SaveLogToXML()
		{	XmlDocument		_xml= new XmlDocument();
			_xml.AppendChild ( _xml.CreateXmlDeclaration ( "1.0", "utf-8", string.Empty ) );
			XmlNode			_root= _xml.AppendChild ( _xml.CreateNode ( XmlNodeType.Element, "log", string.Empty ) );

			this.AddStatItems ( _xml, _root, this.m_Stats );

			return _xml;
		}

		/// <summary>
		/// The XML mirrors StatItems: one StatItems element per action holding StatItem elements
		/// with Value children, recursing into child items.
		/// </summary>
		private void AddStatItems ( XmlDocument xml, XmlNode root, StatItems stats )
		{	foreach ( DictionaryEntry _statitemskv in stats )
			{	XmlNode	_statitems= root.AppendChild ( xml.CreateNode ( XmlNodeType.Element, "StatItems", string.Empty ) );
				XmlAttribute _actionattr= _statitems.Attributes.Append ( xml.CreateAttribute ( "Action" ) );
				_actionattr.Value= _statitemskv.Key.ToString();
				ArrayList _statitemlist= (ArrayList) _statitemskv.Value;
				// Items are written in list order, and loading adds them back in document order,
				// so the order within an action survives a round trip.
				for ( int i = 0; i < _statitemlist.Count; i++ )
				{	StatItem _stitem= _statitemlist [ i ] as StatItem;
					XmlNode _statitem= _statitems.AppendChild ( xml.CreateNode ( XmlNodeType.Element, "StatItem", string.Empty ) );
					XmlAttribute _aggregateattr= _statitem.Attributes.Append ( xml.CreateAttribute ( "isAggregate" ) );
					_aggregateattr.Value= _stitem.isAggregate.ToString();
					foreach ( DictionaryEntry _stitemvalues in _stitem.Values )
					{	XmlNode _value= _statitem.AppendChild ( xml.CreateNode ( XmlNodeType.Element, "Value", string.Empty ) );
						_actionattr= _value.Attributes.Append ( xml.CreateAttribute ( "Name" ) );
						_actionattr.Value= _stitemvalues.Key.ToString();
						_actionattr= _value.Attributes.Append ( xml.CreateAttribute ( "Data" ) );
						// Values are written as their ToString text; only ints can be told apart
						// again on load.
						_actionattr.Value= _stitemvalues.Value.ToString();
					}
					if ( _stitem.HasChildren )
					{	this.AddStatItems ( xml, _statitem, _stitem.ChildStatItems );
					}
				}
			}
		}

		/// <summary>
		/// Produces a "statistics" root with one Language element per outer key and one Card
		/// element per word, each holding the word's StatItems.
		/// </summary>
		private XmlDocument SaveStatToXML()
		{	XmlDocument		_xml= new XmlDocument();
			_xml.AppendChild ( _xml.CreateXmlDeclaration ( "1.0", "utf-8", string.Empty ) );
			XmlNode			_root= _xml.AppendChild ( _xml.CreateNode ( XmlNodeType.Element, "statistics", string.Empty ) );

			foreach ( DictionaryEntry _language in this.Dictionary )
			{	XmlNode _xmllanguage= _root.AppendChild ( _xml.CreateNode ( XmlNodeType.Element, "Language", string.Empty ) );
				XmlAttribute _keyattr= _xmllanguage.Attributes.Append ( _xml.CreateAttribute ( "Key" ) );
				_keyattr.Value= _language.Key.ToString();
				Hashtable _cards= (Hashtable) _language.Value;
				foreach ( DictionaryEntry _card in _cards )
				{	XmlNode _xmlcard= _xmllanguage.AppendChild ( _xml.CreateNode ( XmlNodeType.Element, "Card", string.Empty ) );
					_keyattr= _xmlcard.Attributes.Append ( _xml.CreateAttribute ( "Key" ) );
					_keyattr.Value= _card.Key.ToString();
					this.AddStatItems ( _xml, _xmlcard, (StatItems)_card.Value ); 
				}
			}

			return _xml;
		}

		/// <summary>
		/// Overwrites any existing statistics file. An unlisted place leaves the folder null, so
		/// the Exists check throws and the method returns false.
		/// </summary>
		public bool SaveStatistics ( StatPlaces place )
		{	string			_statfilepath= string.Empty;
			DirectoryInfo	_statfolder= null;
			switch ( place )
			{	case StatPlaces.UserProfile:
						_statfolder= new DirectoryInfo ( System.Environment.GetFolderPath ( Environment.SpecialFolder.LocalApplicationData ) + 
						                                 @"\RennoTra" );
						break;
				case StatPlaces.ProgramProfile:
						_statfolder= new DirectoryInfo ( System.Environment.CurrentDirectory + @"\Profiles\" + @"\" + 
						                                 System.Environment.UserDomainName + @"." + 
						                                 System.Environment.UserName );
						break;
			}
			try
			{	if ( !_statfolder.Exists ) 
				{	_statfolder.Create();
				}
				// The file name matches the one LoadStatistics reads for the same place.
				_statfilepath= _statfolder.FullName + @"\RennoTra.stat";
				XmlDocument _xml= this.SaveStatToXML();
				if ( _xml != null )
				{	_xml.Save ( _statfilepath );
				}
			}
			catch
			{	return false;
			}
			return true;
		}

		/// <summary>
		/// Writes only m_Stats, to a new file named after the current time, and returns false on
		/// any failure, including an unlisted place.
		/// </summary>
		public bool SaveLog ( StatPlaces place )
		{	string			_logfilepath= string.Empty;
			DirectoryInfo	_logfolder= null;
			switch ( place )
			{	case StatPlaces.UserProfile:
						_logfolder= new DirectoryInfo ( System.Environment.GetFolderPath ( Environment.SpecialFolder.LocalApplicationData ) + 
						                                 @"\RennoTra" );
						break;
				case StatPlaces.ProgramProfile:
						_logfolder= new DirectoryInfo ( System.Environment.CurrentDirectory + @"\Profiles\" + @"\" + 
						                                 System.Environment.UserDomainName + @"." + 
						                                 System.Environment.UserName );
						break;
			}
			try
			{	if ( !_logfolder.Exists ) 
				{	_logfolder.Create();
				}
				// A seconds-resolution timestamp names each log, so two saves within one second
				// write the same file.
				_logfilepath= _logfolder.FullName + @"\" + DateTime.Now.ToString ( "yyyyMMddHHmmss" ) + ".log";
				XmlDocument _xml= this.SaveLogToXML();
				if ( _xml != null )
				{	_xml.Save ( _logfilepath );
				}
			}
			catch
			{	return false;
			}
			return true;
		}

	}
}
