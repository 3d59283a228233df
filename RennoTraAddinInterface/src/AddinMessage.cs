using System;

namespace RennoTra.AddinInterface
{
	/// <summary>
	/// A message between the manager and the add-ins. The receiver may answer in Body or ObjectRef;
	/// Addin names the add-in a message is meant for or comes from.
	/// </summary>
	public class AddinMessage
	{
		private string	m_ID;
		private string	m_Body		= string.Empty;
		private object	m_ObjectRef	= null;
		private IAddin	m_Addin		= null;

		public AddinMessage( string id )
		{
			m_ID = id;
		}

		public AddinMessage( string id, string body ) : this( id )
		{
			m_Body = body;
		}

		public AddinMessage( string id, object objectRef ) : this( id )
		{
			m_ObjectRef = objectRef;
		}

		public string ID
		{
			get { return m_ID; }
			set { m_ID = value; }
		}

		public string Body
		{
			get { return m_Body; }
			set { m_Body = value; }
		}

		public object ObjectRef
		{
			get { return m_ObjectRef; }
			set { m_ObjectRef = value; }
		}

		public IAddin Addin
		{
			get { return m_Addin; }
			set { m_Addin = value; }
		}
	}
}
