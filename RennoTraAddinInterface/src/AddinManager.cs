using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace RennoTra.AddinInterface
{
	public class Addins : CollectionBase
	{
		public IAddin this[int index]
		{
			get { return ( IAddin )List[index]; }
			set { List[index] = value; }
		}

		public int Add( IAddin value )
		{
			return List.Add( value );
		}

		public int IndexOf( IAddin value )
		{
			return List.IndexOf( value );
		}
	}

	/// <summary>
	/// Marks an add-in assembly and names its add-in class, which the manager creates with
	/// LoadAddin for each DLL in its Addins folder.
	/// </summary>
	[AttributeUsage( AttributeTargets.Assembly )]
	public class RennoTraAddinAttribute : Attribute
	{
		private Type m_AddinType;

		public RennoTraAddinAttribute( Type addinType )
		{
			m_AddinType = addinType;
		}

		public IAddin LoadAddin()
		{
			IAddin addin = ( IAddin )Activator.CreateInstance( m_AddinType );
			AddinManager.Addins.Add( addin );
			return addin;
		}
	}

	/// <summary>The loaded add-ins and the manager that hosts them.</summary>
	public sealed class AddinManager
	{
		private static Addins				m_Addins = new Addins();
		private static IAddinCommunicate	m_MainInstance;

		private AddinManager()
		{
		}

		public static Addins Addins
		{
			get { return m_Addins; }
		}

		public static IAddinCommunicate MainInstance
		{
			get { return m_MainInstance; }
			set { m_MainInstance = value; }
		}

		/// <summary>
		/// The add-in whose assembly holds the code that asks, or null when none does.
		/// </summary>
		public static IAddin AddinInstance
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get
			{
				Assembly caller = Assembly.GetCallingAssembly();
				foreach ( IAddin addin in m_Addins )
				{
					if ( addin.GetType().Assembly == caller )
					{
						return addin;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Stand-in for the program's registration check: the key scheme is not part of this
		/// code, so every serial number and code is refused (an empty answer).
		/// </summary>
		public static string IsRegistered( string serialNo, string code )
		{
			return string.Empty;
		}
	}
}
