/*
 * Typed list of Translation objects whose lookups match items by hash code, not by content. A
 * cloned item reports its source's hash code, so a list made with Clone can be edited and then
 * merged back into the list it came from with Synchronize.
 */
using System;
using System.Collections;

namespace RennoTra.VocabularyData
{
	[Serializable]
	public class Translations : CollectionBase, ICloneable
	{
		private int HashCode = -1;
		#region Consrtructors
		public Translations()
		{
		}
		public Translations(Translations value)
		{
			AddRange(value);
		}
		public Translations(Translation[] value)
		{
			AddRange(value);
		}
		#endregion
		#region Functions
		public int Add(Translation value)
		{
			return List.Add(value);
		}
		public void Insert(int index, Translation value)
		{
			List.Insert(index, value);
		}
		public Translation this[int index]
		{
			get
			{
				return(Translation) List[index];
			}
			set
			{
				List[index] = value;
			}
		}
		public void AddRange(Translation[] value)
		{
			for (int i = 0; i< value.Length; i++)
			{
				Add(value[i]);
			}
		}
		public void AddRange(Translations value)
		{
			foreach (Translation tr in value)
			{
				Add(tr);
			}
		}
		public void Remove(Translation value)
		{
			List.Remove(value);
		}
		/// <summary>
		/// Compares hash codes only, so an edited clone still counts as present, while an equal but
		/// separately built translation does not.
		/// </summary>
		public bool Contains(Translation value)
		{
			foreach (Translation tr in this)
			{
				if (tr.GetHashCode() == value.GetHashCode())
					return true;
			}
			return false;
		}
		public int IndexOf(Translation value)
		{
			for(int i = 0; i < Count;i++)
			{
				if (this[i].GetHashCode() == value.GetHashCode())
					return i;
			}
			return -1;
		}

		public override int GetHashCode()
		{
			if (HashCode == -1)
				return base.GetHashCode();
			return HashCode;
		}

		/// <summary>
		/// Merges only a list cloned from this one, detected by equal hash codes; otherwise it
		/// returns false untouched. For example, if this list holds A and B and the clone holds A'
		/// and C, A is synchronized from A', C is added by reference, B is removed, and the result
		/// is true.
		/// </summary>
		public bool Synchronize(Translations clone)
		{
			if (GetHashCode() != clone.GetHashCode())
				return false;
			bool changed = false;
			int pos;
			foreach(Translation clTr in clone)
			{
				pos = IndexOf(clTr);
				if (pos < 0)
				{
					Add(clTr);
					changed = true;
				}
				else if (this[pos].Synchronize(clTr))
					changed = true;
			}
			for (int i = 0; i < Count; i ++)
			{
				if (!clone.Contains(this[i]))
				{
					RemoveAt(i);
					changed = true;
					// Steps back so the item that shifted into slot i after RemoveAt is checked as
					// well.
					i--;
				}
			}
			return changed;
		}

		#endregion

		public object Clone()
		{
			Translations trs = new Translations();
			trs.HashCode = GetHashCode(); 
			foreach(Translation tr in this)
			{
				trs.List.Add(tr.Clone());
			}
			return trs;
		}
	}
}
