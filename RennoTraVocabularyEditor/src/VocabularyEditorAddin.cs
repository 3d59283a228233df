using System;
using System.Windows.Forms;

using RennoTra.AddinInterface;
using RennoTra.VocabularyData;

[assembly: RennoTraAddin(typeof(RennoTra.VocabularyEditor.VocabularyEditorAddin))]

namespace RennoTra.VocabularyEditor
{
	/// <summary>
	/// The Vocabulary Editor add-in: the card list (frmWordsList) embedded in the manager, an item
	/// in the Add-ins menu and a button on the add-ins toolbar that show it, and a tray menu item
	/// that opens Create Portion.
	/// </summary>
	public class VocabularyEditorAddin : IAddin
	{
		private AddinControls	m_Controls = new AddinControls();
		private frmWordsList	m_Form;

		public string Name
		{
			get { return "Vocabulary Editor"; }
		}

		public AddinControls Controls
		{
			get { return m_Controls; }
		}

		public bool IsAttached
		{
			get { return m_Form != null; }
		}

		public void Attach()
		{
			if (m_Form != null)
				return;
			IAddinCommunicate inst = AddinManager.MainInstance;
			m_Form = new frmWordsList(true);
			inst.AddControl(m_Controls[m_Controls.Add(new AddinControl(AddinControlPlace.MainMenu_Window, AddinControlStyle.MenuItem, m_Form))]);

			inst.AddControl(Item(AddinControlPlace.MainMenu_Tools, Name, "GET_SMALL_ICON", new EventHandler(Show_Click)));
			inst.AddControl(Item(AddinControlPlace.AddinsToolbar, Name, "GET_MIDL_ICON", new EventHandler(Show_Click)));
			// Add-ins' items stand above the manager's own, which begin with a separator.
			inst.InsertControl(0, Item(AddinControlPlace.TrayMenu, "Create Portion", "GET_PORTION_ICON", new EventHandler(Portion_Click)));
		}

		/// <summary>
		/// Describes an item for the manager to create, with the form's image for it, and keeps
		/// the description among the add-in's controls.
		/// </summary>
		private AddinControl Item(AddinControlPlace place, string text, string imageMessage, EventHandler click)
		{
			AddinControl ctrl = new AddinControl(place, AddinControlStyle.MenuItem, null);
			ctrl.Text = text;
			ctrl.Image = (System.Drawing.Image)m_Form.PreProcessMessage(new AddinMessage(imageMessage)).ObjectRef;
			ctrl.Click = click;
			return m_Controls[m_Controls.Add(ctrl)];
		}

		/// <summary>Takes every control the add-in placed out of the manager and closes the editor.</summary>
		public void Detach()
		{
			if (m_Form == null)
				return;
			// Hidden first, so the form keeps its state and leaves its parent unseen.
			m_Form.Hide();
			foreach (AddinControl ctrl in m_Controls)
				AddinManager.MainInstance.RemoveControl(ctrl);
			m_Controls.Clear();
			m_Form.Dispose();
			m_Form = null;
		}

		public void ProcessMessage(AddinMessage message)
		{
			if (m_Form == null)
				return;
			switch (message.ID)
			{
				case "ShowMainForm":
					m_Form.Show();
					m_Form.BringToFront();
					AddinManager.MainInstance.StatusBar.Panels[0].Text = m_Form.Text;
					break;
				case "HideMainForm":
					m_Form.Hide();
					break;
				case "GET_VISIBLE_STATE":
					if (m_Form.Visible)
						message.Body = "VISIBLE";
					break;
				case "UpdateCardsInfo":
					m_Form.UpdateCardsInfo((Cards)message.ObjectRef);
					break;
				default:
					m_Form.PreProcessMessage(message);
					break;
			}
		}

		private void Show_Click(object sender, EventArgs e)
		{
			AddinMessage msg = new AddinMessage("SHOW_AS_SINGLE_FORM", m_Form);
			msg.Addin = this;
			AddinManager.MainInstance.RaiseMessage(msg);
		}

		private void Portion_Click(object sender, EventArgs e)
		{
			m_Form.PreProcessMessage(new AddinMessage("SHOW_PORTION_FORM"));
		}
	}
}
