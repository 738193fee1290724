using CloudOnce.Internal;
using JetBrains.Annotations;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace CloudOnce.CloudPrefs
{
	/// <summary>
	/// Data type that represents an int across local storage and the cloud.
	/// </summary>
	[PublicAPI]
	public sealed class CloudCurrencyInt : PersistentCurrency
	{
		/// <summary>
		/// Instantiates a cloud int.
		/// </summary>
		/// <param name="key">The key this int is associated with.</param>
		/// <param name="defaultValue">The default value this int should take on if no prior value can be found.</param>
		/// <param name="allowNegative">Whether the value can be negative or not. Default value is false.</param>
		public CloudCurrencyInt(string key, int defaultValue = 0, bool allowNegative = false) : base(key, defaultValue, allowNegative)
		{
		}

		/// <summary>
		/// Gets the summed up additions done.
		/// This is the sum of all added units of this currency.
		/// </summary>
		/// <value>The sum of all additions.</value>
		public new int Additions
		{
			// The base value is not an int, so the cast drops any fraction: 2.9 reads as 2. These
			// members hide rather than override the base, so code holding a PersistentCurrency
			// reference reads the unconverted base value.
			get { return (int)base.Additions; }
		}

		/// <summary>
		/// Gets the summed up subtractions done.
		/// This is the sum of all subtracted units of this currency.
		/// </summary>
		/// <value>The sum of all subtractions.</value>
		public new int Subtractions
		{
			get { return (int)base.Subtractions; }
		}

		/// <summary>
		/// Gets the default value this currency store was instantiated with.
		/// </summary>
		/// <value>The default value.</value>
		public int DefaultValue
		{
			get { return (int)base.DefaultValue; }
		}

		/// <summary>
		/// Gets or sets the value of this currency.
		/// Thread-safe.
		/// </summary>
		/// <value>The value.</value>
		public int Value
		{
			get { return (int)base.Value; }
			// The int is passed up unchanged and is read back through the same truncating cast.
			set { base.Value = value; }
		}
	}
}
