using CloudOnce.Internal;
using JetBrains.Annotations;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace CloudOnce.CloudPrefs
{
	/// <summary>
	/// Data type that represents a float across local storage and the cloud.
	/// </summary>
	[PublicAPI]
	public sealed class CloudCurrencyFloat : PersistentCurrency
	{
		/// <summary>
		/// Instantiates a cloud float.
		/// </summary>
		/// <param name="key">The key this float is associated with.</param>
		/// <param name="defaultValue">The default value this float should take on if no prior value can be found.</param>
		/// <param name="allowNegative">Whether the value can be negative or not. Default value is false.</param>
		public CloudCurrencyFloat(string key, float defaultValue = 0, bool allowNegative = false) : base(key, defaultValue, allowNegative)
		{
		}
	}
}
