using System;
using System.Collections;
using System.Drawing;

namespace RennoTra.AddinInterface
{
	/// <summary>The manager's containers an add-in can place a control in.</summary>
	public enum AddinControlPlace
	{
		MainMenu_Window,
		AddinsToolbar,
		GeneralToolbar,
		CommandBarManagerBand,
		MainMenu_File,
		MainMenu_Edit,
		MainMenu_View,
		MainMenu_Tools,
		MainMenu_Toolbars,
		TrayMenu
	}

	/// <summary>What kind of item a control is; CommandBarControl is a whole bar placed as a band.</summary>
	public enum AddinControlStyle
	{
		MenuItem,
		MenuItemWithShortCut,
		CheckBoxMenuItem,
		MenuSeparator,
		ToolbarButton,
		CommandBarControl
	}

	/// <summary>
	/// Describes a control an add-in places in the manager. With RefControl null the manager
	/// creates the item from Text, Image, ShortCut, Enabled, Visible, Checked and Click, and stores
	/// it back in RefControl.
	/// </summary>
	public class AddinControl
	{
		private AddinControlPlace	m_Place;
		private AddinControlStyle	m_Style;
		private object				m_RefControl;
		private Image				m_Image		= null;
		private string				m_Text		= string.Empty;
		private bool				m_Enabled	= true;
		private bool				m_Visible	= true;
		private bool				m_Checked	= false;
		private int					m_ShortCut	= 0;
		private int					m_Index		= -1;
		private EventHandler		m_Click		= null;

		public AddinControl( AddinControlPlace place, AddinControlStyle style, object refControl )
		{
			m_Place = place;
			m_Style = style;
			m_RefControl = refControl;
		}

		public AddinControlPlace Place { get { return m_Place; } set { m_Place = value; } }
		public AddinControlStyle Style { get { return m_Style; } set { m_Style = value; } }
		public object RefControl { get { return m_RefControl; } set { m_RefControl = value; } }
		public Image Image { get { return m_Image; } set { m_Image = value; } }
		public string Text { get { return m_Text; } set { m_Text = value; } }
		public bool Enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool Visible { get { return m_Visible; } set { m_Visible = value; } }
		public bool Checked { get { return m_Checked; } set { m_Checked = value; } }
		public int ShortCut { get { return m_ShortCut; } set { m_ShortCut = value; } }
		public int IndexInContainer { get { return m_Index; } set { m_Index = value; } }
		public EventHandler Click { get { return m_Click; } set { m_Click = value; } }
	}

	[Serializable]
	public class AddinControls : CollectionBase
	{
		public AddinControl this[int index]
		{
			get { return ( AddinControl )List[index]; }
			set { List[index] = value; }
		}

		public int Add( AddinControl value )
		{
			return List.Add( value );
		}
	}
}
