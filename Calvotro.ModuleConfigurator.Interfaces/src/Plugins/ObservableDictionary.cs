/*
 * Stores DictValue wrappers by key for indexer bindings and enumeration; entries can be added and
 * looked up, and no member replaces or removes one.
 */
using System.Collections;
using System.Collections.Generic;

namespace Calvotro.ModuleConfigurator.Interfaces.Plugins
{
	/// <summary>
	/// Values a view binds to by key (e.g. "Items[0].Value"); each value raises its own changes.
	/// </summary>
	public class ObservableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, DictValue<TValue>>>
	{
		private readonly Dictionary<TKey, DictValue<TValue>> items = new Dictionary<TKey, DictValue<TValue>>();

		/// <summary>
		/// A missing key throws KeyNotFoundException; ContainsKey checks first.
		/// </summary>
		public DictValue<TValue> this[TKey key] => this.items[key];

		public IEnumerable<DictValue<TValue>> Values => this.items.Values;

		public void Add(TKey key, DictValue<TValue> value)
		{
			// Adding an existing key throws ArgumentException.
			this.items.Add(key, value);
		}

		public bool ContainsKey(TKey key)
		{
			return this.items.ContainsKey(key);
		}

		public IEnumerator<KeyValuePair<TKey, DictValue<TValue>>> GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
