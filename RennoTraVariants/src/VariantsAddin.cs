using System;
using System.Windows.Forms;

using RennoTra.AddinInterface;

[assembly: RennoTraAddin(typeof(RennoTra.Variants.VariantsAddin))]

namespace RennoTra.Variants
{
	/// <summary>
	/// The Variants add-in: the multiple-choice practice (frmVariants) embedded in the manager,
	/// with an item in the Add-ins menu and a button on the add-ins toolbar that show it. It
	/// supports the manager's testing mode.
	/// </summary>
	public class VariantsAddin : IAddin
	{
		private AddinControls	m_Controls = new AddinControls();
		private frmVariants		m_Form;

		public string Name
		{
			get { return "Variants"; }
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
			m_Form = new frmVariants(true);
			inst.AddControl(m_Controls[m_Controls.Add(new AddinControl(AddinControlPlace.MainMenu_Window, AddinControlStyle.MenuItem, m_Form))]);

			inst.AddControl(Item(AddinControlPlace.MainMenu_Tools, Name, "GET_SMALL_ICON", new EventHandler(Show_Click)));
			inst.AddControl(Item(AddinControlPlace.AddinsToolbar, Name, "GET_MIDL_ICON", new EventHandler(Show_Click)));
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

		/// <summary>Takes every control the add-in placed out of the manager and closes the practice.</summary>
		public void Detach()
		{
			if (m_Form == null)
				return;
			// Hidden and no longer embedded first, so the form keeps its state and does not look
			// for the manager's window once it has left it.
			m_Form.Hide();
			m_Form.PreProcessMessage(new AddinMessage("SHOW_AS_SINGLE_FORM"));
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
				case "RUN_TEST_MODE":
					if (message.Body == "IsSupportTestingMode")
					{
						message.Body = "OK";
						break;
					}
					// Shows the practice, then the form starts a new one.
					Show_Click(null, null);
					m_Form.PreProcessMessage(message);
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
	}
}
