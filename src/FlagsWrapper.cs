using System;

/// <summary>
/// A set of [Flags] enum values of type T: flags are set, cleared and tested one group at a time.
/// </summary>
public class FlagsWrapper<T> where T : struct
{
	private long _value;

	public FlagsWrapper()
	{
	}

	public FlagsWrapper(T flags)
	{
		_value = ToLong(flags);
	}

	public T Get()
	{
		return (T)Enum.ToObject(typeof(T), _value);
	}

	/// <summary>
	/// Adds the given flags.
	/// </summary>
	public void Set(T flags)
	{
		_value |= ToLong(flags);
	}

	/// <summary>
	/// Adds the flags when on is set, else removes them.
	/// </summary>
	public void Set(T flags, bool on)
	{
		if (on)
			Set(flags);
		else
			Reset(flags);
	}

	/// <summary>
	/// Removes the given flags.
	/// </summary>
	public void Reset(T flags)
	{
		_value &= ~ToLong(flags);
	}

	/// <summary>
	/// True when every one of the given flags is set.
	/// </summary>
	public bool Has(T flags)
	{
		long f = ToLong(flags);
		return (_value & f) == f;
	}

	private static long ToLong(T flags)
	{
		return Convert.ToInt64(flags);
	}
}
