/*
 * Keeps every setting as a string in one table keyed by owner, section and name, and moves the
 * whole table to and from RennoTra.config under the local application data folder. The Get and Set
 * overloads all funnel into the four-argument forms, where a null add-in means an empty owner and
 * an omitted section means an empty one. LoadSettings replaces the table, and SaveSettings writes
 * it out whole.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace RennoTra.AddinInterface
{
	public enum ConfigPlace { UserProfile }

	/// <summary>
	/// The program's settings: string values kept apart by owner (an add-in's Name, or none for
	/// the manager's own) and section, stored as plain XML beside the statistics file.
	/// </summary>
	public class Configuration
	{
		private Hashtable m_Values = new Hashtable();

		private static string Key( string owner, string section, string name )
		{
			// SaveSettings splits keys on the same newline, so each part must be free of newlines
			// to come back as three; for example, the manager's "Startup" entry for an add-in
			// named Dict has the key "\nStartup\nDict".
			return owner + "\n" + section + "\n" + name;
		}

		/// <summary>The folder, in the path style of Statistics.cs (mapped under Mono by MONO_IOMAP).</summary>
		private static DirectoryInfo Folder( ConfigPlace place )
		{
			// The place argument is not read, so every ConfigPlace maps to this one folder.
			return new DirectoryInfo( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + @"\RennoTra" );
		}

		public string GetSettingValue( string name, string defaultValue )
		{
			return GetSettingValue( null, string.Empty, name, defaultValue );
		}

		public string GetSettingValue( string section, string name, string defaultValue )
		{
			return GetSettingValue( null, section, name, defaultValue );
		}

		public string GetSettingValue( IAddin addin, string name, string defaultValue )
		{
			return GetSettingValue( addin, string.Empty, name, defaultValue );
		}

		public string GetSettingValue( IAddin addin, string section, string name, string defaultValue )
		{
			string value = ( string )m_Values[Key( addin == null ? string.Empty : addin.Name, section, name )];
			// Only a missing key or a stored null yields the default; a stored empty string is
			// returned as is.
			return value == null ? defaultValue : value;
		}

		public void SetSettingValue( string name, string value )
		{
			SetSettingValue( null, string.Empty, name, value );
		}

		public void SetSettingValue( string section, string name, string value )
		{
			SetSettingValue( null, section, name, value );
		}

		public void SetSettingValue( IAddin addin, string name, string value )
		{
			SetSettingValue( addin, string.Empty, name, value );
		}

		public void SetSettingValue( IAddin addin, string section, string name, string value )
		{
			m_Values[Key( addin == null ? string.Empty : addin.Name, section, name )] = value;
		}

		/// <summary>A missing or broken file loads as no settings.</summary>
		public bool LoadSettings( ConfigPlace place )
		{
			// Clearing first, and again on any failure, means a missing or unreadable file leaves
			// no settings rather than a mix of old and new ones.
			m_Values.Clear();
			try
			{
				XmlDocument xml = new XmlDocument();
				xml.XmlResolver = null;
				xml.Load( Folder( place ).FullName + @"\RennoTra.config" );
				// Only direct Setting children of the root are read; a missing attribute reads as
				// an empty string, and a later duplicate key overwrites an earlier one.
				foreach ( XmlElement setting in xml.DocumentElement.SelectNodes( "Setting" ) )
				{
					m_Values[Key( setting.GetAttribute( "Addin" ), setting.GetAttribute( "Section" ),
						setting.GetAttribute( "Name" ) )] = setting.GetAttribute( "Value" );
				}
				return true;
			}
			catch
			{
				m_Values.Clear();
				return false;
			}
		}

		public bool SaveSettings( ConfigPlace place )
		{
			XmlDocument xml = new XmlDocument();
			xml.AppendChild( xml.CreateXmlDeclaration( "1.0", "utf-8", string.Empty ) );
			XmlElement root = ( XmlElement )xml.AppendChild( xml.CreateElement( "settings" ) );
			foreach ( DictionaryEntry entry in m_Values )
			{
				string[] key = ( ( string )entry.Key ).Split( '\n' );
				XmlElement setting = ( XmlElement )root.AppendChild( xml.CreateElement( "Setting" ) );
				setting.SetAttribute( "Addin", key[0] );
				setting.SetAttribute( "Section", key[1] );
				setting.SetAttribute( "Name", key[2] );
				setting.SetAttribute( "Value", ( string )entry.Value );
			}
			// Folder creation and the write are inside the try, so an I/O failure returns false
			// instead of throwing.
			try
			{
				DirectoryInfo folder = Folder( place );
				if ( !folder.Exists )
				{
					folder.Create();
				}
				xml.Save( folder.FullName + @"\RennoTra.config" );
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
