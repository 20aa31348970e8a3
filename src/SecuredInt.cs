using System;

/// <summary>
/// An int kept XOR-ed with its own random key, so the plain value is not in memory. Both fields are
/// public so the value survives Serializer; the default value is 0.
/// </summary>
[Serializable]
public struct SecuredInt
{
	static readonly Random keyGenerator = new Random();

	public int hidden;
	public int key;

	public SecuredInt(int value)
	{
		key = keyGenerator.Next(int.MinValue, int.MaxValue);
		hidden = value ^ key;
	}

	public static implicit operator int(SecuredInt secured)
	{
		return secured.hidden ^ secured.key;
	}

	public static implicit operator SecuredInt(int value)
	{
		return new SecuredInt(value);
	}
}
