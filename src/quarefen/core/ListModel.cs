/*
 * Wraps a List<T> so that each change raises its element events and then one OnUpdated through
 * Model.TriggerUpdate. Adding and removing report each element. Clear reports only OnClear, and
 * sorting reports only OnUpdated. Lookups and enumeration go straight to the inner list and raise
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace quarefen.core
{
	/// <summary>
	/// A list that is also a model: adding, removing, changing or clearing elements raises its
	/// events, then OnUpdated.
	/// </summary>
	public class ListModel<T> : Model, IListModel<T>
	{
		private List<T> list = new List<T>();

		public event Action<T> OnElementRemoved;
		public event Action<T> OnElementAdded;
		public event Action OnClear;
		public event Action<int> OnElementChanged;

		public T this[int index]
		{
			get { return list[index]; }
			// OnElementChanged carries only the index, not the old or new value.
			set { list[index] = value; OnElementChanged?.Invoke(index); TriggerUpdate(); }
		}

		public int Count { get { return list.Count; } }

		public bool IsReadOnly { get { return false; } }

		public void Add(T item)
		{
			list.Add(item);
			Added(item);
			TriggerUpdate();
		}

		/// <summary>
		/// This raises one OnElementAdded per item but a single OnUpdated, even for an empty
		/// collection.
		/// </summary>
		public void AddRange(IEnumerable<T> collection)
		{
			foreach (T item in collection)
			{
				list.Add(item);
				Added(item);
			}
			TriggerUpdate();
		}

		/// <summary>
		/// OnElementAdded carries the item, not the index it was inserted at.
		/// </summary>
		public void Insert(int index, T item)
		{
			list.Insert(index, item);
			Added(item);
			TriggerUpdate();
		}

		/// <summary>
		/// Nothing is raised when the item is not in the list.
		/// </summary>
		public bool Remove(T item)
		{
			bool removed = list.Remove(item);
			if (removed)
			{
				Removed(item);
				TriggerUpdate();
			}
			return removed;
		}

		public void RemoveAt(int index)
		{
			RemoveRange(index, 1);
		}

		/// <summary>
		/// GetRange throws on a bad range before the list changes, so no event fires; the items are
		/// copied out first so that listeners still receive them.
		/// </summary>
		public void RemoveRange(int index, int count)
		{
			List<T> removed = list.GetRange(index, count);
			list.RemoveRange(index, count);
			removed.ForEach(Removed);
			TriggerUpdate();
		}

		/// <summary>
		/// match runs twice per element, once in FindAll and once in RemoveAll, so it must give the
		/// same answer both times; OnUpdated fires even when nothing matched.
		/// </summary>
		public int RemoveAll(Predicate<T> match)
		{
			List<T> removed = list.FindAll(match);
			list.RemoveAll(match);
			removed.ForEach(Removed);
			TriggerUpdate();
			return removed.Count;
		}

		/// <summary>
		/// Listeners get no OnElementRemoved for the cleared elements.
		/// </summary>
		public void Clear()
		{
			list.Clear();
			OnClear?.Invoke();
			TriggerUpdate();
		}

		private void Added(T item)
		{
			OnElementAdded?.Invoke(item);
		}

		private void Removed(T item)
		{
			OnElementRemoved?.Invoke(item);
		}

		public bool Contains(T item) { return list.Contains(item); }
		public int IndexOf(T item) { return list.IndexOf(item); }
		public void CopyTo(T[] array, int arrayIndex) { list.CopyTo(array, arrayIndex); }
		public void ForEach(Action<T> action) { list.ForEach(action); }
		public List<TOutput> ConvertAll<TOutput>(Converter<T, TOutput> converter) { return list.ConvertAll(converter); }
		public T Find(Predicate<T> match) { return list.Find(match); }
		public bool Exists(Predicate<T> match) { return list.Exists(match); }
		public int FindIndex(Predicate<T> match) { return list.FindIndex(match); }
		public List<T> FindAll(Predicate<T> match) { return list.FindAll(match); }
		public void Sort() { list.Sort(); TriggerUpdate(); }
		public void Sort(Comparison<T> comparison) { list.Sort(comparison); TriggerUpdate(); }
		public void Sort(IComparer<T> comparer) { list.Sort(comparer); TriggerUpdate(); }
		public void Sort(int index, int count, IComparer<T> comparer) { list.Sort(index, count, comparer); TriggerUpdate(); }
		public IEnumerator<T> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}
}
