/*
 * Combines IList<T> with the IModel events, adding events for added and removed elements, clear,
 * and element changes. Its extra methods have the same signatures as the List<T> helpers, from
 * AddRange through the Sort overloads.
 */
using System;
using System.Collections.Generic;

namespace quarefen.core
{
	public interface IListModel<T> : IList<T>, IModel, ICollection<T>, IEnumerable<T>, System.Collections.IEnumerable
	{
		event Action<T> OnElementRemoved;

		event Action<T> OnElementAdded;

		event Action OnClear;

		/// <summary>
		/// Carries an int, not the element, unlike the added and removed events.
		/// </summary>
		event Action<int> OnElementChanged;

		void AddRange(IEnumerable<T> collection);

		int RemoveAll(Predicate<T> match);

		void RemoveRange(int index, int count);

		void ForEach(Action<T> action);

		List<TOutput> ConvertAll<TOutput>(Converter<T, TOutput> converter);

		T Find(Predicate<T> match);

		bool Exists(Predicate<T> match);

		int FindIndex(Predicate<T> match);

		List<T> FindAll(Predicate<T> match);

		void Sort();

		void Sort(Comparison<T> comparison);

		void Sort(IComparer<T> comparer);

		void Sort(int index, int count, IComparer<T> comparer);
	}
}
