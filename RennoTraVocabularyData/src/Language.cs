/*
 * Describes a language: its name, keyboard, right-to-left flag, display font and cards. The font
 * is stored as name, size and style and rebuilt on each read, with a fixed default font used when
 * the stored values cannot produce one. Equality covers the settings but not the cards. A clone
 * shares this language's card collection and hash code.
 */
using System;
using System.Drawing;

namespace RennoTra.VocabularyData
{
    [Serializable]
	public class Language : IComparable, ICloneable
	{
		private string	m_FontName;
		private float		m_FontSize;
		private FontStyle	m_FontStyle;
		private string	m_Name;
		private string	m_Keyboard;
		private bool	m_RightToLeft;

		private Cards m_Cards = new Cards();

		/// <summary>
		/// Stays -1 until Clone copies a source's value in; until then GetHashCode uses the
		/// object's identity hash.
		/// </summary>
		private int HashCode = -1;

		#region Constructors

		public Language()
		{
			HashCode = -1;
			m_Name = string.Empty;
			m_Keyboard = string.Empty;
			m_RightToLeft = false;
			m_Cards = new Cards();
			m_FontName = "Microsoft Sans Serif";
			m_FontSize = 8;
			m_FontStyle = FontStyle.Regular;
		}

		public Language( string Name ) : this()
		{
			this.Name = Name;
		}

		public Language( string Name, string Keyboard ) : this( Name )
		{
			this.Keyboard = Keyboard;
		}

		public Language( string Name, string Keyboard, Font Font ) : this( Name, Keyboard )
		{
			m_FontName = Font.Name;
			m_FontSize = Font.Size;
			m_FontStyle = Font.Style;
		}

		public Language( string Name, string Keyboard, Font Font, bool RightToLeft ) : this( Name, Keyboard, Font )
		{
			this.m_RightToLeft = RightToLeft;
		}

		#endregion

		#region Properties

		public string Keyboard
		{
			get
			{
				return m_Keyboard;
			}
			set
			{
				m_Keyboard=value;
			}
		}

		public bool RightToLeft
		{
			get
			{	
				return m_RightToLeft;
			}
			set
			{	
				m_RightToLeft=value;
			}
		}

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
		
		/// <summary>
		/// Every get creates a new Font, which the caller owns, as Clone shows by disposing it. The
		/// catch falls back to the default font when construction throws.
		/// </summary>
		public Font Font
		{
			get
			{
				try
				{
					return new Font( m_FontName, m_FontSize, m_FontStyle );
				}
				catch
				{
					return new Font( "Microsoft Sans Serif", 8, FontStyle.Regular );
				}
			}
			set
			{
				m_FontName = value.Name;
				m_FontSize = value.Size;
				m_FontStyle = value.Style;
			}

		}

		public Cards Cards
		{
			get
			{
				return m_Cards;
			}
			set
			{
				m_Cards = value;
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
			if ( obj is Language )
			{
				Language l = ( Language )obj;
				// Cards are not compared, so two languages with the same settings are equal
				// whatever their vocabulary.
				if ( m_Name.Equals( l.m_Name ) &&
					m_Keyboard.Equals( l.m_Keyboard ) &&
					m_FontName.Equals( l.m_FontName ) &&
					m_FontSize.Equals( l.m_FontSize ) &&
					m_FontStyle.Equals( l.m_FontStyle ) &&
					m_RightToLeft.Equals( l.m_RightToLeft )

					)
				{
					return true;
				}
				return false;
			}
			return false;
		}
		
		public int CompareTo( object obj )
		{
			if ( obj is string )
			{
				return m_Name.CompareTo( obj );
			}
			if ( obj is Language )
			{
				return m_Name.CompareTo( ( ( Language )obj ).m_Name );
			}
			return -1;
		}

		public bool Synchronize( Language clone )
		{
			if ( Equals( clone ) )
			{
				return false;
			}
			m_Name = clone.m_Name;
			m_Keyboard = clone.m_Keyboard;
			m_FontName = clone.m_FontName;
			m_FontSize = clone.m_FontSize;
			m_FontStyle = clone.m_FontStyle;
			m_RightToLeft = clone.m_RightToLeft;
			// The cards are taken by reference, not copied or merged.
			m_Cards = clone.m_Cards;
			return true;
		}

		#endregion

        #region ICloneable Members

        public object Clone()
        {
            Font font = Font;
            Language clone = new Language( Name, m_Keyboard, font, m_RightToLeft );
            // The temporary font can be disposed because the constructor already copied its name,
            // size and style into fields.
            font.Dispose();
            // Clone and original share one Cards instance, so card edits made through either show
            // in both.
            clone.Cards = this.Cards;
            clone.HashCode = GetHashCode();
            return clone;
        }

        #endregion
    }
}
