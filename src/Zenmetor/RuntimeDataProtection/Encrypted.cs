using System;
using System.Xml.Serialization;

namespace Zenmetor.RuntimeDataProtection
{
	/// <summary>
	/// A value kept masked in memory with a key of its own, so the plain value is never stored as
	/// written; it reads back exactly as written. Converts to and from T implicitly, so arithmetic
	/// and comparisons go through T. A default instance reads as default(T). Supports int, bool and
	/// string. Serialized as the plain value (XmlText), so saves hold it as written.
	/// </summary>
	public struct Encrypted<T>
	{
		private static readonly Random _keys = new Random();

		private int _key;
		private int _maskedNumber;
		private string _maskedText;

		public Encrypted(T value) : this()
		{
			Value = value;
		}

		/// <summary>
		/// Every write takes a fresh key, so the same value is masked differently each time.
		/// </summary>
		[XmlText]
		public T Value
		{
			get
			{
				if (typeof(T) == typeof(int))
				{
					return (T)(object)(_maskedNumber ^ _key);
				}
				if (typeof(T) == typeof(bool))
				{
					return (T)(object)((_maskedNumber ^ _key) != 0);
				}
				if (typeof(T) == typeof(string))
				{
					return (T)(object)Mask(_maskedText, _key);
				}
				throw new NotSupportedException("Encrypted<" + typeof(T).Name + "> is not supported.");
			}
			set
			{
				lock (_keys)
				{
					_key = _keys.Next(1, int.MaxValue);
				}
				if (typeof(T) == typeof(int))
				{
					_maskedNumber = (int)(object)value ^ _key;
				}
				else if (typeof(T) == typeof(bool))
				{
					_maskedNumber = ((bool)(object)value ? 1 : 0) ^ _key;
				}
				else if (typeof(T) == typeof(string))
				{
					_maskedText = Mask((string)(object)value, _key);
				}
				else
				{
					throw new NotSupportedException("Encrypted<" + typeof(T).Name + "> is not supported.");
				}
			}
		}

		/// <summary>
		/// XOR of every character with the key's low bits; applying it twice gives the text back.
		/// </summary>
		private static string Mask(string text, int key)
		{
			if (text == null)
			{
				return null;
			}
			char mask = (char)(key | 1);
			char[] chars = text.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				chars[i] = (char)(chars[i] ^ mask);
			}
			return new string(chars);
		}

		public static implicit operator T(Encrypted<T> encrypted)
		{
			return encrypted.Value;
		}

		public static implicit operator Encrypted<T>(T value)
		{
			return new Encrypted<T>(value);
		}

		/// <summary>
		/// Equal when the values are equal, whatever keys mask them.
		/// </summary>
		public override bool Equals(object obj)
		{
			object other = obj is Encrypted<T> ? ((Encrypted<T>)obj).Value : obj;
			return Equals(Value, other);
		}

		public override int GetHashCode()
		{
			T value = Value;
			return value == null ? 0 : value.GetHashCode();
		}

		public override string ToString()
		{
			T value = Value;
			return value == null ? string.Empty : value.ToString();
		}
	}
}
