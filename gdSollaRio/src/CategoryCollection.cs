/*
 * Typed list of Category children over CollectionBase. Each method forwards to the inner List, so
 * indexes, duplicates and missing values behave as the base list does.
 */
using System;

namespace gdSollaRio {
	/// <summary>
	/// Collection of Categoryss
	/// </summary>
	public class CategoryCollection : System.Collections.CollectionBase {
		public Category this[int index] {
			get {return ((Category) List[index]);}
			set {List[index] = value;}
		}

		public int Add(Category value) {
			return (List.Add(value));
		}

		public int IndexOf(Category value) {
			return (List.IndexOf(value));
		}

		public void Insert(int index, Category value) {
			List.Insert(index, value);
		}

		public void Remove(Category value) {
			List.Remove(value);
		}

		public bool Contains(Category value) {
			return (List.Contains(value));
		}
	}
}
