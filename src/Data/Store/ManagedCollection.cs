/*
 * Typed view of ManagedObjectCollection, exposing its objects as T through the generic collection
 * interfaces. Add, Contains, Remove and DidRemoveObject forward to the base class, which holds the
 * elements, its attribute name and its owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dalvinia.Data.Store {
	public class ManagedCollection<T> : ManagedObjectCollection, ICollection<T>, IEnumerable<T>, IEnumerable, IReadOnlyCollection<T> where T : IManagedObject {
		public ManagedCollection(string attributeName, IManagedObject owner) : base(attributeName, owner) {
		}

		public ManagedCollection(string attributeName, IManagedObject owner, IEnumerable<IManagedObject> initialValues) : base(attributeName, owner, initialValues) {
		}

		public void DidRemoveObject(PersistentStore store, T managedObject) {
			base.DidRemoveObject(store, managedObject);
		}

		/// <summary>
		/// Casts the base SomeValue to T; a non-null value of another type throws
		/// InvalidCastException.
		/// </summary>
		public T SomeObject { get { return (T)SomeValue; } }

		public void Add(T item) {
			base.Add(item);
		}

		public bool Contains(T item) {
			return base.Contains(item);
		}

		/// <summary>
		/// Writes items in enumeration order starting at arrayIndex, so the array needs room for
		/// Count items from there or indexing throws.
		/// </summary>
		public void CopyTo(T[] array, int arrayIndex) {
			int index = arrayIndex;

			T item;
			using (IEnumerator<T> enumerator = GetEnumerator())
				while (enumerator.MoveNext()) {
					item = enumerator.Current;
					array[index] = item;
					index++;
				}
		}

		public bool Remove(T item) {
			return base.Remove(item);
		}

		public IEnumerator<T> GetEnumerator() {
			// Cast is lazy, so an element that is not a T throws only when enumeration reaches it.
			return Objects.Cast<T>().GetEnumerator();
		}
	}
}
