using System;
using System.Windows.Forms;
using RennoTra.VocabularyData;

namespace RennoTra.AddinInterface
{
	/// <summary>
	/// What the manager offers its add-ins: the open vocabulary, settings, statistics, shared
	/// parameters, messages and the places in its menus, toolbars and window.
	/// </summary>
	public interface IAddinCommunicate
	{
		Vocabulary ActiveVocabulary { get; set; }
		Language ActiveLanguage { get; set; }
		StatusBar StatusBar { get; }
		Configuration Config { get; }
		Statistics LogStatistics { get; }

		object GetParameter(string Parameter, object Default);
		void SetParameter(string Parameter, object Value);
		void RaiseMessage(AddinMessage message);

		void AddControl(AddinControl control);
		void InsertControl(int index, AddinControl control);
		void RemoveControl(AddinControl control);
		void SetControlState(AddinControl control);
		void SetAddinControlState(AddinControl control);

		void LoadControlState(object control);
		void LoadControlState(IAddin addin, object control);
		void SaveControlState(object control);
		void SaveControlState(IAddin addin, object control);

		string TranslateText(string keyword);
		string TranslateText(IAddin addin, string keyword);
		void TranslateControl(object control);
		void TranslateControl(IAddin addin, object control);
	}

	/// <summary>An add-in as the manager drives it.</summary>
	public interface IAddin
	{
		string Name { get; }
		/// <summary>The descriptions of the controls the add-in placed in the manager.</summary>
		AddinControls Controls { get; }
		bool IsAttached { get; }
		void Attach();
		void Detach();
		void ProcessMessage(AddinMessage message);
	}
}
